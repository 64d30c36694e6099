using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.UI.BasicControls;
using com.shephertz.app42.paas.sdk.csharp.user;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Game.Tests
{
    using App42Game = com.shephertz.app42.paas.sdk.csharp.game.Game;

    /// <summary>
    /// Leaderboards (J14) against the App42 stand-in seeded from src/Resources/App42Data.json, whose
    /// sample user User_1001 is 4th on ThreeDaysWinFight, 12th on ThreeDaysCardsGot and absent from
    /// ThreeDaysTotalComboCount.
    /// </summary>
    public class SocialTests
    {
        public SocialTests()
        {
            EngineLoop.Reset();
            ClientUserDataManager.Instance.UserData = new UserData { UserId = 1001, PlayerNickname = "Hero", PortraitId = 2 };
        }

        private static App42ClientManager SignedInClient()
        {
            var client = PrefabDescriptions.Create<App42ClientManager>();
            client.SignIn(1001);
            EngineLoop.RunUntilIdle();
            Assert.True(client.UserAuthenticated);
            return client;
        }

        private static List<LeaderboardScorePanel> Rows(SocialPanel panel)
        {
            return panel.LeaderboardParent.GetComponentsInChildren<LeaderboardScorePanel>().ToList();
        }

        [Fact]
        public void SocialPanelShowsBoardsAndPagesWithWrapAround()
        {
            SignedInClient();
            var panel = PrefabDescriptions.Create<SocialPanel>();
            panel.LeaderboardTypes = new List<LeaderboardType>
            {
                LeaderboardType.ThreeDaysWinFight, LeaderboardType.ThreeDaysCardsGot, LeaderboardType.ThreeDaysTotalComboCount
            };
            EngineLoop.RunUntilIdle();

            // Previous from the first board wraps to the last one, next comes back.
            var boards = new Dictionary<string, List<LeaderboardScorePanel>>();
            for (var i = 0; i < 4; i++)
            {
                if (i == 0) panel.GettingFocus();
                else EngineLoop.Click("ButtonNext");
                EngineLoop.RunUntilIdle();
                boards[panel.LeaderboardName.text] = Rows(panel);
            }

            // The player on the board: the ten top rows, one of them the player's.
            var victory = boards["Victory"];
            Assert.Equal(10, victory.Count);
            Assert.True(victory[3].IsMe);
            Assert.Equal("Hero", victory[3].UserName.text);
            Assert.Equal("42", victory[3].UserScore.text);
            Assert.True(victory[0].Rank1st.gameObject.activeSelf);
            Assert.False(victory[0].Rank.gameObject.activeSelf);
            Assert.Equal("4", victory[3].Rank.text);

            // The player below the top: nine rows and the player's own row with its rank.
            var cards = boards["Collected Cards"];
            Assert.Equal(10, cards.Count);
            Assert.True(cards[9].IsMe);
            Assert.Equal("12", cards[9].Rank.text);
            Assert.Equal("Player", cards[2].UserName.text); // a score with no user profile

            // The player not on the board at all: nine rows only.
            var combo = boards["Total Combo"];
            Assert.Equal(9, combo.Count);
            Assert.DoesNotContain(combo, r => r.IsMe);

            EngineLoop.Click("ButtonPrevious");
            EngineLoop.RunUntilIdle();
            Assert.Equal("Total Combo", panel.LeaderboardName.text);
        }

        [Fact]
        public void BoardIsFetchedAtMostOncePerMinute()
        {
            var client = SignedInClient();
            var games = new List<App42Game>();
            client.GetTopScores(LeaderboardType.ThreeDaysWinFight, 10, games.Add, e => { });
            EngineLoop.RunUntilIdle();
            Assert.Equal("User_1002", games.Single().scoreList[0].GetUserName());

            // Unknown board: the exception callback gets the stand-in's error code.
            var exceptions = new List<System.Exception>();
            client.GetTopScores(LeaderboardType.DailyWinFight, 10, g => { }, exceptions.Add);
            EngineLoop.RunUntilIdle();
            Assert.Equal(3002, ((com.shephertz.app42.paas.sdk.csharp.App42Exception)exceptions.Single()).GetAppErrorCode());

            // A force-quit item never calls back.
            var item = client.GetTopScores(LeaderboardType.ThreeDaysWinFight, 10, games.Add, e => { });
            item.ForceQuit();
            EngineLoop.RunUntilIdle();
            Assert.Single(games);
        }

        [Fact]
        public void NicknamesFallBackToRawTextOrPlayer()
        {
            var row = PrefabDescriptions.Create<LeaderboardScorePanel>();
            var score = new App42Game.Score { userName = "User_1", value = 7.9, rank = "5" };

            row.SetData(score, UserWithFirstName("QW5u"), 5, false);
            Assert.Equal("Ann", row.UserName.text);
            Assert.Equal("7", row.UserScore.text);

            row.SetData(score, UserWithFirstName("Mr. X"), 5, false);
            Assert.Equal("Mr. X", row.UserName.text);

            row.SetData(score, UserWithFirstName(""), 5, false);
            Assert.Equal("Player", row.UserName.text);

            row.SetData(score, null, 5, false);
            Assert.Equal("Player", row.UserName.text);
        }

        private static User UserWithFirstName(string firstName)
        {
            var user = new User { userName = "User_1" };
            user.GetProfile().SetFirstName(firstName);
            user.GetProfile().SetMobile("3");
            return user;
        }

        [Fact]
        public void PendingRewardScreenGroupsUpToThreeOfOneSource()
        {
            var pending = ClientUserDataManager.Instance.UserData.UserPendingRewards;
            pending.Add(Pending(1, ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight, "2", ClientRewardBase.RewardType.Gold));
            pending.Add(Pending(2, ClientRewardBase.RewardSource.FeedbackBonus, "", ClientRewardBase.RewardType.Diamond));
            pending.Add(Pending(3, ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight, "2", ClientRewardBase.RewardType.ElementShardWater));
            pending.Add(Pending(4, ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight, "2", ClientRewardBase.RewardType.ElementShardGold));
            pending.Add(Pending(5, ClientRewardBase.RewardSource.LeaderboardThreeDaysWinFight, "2", ClientRewardBase.RewardType.Diamond));

            var screen = PrefabDescriptions.Create<PendingRewardScreen>();
            screen.Setup();

            // Rewards 1, 3 and 4; every element shard type has its prefab.
            Assert.Equal(3, screen.RewardsAnchor.transform.childCount);
        }

        private static UserPendingRewardData Pending(int id, ClientRewardBase.RewardSource source, string extra, ClientRewardBase.RewardType type)
        {
            return new UserPendingRewardData { Id = id, RewardSource = source, RewardSourceExtra = extra, RewardType = type, RewardQuantity = 10 };
        }

        [Fact]
        public void ScrollViewReportsStartAndFinishOfAMove()
        {
            var view = PrefabDescriptions.Create<HorizontalScatteredScrollView>();
            var moves = new List<string>();
            view.StartMovingToItem += (from, to) => moves.Add("start " + from + ">" + to);
            view.FinishMovingToItem += (from, to) => moves.Add("finish " + from + ">" + to);
            view.StartUpIndex = 1;
            EngineLoop.RunUntilIdle();
            view.MoveToItem(3);
            view.MoveToItem(4); // ignored while moving
            EngineLoop.RunUntilIdle();

            Assert.Equal(new[] { "start 0>1", "finish 0>1", "start 1>3", "finish 1>3" }, moves);
        }

        [Fact]
        public void RewardsScreenHasAPanelPerTier()
        {
            var screen = PrefabDescriptions.Create<LeaderboardRewardsScreen>();
            EngineLoop.RunUntilIdle();
            var panels = screen.RewardPanelsParent.GetComponentsInChildren<LeaderboardRewardPanel>();
            Assert.Equal(6, panels.Length);
            Assert.Equal("Rank 4-10", panels[3].RankText.text);
        }
    }
}
