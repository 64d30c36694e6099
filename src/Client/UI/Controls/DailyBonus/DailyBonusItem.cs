/*
 * Works out the name and count that a reward card shows. Setup takes either a DailyBonusType with
 * a quantity, or a pending reward whose ClientRewardBase.RewardType is first mapped to a
 * DailyBonusType. The public static GetName uses the same mapping, so controls such as
 * CampaignFightEndReward show the same names as the cards. Gold, Diamond and the hero card use
 * fixed English texts. Mythril and the shards are read from LanguageManager.
 */
using System;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common;
using SmartLocalization;
using TMPro;
using UnityEngine;
using static SellaRo.Assets.Scripts.Common.DailyBonus;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    /// <summary>
    /// A reward card: what the reward is and how many.
    /// </summary>
    public class DailyBonusItem : MonoBehaviour
    {
        /// <summary>
        /// These are public so that subclasses such as DailyBonusItemHeroCard can write their own
        /// texts into the same fields.
        /// </summary>
        public TMP_Text NameText;
        public TMP_Text QuantityText;

        /// <summary>
        /// A quantity of 5 shows "x5". Any quantity below 1 clears the count text.
        /// </summary>
        public void Setup(DailyBonusType bonusType, int quantity)
        {
            NameText.text = GetName(bonusType);
            // The campaign details screen passes 0 to show the reward kind without a count.
            QuantityText.text = quantity > 0 ? "x" + quantity : string.Empty;
        }

        public void Setup(UserPendingRewardData reward)
        {
            // A pending reward shows the same card as its mapped bonus type. A RewardType outside
            // the nine mapped ones throws in GetBonusType.
            Setup(GetBonusType(reward.RewardType), reward.RewardQuantity);
        }

        /// <summary>
        /// The name a reward card shows for a reward type from Gold to HeroCard.
        /// </summary>
        public static string GetName(ClientRewardBase.RewardType rewardType)
        {
            return GetName(GetBonusType(rewardType));
        }

        /// <summary>
        /// Maps Gold through HeroCard one to one, with HeroCard becoming RandomHeroCard. Any other
        /// reward type throws ArgumentOutOfRangeException, which is why callers such as
        /// CampaignFightEndReward only pass types up to HeroCard.
        /// </summary>
        private static DailyBonusType GetBonusType(ClientRewardBase.RewardType rewardType)
        {
            switch (rewardType)
            {
                case ClientRewardBase.RewardType.Gold:
                    return DailyBonusType.Gold;
                case ClientRewardBase.RewardType.Diamond:
                    return DailyBonusType.Diamond;
                case ClientRewardBase.RewardType.Mythril:
                    return DailyBonusType.Mythril;
                case ClientRewardBase.RewardType.ElementShardGold:
                    return DailyBonusType.ElementShardGold;
                case ClientRewardBase.RewardType.ElementShardWood:
                    return DailyBonusType.ElementShardWood;
                case ClientRewardBase.RewardType.ElementShardWater:
                    return DailyBonusType.ElementShardWater;
                case ClientRewardBase.RewardType.ElementShardFire:
                    return DailyBonusType.ElementShardFire;
                case ClientRewardBase.RewardType.ElementShardEarth:
                    return DailyBonusType.ElementShardEarth;
                case ClientRewardBase.RewardType.HeroCard:
                    return DailyBonusType.RandomHeroCard;
                default:
                    throw new ArgumentOutOfRangeException("rewardType", rewardType, null);
            }
        }

        /// <summary>
        /// The default branch covers ElementShardEarth and also any value not listed above, so an
        /// unlisted bonus type is named as an earth shard instead of throwing.
        /// </summary>
        private static string GetName(DailyBonusType bonusType)
        {
            switch (bonusType)
            {
                case DailyBonusType.Gold:
                    return "Gold";
                case DailyBonusType.Diamond:
                    return "Diamond";
                case DailyBonusType.RandomHeroCard:
                    return "Hero Card";
                case DailyBonusType.Mythril:
                    return LanguageManager.Instance.GetTextValue("UI.Common.Mythril");
                case DailyBonusType.ElementShardGold:
                    return LanguageManager.Instance.GetTextValue("UI.Common.MetalShard");
                case DailyBonusType.ElementShardWood:
                    return LanguageManager.Instance.GetTextValue("UI.Common.WoodShard");
                case DailyBonusType.ElementShardWater:
                    return LanguageManager.Instance.GetTextValue("UI.Common.WaterShard");
                case DailyBonusType.ElementShardFire:
                    return LanguageManager.Instance.GetTextValue("UI.Common.FireShard");
                default:
                    return LanguageManager.Instance.GetTextValue("UI.Common.EarthShard");
            }
        }
    }
}
