/*
 * On Start, creates one module panel as a child of this object for each entry in
 * InGameProfileManager.Instance.ProfileModules, in list order. Each clone is passed its module
 * through Setup, which binds the clone's toggle to that module.
 */
using SellaRo.Assets.Scripts.Client.Profile;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    public class InGameProfilePanel : MonoBehaviour
    {
        [SerializeField]
        private InGameProfileModulePanel _profileModuelPanelPrefab;

        private void Start()
        {
            foreach (var profileModule in InGameProfileManager.Instance.ProfileModules)
            {
                LoadProfileModule(profileModule);
            }
        }

        private void LoadProfileModule(InGameProfileModule profileModule)
        {
            var panel = Instantiate(_profileModuelPanelPrefab, transform);
            panel.Setup(profileModule);
        }
    }
}
