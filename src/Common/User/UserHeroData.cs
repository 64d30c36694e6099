/*
 * Adds experience and a duplicate-card count to HeroData, written after the base fields, and
 * provides a copy constructor.
 */
using System.Collections.Generic;
using System.IO;

namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// A hero the user owns: the card plus its experience and the number of duplicate cards.
    /// </summary>
    public class UserHeroData : HeroData
    {
        public int Experience;
        public int CardCount;

        public UserHeroData()
        {
        }

        /// <summary>
        /// The copy gets its own AbilityLevels list, so changing the copy's ability levels leaves
        /// the original's unchanged.
        /// </summary>
        public UserHeroData(UserHeroData other)
        {
            OccupationName = other.OccupationName;
            HeroLevel = other.HeroLevel;
            Tier = other.Tier;
            AbilityLevels = new List<int>(other.AbilityLevels);
            Experience = other.Experience;
            CardCount = other.CardCount;
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            // These come after the base fields, matching Deserialize, which reads the base first.
            writer.Write(Experience);
            writer.Write(CardCount);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            Experience = reader.ReadInt32();
            CardCount = reader.ReadInt32();
        }
    }
}
