// Stand-in for the Unity engine (UnityEngine.Sprite, Material, Renderer, ParticleSystemRenderer): art
// is not here, so a sprite is its name only, a material keeps the shader values set on it and a
// renderer its sorting values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return _floats.TryGetValue(name, out var value) ? value : 0;
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
