/*
 * Holds the current race and level order plus a nested map from race to level order to star count.
 * It flattens these into ints: the race, the level, the race count, then for each race its key,
 * its level count and its level/star pairs. Deserialize rebuilds both dictionary levels from those
 * counts, so the write and read loops must stay in step.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// Campaign progress: the level the user is on and the stars won per race and level.
    /// </summary>
    public class UserCampaignData : IBinarySerializable
    {
        public GlobalCommon.CampaignRace Race;
        /// <summary>
        /// A new object starts at level order 1, not 0.
        /// </summary>
        public int LevelOrder = 1;
        public Dictionary<GlobalCommon.CampaignRace, Dictionary<int, int>> StarCountMap =
            new Dictionary<GlobalCommon.CampaignRace, Dictionary<int, int>>();

        public void Serialize(BinaryWriter writer)
        {
            writer.Write((int)Race);
            writer.Write(LevelOrder);
            writer.Write(StarCountMap.Count);
            // Dictionary enumeration order is not specified, so the race blocks may come out in
            // any order. The rebuilt map holds the same entries regardless.
            foreach (var race in StarCountMap)
            {
                writer.Write((int)race.Key);
                writer.Write(race.Value.Count);
                foreach (var level in race.Value)
                {
                    writer.Write(level.Key);
                    // For example, a race with {1: 3, 2: 2} writes the race, 2, 1, 3, 2, 2.
                    writer.Write(level.Value);
                }
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            Race = (GlobalCommon.CampaignRace)reader.ReadInt32();
            LevelOrder = reader.ReadInt32();
            // A new map replaces the old one so races from an earlier read do not survive. Add
            // throws ArgumentException if the stream repeats a race or level key.
            StarCountMap = new Dictionary<GlobalCommon.CampaignRace, Dictionary<int, int>>();
            var raceCount = reader.ReadInt32();
            for (var i = 0; i < raceCount; i++)
            {
                var race = (GlobalCommon.CampaignRace)reader.ReadInt32();
                var levels = new Dictionary<int, int>();
                var levelCount = reader.ReadInt32();
                for (var j = 0; j < levelCount; j++)
                {
                    var levelOrder = reader.ReadInt32();
                    levels.Add(levelOrder, reader.ReadInt32());
                }
                StarCountMap.Add(race, levels);
            }
        }
    }
}
