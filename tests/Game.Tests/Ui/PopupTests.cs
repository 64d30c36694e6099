/*
 * Pushes or creates popups and small screens on a bare engine and checks their text, their button
 * callbacks and when they disappear. Clicks act at once, but closing waits for a fade-out, so
 * callbacks and removal are asserted only after the loop runs. Some screens are reached by type
 * name and reflection, and those tests read the console capture for effects printed there, such as
 * loading a scene.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
    /// <summary>
    /// Popups and small screens, pushed through ScreenStack or opened as a scene would.
    /// </summary>
    public class PopupTests : EngineTestBase
    {
        [Fact]
        public void PopupShowsTitleAndContentsAndClosesAfterFadeout()
        {
            var closed = 0;
            // Arguments are contents, button caption, close callback, a null and the title, as the
            // asserts below show.
            ScreenStack.Instance.PopupNoCloseButton("Hello", "Retry", () => closed++, null, "Hi");
            EngineLoop.RunUntilIdle();

            Assert.Equal("Hi", TextOf("TitleTextBox"));
            Assert.Equal("Hello", TextOf("ContentTextBox"));
            Assert.Equal("Retry", TextOf("ButtonCloseText"));

            Assert.True(EngineLoop.Click("ButtonClose"));
            // The second click lands while the first close is under way and adds no second
            // callback; the close callback fires once, and only after the loop finishes the
            // fade-out.
            Assert.True(EngineLoop.Click("ButtonClose"));
            Assert.Equal(0, closed);
            EngineLoop.RunUntilIdle();

            Assert.Equal(1, closed);
            Assert.Null(EngineLoop.Find<Popup>("Screen(Clone)"));
        }

        [Fact]
        public void PopupWithoutTitleHidesTitleBox()
        {
            // Built from the prefab with only Contents set, so no title box can be found at all
            // rather than an empty one.
            PrefabDescriptions.Create<Popup>(new Dictionary<string, string> { { "Contents", "Text only" } });
            EngineLoop.RunUntilIdle();

            Assert.Null(EngineLoop.Find<TMPro.TMP_Text>("TitleTextBox"));
            Assert.Equal("Text only", TextOf("ContentTextBox"));
        }

        [Fact]
        public void ExtraButtonFiresExtraEventInsteadOfClose()
        {
            var closed = 0;
            var extra = 0;
            // Arguments are contents, back caption, extra caption, close callback and extra
            // callback; the extra button closes the popup without calling the close callback.
            ScreenStack.Instance.PopupExtraButton("Exchange?", "Back", "Yes", () => closed++, () => extra++);
            EngineLoop.RunUntilIdle();
            Assert.Equal("Yes", TextOf("TheButtonTextBox"));

            EngineLoop.Click("ExtraButton");
            EngineLoop.RunUntilIdle();

            Assert.Equal(1, extra);
            Assert.Equal(0, closed);
            Assert.Null(EngineLoop.Find<Popup>("Screen(Clone)"));
        }

        [Fact]
        public void AllLevelsFinishedPopupClosesOnOk()
        {
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<AllLevelsFinishedPopup>("Screens/AllLevelsFinishedPopup/Screen"));
            EngineLoop.RunUntilIdle();
            Assert.NotNull(ScreenStack.Instance.GetScreen<AllLevelsFinishedPopup>());

            EngineLoop.Click("ButtonOk");
            EngineLoop.RunUntilIdle();

            Assert.Null(ScreenStack.Instance.GetScreen<AllLevelsFinishedPopup>());
            Assert.Null(EngineLoop.Find<AllLevelsFinishedPopup>("Screen(Clone)"));
        }

        [Fact]
        public void HeroBackgroundInfoPopupShowsBackgroundAndDropArea()
        {
            // Adds an occupation to the factory's map so Setup can find it by name.
            HeroFactory.Instance.OccupationMap["Test Knight"] = new HeroOccupation
            {
                OccupationName = "Test Knight",
                BackgroundInfo = "Raised by wolves.",
                DropArea = "Area 2"
            };
            var popup = PrefabDescriptions.Create<HeroBackgroundInfoPopup>();
            popup.Setup("Test Knight");
            EngineLoop.RunUntilIdle();

            Assert.Equal("Raised by wolves.", TextOf("BackgroundInfo"));
            // The area text wraps DropArea in a fixed sentence.
            Assert.Equal("This hero can be found in Area 2", TextOf("AreaInfo"));

            EngineLoop.Click("ButtonOk");
            EngineLoop.RunUntilIdle();
            Assert.Null(EngineLoop.Find<HeroBackgroundInfoPopup>("HeroBackgroundInfoPopup"));
        }

        [Fact]
        public void FacebookInviteRewardScreenRefreshesInventoryOnceAndCloses()
        {
            var refreshed = 0;
            System.Action onRefreshed = () => refreshed++;
            // The handler is removed in finally, even when an assert fails, so it can't count
            // refreshes raised by other tests.
            Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserInventoryDataRefreshed += onRefreshed;
            try
            {
                PrefabDescriptions.Create<FacebookInviteRewardScreen>();
                EngineLoop.RunUntilIdle();

                var button = EngineLoop.Find<UnityEngine.UI.Button>("ButtonOk");
                button.Click();
                // Two clicks before the loop runs, yet the inventory refreshes only once.
                button.Click();
                EngineLoop.RunUntilIdle();

                Assert.Equal(1, refreshed);
                Assert.Null(EngineLoop.Find<FacebookInviteRewardScreen>("FacebookInviteRewardScreen"));
            }
            finally
            {
                Assets.Scripts.Client.Common.User.ClientUserDataManager.Instance.UserInventoryDataRefreshed -= onRefreshed;
            }
        }

        [Fact]
        public void OnlineModeWonPopupPlaysVictoryAndGoesBackToTitleScene()
        {
            // Looked up by type name and cast to Popup, as the class isn't named directly here.
            var popup = (Popup)PrefabDescriptions.Create(PrefabDescriptions.FindType("OnlineModeWonPopup"));
            EngineLoop.RunUntilIdle();
            Assert.Equal("Congratulations! You won!", TextOf("ContentTextBox"));
            Assert.Contains("Victory1", Output);

            // Removing the popup starts a level transition; 3.5 seconds later it is over and the
            // output shows the title scene was loaded.
            ScreenStack.Instance.RemoveScreen(popup);
            EngineLoop.RunUntilIdle();
            Assert.True(LevelTransition.InTransition);

            EngineLoop.RunFor(3.5f);
            Assert.False(LevelTransition.InTransition);
            Assert.Contains("TitleScene", Output);
        }

        [Fact]
        public void OnlineFightWaitingScreenAnimatesCaptionAndSwitchesOnConnection()
        {
            var screen = (ScreenLogic)PrefabDescriptions.Create(PrefabDescriptions.FindType("OnlineFightWaitingScreen"));
            EngineLoop.RunUntilIdle();
            Assert.Equal("Looking for an opponent ", TextOf("LoadingTextBox"));

            // After 1.1 seconds the caption has gained two dots, so the dots grow with engine
            // time.
            EngineLoop.RunFor(1.1f);
            Assert.Equal("Looking for an opponent ..", TextOf("LoadingTextBox"));

            // Called through reflection because the type is only known by name; one frame later
            // the caption switches to the connected text.
            screen.GetType().GetMethod("SetConnectionConstructed").Invoke(screen, null);
            EngineLoop.RunFrame();
            Assert.StartsWith("Connection Constructed. Loading ", TextOf("LoadingTextBox"));

            ScreenStack.Instance.RemoveScreen(screen, ScreenFade.FadeoutTypes.None);
            // RunUntilIdle returning true shows the loop settles after a removal with no fade-out.
            Assert.True(EngineLoop.RunUntilIdle());
        }
    }
}
