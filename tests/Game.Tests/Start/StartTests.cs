/*
 * Runs the full start with the sample user and checks the main screen's counters and notice icons,
 * the login line the server printed, and the user id handed to the cloud client and the purchaser.
 * The second test sets GAME_USER_ID to an id the server doesn't know and expects a login error
 * popup where MainScreen would be.
 */
using System;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;
using Xunit;

namespace Game.Tests.Start
{
    /// <summary>
    /// The start logs the sample user in and MainScreen shows their gold, diamonds, stamina and notices.
    /// </summary>
    public class StartTests : ServerTestBase
    {
        [Fact]
        public void StartLogsInAndShowsGoldDiamondsStaminaAndNotices()
        {
            var main = StartGame();

            Assert.NotNull(main);
            Assert.Contains("Login user 1001: ok", Server.Lines);
            Assert.Equal(SampleUserId, ClientUserDataManager.Instance.UserData.UserId);
            Assert.Equal("12500", main.GoldCount.text);
            Assert.Equal("340", main.DiamondCount.text);
            // Stamina reads as current over maximum.
            Assert.Equal("7/10", main.StaminaCount.text);
            // Pending rewards wait; Nicole can upgrade an ability and Isabel (level 1, level-2 experience) can level up.
            Assert.True(main.LeaderboardNoticeIcon.activeSelf);
            Assert.True(main.HeroCardNoticeIcon.activeSelf);
            Assert.Equal("2", main.HeroCardNoticeNumber.text);
            // Emptying the hero inventory and calling the refresh handler directly shows the
            // notice count is recomputed from current data and hidden when no hero qualifies.
            ClientUserDataManager.Instance.UserData.InventoryHeroes.Clear();
            main.OnUserHeroDataRefreshed();
            Assert.False(main.HeroCardNoticeNumber.gameObject.activeInHierarchy);
            Assert.True(App42ClientManager.Instance.UserAuthenticated);
            Assert.Equal(SampleUserId, UnityPurchaser.UserId);
            Assert.NotNull(UnityPurchaser.Instance);
        }

        [Fact]
        public void UnknownUserGetsTheLoginErrorInsteadOfMainScreen()
        {
            // Environment variables are process-wide, so finally clears this one even when an
            // assert fails; otherwise later tests would start as this unknown user.
            Environment.SetEnvironmentVariable("GAME_USER_ID", "4242");
            try
            {
                // StartGame gives null when no MainScreen appears.
                Assert.Null(StartGame());
                var popup = ScreenStack.Instance.GetScreen<Popup>();
                Assert.Contains("No user 4242", popup.ContentTextBox.text);
            }
            finally
            {
                Environment.SetEnvironmentVariable("GAME_USER_ID", null);
            }
        }
    }
}
