// Stand-in for the Unity engine (UnityEngine.Resources): prefabs come from PrefabDescriptions; art is
// not here, so a sprite or material load gives a blank one named after the path's last part.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> Blanks = new Dictionary<(string, Type), Object>();

        /// <summary>The prefab asset described at path, or null.</summary>
        public static Object Load(string path)
        {
            return PrefabDescriptions.Load(path);
        }

        /// <summary>The described prefab for a GameObject; a blank sprite otherwise.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject))
            {
                return (T)(Object)PrefabDescriptions.Load(path);
            }
            if (!Blanks.TryGetValue((path, typeof(T)), out var blank))
            {
                blank = (Object)Activator.CreateInstance(typeof(T), true);
                blank.name = path.Split('/').Last();
                Blanks[(path, typeof(T))] = blank;
            }
            return (T)blank;
        }

        /// <summary>The sprites a sprite-sheet description lists.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            return PrefabDescriptions.LoadSprites(path).OfType<T>().ToArray();
        }
    }
}
