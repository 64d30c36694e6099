/*
 * Checks the main screen's navigation after StartGame: each toggle moves focus to its own
 * sub-panel with exactly one panel and one toggle on, the get-more buttons land on the shop panel
 * with the matching tab chosen, and the settings and materials buttons push their screens.
 * FocusedPanel turns the panels' focus flags into an index so each step can be compared with the
 * toggle index that was used.
 */
using System.Linq;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using Xunit;

namespace Game.Tests.Start
{
    /// <summary>
    /// The navigation toggles move focus between the five sub-panels, the get-more buttons open
    /// the shop on the right tab, and settings and materials open their screens.
    /// </summary>
    public class MainMenuTests : ServerTestBase
    {
        private static int FocusedPanel(MainScreen main)
        {
            // FindIndex gives -1 when no panel is in focus, so a step that leaves none focused
            // fails the equality check instead of throwing.
            return main.SubPanels.FindIndex(p => p.InFocus);
        }

        [Fact]
        public void TogglesAndGetMoreButtonsMoveBetweenSubPanels()
        {
            var main = StartGame();
            Assert.True(main.NavigationButtons[0].isOn);

            // Ends on 0 so the first panel is tried as a target after focus has left it, not only
            // as the starting state.
            foreach (var index in new[] { 1, 2, 3, 4, 0 })
            {
                Assert.True(EngineLoop.Toggle(main.NavigationButtons[index].name));
                EngineLoop.RunUntilIdle();
                Assert.Equal(index, FocusedPanel(main));
                Assert.Equal(1, main.SubPanels.Count(p => p.InFocus));
                Assert.Equal(1, main.NavigationButtons.Count(t => t.isOn));
            }

            // The shop panel sits at index 2, the index FocusedPanel must report after each
            // get-more click below.
            var shop = main.GetSubPanel<OnlineShopPanel>(2);
            Assert.True(EngineLoop.Click("ButtonGetMoreGold"));
            EngineLoop.RunUntilIdle();
            Assert.Equal(2, FocusedPanel(main));
            Assert.True(shop.ResourcesToggle.isOn);

            // Moves focus back to the first panel so the diamond button's jump to the shop is a
            // real change, not a leftover of the gold step.
            EngineLoop.Toggle(main.NavigationButtons[0].name);
            EngineLoop.RunUntilIdle();
            Assert.True(EngineLoop.Click("ButtonGetMoreDiamond"));
            EngineLoop.RunUntilIdle();
            Assert.Equal(2, FocusedPanel(main));
            // The two shop tabs share a group: one on at a time.
            Assert.True(shop.DiamondPackToggle.isOn);
            Assert.False(shop.ResourcesToggle.isOn);
        }

        [Fact]
        public void SettingsAndMaterialsScreensOpen()
        {
            StartGame();

            Assert.True(EngineLoop.Click("ButtonSettings"));
            EngineLoop.RunUntilIdle();
            Assert.NotNull(ScreenStack.Instance.GetScreen<SettingsScreen>());

            Assert.True(EngineLoop.Click("ButtonMaterials"));
            EngineLoop.RunUntilIdle();
            var materials = ScreenStack.Instance.GetScreen<MaterialsScreen>();
            // Expected counts in a fixed order: mythril, then the gold, wood, water, fire and
            // earth shards of the sample user.
            Assert.Equal(new[] { "75", "12", "8", "5", "20", "3" }, new[]
            {
                materials.MythrilCount.text, materials.ShardGoldCount.text, materials.ShardWoodCount.text,
                materials.ShardWaterCount.text, materials.ShardFireCount.text, materials.ShardEarthCount.text
            });
            // Click returns true at once, but the screen is gone only after the loop runs, because
            // closing goes through the stack.
            Assert.True(materials.ButtonClose.Click());
            EngineLoop.RunUntilIdle();
            Assert.Null(ScreenStack.Instance.GetScreen<MaterialsScreen>());
        }
    }
}
