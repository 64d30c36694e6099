using System.Collections.Generic;
using Common.Assets.Scripts.Common;

namespace Scripts.Client.GamePlay.Hero
{
    public static class HeroConstants
    {
        /// <summary>
        /// The hero level a hero of each tier needs before it can move up a tier. Legendary is
        /// the last tier and has no entry.
        /// </summary>
        public static readonly Dictionary<HeroTier, int> HeroTierUpLevelMap = new Dictionary<HeroTier, int>
        {
            { HeroTier.Original, 10 },
            { HeroTier.Common, 20 },
            { HeroTier.Rare, 30 },
            { HeroTier.Epic, 40 },
        };

        public const int MaxHeroLevel = 50;

        public const int MaxAbilityLevel = 10;
    }
}
