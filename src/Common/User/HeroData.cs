/*
 * Serializes a hero card as its occupation name, level, tier as an int, and a count-prefixed list
 * of ability levels. Serialize and Deserialize are virtual so UserHeroData can append its own
 * fields after these.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// A hero card as it is shown: occupation, level, tier and ability levels.
    /// </summary>
    public class HeroData : IBinarySerializable
    {
        /// <summary>
        /// OccupationName has no default, and Write(string) throws on null, so it must be set
        /// before Serialize runs.
        /// </summary>
        public string OccupationName;
        public int HeroLevel;
        public HeroTier Tier;
        public List<int> AbilityLevels = new List<int>();

        public virtual void Serialize(BinaryWriter writer)
        {
            writer.Write(OccupationName);
            writer.Write(HeroLevel);
            writer.Write((int)Tier);
            // The count goes first so Deserialize knows how many ints to read. For example, levels
            // [3, 1] write 2, 3, 1.
            writer.Write(AbilityLevels.Count);
            foreach (var abilityLevel in AbilityLevels)
            {
                writer.Write(abilityLevel);
            }
        }

        public virtual void Deserialize(BinaryReader reader)
        {
            OccupationName = reader.ReadString();
            HeroLevel = reader.ReadInt32();
            Tier = (HeroTier)reader.ReadInt32();
            // A fresh list is made so ability levels from an earlier read are not kept.
            AbilityLevels = new List<int>();
            var abilityCount = reader.ReadInt32();
            for (var i = 0; i < abilityCount; i++)
            {
                AbilityLevels.Add(reader.ReadInt32());
            }
        }
    }
}
