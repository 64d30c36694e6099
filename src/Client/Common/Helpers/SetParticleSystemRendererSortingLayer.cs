using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common.Helpers
{
    /// <summary>
    /// Draws the particles of its object on the given sorting layer and order, so they show above
    /// the screen they play on.
    /// </summary>
    public class SetParticleSystemRendererSortingLayer : MonoBehaviour
    {
        public string SortingLayerName;
        public int SortingOrder;

        private void Start()
        {
            foreach (var particleRenderer in GetComponentsInChildren<ParticleSystemRenderer>())
            {
                particleRenderer.sortingLayerName = SortingLayerName;
                particleRenderer.sortingOrder = SortingOrder;
            }
        }
    }
}
