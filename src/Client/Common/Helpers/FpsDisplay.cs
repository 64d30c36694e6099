using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    /// <summary>
    /// Shows the frame rate of the last frame while enabled.
    /// </summary>
    public class FpsDisplay : MonoBehaviour
    {
        private float _fps;

        private void Update()
        {
            _fps = 1f / Time.deltaTime;
        }

        private void OnGUI()
        {
            GUILayout.Label(string.Format("FPS {0:0}", _fps));
        }
    }
}
