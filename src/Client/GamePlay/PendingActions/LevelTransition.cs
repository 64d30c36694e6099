using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SellaRo.Assets.Scripts.Client.GamePlay.PendingActions
{
    /// <summary>
    /// Moves the game to another scene through the loading scene. InTransition stays true from the
    /// call until the target scene is loaded.
    /// </summary>
    public static class LevelTransition
    {
        public static bool InTransition { get; private set; }

        /// <summary>
        /// Shows the loading scene, waits waitMilliseconds, then loads the target scene. The scenes
        /// the old level kept loaded are left with the scene load.
        /// </summary>
        public static void LoadLevel(string levelName, string loadingLevelName, List<string> scenesToUnload,
            List<string> scenesToDeactivate, int waitMilliseconds, bool unloadUnusedAssets = false)
        {
            Begin("Load level " + levelName, levelName, loadingLevelName, waitMilliseconds);
        }

        /// <summary>
        /// The same for a level scene shipped in an asset bundle; the scene name is the asset name.
        /// </summary>
        public static void LoadLevelFromBundle(string assetBundlePath, string sceneName, string loadingLevelName,
            List<string> bundlesToUnload, List<string> scenesToUnload, int waitMilliseconds, bool unloadUnusedAssets = false)
        {
            Begin("Load level " + assetBundlePath, sceneName, loadingLevelName, waitMilliseconds);
        }

        private static void Begin(string actionName, string levelName, string loadingLevelName, int waitMilliseconds)
        {
            InTransition = true;
            PendingAction.CreateNew(actionName, () => DoLoadLevel(levelName, loadingLevelName, waitMilliseconds));
        }

        private static IEnumerator DoLoadLevel(string levelName, string loadingLevelName, int waitMilliseconds)
        {
            SceneManager.LoadScene(loadingLevelName);
            yield return new WaitForSeconds(waitMilliseconds / 1000f);
            SceneManager.LoadScene(levelName);
            InTransition = false;
        }
    }
}
