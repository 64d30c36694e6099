/*
 * Drives the feedback screen and the rate-app popup through the real screen stack and checks what
 * the server printed, the captured console output and the saved users file. Each test opens its
 * screen with Push, which starts the stack's push coroutine and runs the engine until idle so the
 * returned screen is fully set up. The feedback test depends on step order: the draft one screen
 * instance leaves behind must be seen by the next instance, so its steps can't be reordered
 * without changing what they prove.
 */
using System.IO;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using Xunit;

namespace Game.Tests.Start
{
    /// <summary>
    /// The feedback screen and rating the app, against the server stand-in.
    /// </summary>
    public class FeedbackAndRatingTests : ServerTestBase
    {
        public FeedbackAndRatingTests()
        {
            // Sets the user id before any screen opens, so the feedback line carries this user's
            // id even though the feedback test never calls StartGame.
            ClientUserDataManager.Instance.UserData.UserId = SampleUserId;
        }

        private static T Push<T>(string path) where T : ScreenLogic
        {
            // Pushing is a coroutine, so nothing exists until the engine loop runs it; GetScreen
            // then finds the screen on the stack, or null if it isn't there.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<T>(path));
            EngineLoop.RunUntilIdle();
            return ScreenStack.Instance.GetScreen<T>();
        }

        private static FeedbackScreen OpenFeedback()
        {
            return Push<FeedbackScreen>("Screens/FeedbackScreen/Screen");
        }

        [Fact]
        public void FeedbackSubmitsThanksKeepsDraftClearsAndShowsErrors()
        {
            // Clear, then close: the next screen starts empty.
            var screen = OpenFeedback();
            screen.ButtonClearAllText.Click();
            screen.ButtonClose.Click();
            EngineLoop.RunUntilIdle();

            // Close keeps the draft.
            screen = OpenFeedback();
            Assert.Equal("", screen.TextInput.text);
            Assert.True(EngineLoop.Type(screen.TextInput.name, "More heroes please"));
            screen.ButtonClose.Click();
            EngineLoop.RunUntilIdle();
            // Close takes the screen off the stack, so the text seen at the next open can only
            // come from a kept draft, not from the same instance.
            Assert.Null(ScreenStack.Instance.GetScreen<FeedbackScreen>());
            screen = OpenFeedback();
            Assert.Equal("More heroes please", screen.TextInput.text);

            // Submit: the server prints the text, the thanks popup closes the screen.
            screen.ButtonSubmit.Click();
            EngineLoop.RunUntilIdle();
            Assert.Contains("Feedback from user 1001: More heroes please", Server.Lines);
            var thanks = ScreenStack.Instance.GetScreen<Popup>();
            Assert.Contains("Thank you", thanks.ContentTextBox.text);
            thanks.ButtonClose.Click();
            EngineLoop.RunUntilIdle();
            Assert.Null(ScreenStack.Instance.GetScreen<FeedbackScreen>());

            // The sent text is no longer a draft. With the server stopped the error shows and the
            // screen keeps its text.
            Server.Stop();
            screen = OpenFeedback();
            Assert.Equal("", screen.TextInput.text);
            Assert.True(EngineLoop.Type(screen.TextInput.name, "More heroes please"));
            screen.ButtonSubmit.Click();
            EngineLoop.RunUntilIdle();
            // The error popup is recognised only as non-empty text without the thank-you wording,
            // so the check doesn't depend on the exact error message.
            Assert.False(string.IsNullOrEmpty(ScreenStack.Instance.GetScreen<Popup>().ContentTextBox.text));
            Assert.DoesNotContain("Thank you", ScreenStack.Instance.GetScreen<Popup>().ContentTextBox.text);
            Assert.NotNull(ScreenStack.Instance.GetScreen<FeedbackScreen>());
            Assert.Equal("More heroes please", screen.TextInput.text);

            // Clear takes effect at once, without running the engine loop, and also works on a
            // screen whose submit failed.
            screen.ButtonClearAllText.Click();
            Assert.Equal("", screen.TextInput.text);
        }

        [Fact]
        public void RatingTellsTheServerOpensTheStoreAndMarksTheUser()
        {
            // StartGame runs first so the sample user is logged in; the click must then update the
            // server's record, the client's copy and the users file.
            StartGame();
            var popup = Push<RateAppPopup>("Screens/RateAppPopup/Screen");
            Assert.False(SampleUser.RatedUs);

            popup.ButtonRateApp.Click();
            EngineLoop.RunUntilIdle();

            // The opened link is checked through the captured console output, where the engine
            // reports each URL it opens.
            Assert.Contains("OpenURL: http://play.google.com/store/apps/details?id=net.velderen.heroesofelements", Output);
            Assert.Null(ScreenStack.Instance.GetScreen<RateAppPopup>());
            Assert.True(SampleUser.RatedUs);
            Assert.True(ClientUserDataManager.Instance.UserData.RatedUs);
            // Reads the saved file text rather than the in-memory user, so the mark must have been
            // written to disk.
            Assert.Contains("\"RatedUs\": true", File.ReadAllText(UsersFile));
        }
    }
}
