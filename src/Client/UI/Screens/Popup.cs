/*
 * A generic message popup. Start copies Title, Contents and CloseText into the text boxes, hiding
 * the title when it is empty, and wires the close button. The screen fade hooks then raise
 * AfterFadein, and Close through the virtual OnClose. The public strings must be set before Start
 * runs, because they are only read there.
 */
using System;
using Common.Assets.Scripts.Common;
using Scripts.Client.UI.BasicControls;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    [ScreenLogic.AssetBundle("UICommon")]
    public class Popup : ScreenLogic
    {
        public TMP_Text TitleTextBox;
        public TMP_Text ContentTextBox;
        public Button ButtonClose;
        public TMP_Text ButtonCloseText;

        public string Title = string.Empty;
        public string Contents = "Contents";
        public string CloseText = "OK";

        /// <summary>
        /// Protected so subclasses can share one guard across every button that closes the popup.
        /// </summary>
        protected bool _closing;

        public event Action Close;

        public event Action AfterFadein;

        protected virtual void Start()
        {
            if (string.IsNullOrEmpty(Title))
            {
                TitleTextBox.gameObject.SetActive(false);
            }
            else
            {
                TitleTextBox.gameObject.SetActive(true);
                TitleTextBox.text = Title;
            }

            ContentTextBox.text = Contents;
            // The close button label is optional in the layout.
            if (ButtonCloseText != null)
            {
                ButtonCloseText.text = CloseText;
            }

            ButtonClose.onClick.AddListener(OnCloseClicked);
        }

        private void OnCloseClicked()
        {
            // Extra clicks during the fade-out are ignored, so the screen is removed only once.
            if (_closing)
            {
                return;
            }
            _closing = true;
            ScreenStack.Instance.RemoveScreen(this);
        }

        protected override void OnAfterFadein()
        {
            if (AfterFadein != null)
            {
                AfterFadein();
            }
        }

        protected override void OnAfterFadeout()
        {
            OnClose();
        }

        /// <summary>
        /// Virtual so subclasses can decide whether Close fires; PopupOneExtraButton calls it only
        /// when the extra button was not used.
        /// </summary>
        protected virtual void OnClose()
        {
            if (Close != null)
            {
                Close();
            }
        }
    }
}
