/*
 * Displays a popup with a single OK button; its listener, attached in Start, removes this screen
 * from the ScreenStack.
 */
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class AllLevelsFinishedPopup : ScreenLogic
    {
        public Button ButtonOk;

        private void Start()
        {
            ButtonOk.onClick.AddListener(
                delegate
                {
                    ScreenStack.Instance.RemoveScreen(this);
                });
        }
    }
}
