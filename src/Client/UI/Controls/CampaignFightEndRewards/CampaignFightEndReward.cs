using SellaRo.Assets.Scripts.Common.ClientRewards;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards
{
    /// <summary>
    /// One granted reward on the fight-end and purchase-success screens: its kind and quantity,
    /// played in by RewardAnimator. Merge adds a later reward of the same kind to the shown
    /// quantity.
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
            NameText.text = heroCard != null ? heroCard.HeroData.OccupationName : reward.GetRewardType().ToString();
            _quantity = 0;
            Merge(reward);
        }

        public void Merge(ClientRewardBase reward)
        {
            var atomReward = reward as IAtomReward;
            _quantity += atomReward != null ? atomReward.TheQuantity : 0;
            QuantityText.text = "x" + _quantity;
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
