/*
 * Scales a base loot count by the average hero level, where the average is the total level divided
 * by four and raised to the power 0.7 relative to level 7.
 */
using System;

namespace SellaRo.Assets.Scripts.Common
{
    public class DailyCampaignLootDrop
    {
        private const double LootDropMultiplierPower = 0.7;

        public static int GetLootDropCount(int heroTotalLevel, int basicDropCount)
        {
            // For example, a total of 56 gives an average of 14 and a multiplier of (14/7)^0.7 ≈
            // 1.62, so a base count of 10 yields 16. A total below 28 clamps the multiplier to 1,
            // which returns the base count unchanged.
            var mul = GetLootDropMultiplier(heroTotalLevel / 4f);
            return (int) Math.Round(mul*basicDropCount);
        }

        private static double GetLootDropMultiplier(float averageHeroLevel)
        {
            // Hero level must be >= 7
            if (averageHeroLevel < 7)
                averageHeroLevel = 7;

            return Math.Pow(averageHeroLevel / 7f, LootDropMultiplierPower);
        }

    }
}
