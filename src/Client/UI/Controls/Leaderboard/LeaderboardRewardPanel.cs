/*
 * Fills one leaderboard reward row: the tier's rank label, plus one reward item per entry in the
 * tier's RewardTable list. Each entry is a pair. Its first item chooses which prefab is cloned
 * under RewardsParent, and both items are passed to the clone's DailyBonusItem.Setup. All five
 * element shard types share a single prefab, and the exact type still reaches Setup.
 */
using System;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using static SellaRo.Assets.Scripts.Common.LeaderboardRewards;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard
{
    public class LeaderboardRewardPanel : MonoBehaviour
    {
        public TMP_Text RankText;
        public GameObject RewardsParent;
        public DailyBonusItem RewardGoldPrefab;
        public DailyBonusItem RewardDiamondPrefab;
        public DailyBonusItem RewardHeroCardPrefab;
        public DailyBonusItem RewardMythrilPrefab;
        public DailyBonusItem RewardElementShardPrefab;

        /// <summary>
        /// Nothing clears RewardsParent first, so calling Setup again on the same panel appends a
        /// second set of items after the first.
        /// </summary>
        public void Setup(LeaderboardRewardTier rewardTier)
        {
            RankText.text = ExtensionMethods.ToString(rewardTier);
            var rewardEntries = LeaderboardRewards.RewardTable[rewardTier];
            // Every case below either assigns this or throws, so it is always set before the code
            // after the switch uses it.
            GameObject goRewardItem;

            foreach (var rewardEntry in rewardEntries)
            {
                switch (rewardEntry.Item1)
                {
                    case DailyBonusType.Gold:
                        goRewardItem = Instantiate(RewardGoldPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.Diamond:
                        goRewardItem = Instantiate(RewardDiamondPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.RandomHeroCard:
                        goRewardItem = Instantiate(RewardHeroCardPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.Mythril:
                        goRewardItem = Instantiate(RewardMythrilPrefab.gameObject, RewardsParent.transform);
                        break;
                    // The five ElementShard cases clone the same prefab; only the type later
                    // passed to Setup differs between them.
                    case DailyBonusType.ElementShardGold:
                        goRewardItem = Instantiate(RewardElementShardPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.ElementShardWood:
                        goRewardItem = Instantiate(RewardElementShardPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.ElementShardWater:
                        goRewardItem = Instantiate(RewardElementShardPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.ElementShardFire:
                        goRewardItem = Instantiate(RewardElementShardPrefab.gameObject, RewardsParent.transform);
                        break;
                    case DailyBonusType.ElementShardEarth:
                        goRewardItem = Instantiate(RewardElementShardPrefab.gameObject, RewardsParent.transform);
                        break;
                    default:
                        // Any other DailyBonusType ends the loop with an exception, and items
                        // already cloned for earlier entries stay under RewardsParent.
                        throw new ArgumentOutOfRangeException();
                }

                // Reset after parenting so that the clone sits at the parent's origin at unit
                // scale, whatever transform the prefab was saved with.
                goRewardItem.transform.localPosition = Vector3.zero;
                goRewardItem.transform.localScale = Vector3.one;

                // GetComponentInChildren also checks the clone's root object, so the component may
                // sit on the root or on any child.
                var rewardItem = goRewardItem.GetComponentInChildren<DailyBonusItem>();
                rewardItem.Setup(rewardEntry.Item1, rewardEntry.Item2);
            }
        }
    }
}
