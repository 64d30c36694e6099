/*
 * Closes a reward popup from its OK button and asks the user data manager to fire its
 * inventory-refreshed event as the popup goes. The handler is registered in Start, and the
 * _clicked flag lets only the first tap do anything.
 */
using Assets.Scripts.Client.Common.Audio;
using Assets.Scripts.Client.Common.Facebook;
using Assets.Scripts.Client.Common.Inventory;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Client.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Common.Inventory;
using SellaRo.Assets.Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Client.Utility.Tutorials;
using Facebook.Unity;
using Scripts.Client.GamePlay.PendingActions;
using Scripts.Client.UI;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls.Button_Action_Listener;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class FacebookInviteRewardScreen : ScreenLogic
    {
        public Button ButtonOk;
        /// <summary>
        /// Set on the first OK tap and never reset, so repeated taps neither fire the refresh event
        /// again nor try to remove the screen twice.
        /// </summary>
        private bool _clicked;

        void Start()
        {
            ButtonOk.onClick.AddListener(OnButtonOkClicked);
        }

        private void OnButtonOkClicked()
        {
            if (!_clicked)
            {
                _clicked = true;
                // The refresh event is fired before the screen is removed.
                ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
                ScreenStack.Instance.RemoveScreen(this,ScreenFade.FadeoutTypes.None);
            }
        }
    }
}
