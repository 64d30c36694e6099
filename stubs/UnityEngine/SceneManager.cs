// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): no scenes are written, so
// loading one prints its name and destroys every object not kept with DontDestroyOnLoad.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Console.WriteLine("Scene loaded: " + sceneName);
            foreach (var go in EngineLoop.AllObjects.Where(o => o.transform.parent == null && !o.KeptOnLoad))
            {
                Object.Destroy(go);
            }
        }
    }
}
