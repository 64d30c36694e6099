/*
 * Exercises the screen stack without a logged-in user: the order of push callbacks, a screen
 * pushed without joining the stack, the loading circle tied to a pending action, the timed network
 * icon, and the log panel fed by InGameDebugManager. Time only moves through EngineLoop, so every
 * assertion about screens appearing or going sits after RunUntilIdle, RunFor or RunFrame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using Xunit;

namespace Game.Tests.Ui
{
    /// <summary>
    /// The screen framework the jobs rest on: push order, the stack, busy indicators, the log panel.
    /// </summary>
    public class FrameworkTests : EngineTestBase
    {
        [Fact]
        public void PushRunsSetupBeforeStartThenCommandThenFadein()
        {
            var steps = new List<string>();
            Popup pushed = null;
            // After the setup callback come the fade type, three flags passed as true, true,
            // false, and a command callback. The recorded steps show setup runs first, then the
            // command, which already finds the popup on the stack, and AfterFadein last.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<Popup>("Screens/Popup/Screen",
                popup =>
                {
                    pushed = popup;
                    popup.Contents = "Set up";
                    popup.AfterFadein += () => steps.Add("fadein");
                    steps.Add("setup");
                },
                ScreenFade.FadeinTypes.ClassicPopup, true, true, false,
                popup => steps.Add("command " + (ScreenStack.Instance.GetScreen<Popup>() == popup))));
            EngineLoop.RunUntilIdle();

            Assert.Equal(new[] { "setup", "command True", "fadein" }, steps);
            Assert.Equal("Set up", TextOf("ContentTextBox"));
            Assert.Same(pushed, ScreenStack.Instance.GetScreen<Popup>());
        }

        [Fact]
        public void ScreenPushedOutsideTheStackIsNotFoundButCanBeRemoved()
        {
            // With the two flags false the popup is shown but not added to the stack, so GetScreen
            // finds nothing; its own close button still removes it.
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<Popup>("Screens/Popup/Screen", null,
                ScreenFade.FadeinTypes.None, false, false));
            EngineLoop.RunUntilIdle();
            Assert.Null(ScreenStack.Instance.GetScreen<Popup>());

            EngineLoop.Click("ButtonClose");
            EngineLoop.RunUntilIdle();
            Assert.Null(EngineLoop.Find<Popup>("Screen(Clone)"));
        }

        [Fact]
        public void LoadingCircleShowsWhileItsActionRuns()
        {
            // The action waits one second of engine time: at 0.5 s the circle is still shown, at
            // 1.5 s it is gone.
            var action = PendingAction.CreateNew("Wait", () => Wait(1f));
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
            EngineLoop.RunFor(0.5f);
            Assert.NotNull(EngineLoop.Find<LoadingCircle>("LoadingCircle(Clone)"));

            EngineLoop.RunFor(1f);
            Assert.Null(EngineLoop.Find<LoadingCircle>("LoadingCircle(Clone)"));
        }

        [Fact]
        public void NetworkProblemIconGoesAfterAFewSeconds()
        {
            NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
            EngineLoop.RunFor(1f);
            Assert.NotNull(EngineLoop.Find<NetworkProblemIcon>("NetworkProblemIcon(Clone)"));

            // One second already passed, so after ShownSeconds more the icon has been up longer
            // than its display time.
            EngineLoop.RunFor(NetworkProblemIcon.ShownSeconds);
            Assert.Null(EngineLoop.Find<NetworkProblemIcon>("NetworkProblemIcon(Clone)"));
        }

        [Fact]
        public void LogPanelMirrorsTheLogAndClearsIt()
        {
            new GameObject("Debug").AddComponent<InGameDebugManager>();
            PrefabDescriptions.Create(PrefabDescriptions.FindType("LogPanel"));
            EngineLoop.RunUntilIdle();

            // Append reaches the panel's text box without running a frame.
            InGameDebugManager.Instance.Append("first");
            Assert.Contains("first", TextOf("LogTextBox"));

            // Clearing from the panel empties the manager's stored messages too, not just the text
            // box.
            EngineLoop.Click("ButtonClearAllLogs");
            Assert.Equal("", TextOf("LogTextBox"));
            Assert.Equal("", InGameDebugManager.Instance.GetMessages());
        }

        /// <summary>
        /// Coroutine used as the pending action's body; it ends after the given engine seconds.
        /// </summary>
        private static IEnumerator Wait(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }
    }
}
