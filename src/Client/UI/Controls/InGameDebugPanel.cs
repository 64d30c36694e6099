using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// Debug settings kept in PlayerPrefs.
    /// </summary>
    public class InGameDebugPanel : MonoBehaviour
    {
        private const string ShowFpsKey = "InGameDebugShowFps";

        /// <summary>
        /// Whether the FPS display is wanted; off until the key is set to 1.
        /// </summary>
        public static bool GetIsShowFps()
        {
            return PlayerPrefs.GetInt(ShowFpsKey, 0) == 1;
        }
    }
}
