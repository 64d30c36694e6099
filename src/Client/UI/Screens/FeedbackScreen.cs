/*
 * Lets the user type feedback and send it to the server with their user id. Unsent text is kept in
 * a static draft that outlives the screen: Close saves it, the next Start puts it back, and Clear
 * or a successful send empties it. Submit sends the message, shows a loading circle bound to the
 * request, and then either shows a thank-you popup that closes the screen on OK, or shows the
 * error text and leaves the screen open with the text still in place.
 */
using System;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Common.Security;
using SellaRo.Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.Controls.UserHome;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls.Button_Action_Listener;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens 
{
	public class FeedbackScreen : ScreenLogic
	{
        /// <summary>
        /// Copied into the input field's character limit in Start.
        /// </summary>
        public int CharacterLimit = 450;
        public TMP_InputField TextInput;
        public Button ButtonSubmit;
        public Button ButtonClose;
        /// <summary>
        /// Static, so it is shared by every instance of this screen and survives the screen being
        /// removed, which is how a closed screen's text comes back the next time it opens.
        /// </summary>
        static string DraftContent = string.Empty;
        public Button ButtonClearAllText;

	    void Start()
	    {
            ButtonSubmit.onClick.AddListener(OnButtonSubmitClicked);
	        ButtonClose.onClick.AddListener(OnButtonCloseClicked);
            ButtonClearAllText.onClick.AddListener(OnButtonClearAllTextClicked);
	        // The saved draft is restored before focus and the character limit are applied.
	        TextInput.text = DraftContent;
	        TextInput.Select();
	        TextInput.characterLimit = CharacterLimit;
	    }

        private void OnButtonClearAllTextClicked()
        {
            TextInput.text = string.Empty;
            // Both must be cleared, or the old text would come back from the draft on the next
            // open.
            DraftContent = string.Empty;
        }

	    private void OnButtonCloseClicked()
	    {
            // Whatever is in the field when closing, even empty text, replaces the stored draft.
            DraftContent = TextInput.text;
	        ScreenStack.Instance.RemoveScreen(this,ScreenFade.FadeoutTypes.None);
	    }

        private void OnButtonSubmitClicked()
        {
            var data = new SubmitUserFeedbackMessage.RequestData
            {
                Content = TextInput.text,
                UserId = ClientUserDataManager.Instance.UserData.UserId
            };

            var submitUserFeedbackMessage = new SubmitUserFeedbackMessage(data);

            // The screen stays open until the thank-you popup is confirmed; the sent text is no
            // longer a draft.
            Action<SubmitUserFeedbackMessage.ResponseData> successAction = response =>
            {
                DraftContent = string.Empty;
                ScreenStack.Instance.PopupNoCloseButton("Thank you very much for submitting feedback!", "OK",
                                                      () =>
                                                      {
                                                          ScreenStack.Instance.RemoveScreen(this,ScreenFade.FadeoutTypes.None);
                                                      });
            };

            // Only the error text is shown; the screen stays open and the draft is not touched, so
            // the user can retry.
            Action<string, string> failureAction = (error, errorDetails) =>
            {
                ScreenStack.Instance.PopupNoCloseButton(error, "OK");
            };

            // The 15f argument is the timeout value, and the returned action is what the loading
            // circle is bound to.
            var action = HttpMessageManager.SendHttpMessage(submitUserFeedbackMessage, successAction, failureAction, 15f, null);
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", action);
        }
	}
}
