/*
 * Popup whose back button just closes it. Its rate button sends a rate-the-app request, opens the
 * Google Play store page and closes the popup. RatedUs is set only when the request's response
 * callback runs.
 */
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.UI.BasicControls;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class RateAppPopup : ScreenLogic
    {
        public Button ButtonBack;
        public Button ButtonRateApp;

        void Start()
        {
            ButtonBack.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
            ButtonRateApp.onClick.AddListener(OnRateAppClicked);
        }

        void OnRateAppClicked()
        {
            var message = new RateTheAppMessage(new RateTheAppMessage.RequestData());
            HttpMessageManager.SendHttpMessage<RateTheAppMessage.RequestData, RateTheAppMessage.ResponseData>(message, OnRateAppFinished, null);
            // The store opens without waiting for the request, so the popup is usually gone before
            // the response arrives.
            Application.OpenURL(RemoteSettingsTest.AppUrl_GooglePlayStore);
            ScreenStack.Instance.RemoveScreen(this);
        }

        void OnRateAppFinished(RateTheAppMessage.ResponseData response)
        {
            ClientUserDataManager.Instance.UserData.RatedUs = true;
        }
    }
}
