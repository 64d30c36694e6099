/*
 * Fills the popup's texts from HeroData when Unity runs Start, so the caller must set HeroData,
 * Undiscovered and HideUndiscoveredOverlay after creating the popup and before Start runs. The
 * name comes from the hero's occupation, looked up by OccupationName and then localized. The close
 * button removes the popup from ScreenStack.
 */
using Scripts.Client.GamePlay.Hero;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Common.User;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// Shows the hero it is given: name and level. An undiscovered hero gets the
    /// undiscovered overlay unless HideUndiscoveredOverlay is set.
    /// </summary>
    public class HeroDetailsPopup : ScreenLogic
    {
        public TMP_Text HeroName;
        public TMP_Text HeroLevel;
        public GameObject UndiscoveredOverlay;
        public Button ButtonClose;

        // Set manually.
        [HideInInspector]
        public HeroData HeroData;
        [HideInInspector]
        public bool Undiscovered;
        [HideInInspector]
        public bool HideUndiscoveredOverlay;

        private void Start()
        {
            ButtonClose.onClick.AddListener(OnButtonCloseClicked);

            var heroOccupation = HeroFactory.Instance.GetHeroOccupation(HeroData.OccupationName);
            HeroName.text = LanguageManager.Instance.GetTextValue(heroOccupation.ClientDisplayName);
            HeroLevel.text = string.Format("Lv. {0}", HeroData.HeroLevel);

            // For example, Undiscovered true with HideUndiscoveredOverlay false shows the overlay,
            // and any other pair of values hides it.
            UndiscoveredOverlay.SetActive(Undiscovered && !HideUndiscoveredOverlay);
        }

        private void OnButtonCloseClicked()
        {
            ScreenStack.Instance.RemoveScreen(this);
        }
    }
}
