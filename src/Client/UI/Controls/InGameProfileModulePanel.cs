/*
 * Shows one profile module as a toggle with its name. Setup copies the module's on/off state and
 * name into the controls, then writes later toggle changes back to that module.
 */
using SellaRo.Assets.Scripts.Client.Profile;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class InGameProfileModulePanel : MonoBehaviour
    {
        public Toggle Toggle;
        public TMP_Text NameText;

        private InGameProfileModule _module;

        public void Setup(InGameProfileModule module)
        {
            _module = module;
            
            // This is assigned before the listener is added, so on a first Setup this initial
            // value does not call OnToggleValueChanged.
            Toggle.isOn = _module.SwitchedOn;
            NameText.text = _module.Name;
            
            Toggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

        private void OnToggleValueChanged(bool isOn)
        {
            if (_module != null)
            {
                _module.SwitchedOn = isOn;
            }
        }
    }
}
