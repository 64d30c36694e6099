/*
 * Drives the campaign end to end through the engine loop. Each test edits SampleUser before
 * StartGame, then reaches a screen either by clicking the main menu's campaign panel or by pushing
 * it straight onto ScreenStack. It advances EngineLoop until idle or for some seconds of game
 * time, then checks the client's UserData, SampleUser and the printed Output. Most checks read
 * both the client and the sample user, so a value changed on only one side fails. The helpers
 * chain in the order the game needs: Open reaches a details screen, RunTransition waits out the
 * scene change, and WinFight or JoinAndWin produce the fight-end screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;
using Xunit;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Game.Tests.Campaign
{
    /// <summary>
    /// The campaign from the main menu's campaign panel through the level details, the fight
    /// join, the fight end and the after-fight follow-ups, against the server stand-in.
    /// </summary>
    public class CampaignTests : ServerTestBase
    {
        /// <summary>
        /// GamePlayContext and VictoryPopup keep these flags in statics that outlive a test. Each
        /// test therefore starts after a lost fight with no campaign change, and with every hero
        /// alive and above half HP, which the star theory below counts as three stars. Tests that
        /// want two stars clear the half-HP flag after this.
        /// </summary>
        public CampaignTests()
        {
            GamePlayContext.WonPreviousFight = false;
            GamePlayContext.CampaignProgressChangedAfterPreviousFight = false;
            VictoryPopup.AllHeroAlive = true;
            VictoryPopup.AllHero50PlusPercentHpLeft = true;
        }

        /// <summary>
        /// The client's copy of the user. Tests set up the sample user before StartGame and read
        /// both copies to see that the server's answer reached the client.
        /// </summary>
        private static UserData Client
        {
            get { return ClientUserDataManager.Instance.UserData; }
        }

        /// <summary>
        /// Runs click on the first CampaignPanel of the main screen, then lets every queued
        /// coroutine finish so the screen's push has run before it is looked up on ScreenStack.
        /// </summary>
        private static T Open<T>(Action<CampaignPanel> click) where T : ScreenLogic
        {
            click(MainScreen.Instance.GetSubPanel<CampaignPanel>(0));
            EngineLoop.RunUntilIdle();
            return ScreenStack.Instance.GetScreen<T>();
        }

        /// <summary>Waits out the level transition (3 s before the level scene).</summary>
        private static void RunTransition()
        {
            // The first idle run starts the transition, 3.1 s covers the 3 s wait with a tenth to
            // spare, and the last idle run lets the work started by the scene load finish.
            EngineLoop.RunUntilIdle();
            EngineLoop.RunFor(3.1f);
            EngineLoop.RunUntilIdle();
        }

        /// <summary>Opens VictoryPopup as the fight's HUD would and runs the fight-end screen to its end.</summary>
        private static CampaignFightEndScreen WinFight()
        {
            // StartCoroutine needs a live behaviour, so the push runs on ScreenStack itself. After
            // the push settles, 10 s of game time pass before CampaignFightEndScreen is looked up.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<VictoryPopup>("Screens/VictoryPopup/Screen"));
            EngineLoop.RunUntilIdle();
            EngineLoop.RunFor(10f);
            return ScreenStack.Instance.GetScreen<CampaignFightEndScreen>();
        }

        /// <summary>Joins a fight through the server as a details screen does, then wins it.</summary>
        private static CampaignFightEndScreen JoinAndWin(CampaignRace race, int levelOrder)
        {
            // The success callback is the details screen's own OnJoinFightSuccess, so the level
            // starts by the same path as a Fight click. Either failure callback fails the test
            // with the message it gets; the heroes sent are the user's first front and back rows.
            OnlineUserDataAdapter.JoinCampaignFight(race, levelOrder, 0, Client.Set1FrontRowHeroes, Client.Set1BackRowHeroes,
                r => CampaignLevelDetailsScreen.OnJoinFightSuccess(r, race, levelOrder), e => Assert.Fail(e), (e, d) => Assert.Fail(e));
            RunTransition();
            return WinFight();
        }

        private static string[] CardNames(GameObject parent)
        {
            // Card names in the order the cards are found under parent, which is the order the
            // monster theory compares.
            return parent.GetComponentsInChildren<CampaignMonsterHeroCard>().Select(c => c.NameText.text).ToArray();
        }

        [Fact]
        public void J4_LevelDetailsShowTheLevelAndFightTakesOneStaminaAndLoadsTheLevel()
        {
            // Two of three stars on level 1-2, the user's current level, so the details show the
            // first two stars lit and the third dark.
            SampleUser.Campaign.StarCountMap[CampaignRace.Area1][2] = 2;
            StartGame();
            var details = Open<CampaignLevelDetailsScreen>(p => p.ButtonCurrentLevel.onClick.Invoke());

            Assert.Equal("Level 1-2", details.Title.text);
            Assert.Equal(new[] { true, true, false }, details.Stars.Select(s => s.gameObject.activeSelf));
            Assert.Equal(new[] { "Wolf", "Goblin", "Skeleton Archer" }, CardNames(details.MonstersParent));
            // Gold, an owned hero card, and the level's fire shards.
            Assert.Equal(3, details.RewardsParent.GetComponentsInChildren<DailyBonusItem>().Length);

            // Fight goes through the server and then the transition; the level's opening dialogue
            // line is printed on the way.
            details.ButtonFight.onClick.Invoke();
            RunTransition();

            Assert.Contains("Yi: The old bridge. Wolves hunt here at dusk.", Output);
            // Stamina is checked on the client and on the sample user, so both must hold the
            // server's answer.
            Assert.Equal(6, Client.CurrentStamina);
            Assert.Equal(6, SampleUser.CurrentStamina);
            Assert.Contains("Scene loaded: Level_1_2", Output);
            Assert.Equal(CampaignRace.Area1, GamePlayContext.CurrentFightRace);
            Assert.Equal(2, GamePlayContext.CurrentFightLevelOrder);
        }

        [Fact]
        public void J4_FightAtZeroStaminaExchangesADiamondForStaminaThenFights()
        {
            // With no stamina, Fight opens NoStaminaPopup instead of joining. Its button named
            // buttonGoToShop then exchanges a diamond for stamina and the fight goes on.
            SampleUser.CurrentStamina = 0;
            StartGame();
            var details = Open<CampaignLevelDetailsScreen>(p => p.ButtonCurrentLevel.onClick.Invoke());

            details.ButtonFight.onClick.Invoke();
            EngineLoop.RunUntilIdle();
            Assert.NotNull(ScreenStack.Instance.GetScreen<NoStaminaPopup>());
            Assert.True(EngineLoop.Click("buttonGoToShop"));
            RunTransition();

            // 1 diamond for 2 stamina, then the fight takes one.
            Assert.Equal(339, Client.InventoryData.Diamond);
            // 340 diamonds less the one exchanged is 339, and 0 + 2 − 1 leaves 1 stamina. 340 is
            // the sample user's count, as the extra-reward theory's unclaimed case shows.
            Assert.Equal(339, SampleUser.InventoryData.Diamond);
            Assert.Equal(1, Client.CurrentStamina);
            Assert.Equal(1, SampleUser.CurrentStamina);
            Assert.Contains("Scene loaded: Level_1_2", Output);
        }

        [Fact]
        public void J5_DailyRiftDetailsScaleTheLootAndOfferTheExchangeAtZeroStamina()
        {
            SampleUser.CurrentStamina = 0;
            // The comment below reads this total as an average level of 14 (56 / 4). (14 / 7)^0.7
            // = 2^0.7 ≈ 1.6245, so 100 gold becomes 162.45, shown as x162.
            SampleUser.DailyCampaign.HeroTotalLevel = 56;
            StartGame();
            var details = Open<DailyCampaignLevelDetailsScreen>(p => p.ButtonDailyRift.onClick.Invoke());

            Assert.Equal("Level 1", details.Title.text);
            Assert.Equal(new[] { "Wolf", "Orc", "Skeleton Archer", "Rift Daemon" }, CardNames(details.MonstersParent));
            // An average hero level of 14 scales the loot by (14/7)^0.7: 100 gold shows as 162.
            Assert.Equal(new[] { "x162", "x2", "x3", "x2" },
                details.RewardsParent.GetComponentsInChildren<DailyBonusItem>().Select(i => i.QuantityText.text));

            // At zero stamina the daily screen asks through a plain Popup, not NoStaminaPopup. Its
            // ExtraButton accepts the exchange, leaving the same 339 diamonds and 1 stamina as the
            // campaign case.
            details.ButtonFight.onClick.Invoke();
            EngineLoop.RunUntilIdle();
            Assert.Contains("exchange 1 diamond for 2 stamina", ScreenStack.Instance.GetScreen<Popup>().ContentTextBox.text);
            Assert.True(EngineLoop.Click("ExtraButton"));
            RunTransition();

            Assert.Equal(339, Client.InventoryData.Diamond);
            Assert.Equal(1, Client.CurrentStamina);
            Assert.Contains("Scene loaded: Level_DailyRift", Output);
        }

        [Fact]
        public void J6_FightEndGrantsAndShowsTheRewardsAndCollectGivesTheExtraReward()
        {
            // With ads removed the extra reward is claimed without a video, so the button reads
            // COLLECT.
            SampleUser.AdRemoved = true;
            StartGame();
            Open<CampaignLevelDetailsScreen>(p => p.ButtonCurrentLevel.onClick.Invoke()).ButtonFight.onClick.Invoke();
            RunTransition();
            // Cleared on the client only, so the count check below holds only if the fight end
            // brings the client's list back into step with the server's.
            Client.UserPendingRewards.Clear();
            // Heroes alive but not all above half HP: two stars, as the star theory's (true,
            // false) case gives.
            VictoryPopup.AllHero50PlusPercentHpLeft = false;

            var end = WinFight();

            // First-time loot of level 1-2: 150 gold and the one hero not yet owned.
            Assert.Equal(12650, Client.InventoryData.Gold);
            // 12500 starting gold plus the 150 of the first-time loot: 12650 on both sides.
            Assert.Equal(12650, SampleUser.InventoryData.Gold);
            Assert.Contains(Client.InventoryHeroes, h => h.OccupationName == "Player Hero Odin");
            // Each reward shown one by one, then the extra reward.
            Assert.Equal(end.FightEndResponse.Rewards.Count + 1, end.GetComponentsInChildren<CampaignFightEndReward>().Length);
            // The stars are recorded on both sides, and because level 2 was won the current level
            // moves to 3.
            Assert.Equal(2, Client.Campaign.StarCountMap[CampaignRace.Area1][2]);
            Assert.Equal(2, SampleUser.Campaign.StarCountMap[CampaignRace.Area1][2]);
            Assert.Equal(3, Client.Campaign.LevelOrder);
            Assert.Equal(SampleUser.UserPendingRewards.Count, Client.UserPendingRewards.Count);
            Assert.True(end.HomeButton.gameObject.activeSelf);
            Assert.Equal("COLLECT", end.WatchAdsButtonText.text);

            // Collect grants the extra reward and 2 s let it arrive: 12650 + 150 = 12800, after
            // which the button hides.
            Assert.True(EngineLoop.Click(end.WatchAdsButton.name));
            EngineLoop.RunFor(2f);
            Assert.Equal(12800, Client.InventoryData.Gold);
            Assert.Equal(12800, SampleUser.InventoryData.Gold);
            Assert.False(end.WatchAdsButton.gameObject.activeSelf);

            // Home leaves the fight for the title scene, again through the 3 s transition.
            Assert.True(EngineLoop.Click(end.HomeButton.name));
            RunTransition();
            Assert.Contains("Scene loaded: TitleScene", Output);
        }

        [Fact]
        public void J3_BackOnTheMainMenuTheAfterBattleDialogueAndTheTutorialFollow()
        {
            // A plain win on the current level, then Home back to the main menu.
            StartGame();
            Open<CampaignLevelDetailsScreen>(p => p.ButtonCurrentLevel.onClick.Invoke()).ButtonFight.onClick.Invoke();
            RunTransition();
            Assert.True(EngineLoop.Click(WinFight().HomeButton.name));
            RunTransition();
            EngineLoop.RunUntilIdle();

            Assert.NotNull(MainScreen.Instance);
            // Output keeps everything printed in order, so comparing indexes checks that the
            // after-battle dialogue comes before the tutorial step.
            var dialogue = Output.IndexOf("Nicole: You are getting stronger, Yi. Train before we go on.", StringComparison.Ordinal);
            Assert.True(dialogue >= 0);
            Assert.True(Output.IndexOf("Tutorial: TutorialHeroLevelUp_GoToInventory", StringComparison.Ordinal) > dialogue);
        }

        [Fact]
        public void J4_WinningLevel1_4MovesTheCampaignTo1_5WhoseDetailsShowItAndFight()
        {
            // Current level 4: winning it must move the campaign to 5, and the details of the new
            // current level must then show 1-5.
            SampleUser.Campaign.LevelOrder = 4;
            StartGame();
            Assert.True(EngineLoop.Click(JoinAndWin(CampaignRace.Area1, 4).HomeButton.name));
            RunTransition();
            Assert.Equal(5, Client.Campaign.LevelOrder);

            var details = Open<CampaignLevelDetailsScreen>(p => p.ButtonCurrentLevel.onClick.Invoke());
            Assert.Equal("Level 1-5", details.Title.text);
            Assert.Equal(new[] { "Goblin" }, CardNames(details.MonstersParent));
            Assert.Equal("Gold", details.RewardsParent.GetComponentInChildren<DailyBonusItem>().NameText.text);
            Assert.False(details.InfoPanel.activeSelf);

            details.ButtonFight.onClick.Invoke();
            RunTransition();
            Assert.Contains("Scene loaded: Level_1_5", Output);
        }

        /// <summary>
        /// A win on the user's current level, then Home: MainScreen picks the follow-up of the level
        /// just won. After the last level of Area4 the campaign panel still opens 4-20.
        /// </summary>
        [Theory]
        [InlineData(CampaignRace.Area1, 4, typeof(RateAppPopup))]
        [InlineData(CampaignRace.Area1, 11, typeof(NewPlayerBundlePurchaseScreen))]
        [InlineData(CampaignRace.Area3, 20, typeof(RateAppPopup))]
        [InlineData(CampaignRace.Area4, 20, typeof(AllLevelsFinishedPopup))]
        public void J3_MainScreenPicksTheFollowUpOfTheLevelJustWon(CampaignRace race, int levelOrder, Type followUp)
        {
            // The won level is always the user's current one, set here on the sample user.
            // CreatedTime is set to now for every case, and only the 1-11 case expects the
            // new-player bundle.
            SampleUser.Campaign.Race = race;
            SampleUser.Campaign.LevelOrder = levelOrder;
            SampleUser.CreatedTime = DateTime.UtcNow;
            StartGame();

            Assert.True(EngineLoop.Click(JoinAndWin(race, levelOrder).HomeButton.name));
            RunTransition();
            EngineLoop.RunUntilIdle();

            // The follow-up is looked for as a component on any live object rather than on
            // ScreenStack, so the check holds however MainScreen shows it.
            Assert.Contains(EngineLoop.AllObjects, o => o.GetComponent(followUp) != null);
            if (race == CampaignRace.Area4)
            {
                Assert.Equal("Level 4-20", Open<CampaignLevelDetailsScreen>(p => p.ButtonCurrentLevel.onClick.Invoke()).Title.text);
            }
        }

        [Theory]
        [InlineData(CampaignRace.Area1, 2, false, "Wolf,Goblin,Skeleton Archer")]
        // Six occupations: the two weakest non-bosses go, the boss stays last.
        [InlineData(CampaignRace.Area1, 3, false, "Slime,Skeleton Archer,Orc,Goblin King")]
        // A daily level keeps the strongest monster of each occupation, front and back rows.
        [InlineData(CampaignRace.RaceDaily, 1, false, "Wolf,Orc,Skeleton Archer,Rift Daemon")]
        [InlineData(CampaignRace.RaceDaily, 1, true, "Wolf,Orc,Skeleton Archer,Rift Daemon")]
        public void MonstersAreOrderedWeakestFirstBossesLastAndTrimmedToFour(CampaignRace race, int levelOrder, bool dailyScreen, string expected)
        {
            // No StartGame: the screen is pushed straight onto ScreenStack, and the init callback
            // sets Race and LevelOrder before the screen runs. The two RaceDaily rows run the same
            // daily level through both screens and expect the same four monsters.
            GameObject parent;
            if (dailyScreen)
            {
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyCampaignLevelDetailsScreen>(
                    "Screens/DailyCampaignLevelDetailsScreen/Screen", s => { s.Race = race; s.LevelOrder = levelOrder; }));
                EngineLoop.RunUntilIdle();
                parent = ScreenStack.Instance.GetScreen<DailyCampaignLevelDetailsScreen>().MonstersParent;
            }
            else
            {
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<CampaignLevelDetailsScreen>(
                    "Screens/CampaignLevelDetailsScreen/Screen", s => { s.Race = race; s.LevelOrder = levelOrder; }));
                EngineLoop.RunUntilIdle();
                parent = ScreenStack.Instance.GetScreen<CampaignLevelDetailsScreen>().MonstersParent;
            }

            Assert.Equal(expected.Split(','), CardNames(parent));
        }

        [Theory]
        [InlineData(false, true, 1)]
        [InlineData(true, false, 2)]
        [InlineData(true, true, 3)]
        public void StarsCountOneForAWinTwoWhenAllSurviveThreeWhenAllKeepHalfTheirHp(bool allAlive, bool allHalfHp, int stars)
        {
            // The (false, true) case still gives one star, so keeping half HP adds nothing once a
            // hero fell.
            Assert.Equal(stars, GetCampaignLevelStarCount(allAlive, allHalfHp));
        }

        /// <summary>
        /// The current level gives its first-time loot and moves the campaign on; a replay gives the
        /// afterwards loot and keeps the best stars; the daily rift updates only the daily campaign.
        /// </summary>
        [Theory]
        [InlineData(CampaignRace.Area1, 2, false, 150, 150, true, 3, 2)]
        [InlineData(CampaignRace.Area1, 1, false, 40, 60, false, 2, 3)]
        [InlineData(CampaignRace.RaceDaily, 1, true, 100, 100, false, 2, 0)]
        public void FightEndAppliesTheServersAnswer(CampaignRace race, int levelOrder, bool daily, int minGold, int maxGold,
            bool progressChanged, int campaignLevelAfter, int starsAfter)
        {
            // Half HP is cleared so each win earns two stars. The sample user starts on 1-2 with
            // 12500 gold.
            StartGame();
            VictoryPopup.AllHero50PlusPercentHpLeft = false;
            JoinAndWin(race, levelOrder);

            // Gold gained is the difference from 12500. It is exactly 150 for the first clear of
            // 1-2, anywhere from 40 to 60 for a replay of 1-1, and 100 for the daily rift.
            Assert.InRange(Client.InventoryData.Gold - 12500, minGold, maxGold);
            Assert.Equal(progressChanged, GamePlayContext.CampaignProgressChangedAfterPreviousFight);
            Assert.Equal(campaignLevelAfter, Client.Campaign.LevelOrder);
            Assert.Equal(daily, Client.DailyCampaign.Finished);
            Assert.Equal(daily, SampleUser.DailyCampaign.Finished);
            // The daily case records no campaign stars, so its last argument goes unchecked. The
            // 1-1 replay keeps 3 stars although this win earns two.
            if (!daily)
            {
                Assert.Equal(starsAfter, SampleUser.Campaign.StarCountMap[race][levelOrder]);
            }
        }

        /// <summary>
        /// Level 2 raises every Original-tier hero a tier; levels 3 and 6 put the joining hero into
        /// the first free back-row slot (slot 0 holds Isabel). Each fight end shows its rewards, then
        /// Home.
        /// </summary>
        [Theory]
        [InlineData(2, null)]
        [InlineData(3, "Player Hero Yi")]
        [InlineData(6, "Player Hero Nicole")]
        public void J6_Event1FightEndAutoEquipsTheHeroes(int levelOrder, string hero)
        {
            // Making the third hero Original gives level 2's tier raise something to act on; the
            // check below expects Common afterwards.
            SampleUser.Campaign.Race = CampaignRace.Event1;
            SampleUser.Campaign.LevelOrder = levelOrder;
            SampleUser.InventoryHeroes[2].Tier = HeroTier.Original;
            StartGame();

            var end = JoinAndWin(CampaignRace.Event1, levelOrder);

            // Each fight end shows one card per reward plus one for the extra reward.
            Assert.Equal(end.FightEndResponse.Rewards.Count + 1, end.GetComponentsInChildren<CampaignFightEndReward>().Length);
            Assert.True(end.HomeButton.gameObject.activeSelf);
            if (hero == null)
            {
                Assert.Equal(HeroTier.Common, Client.InventoryHeroes[2].Tier);
            }
            else
            {
                Assert.Equal(hero, Client.Set1BackRowHeroes[1].OccupationName);
            }
        }

        /// <summary>Shows the fight-end screen of a level 1-1 win that gives these rewards, run to its end.</summary>
        private static CampaignFightEndScreen ShowFightEnd(List<SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase> rewards,
            SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase extraReward = null)
        {
            // Race and level are set to 1-1 in GamePlayContext before the push, as a level 1-1 win
            // would leave them.
            GamePlayContext.CurrentFightRace = CampaignRace.Area1;
            GamePlayContext.CurrentFightLevelOrder = 1;
            // The answer is built here rather than fetched from the server, and a missing extra
            // reward becomes ClientRewardNothing instead of null.
            var response = new Common.Assets.Scripts.Common.HttpMessages.ReportCampaignFightEndMessage.ResponseData
            {
                Rewards = rewards,
                ExtraRewards = extraReward ?? new SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardNothing(),
                CampaignData = Client.Campaign,
            };
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<CampaignFightEndScreen>(
                "Screens/CampaignFightEndScreen/Screen", s => s.FightEndResponse = response));
            EngineLoop.RunUntilIdle();
            // 15 s of game time, more than WinFight's 10, for the screen to reach its end.
            EngineLoop.RunFor(15f);
            return ScreenStack.Instance.GetScreen<CampaignFightEndScreen>();
        }

        [Fact]
        public void FightEndCardsShowTheRewardsNamesAndNoQuantityWhereThereIsNone()
        {
            var end = ShowFightEnd(new List<SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase>
            {
                new SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardGold { Quantity = 10 },
                new SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardElementShard { Element = GemElement.Earth, Quantity = 2 },
                new SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardHeroCard { Quantity = 1, IsNew = true, HeroData = new UserHeroData { OccupationName = "Player Hero Odin", Tier = HeroTier.Original } },
                new PurchasedItemAdRemover(),
            });

            // With four rewards the four-anchor layout holds one card each, in reward order. The
            // ad remover has no quantity, so its text ends in a space.
            var cards = end.RewardsAnchorList4.Select(a => a.GetComponentInChildren<CampaignFightEndReward>());
            Assert.Equal(new[] { "Gold x10", "Earth Shard x2", "Odin x1", "One Ad Remover " }, cards.Select(c => c.NameText.text + " " + c.QuantityText.text));
        }

        [Fact]
        public void MoreThanSixRewardsAreAllGrantedAndTheFirstSixShownInTheSixAnchorLayout()
        {
            var end = ShowFightEnd(Enumerable.Range(1, 7).Select(i => (SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase)
                new SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardGold { Quantity = 10 }).ToList());

            // No StartGame here, so gold counts from zero. Seven 10-gold rewards make 70, all
            // granted although only six anchors exist.
            Assert.Equal(70, Client.InventoryData.Gold);
            Assert.All(end.RewardsAnchorList6, a => Assert.NotNull(a.GetComponentInChildren<CampaignFightEndReward>()));
            Assert.True(end.HomeButton.gameObject.activeSelf);
        }

        [Theory]
        // Claimed: no gold is shown to merge the extra diamonds into, so they stay in their panel.
        [InlineData(true, 345, null)]
        [InlineData(false, 340, "This reward is no longer available.")]
        public void AfterTheAdVideoTheExtraRewardClaimEndsWithHomeUsable(bool serverHasTheFight, int diamonds, string popup)
        {
            StartGame();
            var extra = new SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardDiamond { Quantity = 5 };
            // The server gets an ended fight of this user with the extra reward stored in it, so
            // the claim succeeds: 340 + 5 = 345. Without the record the claim fails, diamonds stay
            // at 340, and the popup shows.
            if (serverHasTheFight)
            {
                var stream = new System.IO.MemoryStream();
                SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase.SerializeReward(new System.IO.BinaryWriter(stream), extra);
                Server.File.CampaignFights.Add(new GameServerStandIn.CampaignFightRecord { UserId = SampleUserId, Ended = true, ExtraReward = stream.ToArray() });
            }
            // The static ad flag is set so an ad counts as ready, and it is cleared in finally so
            // a failed check cannot leave it set for later tests.
            UnityEngine.Advertisements.Advertisement.TestAdReady = true;
            try
            {
                var end = ShowFightEnd(new List<SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardBase>
                    { new SellaRo.Assets.Scripts.Common.ClientRewards.ClientRewardGold { Quantity = 10 } }, extra);

                Assert.True(EngineLoop.Click(end.WatchAdsButton.name));
                EngineLoop.RunFor(2f);
                Assert.Equal(diamonds, Client.InventoryData.Diamond);
                Assert.Equal(popup, ScreenStack.Instance.GetScreen<Popup>()?.ContentTextBox.text);
                // Home must be usable after either outcome of the claim.
                Assert.True(end.HomeButton.interactable);
            }
            finally
            {
                UnityEngine.Advertisements.Advertisement.TestAdReady = false;
            }
        }
    }
}
