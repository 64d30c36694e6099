/*
 * Puts the icon prefab on top of the screen stack and ties its removal to a pending action that
 * only waits, so the icon disappears after ShownSeconds.
 */
using System.Collections;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// Icon shown over every screen for a few seconds after a request failed on the network.
    /// </summary>
    public class NetworkProblemIcon : MonoBehaviour
    {
        public const float ShownSeconds = 3f;

        public static void Create(string assetBundleName, string prefabPath)
        {
            var icon = ResourceManager.InstantiateRectTransformPrefab(assetBundleName, prefabPath, ScreenStack.Instance.gameObject);
            icon.transform.SetAsLastSibling();
            // The action's object is kept across scene loads, so the timer still ends if the
            // screen changes.
            var showing = PendingAction.CreateNew("Show network problem icon", WaitShownSeconds);
            showing.OnFinished += action => Destroy(icon);
        }

        private static IEnumerator WaitShownSeconds()
        {
            yield return new WaitForSeconds(ShownSeconds);
        }
    }
}
