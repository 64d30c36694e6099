using Scripts.Client.UI.BasicControls;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Settings screen opened from the main menu. The settings it offers are outside this
    /// fragment; it only closes itself.
    /// </summary>
    public class SettingsScreen : ScreenLogic
    {
        public Button ButtonClose;

        private void Start()
        {
            ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }
    }
}
