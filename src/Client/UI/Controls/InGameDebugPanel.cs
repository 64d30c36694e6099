using SellaRo.Assets.Scripts.Common.PlayerStats;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// Debug settings kept in PlayerPrefs, with the debug screen's switch for the FPS display.
    /// </summary>
    public class InGameDebugPanel : MonoBehaviour
    {
        private const string ShowFpsKey = "InGameDebugShowFps";

        public Toggle ToggleShowFps;

        /// <summary>
        /// Whether the FPS display is wanted; off until the key is set to 1.
        /// </summary>
        public static bool GetIsShowFps()
        {
            return PlayerPrefs.GetInt(ShowFpsKey, 0) == 1;
        }

        private void Start()
        {
            ToggleShowFps.isOn = GetIsShowFps();
            ToggleShowFps.onValueChanged.AddListener(OnShowFpsChanged);
        }

        private void OnShowFpsChanged(bool showFps)
        {
            PlayerPrefs.SetInt(ShowFpsKey, showFps ? 1 : 0);
            PlayerStatsManager.Instance.SetShowFps(showFps);
        }
    }
}
