using System.Linq;
using SellaRo.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using Xunit;

namespace Game.Tests.Start
{
    /// <summary>
    /// The debug log of the started game.
    /// </summary>
    public class DebugLogTests : ServerTestBase
    {
        private const string EntryButton = "Open Debug Screen";

        [Fact]
        public void DebugLogCollectsClearsHidesOpensAndReportsErrors()
        {
            StartGame();
            var manager = InGameDebugManager.Instance;

            // A second copy destroys itself.
            new GameObject("Another").AddComponent<InGameDebugManager>();
            EngineLoop.RunFrame();
            Assert.Same(manager, InGameDebugManager.Instance);
            Assert.Single(EngineLoop.AllObjects.Where(o => o.GetComponent<InGameDebugManager>() != null));

            Debug.Log("hello log");
            Assert.Contains("hello log", manager.GetMessages());
            manager.ClearAll();
            Assert.Equal("", manager.GetMessages());

            // Errors reach the server with the user's id, three a minute.
            for (var i = 0; i < 4; i++)
            {
                Debug.LogError("boom" + i);
            }
            EngineLoop.RunUntilIdle();
            Assert.Contains(Server.Lines, l => l.Contains("user 1001 reports Error: boom2"));
            Assert.DoesNotContain(Server.Lines, l => l.Contains("boom3"));
            EngineLoop.RunFor(61);
            Debug.LogError("boom4");
            EngineLoop.RunUntilIdle();
            Assert.Contains(Server.Lines, l => l.Contains("boom4"));

            // Ctrl+D hides the entry button and shows it again.
            EngineLoop.RunFrame();
            Assert.Contains(EntryButton, EngineLoop.GuiButtons);
            EngineLoop.PressKeys(KeyCode.LeftControl, KeyCode.D);
            EngineLoop.RunFrames(2);
            Assert.DoesNotContain(EntryButton, EngineLoop.GuiButtons);
            EngineLoop.PressKeys(KeyCode.LeftControl, KeyCode.D);
            EngineLoop.RunFrames(2);
            Assert.Contains(EntryButton, EngineLoop.GuiButtons);

            // The entry button opens the debug screen and goes away while it is open.
            Assert.True(EngineLoop.ClickGui(EntryButton));
            EngineLoop.RunUntilIdle();
            // InGameDebugScreen is internal to the game.
            Assert.Contains(EngineLoop.AllObjects, o => o.activeInHierarchy && o.GetComponent<ScreenLogic>() != null
                && o.GetComponent<ScreenLogic>().GetType().Name == "InGameDebugScreen");
            Assert.True(manager.DebugScreenOpened);
            Assert.DoesNotContain(EntryButton, EngineLoop.GuiButtons);
        }
    }
}
