using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.BasicControls
{
    /// <summary>
    /// On/off switch whose handle slides right when on and back when off.
    /// </summary>
    public class SlideToggle : MonoBehaviour
    {
        public RectTransform Handle;
        public float SlideDistance = 40f;

        private Vector2 _offPosition;
        private bool _isOn;

        private void Awake()
        {
            _offPosition = Handle.anchoredPosition;
        }

        public bool IsOn
        {
            get { return _isOn; }
            set
            {
                _isOn = value;
                Handle.anchoredPosition = value ? _offPosition + new Vector2(SlideDistance, 0) : _offPosition;
            }
        }
    }
}
