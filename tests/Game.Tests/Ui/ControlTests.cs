/*
 * Builds single controls and test scenes from prefab descriptions on an empty engine, with no
 * server, and checks their visible state after the engine loop runs. The portrait tests cover the
 * selection callback and the grey material; the debug-screen tests cover profile rows and the FPS
 * switch writing player preferences; the rest cover a singleton that destroys extra copies and
 * small scenes that act in Start or in OnGUI.
 */
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.Profile;
using SellaRo.Assets.Scripts.Client.Tests;
using SellaRo.Assets.Scripts.Client.UI;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Ui
{
    /// <summary>
    /// Controls, debug switches, stats and the test scenes.
    /// </summary>
    public class ControlTests : EngineTestBase
    {
        [Fact]
        public void PortraitTileReportsNewSelectionOnce()
        {
            var picked = new List<int>();
            var tile = PrefabDescriptions.Create<UserPortraitControl>();
            // Id 7, the sprite name, a flag that is true here and false in the undiscovered test
            // below, a second flag and the callback that receives the id.
            tile.Setup(7, "Odin", true, false, picked.Add);
            EngineLoop.RunUntilIdle();

            Assert.Equal("Odin", tile.Portrait.overrideSprite.name);
            Assert.NotSame(tile.BlackWhiteMaterial, tile.Portrait.material);
            Assert.False(tile.SelectedFrame.gameObject.activeSelf);

            // Two clicks but one callback: clicking a tile that is already selected reports
            // nothing.
            EngineLoop.Click("ClickButton");
            EngineLoop.Click("ClickButton");
            Assert.Equal(new List<int> { 7 }, picked);
            Assert.True(tile.SelectedFrame.gameObject.activeSelf);
        }

        [Fact]
        public void UndiscoveredPortraitIsGreyAndIgnoresClicks()
        {
            var picked = new List<int>();
            var tile = PrefabDescriptions.Create<UserPortraitControl>();
            tile.Setup(3, "Freya", false, false, picked.Add);
            EngineLoop.RunUntilIdle();

            Assert.Same(tile.BlackWhiteMaterial, tile.Portrait.material);
            EngineLoop.Click("ClickButton");
            Assert.Empty(picked);
        }

        [Fact]
        public void ProfilePanelRowToggleSwitchesItsModule()
        {
            new GameObject("Debug").AddComponent<SellaRo.Assets.Scripts.Common.InGameDebugManager>();
            var debugScreen = PrefabDescriptions.Instantiate("Screens/InGameDebugScreen/Screen");
            EngineLoop.RunUntilIdle();

            var rows = debugScreen.GetComponentsInChildren<InGameProfileModulePanel>();
            Assert.Equal("Player 100x damage", rows[0].NameText.text);
            // One row per profile module in module order, so row 0 and module 0 are the same
            // switch.
            Assert.Equal(InGameProfileManager.Instance.ProfileModules.Count, rows.Length);

            var module = InGameProfileManager.Instance.ProfileModules[0];
            Assert.False(module.SwitchedOn);
            rows[0].Toggle.isOn = true;
            Assert.True(module.SwitchedOn);
            // The toggle writes the matching player preference at once, 1 for on; reading with 0
            // as default tells a written value from a missing key.
            Assert.Equal(1, PlayerPrefs.GetInt(SellaRo.Assets.Scripts.Common.PlayerPreferences.StrGamePlayCheat100XDamage, 0));
        }

        [Fact]
        public void PlayerStatsManagerKeepsOneInstanceAndSwitchesFps()
        {
            var first = new GameObject("Stats");
            first.AddComponent<FpsDisplay>();
            var manager = first.AddComponent<PlayerStatsManager>();
            EngineLoop.RunUntilIdle();
            Assert.Same(manager, PlayerStatsManager.Instance);
            Assert.NotNull(manager.LastGameStats);
            // The display stays disabled after start; only the debug screen's switch turns it on
            // below.
            Assert.False(first.GetComponent<FpsDisplay>().enabled);

            // The debug screen's switch shows the preference, writes it and turns the display on and off.
            PrefabDescriptions.Instantiate("Screens/InGameDebugScreen/Screen");
            EngineLoop.RunUntilIdle();
            Assert.False(EngineLoop.Find<Toggle>("ToggleShowFps").isOn);
            // Each Toggle call flips the switch, so the second call turns it back off; a frame
            // runs after each flip because the FPS label only appears in the labels drawn during a
            // frame.
            Assert.True(EngineLoop.Toggle("ToggleShowFps"));
            EngineLoop.RunFrame();
            Assert.Contains(EngineLoop.GuiLabels, l => l.StartsWith("FPS"));
            Assert.True(InGameDebugPanel.GetIsShowFps());
            Assert.True(EngineLoop.Toggle("ToggleShowFps"));
            EngineLoop.RunFrame();
            Assert.DoesNotContain(EngineLoop.GuiLabels, l => l.StartsWith("FPS"));

            // A second object with the same two components is removed whole, not just its manager,
            // and Instance keeps pointing to the first.
            var second = new GameObject("Stats2");
            second.AddComponent<FpsDisplay>();
            second.AddComponent<PlayerStatsManager>();
            EngineLoop.RunUntilIdle();
            Assert.Same(manager, PlayerStatsManager.Instance);
            Assert.DoesNotContain(EngineLoop.AllObjects, o => o.name == "Stats2");
        }

        [Fact]
        public void RemoteSettingsShowDefaultsInOnGui()
        {
            new GameObject("Settings").AddComponent<RemoteSettingsTest>();
            EngineLoop.RunUntilIdle();

            Assert.Contains(EngineLoop.GuiLabels, l => l.StartsWith("AppUrl_GooglePlayStore is http://play.google.com/"));
            Assert.Equal("https://www.sellaro.com/Handlers/", RemoteSettingsTest.ServerUrl);
        }

        [Fact]
        public void LoadingSceneTurnsRingsWithTime()
        {
            // Speeds are given as text property overrides for the prefab, 2 and 3 per second.
            var scene = PrefabDescriptions.Create<LoadingScene>(new Dictionary<string, string>
            {
                { "InnerCircleRotatingSpeed", "2" },
                { "OuterCircleRotatingSpeed", "3" }
            });
            EngineLoop.RunFor(1f);

            var material = scene.RotatingCircle.material;
            // After one second of engine time the shader values are speed times time, 2 × 1 = 2
            // and 3 × 1 = 3, with ±0.1 allowed for frame steps.
            Assert.InRange(material.GetFloat("_Clockwise"), 1.9f, 2.1f);
            Assert.InRange(material.GetFloat("_Anticlockwise"), 2.9f, 3.1f);
        }

        [Fact]
        public void StartOrderLogsValuesSetAfterAddComponent()
        {
            // The expected lines show that values assigned right after AddComponent are already in
            // place when the scene prints them, because Start runs on a later frame.
            new GameObject("Scene").AddComponent<TestStartOrder>();
            EngineLoop.RunUntilIdle();

            Assert.Contains("Property1 = 5", Output);
            Assert.Contains("Property2 = not default", Output);
        }

        [Fact]
        public void TestScenesRun()
        {
            var rect = new GameObject("Rect").AddComponent<TestRectTransform>();
            // Set after AddComponent but before the loop runs; it ends up as the child text's
            // anchored position.
            rect.Position = new Vector2(10, 20);
            new GameObject("Sleep").AddComponent<TestSleepTimeout>();
            var slide = PrefabDescriptions.Create<TestSlideToggle>();
            var unityEvent = PrefabDescriptions.Create<TestUnityEvent>();
            var invoked = 0;
            // The listener is added before the loop runs, so the event raised at start reaches it
            // exactly once.
            unityEvent.OnStart.AddListener(() => invoked++);
            EngineLoop.RunUntilIdle();

            var text = rect.transform.GetComponentsInChildren<Text>().Single();
            Assert.Equal(new Vector2(10, 20), ((RectTransform)text.transform).anchoredPosition);
            Assert.True(slide.Toggle.IsOn);
            Assert.Equal(1, invoked);

            // The sleep scene draws this button in OnGUI; one frame after the click the screen
            // never sleeps.
            Assert.True(EngineLoop.ClickGui("Set timeout to never"));
            EngineLoop.RunFrame();
            Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        }
    }
}
