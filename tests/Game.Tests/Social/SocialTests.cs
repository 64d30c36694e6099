using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.user;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Client.UI.Controls.Leaderboard;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Game.Tests.Social
{
    using App42Game = com.shephertz.app42.paas.sdk.csharp.game.Game;

    /// <summary>
    /// Leaderboards and pending rewards from the start, against the App42 stand-in seeded from
    /// Resources/App42Data.json (User_1001 is 4th on Victory, 12th on Collected Cards, absent from Total
    /// Combo) and the sample user's three pending-reward groups.
    /// </summary>
    public class SocialTests : ServerTestBase
    {
        /// <summary>
        /// The seed file in the test output folder; tests that change the App42 data reload it from
        /// here.
        /// </summary>
        private static readonly string App42Seed = Path.Combine(AppContext.BaseDirectory, "Resources", "App42Data.json");

        public SocialTests()
        {
            // SocialPanel keeps its board index, caches and fetch times in statics, as in the game.
            StaticOf("_currentLeaderboardIndex").SetValue(null, 0);
            // Each named static is cast to IDictionary and emptied; a name that matches no field
            // makes StaticOf return null, and the constructor throws.
            foreach (var cache in new[] { "TopScores", "Users", "MyScore", "LastFetchLeaderboardDataTimes" })
            {
                ((IDictionary)StaticOf(cache).GetValue(null)).Clear();
            }
            App42Data.Load(App42Seed);
        }

        /// <summary>
        /// Looks up a private static field of SocialPanel by name, returning null when none
        /// matches.
        /// </summary>
        private static FieldInfo StaticOf(string name)
        {
            return typeof(SocialPanel).GetField(name, BindingFlags.Static | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Starts the game, switches to the social tab and returns the sub-panel at index 3 as the
        /// social panel.
        /// </summary>
        private static SocialPanel OpenSocial()
        {
            var main = StartGame();
            EngineLoop.Toggle("ToggleSocial");
            EngineLoop.RunUntilIdle();
            return main.GetSubPanel<SocialPanel>(3);
        }

        private static LeaderboardScorePanel[] Rows(SocialPanel panel)
        {
            return panel.LeaderboardParent.GetComponentsInChildren<LeaderboardScorePanel>();
        }

        /// <summary>
        /// Clicks a named button, failing the test if nothing was clicked, then lets every
        /// follow-up finish.
        /// </summary>
        private static void Click(string button)
        {
            Assert.True(EngineLoop.Click(button));
            EngineLoop.RunUntilIdle();
        }

        [Fact]
        public void J14_TopRowsOwnRowPagingAndRewardTiers()
        {
            // The Victory board opens first; its top row shows the first-place badge in place of
            // the numeric rank.
            var panel = OpenSocial();
            var rows = Rows(panel);
            Assert.Equal("Victory", panel.LeaderboardName.text);
            Assert.True(rows[0].Rank1st.gameObject.activeSelf);
            Assert.False(rows[0].Rank.gameObject.activeSelf);
            Assert.Equal(new[] { "Astrid", "58" }, new[] { rows[0].UserName.text, rows[0].UserScore.text });
            // The player's own row sits at its rank position, index 3 for 4th, inside the top
            // rows.
            Assert.True(rows[3].IsMe);
            Assert.Equal(new[] { "4", "Sample Player" }, new[] { rows[3].Rank.text, rows[3].UserName.text });
            Assert.Equal("Yi", rows[3].Portrait.overrideSprite.name);
            // The sample user's pending rewards open their own screen along with the panel.
            Assert.NotNull(EngineLoop.Find<PendingRewardScreen>("Screen(Clone)"));

            // Next and Previous step through the boards and come back to Victory.
            Click("ButtonNext");
            Assert.Equal("Collected Cards", panel.LeaderboardName.text);
            Assert.Equal("Chen Wei", Rows(panel)[0].UserName.text);
            Click("ButtonPrevious");
            Assert.Equal("Victory", panel.LeaderboardName.text);

            Click("ButtonRewards");
            var tiers = EngineLoop.Find<LeaderboardRewardsScreen>("Screen(Clone)").RewardPanelsParent
                .GetComponentsInChildren<LeaderboardRewardPanel>();
            // There are six reward tiers; the fourth covers ranks 4 to 10 and pays 2000 of its
            // item.
            Assert.Equal(6, tiers.Length);
            Assert.Equal("Rank 4-10", tiers[3].RankText.text);
            Assert.Equal("x2000", tiers[3].RewardsParent.GetComponentInChildren<DailyBonusItem>().QuantityText.text);
        }

        [Fact]
        public void J7_CollectClaimsGrantsAndOpensTheNextGroup()
        {
            OpenSocial();
            // The first pending group shown is the Daily Win Fight one, described with its rank.
            Assert.Equal("Your rewards from the Daily Win Fight leaderboard (Rank 2).", TextOf("RewardDescription"));

            // Network error: Retry sends the same claim again.
            HttpMessageManager.ServerUrl = "http://127.0.0.1:1/";
            Click("ButtonCollect");
            Assert.Equal("Network Error!", EngineLoop.Find<Popup>("Screen(Clone)").Contents);
            HttpMessageManager.ServerUrl = Server.Url;
            Click("ButtonClose");

            // The resent claim is granted on both the client's display and the server's user, and
            // the next group takes its place.
            Assert.Equal("360", TextOf("DiamondCount"));
            Assert.Equal(360, SampleUser.InventoryData.Diamond);
            Assert.Equal("Thank you for your feedback! Here is a little gift.", TextOf("RewardDescription"));
            Click("ButtonCollect");
            Assert.Equal("Sorry for the server trouble yesterday.", TextOf("RewardDescription"));
            Click("ButtonCollect");

            // The last two groups add 30 more diamonds, from 360 to 390. Once every group is
            // claimed, the screen closes and the server's pending list is empty.
            Assert.Equal("390", TextOf("DiamondCount"));
            Assert.Null(EngineLoop.Find<PendingRewardScreen>("Screen(Clone)"));
            Assert.Empty(SampleUser.UserPendingRewards);
            Assert.Equal(14000, ClientUserDataManager.Instance.UserData.InventoryData.Gold);
        }

        [Fact]
        public void TenRowsWhenThePlayerIsOnTheBoardElseNineAndTheOwnRowWhenRanked()
        {
            var panel = OpenSocial();
            // On Victory the player is 4th, inside the top rows, so ten rows show and exactly one
            // of them is the player's.
            Assert.Equal(10, Rows(panel).Length);
            Assert.Single(Rows(panel), r => r.IsMe);

            Click("ButtonNext"); // 12th: nine rows and the player's own row
            var rows = Rows(panel);
            Assert.Equal(10, rows.Length);
            Assert.True(rows[9].IsMe);
            Assert.Equal(new[] { "12", "19" }, new[] { rows[9].Rank.text, rows[9].UserScore.text });

            Click("ButtonNext"); // no score: nine rows
            Assert.Equal(9, Rows(panel).Length);
            Assert.DoesNotContain(Rows(panel), r => r.IsMe);
        }

        [Fact]
        public void PagingWrapsAroundBothWays()
        {
            var panel = OpenSocial();
            // Previous from the first board wraps to the last, Total Combo, and Next from there
            // wraps back.
            Click("ButtonPrevious");
            Assert.Equal("Total Combo", panel.LeaderboardName.text);
            Click("ButtonNext");
            Assert.Equal("Victory", panel.LeaderboardName.text);
        }

        [Fact]
        public void ABoardIsFetchedAtMostOncePerMinute()
        {
            var panel = OpenSocial();
            var changed = Path.GetTempFileName();
            // A temporary copy of the seed raises User_1012's score from 7 to 99, which puts that
            // user on top whenever the board is next fetched.
            File.WriteAllText(changed, File.ReadAllText(App42Seed).Replace("\"User_1012\", \"score\": 7", "\"User_1012\", \"score\": 99"));
            App42Data.Load(changed);
            File.Delete(changed);

            // Within the minute the board is rebuilt from the cache.
            EngineLoop.Toggle("ToggleCampaign");
            EngineLoop.Toggle("ToggleSocial");
            EngineLoop.RunUntilIdle();
            Assert.Equal("Astrid", Rows(panel)[0].UserName.text);

            // Setting the Victory board's last fetch time one minute back lets the next visit
            // fetch it again and show the changed top row.
            var fetchTimes = (IDictionary)StaticOf("LastFetchLeaderboardDataTimes").GetValue(null);
            fetchTimes[LeaderboardType.ThreeDaysWinFight] = DateTime.Now.AddMinutes(-1);
            EngineLoop.Toggle("ToggleCampaign");
            EngineLoop.Toggle("ToggleSocial");
            EngineLoop.RunUntilIdle();
            Assert.Equal("Igor", Rows(panel)[0].UserName.text);
            App42Data.Load(App42Seed);
        }

        [Fact]
        public void CountdownShowsTheTimeToTheNextThreeDayPayoutAtMidnight()
        {
            OpenSocial();
            // A little over a second of engine time lets the countdown text be written.
            EngineLoop.RunFor(1.1f);
            // The text after "Payout in " is split into hours, minutes and seconds and added to
            // the current time to give the payout moment.
            var parts = TextOf("LeaderboardCountDownText").Replace("Payout in ", "").Split(':').Select(int.Parse).ToArray();
            var payout = DateTime.UtcNow + new TimeSpan(parts[0], parts[1], parts[2]);

            // The expected payout is the first three-day step from the leaderboard start time that
            // lies after now; five seconds either way covers the time the test itself takes.
            var expected = App42Common.ThreeDaysLeaderboardStartTime;
            while (expected < DateTime.UtcNow) expected = expected.AddDays(3);
            Assert.InRange((payout - expected).TotalSeconds, -5, 5);
        }

        [Fact]
        public void NicknamesFallBackToRawTextOrPlayer()
        {
            var row = PrefabDescriptions.Create<LeaderboardScorePanel>();
            // A score of 7.9 is expected to show as 7, so the value is cut rather than rounded.
            var score = new App42Game.Score { userName = "User_1", value = 7.9, rank = "5" };
            // Each pair is a stored first name and the text the row should show; an empty first
            // name or no user at all shows "Player".
            foreach (var (firstName, shown) in new[] { ("QW5u", "Ann"), ("Mr. X", "Mr. X"), ("", "Player"), (null, "Player") })
            {
                User user = null;
                if (firstName != null)
                {
                    user = new User { userName = "User_1" };
                    user.GetProfile().SetFirstName(firstName);
                }
                // The same row is reused for every case, so SetData has to replace the name each
                // time.
                row.SetData(score, user, 5, false);
                Assert.Equal(shown, row.UserName.text);
            }
            Assert.Equal("7", row.UserScore.text);
        }

        [Fact]
        public void PendingRewardsAreGroupedUpToThreeOfTheFirstSource()
        {
            // Four of the five rewards share the first source. The feedback reward between them is
            // skipped, and only the first three of that source are shown.
            const ClientRewardBase.RewardSource cards = ClientRewardBase.RewardSource.LeaderboardThreeDaysCardsGot;
            var pending = ClientUserDataManager.Instance.UserData.UserPendingRewards;
            pending.Add(Pending(1, cards, ClientRewardBase.RewardType.Gold));
            pending.Add(Pending(2, ClientRewardBase.RewardSource.FeedbackBonus, ClientRewardBase.RewardType.Diamond));
            pending.Add(Pending(3, cards, ClientRewardBase.RewardType.ElementShardWater));
            pending.Add(Pending(4, cards, ClientRewardBase.RewardType.ElementShardGold));
            pending.Add(Pending(5, cards, ClientRewardBase.RewardType.Diamond));

            var screen = PrefabDescriptions.Create<PendingRewardScreen>();
            screen.Setup();
            Assert.Equal(new[] { "Gold", "Water Shard", "Metal Shard" },
                screen.RewardsAnchor.GetComponentsInChildren<DailyBonusItem>().Select(i => i.NameText.text));
            // The description names the group's source and repeats its extra text.
            Assert.Equal("Your rewards from the 72 Hours Cards Got leaderboard (Rank 2).", screen.RewardDescription.text);
        }

        /// <summary>
        /// Builds a pending reward of 10 whose extra text "Rank 2" appears in the description.
        /// </summary>
        private static UserPendingRewardData Pending(int id, ClientRewardBase.RewardSource source, ClientRewardBase.RewardType type)
        {
            return new UserPendingRewardData { Id = id, RewardSource = source, RewardSourceExtra = "Rank 2", RewardType = type, RewardQuantity = 10 };
        }
    }
}
