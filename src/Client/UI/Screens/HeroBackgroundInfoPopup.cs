/*
 * Shows a hero's background text and where that hero can be found, looked up by occupation. Setup
 * fills both texts from the HeroFactory occupation map, and the OK button, wired in Start, removes
 * the popup without a fade.
 */
using Assets.Scripts.Client.Common.Http;
using Assets.Scripts.Client.Common.Localisations;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Avatar;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Common.Security;
using SellaRo.Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Client.GamePlay.Player;
using SellaRo.Assets.Scripts.Client.UI.Controls.UserHome;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls;
using Scripts.Client.UI.BasicControls.Button_Action_Listener;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    public class HeroBackgroundInfoPopup : ScreenLogic
    {
        public Button ButtonOk;
        public TMP_Text BackgroundInfo;
        public TMP_Text AreaInfo;

        void Start()
        {
            ButtonOk.onClick.AddListener(() =>
            {
                ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
            });
        }

        /// <summary>
        /// The heroOccupation string is the key for both lookups, so it has to match an entry in
        /// OccupationMap.
        /// </summary>
        public void Setup(string heroOccupation)
        {
            BackgroundInfo.text = HeroFactory.Instance.OccupationMap[heroOccupation].BackgroundInfo;
            // DropArea is placed into the sentence, so a DropArea of "the forest" reads "This hero
            // can be found in the forest".
            AreaInfo.text = string.Format("This hero can be found in {0}", HeroFactory.Instance.OccupationMap[heroOccupation].DropArea);
        }
    }
}
