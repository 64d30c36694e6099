using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// Busy indicator drawn over every screen while its pending action runs.
    /// </summary>
    public class LoadingCircle : MonoBehaviour
    {
        /// <summary>
        /// Shows the circle from the prefab under parent (the screen stack when null) and removes it
        /// when pendingAction finishes.
        /// </summary>
        public static void Create(string assetBundleName, string prefabPath, PendingAction pendingAction, GameObject parent = null)
        {
            var circle = ResourceManager.InstantiateRectTransformPrefab(assetBundleName, prefabPath,
                parent != null ? parent : ScreenStack.Instance.gameObject);
            circle.transform.SetAsLastSibling();
            pendingAction.OnFinished += action => Destroy(circle);
        }
    }
}
