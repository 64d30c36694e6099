/*
 * Keeps one persistent instance that holds the last game's stats and turns the FpsDisplay on its
 * GameObject on or off.
 */
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common.PlayerStats
{
    public class PlayerStatsManager : MonoBehaviour
    {
        public static PlayerStatsManager Instance;
        public GamePlayStatsData LastGameStats;

        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(gameObject);
            }
            else
            {
                DontDestroyOnLoad(gameObject);
                // Runs before Instance is set: it builds fresh stats and applies
                // InGameDebugPanel's FPS setting.
                Initialize();
                Instance = this;
            }
        }

        private void Initialize()
        {
            LastGameStats = new GamePlayStatsData();
            SetShowFps(InGameDebugPanel.GetIsShowFps());
        }

        public void SetShowFps(bool showFps)
        {
            // Needs an FpsDisplay component on the same GameObject.
            GetComponent<FpsDisplay>().enabled = showFps;
        }
    }
}
