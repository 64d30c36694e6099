/*
 * Shows one batch of pending rewards and claims it from the server. Setup takes the first pending
 * reward in user data and collects up to three rewards with the same source and extra value. It
 * then sets the description from that source and builds one prefab item per reward. Collect sends
 * the batch ids. On a response, it applies any returned rewards, drops the batch from the local
 * list, and pushes a fresh copy of this screen if more remain, so rewards are handled batch by
 * batch. Setup must run before Collect, since _rewards starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class PendingRewardScreen : ScreenLogic
    {
        /// <summary>
        /// For example, with five pending rewards from one leaderboard, this screen shows and
        /// claims three, and the next screen handles the other two.
        /// </summary>
        private const int MaxRewardsDisplayed = 3;
        public TMP_Text RewardDescription;
        public GameObject RewardsAnchor;
        public Button ButtonCollect;

        public GlobalCommon.SourceAndSinks RewardSource;

        private List<UserPendingRewardData> _rewards = new List<UserPendingRewardData>();

        private void Start()
        {
            ButtonCollect.onClick.AddListener(OnButtonCollectClicked);
        }

        /// <summary>
        /// Maps the six leaderboard sources to display names and throws for any other source. Setup
        /// calls it for every source other than CustomBonus and FeedbackBonus.
        /// </summary>
        private string GetLeaderboardName(ClientRewardBase.RewardSource rewardSource)
        {
            switch (rewardSource)
            {
                case ClientRewardBase.RewardSource.LeaderboardDailyWinFight:
                    return "Daily Win Fight";
                case ClientRewardBase.RewardSource.LeaderboardDailyCardsGot:
                    return "Daily Cards Got";
                case ClientRewardBase.RewardSource.LeaderboardDailyTotalComboCount:
                    return "Daily Total Combo Count";
                case ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight:
                    return "72 Hours Win Fight";
                case ClientRewardBase.RewardSource.LeaderboardThreeDaysCardsGot:
                    return "72 Hours Cards Got";
                case ClientRewardBase.RewardSource.LeaderboardThreeDaysTotalComboCount:
                    return "72 Hours Total Combo Count";
                default:
                    throw new ArgumentOutOfRangeException("rewardSource");
            }
        }

        public void Setup()
        {
            // Index 0 throws on an empty list, so the caller must only open this screen while at
            // least one reward is pending.
            var firstReward = ClientUserDataManager.Instance.UserData.UserPendingRewards[0];
            // The filter also matches firstReward, so _rewards holds between one and three
            // entries, in list order.
            _rewards = ClientUserDataManager.Instance.UserData.UserPendingRewards.Where(pr =>
                    pr.RewardSource == firstReward.RewardSource &&
                    pr.RewardSourceExtra == firstReward.RewardSourceExtra).Take(MaxRewardsDisplayed)
                .ToList();

            if (firstReward.RewardSource == ClientRewardBase.RewardSource.CustomBonus)
            {
                RewardDescription.text = firstReward.Description;
            }
            else if (firstReward.RewardSource == ClientRewardBase.RewardSource.FeedbackBonus)
            {
                RewardDescription.text = LanguageManager.Instance.GetTextValue("UI.PendingRewardScreen.FeedbackBonusDescription");
            }
            else
            {
                // RewardSourceExtra is the first format argument and the leaderboard name the
                // second.
                RewardDescription.text = LanguageManager.Instance.SafeFormat("UI.PendingRewardScreen.LeaderboardRewardsDescription", firstReward.RewardSourceExtra, GetLeaderboardName(firstReward.RewardSource));
            }

            for (var i = 0; i < _rewards.Count; i++)
            {
                string prefabName;

                // All five element shard types share one prefab; any other reward type throws and
                // stops the remaining items from being built.
                switch (_rewards[i].RewardType)
                {
                    case ClientRewardBase.RewardType.Gold:
                        prefabName = "ClientRewardGold";
                        break;
                    case ClientRewardBase.RewardType.Diamond:
                        prefabName = "ClientRewardDiamond";
                        break;
                    case ClientRewardBase.RewardType.Mythril:
                        prefabName = "ClientRewardMythril";
                        break;
                    case ClientRewardBase.RewardType.ElementShardGold:
                    case ClientRewardBase.RewardType.ElementShardWood:
                    case ClientRewardBase.RewardType.ElementShardWater:
                    case ClientRewardBase.RewardType.ElementShardFire:
                    case ClientRewardBase.RewardType.ElementShardEarth:
                        prefabName = "ClientRewardElementShard";
                        break;
                    case ClientRewardBase.RewardType.HeroCard:
                        prefabName = "ClientRewardHeroCard";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Each item is placed under RewardsAnchor at a zero offset and then filled from
                // its reward data.
                var rewardItem = ResourceManager.InstantiateRectTransformPrefab("Menu",
                    $"Screens/DailyBonusScreen/{prefabName}", RewardsAnchor, Vector2.zero);

                var item = rewardItem.GetComponent<DailyBonusItem>();
                item.Setup(_rewards[i]);
            }
        }

        private void OnButtonCollectClicked()
        {
            // First() throws if Setup never ran. The check is made before the request, so the
            // callback uses the batch's source.
            var isLeaderboardRewards = IsLeaderboardRewards(_rewards.First());

            var requestData = new ClaimPendingUserRewardMessage.RequestData
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                PendingRewardIds = _rewards.Select(r => r.Id).ToList()
            };

            var message = new ClaimPendingUserRewardMessage(requestData);

            var request = HttpMessageManager.SendHttpMessage(message,
                response =>
                {
                    // When Result is false, no rewards are applied, but the batch is still removed
                    // locally and the screen still closes.
                    if (response.Result)
                    {
                        foreach (var reward in response.Rewards)
                        {
                            reward.Reward(ClientUserDataManager.Instance.UserData, isLeaderboardRewards ? GlobalCommon.SourceAndSinks.ClientLeaderboard : GlobalCommon.SourceAndSinks.Client);
                        }
                    }

                    // The batch holds the same objects as the user's pending list, so Remove finds
                    // them there.
                    foreach (var reward in _rewards)
                    {
                        ClientUserDataManager.Instance.UserData.UserPendingRewards.Remove(reward);
                    }

                    // Raised after both the rewards and the removal, so listeners see the final
                    // inventory.
                    ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();

                    if (ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0)
                    {
                        // The next screen is pushed before this one is removed, and its Setup
                        // picks the new first pending reward.
                        ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<PendingRewardScreen>("Screens/PendingRewardScreen/Screen",
                            pendingRewardsScreen => pendingRewardsScreen.Setup()));
                    }

                    ScreenStack.Instance.RemoveScreen(this);
            },
            (error, errorDetails) =>
            {
                Debug.LogError(errorDetails);
                // Retry calls this method again and sends the same ids, while this screen stays
                // open underneath.
                ScreenStack.Instance.PopupNoCloseButton("Network Error!", "Retry", OnButtonCollectClicked);
            });

            // The loading circle is tied to the request it waits on.
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", request);
        }

        private bool IsLeaderboardRewards(UserPendingRewardData reward)
        {
            // Only the three-day leaderboards count here, so daily leaderboard rewards are
            // credited with the plain Client sink.
            return reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardThreeDaysCardsGot ||
                   reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight ||
                   reward.RewardSource == ClientRewardBase.RewardSource.LeaderboardThreeDaysTotalComboCount;
        }
    }
}
