// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): no scenes are written, so
// loading one prints its name, destroys every object not kept with DontDestroyOnLoad and raises sceneLoaded.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName)
        {
            Console.WriteLine("Scene loaded: " + sceneName);
            foreach (var go in EngineLoop.AllObjects.Where(o => o.transform.parent == null && !o.KeptOnLoad))
            {
                Object.Destroy(go);
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene { name = sceneName }, LoadSceneMode.Single);
            }
        }
    }
}
