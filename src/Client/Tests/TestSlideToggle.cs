/*
 * Turns the assigned slide toggle on when the component starts.
 */
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Tests
{
    public class TestSlideToggle : MonoBehaviour
    {
        public SlideToggle Toggle;

        private void Start()
        {
            // Toggle must be assigned in the Inspector, or this throws.
            Toggle.IsOn = true;
        }
    }
}
