using UnityEngine;

namespace Scripts.Client.Common
{
    /// <summary>
    /// Loads prefabs and assets by bundle name and path. Every bundle is read from the prefab
    /// descriptions through Resources, so the bundle name only says where the asset would ship.
    /// </summary>
    public static class ResourceManager
    {
        /// <summary>
        /// Instantiates the prefab under parent, keeping its local layout, and places it at
        /// anchoredPosition.
        /// </summary>
        public static GameObject InstantiateRectTransformPrefab(string assetBundleName, string prefabPath, GameObject parent, Vector2 anchoredPosition = default(Vector2))
        {
            var instance = Object.Instantiate(LoadAsset<GameObject>(assetBundleName, prefabPath), parent.transform, false);
            var rectTransform = instance.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                rectTransform.anchoredPosition = anchoredPosition;
            }
            return instance;
        }

        public static GameObject InstantiatePrefab(string assetBundleName, string prefabPath, GameObject parent, Vector3 localPosition = default(Vector3), Quaternion localRotation = default(Quaternion))
        {
            var instance = Object.Instantiate(LoadAsset<GameObject>(assetBundleName, prefabPath), parent.transform, false);
            instance.transform.localPosition = localPosition;
            instance.transform.localRotation = localRotation;
            return instance;
        }

        public static T LoadAsset<T>(string assetBundleName, string assetPath) where T : Object
        {
            return Resources.Load<T>(assetPath);
        }

        /// <summary>
        /// All the assets of type T inside one asset, e.g. the sprites of a sprite sheet.
        /// </summary>
        public static T[] LoadSubAssets<T>(string assetBundleName, string assetPath) where T : Object
        {
            return Resources.LoadAll<T>(assetPath);
        }
    }
}
