/*
 * Builds one reward panel per LeaderboardRewardTier value when the screen starts, each a copy of
 * RewardPanelPrefab under RewardPanelsParent and set up for its tier. Panels follow the order
 * Enum.GetValues returns, which is ascending by underlying value, and the close button removes the
 * screen.
 */
using System;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using SellaRo.Assets.Scripts.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Lists the leaderboard prizes: one LeaderboardRewardPanel per reward tier, in tier order.
    /// </summary>
    public class LeaderboardRewardsScreen : ScreenLogic
    {
        public GameObject RewardPanelsParent;
        public LeaderboardRewardPanel RewardPanelPrefab;
        public Button ButtonClose;

        private void Start()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));

            foreach (LeaderboardRewards.LeaderboardRewardTier rewardTier in Enum.GetValues(typeof(LeaderboardRewards.LeaderboardRewardTier)))
            {
                var goPanel = Instantiate(RewardPanelPrefab.gameObject, RewardPanelsParent.transform);
                goPanel.GetComponent<LeaderboardRewardPanel>().Setup(rewardTier);
            }
        }
    }
}
