/*
 * Turns game events into Debug.Log lines of the form "Analytics <event>: <details>". Each public
 * event method fills one format string with its arguments and hands it to Print. Formation sets
 * map straight from the equipped set index to FormationType.
 */
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// Game analytics events. There is no analytics service here, so each event is printed.
    /// </summary>
    public static class AnalyticsEventHelper
    {
        /// <summary>
        /// The three hero formation sets, by equipped set index.
        /// </summary>
        public enum FormationType
        {
            Set1,
            Set2,
            Set3,
        }

        /// <summary>
        /// A plain cast: index 0 gives Set1 and index 2 gives Set3.
        /// </summary>
        public static FormationType GetFormationType(int equippedSetIndex)
        {
            return (FormationType)equippedSetIndex;
        }

        /// <summary>
        /// A positive amount is a gain, a negative one a spending.
        /// </summary>
        public static void CurrencyEvent(SourceAndSinks sourceAndSinks, CurrencyType currencyType, int amount)
        {
            // For example, Campaign, Gold, 50 logs "Analytics Currency: Campaign Gold 50".
            Print("Currency", "{0} {1} {2}", sourceAndSinks, currencyType, amount);
        }

        public static void LevelStart(CampaignRace race, int levelOrder, bool isCurrentLevel, FormationType formationType)
        {
            // For example, Area1, 3, true, Set2 logs "Analytics LevelStart: Area1 3 current=True
            // Set2".
            Print("LevelStart", "{0} {1} current={2} {3}", race, levelOrder, isCurrentLevel, formationType);
        }

        public static void LevelComplete(CampaignRace race, int levelOrder, bool isFarthestLevel, int starCount)
        {
            Print("LevelComplete", "{0} {1} farthest={2} stars={3}", race, levelOrder, isFarthestLevel, starCount);
        }

        public static void AdOffer(CampaignRace race, int levelOrder, bool isFarthestLevel, ClientRewardBase.RewardType rewardType, int quantity)
        {
            Print("AdOffer", "{0} {1} farthest={2} {3} x{4}", race, levelOrder, isFarthestLevel, rewardType, quantity);
        }

        public static void AdStart(CampaignRace race, int levelOrder, bool isFarthestLevel, ClientRewardBase.RewardType rewardType, int quantity)
        {
            Print("AdStart", "{0} {1} farthest={2} {3} x{4}", race, levelOrder, isFarthestLevel, rewardType, quantity);
        }

        public static void AdComplete()
        {
            // The empty format leaves only the event name, giving "Analytics AdComplete: ".
            Print("AdComplete", string.Empty);
        }

        public static void AdSkip()
        {
            Print("AdSkip", string.Empty);
        }

        private static void Print(string eventName, string format, params object[] args)
        {
            // string.Format fills {0}, {1} and so on from args in order; a format index past the
            // end of args throws FormatException.
            Debug.Log("Analytics " + eventName + ": " + string.Format(format, args));
        }
    }
}
