using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using Scripts.Client.GamePlay.Hero;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    /// <summary>
    /// One granted reward on the fight-end and purchase-success screens: its name (a hero's display
    /// name, DailyBonusItem's name, or else the reward as it prints itself) and quantity, played in
    /// by RewardAnimator. Merge adds a later reward of the same kind to the shown quantity.
    /// </summary>
    public class CampaignFightEndReward : MonoBehaviour
    {
        public Animator RewardAnimator;
        public TMP_Text NameText;
        public TMP_Text QuantityText;

        private int _quantity;

        public void SetReward(ClientRewardBase reward)
        {
            var heroCard = reward as ClientRewardHeroCard;
            var rewardType = reward.GetRewardType();
            NameText.text = heroCard != null
                ? LanguageManager.Instance.GetTextValue(HeroFactory.Instance.GetHeroOccupation(heroCard.HeroData.OccupationName).ClientDisplayName)
                : rewardType <= ClientRewardBase.RewardType.HeroCard ? DailyBonusItem.GetName(rewardType) : reward.ToString();
            _quantity = 0;
            Merge(reward);
        }

        public void Merge(ClientRewardBase reward)
        {
            var atomReward = reward as IAtomReward;
            _quantity += atomReward != null ? atomReward.TheQuantity : 0;
            QuantityText.text = _quantity > 0 ? "x" + _quantity : string.Empty;
        }

        /// <summary>
        /// The screen's sorting layer, so the reward draws above the screen it sits on. Nothing is
        /// drawn here, so it is not kept.
        /// </summary>
        public void SetSortingLayer(string sortingLayerName, int sortingOrder)
        {
        }
    }
}
