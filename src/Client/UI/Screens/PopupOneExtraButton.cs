/*
 * Adds a second button to Popup and records which button closed it. After the fade-out, it raises
 * ExtraButtonClicked for the extra button and Close through OnClose otherwise, never both.
 */
using System;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundle("UICommon")]
    internal class PopupOneExtraButton : Popup
    {
        public string ExtraButtonText;

        public Button ExtraButton;
        public TMP_Text TheButtonTextBox;

        public event Action ExtraButtonClicked;
        private bool _extraButtonClicked;

        protected override void Start()
        {
            // The base Start must run first to fill in the title, contents and close button.
            base.Start();

            TheButtonTextBox.text = ExtraButtonText;

            ExtraButton.onClick.AddListener(OnExtraButtonClicked);
        }

        private void OnExtraButtonClicked()
        {
            // The base class's guard, so a second click on either button before the fade ends
            // does not remove the screen again.
            if (_closing)
            {
                return;
            }
            _closing = true;
            _extraButtonClicked = true;
            ScreenStack.Instance.RemoveScreen(this);
        }

        protected override void OnAfterFadeout()
        {

            // The base OnAfterFadeout is not called, so this check alone decides which event
            // fires.
            if (_extraButtonClicked)
            {
                if (ExtraButtonClicked != null)
                {
                    ExtraButtonClicked();
                }
            }
            else
            {
                OnClose();
            }
        }
    }
}
