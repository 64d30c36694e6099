/*
 * Runs the main hub screen: a horizontal scroll view of sub-panels chosen by navigation toggles,
 * plus currency and stamina readouts, notice badges, and the dialogue and popups that follow a
 * battle. A toggle calls NavigateToPanel, which asks the scroll view to move. The scroll view's
 * start and finish events then shift focus between sub-panels and turn on the matching toggle, and
 * _currentPanel, updated when a move starts, keeps that echo from starting a second move. User
 * data events and a once-per-second Update keep the counters current, and after the fade-in a
 * pending action may play the after-battle dialogue, whose end picks at most one follow-up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay;
using Assets.Scripts.Client.GamePlay.Configs;
using Assets.Scripts.Client.UI.BasicControls;

using Scripts.Client.GamePlay.Hero;

using UnityEngine;
using UnityEngine.UI;

using Common.Assets.Scripts.Common;
using TMPro;


namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    using SellaRo.Assets.Scripts.Client.Audio;
    using SellaRo.Assets.Scripts.Client.Common;
    using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
    using SellaRo.Assets.Scripts.Client.InGamePurchase;
    using SellaRo.Assets.Scripts.Client.UI.BasicControls;
    using SellaRo.Assets.Scripts.Client.UI.Common;
    using SellaRo.Assets.Scripts.Client.UI.Controls;
    using SellaRo.Assets.Scripts.Common.User;

    using global::Assets.Scripts.Client.UI.BasicControls;
    using global::Scripts.Client.GamePlay;
    using global::Scripts.Client.UI.BasicControls;

    using CampaignRace = global::Common.Assets.Scripts.Common.GlobalCommon.CampaignRace;

    public class MainScreen : ScreenLogic
    {
        /// <summary>
        /// Read only in Start, where it becomes the scroll view's start index, so it must be set
        /// before this screen starts to open on another panel; being static, the value stays for
        /// later instances.
        /// </summary>
        public static int StartupPanelIndex = 0;

        /// <summary>
        /// Indices into SubPanels, NavigationButtons and the scroll view items.
        /// </summary>
        public enum PanelTypes
        {
            /// <summary>
            /// Value 2 is the shop's position in SubPanels and NavigationButtons; the get-more
            /// buttons cast it to an int to index both.
            /// </summary>
            InAppPurchases = 2,
        }

        public TMP_Text GoldCount;
        public TMP_Text DiamondCount;
        public TMP_Text StaminaCount;

        /// <summary>
        /// Its StartMovingToItem and FinishMovingToItem events drive sub-panel focus; the item
        /// indices it reports are used directly on SubPanels and NavigationButtons.
        /// </summary>
        public HorizontalScatteredScrollView HorizontalScrollView;

        public List<SubPanel> SubPanels = new List<SubPanel>();

        /// <summary>
        /// Start wires listeners to indices 0 through 4, so at least five toggles are needed;
        /// toggle i navigates to panel i.
        /// </summary>
        public List<Toggle> NavigationButtons = new List<Toggle>();

        public Button ButtonSettings;
        public Button ButtonMaterials;
        public Button ButtonGetMoreStamina;
        public Button ButtonGetMoreGold;
        public Button ButtonGetMoreDiamond;

        /// <summary>
        /// Clip name passed to SFXPlayer each time a panel move starts.
        /// </summary>
        public string SwitchBetweenSubPanelsSfx;

        public GameObject LeaderboardNoticeIcon;

        public GameObject HeroCardNoticeIcon;
        public TMP_Text HeroCardNoticeNumber;

        /// <summary>
        /// Set in Start and cleared in OnDestroy, so it is null before this screen starts and after
        /// it is destroyed.
        /// </summary>
        public static MainScreen Instance;

        /// <summary>
        /// Index of the panel being shown or moved to; it starts at 0 and changes when a move
        /// starts, not when it finishes, so NavigateToPanel and FocusOnSubPanel treat an
        /// in-progress target as already current.
        /// </summary>
        private int _currentPanel;

        /// <summary>
        /// Seconds accumulated since the last stamina refresh in Update.
        /// </summary>
        private float _timeInterval;

        private bool _extraInfoBarDisplayed;

        void Start()
        {
            MainScreen.Instance = this;
            // Fill the counters from the current data at once rather than waiting for a refresh
            // event.
            this.SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);
            this.SetStaminaData(ClientUserDataManager.Instance.UserData);

            // Both handlers are removed in OnDestroy, since the manager keeps these delegates.
            ClientUserDataManager.Instance.UserInventoryDataRefreshed += this.OnUserInventoryDataRefreshed;
            ClientUserDataManager.Instance.UserHeroDataRefreshed += this.OnUserHeroDataRefreshed;

            // Each toggle reacts only to turning on; turning off is ignored.
            this.NavigationButtons[0].onValueChanged.AddListener(
                isOn =>
                    {
                        if (isOn) this.NavigateToPanel(0);
                    });
            this.NavigationButtons[1].onValueChanged.AddListener(
                isOn =>
                    {
                        if (isOn) this.NavigateToPanel(1);
                    });
            this.NavigationButtons[2].onValueChanged.AddListener(
                isOn =>
                    {
                        if (isOn) this.NavigateToPanel(2);
                    });
            this.NavigationButtons[3].onValueChanged.AddListener(
                isOn =>
                    {
                        if (isOn) this.NavigateToPanel(3);
                    });
            this.NavigationButtons[4].onValueChanged.AddListener(
                isOn =>
                    {
                        if (isOn) this.NavigateToPanel(4);
                    });

            this.ButtonSettings.onClick.AddListener(this.OpenSettingsScreen);
            this.ButtonMaterials.onClick.AddListener(this.OpenMaterialsScreen);
            // The stamina and gold buttons select the shop's resources tab, and the diamond button
            // selects its diamond pack tab, before moving to the shop; the tab is still set when
            // the shop is already current, and in that case NavigateToPanel does not move.
            this.ButtonGetMoreStamina.onClick.AddListener(
                () =>
                    {
                        GetSubPanel<OnlineShopPanel>((int)PanelTypes.InAppPurchases).ResourcesToggle.isOn = true;
                        NavigateToPanel((int)PanelTypes.InAppPurchases);
                    });
            this.ButtonGetMoreGold.onClick.AddListener(
                () =>
                {
                    GetSubPanel<OnlineShopPanel>((int)PanelTypes.InAppPurchases).ResourcesToggle.isOn = true;
                    NavigateToPanel((int)PanelTypes.InAppPurchases);
                });
            this.ButtonGetMoreDiamond.onClick.AddListener(
                () =>
                {
                    GetSubPanel<OnlineShopPanel>((int)PanelTypes.InAppPurchases).DiamondPackToggle.isOn = true;
                    NavigateToPanel((int)PanelTypes.InAppPurchases);
                });

            HorizontalScrollView.StartMovingToItem += OnStartMovingToItem;
            HorizontalScrollView.FinishMovingToItem += OnFinishMovingToItem;

            // The badge shows whenever at least one pending reward exists;
            // OnUserInventoryDataRefreshed updates it again later.
            LeaderboardNoticeIcon.SetActive(ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0);

            // With a count of 0 the icon is hidden, but its number text is still set to "0";
            // OnUserHeroDataRefreshed repeats this later.
            int newCardOperationsCount = GetNewCardOperationsCount();
            this.HeroCardNoticeIcon.SetActive(newCardOperationsCount > 0);
            this.HeroCardNoticeNumber.text = newCardOperationsCount.ToString();

            this.HorizontalScrollView.StartUpIndex = StartupPanelIndex;
        }

        protected override void OnAfterFadein()
        {
            // Queued as a pending action named "Begin dialogue", so the dialogue check starts only
            // after the fade-in.
            PendingAction.CreateNew("Begin dialogue", this.DoBeginDialogue);
        }

        /// <summary>
        /// Polls once per frame until no level transition is running. It starts the after-battle
        /// dialogue only when the last fight was won, campaign progress changed, and the user's
        /// saved Race and LevelOrder equal the level that ProceedToNextLevel gives after that
        /// fight. Otherwise it ends, OnDialogueFinished is never subscribed, and no follow-up
        /// appears.
        /// </summary>
        private IEnumerator DoBeginDialogue()
        {
            while (LevelTransition.InTransition) yield return null;

            if (GamePlayContext.WonPreviousFight && GamePlayContext.CampaignProgressChangedAfterPreviousFight)
            {
                var userCampaignData = ClientUserDataManager.Instance.UserData.Campaign;

                CampaignRace nextFightRace;
                int nextFightLevelOrder;
                GamePlayConfigManager.Instance.ProceedToNextLevel(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, out nextFightRace, out nextFightLevelOrder);

                if (userCampaignData.Race == nextFightRace && userCampaignData.LevelOrder == nextFightLevelOrder)
                {
                    // Subscribed before the dialogue starts; the handler removes itself on its
                    // first call.
                    DialogueManager.Instance.DialogueFinishedHandler += OnDialogueFinished;
                    // The dialogue name comes from the fight that just ended, not from the next
                    // level.
                    DialogueManager.Instance.BeginDialogue(
                        DialogueManager.GetDialogueName(
                            GamePlayContext.CurrentFightRace,
                            GamePlayContext.CurrentFightLevelOrder,
                            DialogueManager.DialogueType.AfterBattle));
                }
            }
        }

        /// <summary>
        /// Picks at most one follow-up from the race and level of the finished fight, because the
        /// else-if chain stops at the first match. Area1 steps that show a tutorial need it unseen,
        /// so a level whose tutorial was already seen gets nothing. Area2 level 20 shows its
        /// tutorial without that check. Area1 level 4 and Area3 level 20 show the rating popup only
        /// while RatedUs is false, and Area4 level 20 always shows the finished popup.
        /// </summary>
        private void OnDialogueFinished()
        {
            // Removing the handler first keeps this to one run per dialogue, so later dialogues do
            // not trigger it again.
            DialogueManager.Instance.DialogueFinishedHandler -= OnDialogueFinished;
            if (GamePlayContext.CurrentFightRace == CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 1 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialGoToInventoryScreen))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialGoToInventoryScreen);
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 2 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialHeroLevelUp_GoToInventory))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialHeroLevelUp_GoToInventory);
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 3 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.Tutorial_ForceToLevel_1_4))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.Tutorial_ForceToLevel_1_4);
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 4)
            {
                if (!ClientUserDataManager.Instance.UserData.RatedUs)
                {
                    ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<RateAppPopup>("Screens/RateAppPopup/Screen"));
                }
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 5 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialShop_YouGotDiamonds))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_YouGotDiamonds);
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 6 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialFormationUnlocked_GoToInventory))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialFormationUnlocked_GoToInventory);
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 7 && !TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialLeaderboard_GotoLeaderboard))
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialLeaderboard_GotoLeaderboard);
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area1 && GamePlayContext.CurrentFightLevelOrder == 11)
            {
                TimeSpan timeSpan;
                // The offer needs all three: an entry that has not expired, a store product whose
                // id contains "newplayerbundle", and no inventory hero with that occupation name.
                // If any one fails, nothing is shown.
                var newPlayerBundleEntryExpired = NewPlayerBundleEntry.OfferExpired(out timeSpan);
                var newPlayerBundleProduct = OnlineShopPanel.Products.FirstOrDefault(p => p.definition.id.Contains("newplayerbundle"));
                var howlingWolfPurchased = ClientUserDataManager.Instance.UserData.InventoryHeroes.Any(ih => string.Equals(ih.OccupationName, "Player Hero HW2GO Robot"));
                if (!newPlayerBundleEntryExpired && newPlayerBundleProduct != null && !howlingWolfPurchased)
                {
                    // The setup callback gives the pushed popup the matched product and a buy
                    // handler.
                    ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<NewPlayerBundlePurchaseScreen>(
                        "Screens/NewPlayerBundlePurchaseScreen/Screen",
                        screen =>
                        {
                            screen.Setup(new ProductNewPlayerBundle(newPlayerBundleProduct));
                            screen.BuyProductClicked = product =>
                            {
                                // Starts the real-money purchase and shows a loading circle tied
                                // to the pending action it returns; the popup closes itself after
                                // calling this handler.
                                var busyIndicatorPendingAction = OnlineShopPanel.BuyRealMoneyProduct((product as ProductNewPlayerBundle).Product);
                                LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", busyIndicatorPendingAction, null);
                            };
                        },
                        global::Scripts.Client.UI.BasicControls.ScreenFade.FadeinTypes.ClassicPopup,
                        true,
                        false,
                        false,
                        null));
                }
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area2 && GamePlayContext.CurrentFightLevelOrder == 20)
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialDailyRift_Introduction);
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area3 && GamePlayContext.CurrentFightLevelOrder == 20)
            {
                if (!ClientUserDataManager.Instance.UserData.RatedUs)
                {
                    ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<RateAppPopup>("Screens/RateAppPopup/Screen"));
                }
            }
            else if (GamePlayContext.CurrentFightRace == CampaignRace.Area4 && GamePlayContext.CurrentFightLevelOrder == 20)
            {
                ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<AllLevelsFinishedPopup>("Screens/AllLevelsFinishedPopup/Screen"));
            }
        }

        private void OpenSettingsScreen()
        {
            // Runs the push coroutine on this screen; both pushed screens close themselves through
            // ScreenStack.
            this.StartCoroutine(ScreenStack.Instance.PushScreenNew<SettingsScreen>("Screens/SettingsScreen/Screen"));
        }

        private void OpenMaterialsScreen()
        {
            this.StartCoroutine(ScreenStack.Instance.PushScreenNew<MaterialsScreen>("Screens/MaterialsScreen/Screen"));
        }

        /// <summary>
        /// Plays the switch sound on every start event. GettingFocus runs and InFocus is set only
        /// when the target differs from _currentPanel. The old panel loses focus only when the move
        /// finishes, so during a move both panels are in focus.
        /// </summary>
        private void OnStartMovingToItem(int fromIndex, int toIndex)
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, this.SwitchBetweenSubPanelsSfx);

            if (this._currentPanel != toIndex)
            {
                this.SubPanels[toIndex].GettingFocus();
                this.SubPanels[toIndex].InFocus = true;
            }

            // Set even when unchanged. Because this happens before OnFinishMovingToItem turns on
            // the target toggle, the toggle's listener finds the target already current and does
            // not call MoveToItem again.
            this._currentPanel = toIndex;
        }

        void OnFinishMovingToItem(int fromItemIndex, int toItemIndex)
        {
            // When the indices are equal, nothing changes. Otherwise InFocus is cleared before
            // LostFocus on the old panel, and the target toggle is turned on so the bar matches
            // moves that did not start from a toggle.
            if (fromItemIndex != toItemIndex)
            {
                this.SubPanels[fromItemIndex].InFocus = false;
                this.SubPanels[fromItemIndex].LostFocus();
                this.NavigationButtons[toItemIndex].isOn = true;
            }
        }

        /// <summary>
        /// Turns on the target toggle, whose listener calls NavigateToPanel; this does nothing when
        /// index is already the current or moving-to panel.
        /// </summary>
        public void FocusOnSubPanel(int index)
        {
            if (this._currentPanel != index)
            {
                this.NavigationButtons[index].isOn = true;
            }
        }

        public T GetSubPanel<T>(int index) where T : SubPanel
        {
            // The as cast gives null, not an exception, when the panel at index is not a T; an
            // index out of range throws.
            return this.SubPanels[index] as T;
        }

        public void SetInventoryData(UserInventoryData data)
        {
            this.GoldCount.text = data.Gold.ToString();
            this.DiamondCount.text = data.Diamond.ToString();
        }

        /// <summary>
        /// With 0 stamina and 4 min 7 s left, the text is "04:07". Only the Minutes and Seconds
        /// parts are shown, so any hours part is left out. With 7 stamina the text is "7/" and then
        /// the maximum, which GetUserMaxStamina computes from the DoubleStamina flag read from the
        /// manager, not from the argument.
        /// </summary>
        private void SetStaminaData(UserData userData)
        {
            if (userData.CurrentStamina == 0) // stamina is 0, then display the refill count down timer
            {
                this.StaminaCount.text = string.Format(
                    "{0:D2}:{1:D2}",
                    userData.StaminaRefillCountDown.Minutes,
                    userData.StaminaRefillCountDown.Seconds);
            }
            else
            {
                var doubleStamina = ClientUserDataManager.Instance.UserData.DoubleStamina;
                this.StaminaCount.text = string.Format(
                    "{0}/{1}",
                    userData.CurrentStamina,
                    GlobalCommon.GetUserMaxStamina(doubleStamina));
            }
        }

        private void OnUserInventoryDataRefreshed()
        {
            this.SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);
            // The leaderboard badge is refreshed on the same event, since pending rewards are part
            // of that data.
            LeaderboardNoticeIcon.SetActive(ClientUserDataManager.Instance.UserData.UserPendingRewards.Count > 0);
        }

        public void OnUserHeroDataRefreshed()
        {
            int newCardOperationsCount = GetNewCardOperationsCount();
            this.HeroCardNoticeIcon.SetActive(newCardOperationsCount > 0);
            this.HeroCardNoticeNumber.text = newCardOperationsCount.ToString();
        }

        /// <summary>
        /// Only asks the scroll view to move; its start and finish events update focus,
        /// _currentPanel and the toggles.
        /// </summary>
        private void NavigateToPanel(int index)
        {
            if (_currentPanel != index)
            {
                HorizontalScrollView.MoveToItem(index);
            }
        }

        private void OnDestroy()
        {
            // Clears Instance and unsubscribes from the manager and the scroll view, so neither
            // calls into this destroyed screen.
            MainScreen.Instance = null;

            ClientUserDataManager.Instance.UserInventoryDataRefreshed -= this.OnUserInventoryDataRefreshed;
            ClientUserDataManager.Instance.UserHeroDataRefreshed -= this.OnUserHeroDataRefreshed;

            HorizontalScrollView.StartMovingToItem -= OnStartMovingToItem;
            HorizontalScrollView.FinishMovingToItem -= OnFinishMovingToItem;

        }

        void Update()
        {
            this._timeInterval += Time.deltaTime;

            // The interval resets to zero instead of subtracting, so a frame that lands at 1.02 s
            // drops the extra 0.02 s and refreshes come a little more than a second apart.
            if (this._timeInterval >= 1.0f)
            {
                this._timeInterval = 0.0f;

                this.SetStaminaData(ClientUserDataManager.Instance.UserData);
            }
        }

        /// <summary>
        /// Base for every entry in SubPanels. When a move to a panel starts, MainScreen calls
        /// GettingFocus and then sets InFocus true; when a move away finishes, it sets InFocus
        /// false and then calls LostFocus.
        /// </summary>
        abstract public class SubPanel : MonoBehaviour
        {
            public bool InFocus;

            public abstract void GettingFocus();

            public abstract void LostFocus();
        }

        /// <summary>
        /// Counts inventory heroes that need attention, each at most once even when several reasons
        /// hold. The reasons are a card marked new, a level from experience above HeroLevel, a
        /// possible tier-up, or any ability slot that can be upgraded.
        /// </summary>
        private static int GetNewCardOperationsCount()
        {
            var cardCount = 0;
            foreach (var ih in ClientUserDataManager.Instance.UserData.InventoryHeroes)
            {
                bool isNew = ClientUserDataManager.Instance.IsHeroCardNew(ih.OccupationName);
                var isUpgradeAvailable = UserHeroExperienceManager.Instance.GetLevel(ih.Experience) > ih.HeroLevel;
                // Tiers None and Legendary are excluded before the map is indexed; a tier-up is
                // possible once HeroLevel reaches that tier's threshold.
                var isTierUpAvailable = ih.Tier != HeroTier.None
                                           && ih.Tier != HeroTier.Legendary
                                           && ih.HeroLevel >= HeroConstants.HeroTierUpLevelMap[ih.Tier];
                var isAbilityUpgrade = false;
                var heroOccupation = HeroFactory.Instance.GetHeroOccupation(ih.OccupationName);
                // The slot count comes from the hero's occupation definition, and the loop stops
                // at the first slot that can be upgraded.
                for (int i = 0; i < heroOccupation.AbilitySlots.Count; i++)
                {
                    if (HeroAbilityPanel.CanUpgrade(ih, i))
                    {
                        isAbilityUpgrade = true;
                        break;
                    }
                }

                if (isUpgradeAvailable || isTierUpAvailable || isAbilityUpgrade || isNew)
                {
                    cardCount += 1;
                }
            }

            return cardCount;
        }
    }
}
