/*
 * During Awake, on devices IPhoneXUtility reports as iPhone X, sets the required CanvasScaler's
 * match value to 0, so the canvas scales by screen width alone.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.Common;
using UnityEngine.Networking;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.Common;

namespace SellaRo.Assets.Scripts.Client.UI
{
    [RequireComponent(typeof(CanvasScaler))]
    class FixCanvasSizeOnIPhoneX : MonoBehaviour
    {
        void Awake()
        {
            var canvasScaler = GetComponent<CanvasScaler>();
            if (canvasScaler != null && IPhoneXUtility.IsIPhoneX())
            {
                canvasScaler.matchWidthOrHeight = 0;
            }
        }
    }
}
