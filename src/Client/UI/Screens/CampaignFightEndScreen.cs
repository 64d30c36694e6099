/*
 * Shows the end-of-fight results for a normal or daily campaign level. It applies the server's
 * fight-end response to the stored user data, plays a star or title animation, reveals up to six
 * reward items one by one, and offers an extra reward for watching a rewarded video. Start passes
 * FightEndResponse to OnReportFightEndSuccess, which updates progress, pending rewards and hero
 * lineups and then starts the VisualFlow coroutine. VisualFlow moves forward by polling flags that
 * animation-event callbacks set. A claimed extra reward is confirmed by the server, then flies
 * into the matching displayed reward and merges with it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Audio;
using System.Linq;
using Assets.Scripts.Client.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using UnityEngine.UI;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards;
using Assets.Scripts.Client.GamePlay.Configs;
using Scripts.Client.GamePlay;
using UnityEngine.Advertisements;
using TMPro;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine.Purchasing;
using Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Common.LocalizedStrings;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    /// <summary>
    /// A screen whose Inspector fields, the anchor lists, buttons, panels and FightEndResponse,
    /// must all be assigned before Start runs, because Start reads them straight away.
    /// </summary>
    [global::Scripts.Client.UI.BasicControls.ScreenLogic.AssetBundle("InGameHUD")]
    public class CampaignFightEndScreen : global::Scripts.Client.UI.BasicControls.ScreenLogic
    {
        /// <summary>
        /// Upper bound on reward items revealed one by one. It also picks the largest anchor
        /// layout, so it must not exceed the six anchor lists below.
        /// </summary>
        private const int MaxDisplayRewards = 6;

        /// <summary>
        /// Anchor list N is the layout used when exactly N rewards are shown. It must hold at least
        /// N anchors, which receive the rewards in order.
        /// </summary>
        public List<RectTransform> RewardsAnchorList1 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList2 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList3 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList4 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList5 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList6 = new List<RectTransform>();
        /// <summary>
        /// Filled in Start in the order 1 to 6, so that index N-1 returns the layout for N shown
        /// rewards. Any other order would place rewards on the wrong layout.
        /// </summary>
        public List<List<RectTransform>> RewardsAnchorsLists = new List<List<RectTransform>>();

        public Button HomeButton;
        public Button WatchAdsButton;
        public TMP_Text WatchAdsButtonText;

        public GameObject AdsRemoverBundleButtonParent;
        public Button AdsRemoverBundleButton;

        public GameObject RewardAnchor;
        public GameObject RewardsAnchorsParent;

        public CanvasGroup ExtraRewardPanel;
        public GameObject ExtraRewardAnchor;

        public CanvasGroup DailyCampaignInfoPanel;
        public TMP_Text DailyCampaignText;

        /// <summary>
        /// Kept from the response so UserGotExtraRewards can rebuild the same atom list that
        /// VisualFlow displayed.
        /// </summary>
        private List<ClientRewardBase> _rewards = new List<ClientRewardBase>();
        private ClientRewardBase _extraRewards;
        /// <summary>
        /// Server id of the extra reward. It is sent back in WatchAdsAfterFightMessage when the
        /// player claims it.
        /// </summary>
        private int _dbExtraRewardsId;
        /// <summary>
        /// One instantiated object for each displayed atom reward, in display order. Index i
        /// matches atom i of the flattened _rewards list.
        /// </summary>
        private readonly List<GameObject> _rewardObjs = new List<GameObject>();
        /// <summary>
        /// These three flags are set by animation-event callbacks and polled each frame by
        /// VisualFlow. _rewardDisplayed is cleared before each reward is revealed.
        /// </summary>
        private bool _rewardDisplayed;
        private bool _starsDisplayed;
        private bool _dailyCampaignTitleDisplayed;
        private GameObject _extraRewardObj;

        /// <summary>
        /// True when the response carries daily campaign data but no normal campaign data. It picks
        /// the source tag for both the main and the extra rewards.
        /// </summary>
        private bool _isDailyRift;
        /// <summary>
        /// Computed before the stored campaign is replaced. It is reused in later ad analytics
        /// calls.
        /// </summary>
        private bool _isFarthestCompletedLevel;

        private Product _adsRemovalBundleProduct;

        /// <summary>
        /// Used for the extra-reward panel fade-in and for the fly-and-scale merge tween, and as
        /// the wait before the merge finishes.
        /// </summary>
        private const float ScaleAndMoveRewardDuration = 0.3f;
        private const float WaitBetweenRewardsDuration = 0.1f;

        public global::Common.Assets.Scripts.Common.HttpMessages.ReportCampaignFightEndMessage.ResponseData FightEndResponse;

        protected override void OnAfterFadein()
        {
            // Deactivates every object in GamePlayContext.Instance.GamePlayObjects once the
            // fade-in completes.
            GamePlayContext.Instance.GamePlayObjects.ForEach(g => g.SetActive(false));
        }

        /// <summary>
        /// Use this for initialization
        /// </summary>
        private void Start()
        {
            // Must run before OnReportFightEndSuccess, because the VisualFlow coroutine it starts
            // indexes RewardsAnchorsLists.
            RewardsAnchorsLists.Add(RewardsAnchorList1);
            RewardsAnchorsLists.Add(RewardsAnchorList2);
            RewardsAnchorsLists.Add(RewardsAnchorList3);
            RewardsAnchorsLists.Add(RewardsAnchorList4);
            RewardsAnchorsLists.Add(RewardsAnchorList5);
            RewardsAnchorsLists.Add(RewardsAnchorList6);
            // The response is processed synchronously here. FightEndResponse must therefore be set
            // before Start, or this call gets no data.
            OnReportFightEndSuccess(FightEndResponse);

            string campaignName = GamePlayConfigManager.Instance.CampaignLevelConfigs[GamePlayContext.CurrentFightRace][GamePlayContext.CurrentFightLevelOrder].Name;

            // Home stays hidden until VisualFlow finishes the reward reveal, so the player cannot
            // leave mid-animation.
            HomeButton.gameObject.SetActive(false);
            WatchAdsButton.onClick.AddListener(OnWatchAdsClicked);
            AdsRemoverBundleButton.onClick.AddListener(OnAdsRemoverBundleButtonClicked);

            // With ads removed, the button grants the extra reward directly (see
            // OnWatchAdsClicked), so only its label changes.
            if (ClientUserDataManager.Instance.UserData.AdRemoved)
            {
                WatchAdsButtonText.text = "COLLECT";
            }

            // FirstOrDefault yields null when no product id contains the substring. The bundle
            // offer below then stays unactivated.
            _adsRemovalBundleProduct = OnlineShopPanel.Products.FirstOrDefault(p => p.definition.id.Contains("adremovalbundle"));

            // The bundle offer is shown only to players who still see ads, only when the product
            // exists, and only when Random.IsTrigger(30) returns true.
            if (!ClientUserDataManager.Instance.UserData.AdRemoved 
                && _adsRemovalBundleProduct != null
                && global::Common.Assets.Scripts.Common.Random.IsTrigger(30))
            {
                AdsRemoverBundleButtonParent.SetActive(true);
            }
        }

        /// <summary>
        /// Called after the bundle is bought. It applies the same label change that Start applies
        /// for ad-free users and hides the offer. OnWatchAdsClicked still decides its path from
        /// UserData.AdRemoved, not from this label.
        /// </summary>
        public void OnPurchasedAdsRemovalBundle()
        {
            WatchAdsButtonText.text = "COLLECT";
            AdsRemoverBundleButtonParent.SetActive(false);
        }

        protected void OnReportFightEndSuccess(global::Common.Assets.Scripts.Common.HttpMessages.ReportCampaignFightEndMessage.ResponseData responseData)
        {
            // Star count comes from the VictoryPopup survival and health flags. VisualFlow
            // recomputes it the same way for the animation.
            var starCount = GlobalCommon.GetCampaignLevelStarCount(VictoryPopup.AllHeroAlive, VictoryPopup.AllHero50PlusPercentHpLeft);

            // This compares against the stored campaign before the response replaces it, so
            // "farthest" means the level the player was on when the fight began.
            // It is kept for the ad events, which come after the update.
            _isFarthestCompletedLevel = ClientUserDataManager.Instance.UserData.Campaign.Race == GamePlayContext.CurrentFightRace
                && ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == GamePlayContext.CurrentFightLevelOrder;
            AnalyticsEventHelper.LevelComplete(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, _isFarthestCompletedLevel, starCount);

            // Pending rewards are replaced as a whole by the server's list, not merged with the
            // old one.
            ClientUserDataManager.Instance.UserData.UserPendingRewards.Clear();
            ClientUserDataManager.Instance.UserData.UserPendingRewards.AddRange(responseData.PendingRewards);

            // Evaluated while UserData.Campaign still holds the old progress, so it compares old
            // against new. For example, a stored level order of 4 and a response level order of 5
            // set the flag to true.
            GamePlayContext.CampaignProgressChangedAfterPreviousFight = (responseData.DailyCampaignData == null || responseData.CampaignData != null)
                && (ClientUserDataManager.Instance.UserData.Campaign.Race != responseData.CampaignData.Race
                || ClientUserDataManager.Instance.UserData.Campaign.LevelOrder != responseData.CampaignData.LevelOrder);

            // True if any reward is a hero card flagged IsNew.
            GamePlayContext.GotNewHeroAfterPreviousFight = responseData.Rewards.Any(r => r is ClientRewardHeroCard && (r as ClientRewardHeroCard).IsNew);

            // Stored campaign data is overwritten only when the response carries it. Otherwise the
            // old value is kept.
            if (responseData.CampaignData != null)
            {
                ClientUserDataManager.Instance.UserData.Campaign = responseData.CampaignData;
            }

            if (responseData.DailyCampaignData != null)
            {
                ClientUserDataManager.Instance.UserData.DailyCampaign = responseData.DailyCampaignData;
            }

            _isDailyRift = responseData.DailyCampaignData != null && responseData.CampaignData == null;
            // All main rewards are granted here, including any atoms VisualFlow will not display
            // because they exceed MaxDisplayRewards.
            ClientUserDataManager.Instance.ObtainRewards(responseData.Rewards, _isDailyRift ? GlobalCommon.SourceAndSinks.DailyRift : GlobalCommon.SourceAndSinks.Campaign);

            // Runs after ObtainRewards, because the lineup steps look for newly granted heroes in
            // InventoryHeroes.
            AutoEquipHeroes(responseData);

            // The listener is added here, but the button stays hidden until VisualFlow activates
            // it.
            HomeButton.onClick.AddListener(LoadTitleScene);

            // Stored for the extra-reward claim, which happens later through the ad flow.
            _rewards = responseData.Rewards;
            _extraRewards = responseData.ExtraRewards;
            _dbExtraRewardsId = responseData.DbExtraRewardId;

            // The fourth argument equals _isDailyRift, choosing between the daily title animation
            // and the star animation. The fifth is true only for a daily level whose
            // DailyCampaignData is Finished.
            StartCoroutine(VisualFlow(responseData.Rewards,
                responseData.ExtraRewards,
                responseData.DbExtraRewardId,
                !(responseData.DailyCampaignData == null || responseData.CampaignData != null),
                responseData.DailyCampaignData != null && responseData.CampaignData == null && responseData.DailyCampaignData.Finished));
        }

        /// <summary>
        /// Applies fixed lineup changes for certain Event1 levels, by level order. Levels not
        /// listed leave user data unchanged.
        /// </summary>
        private void AutoEquipHeroes(global::Common.Assets.Scripts.Common.HttpMessages.ReportCampaignFightEndMessage.ResponseData responseData)
        {
            // After Event1 level 2, every inventory hero at HeroTier.Original moves up one tier
            // and is saved through UpdateHero.
            if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Event1 && GamePlayContext.CurrentFightLevelOrder == 2)
            {
                foreach (var heroData in ClientUserDataManager.Instance.UserData.InventoryHeroes.Where(h => h.Tier == HeroTier.Original))
                {
                    heroData.Tier++;
                    ClientUserDataManager.Instance.UserData.UpdateHero(heroData);
                }
            }

            if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Event1 && GamePlayContext.CurrentFightLevelOrder == 3)
            {
                // Finds the rewarded hero card whose OccupationName matches. If the reward has no
                // such card, yiCard is null and nothing is equipped.
                var yiCard = responseData.Rewards.FirstOrDefault(r => r is ClientRewardHeroCard && (r as ClientRewardHeroCard).HeroData.OccupationName == "Player Hero Yi") as ClientRewardHeroCard;
                if (yiCard != null)
                {
                    // Fills Set1 back-row slot 0 first, or slot 1 if slot 0 is taken. If both are
                    // occupied, the hero is not placed.
                    if (!ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.ContainsKey(0))
                    {
                        ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.Add(0, new UserHeroData(yiCard.HeroData));
                    }
                    else if (!ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.ContainsKey(1))
                    {
                        ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.Add(1, new UserHeroData(yiCard.HeroData));
                    }
                }
            }
            else if (GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Event1 && GamePlayContext.CurrentFightLevelOrder == 6)
            {
                // After Event1 level 6, the matching hero card goes to Set1 back-row slot 1 only
                // if that slot is free. Set 2 and set 3 are then filled.
                var nicoleCard = responseData.Rewards.FirstOrDefault(r => r is ClientRewardHeroCard && (r as ClientRewardHeroCard).HeroData.OccupationName == "Player Hero Nicole") as ClientRewardHeroCard;
                if (nicoleCard != null && !ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.ContainsKey(1))
                {
                    ClientUserDataManager.Instance.UserData.Set1BackRowHeroes.Add(1, new UserHeroData(nicoleCard.HeroData));
                }

                AutoEquipSet2();
                AutoEquipSet3();
            }
        }

        /// <summary>
        /// Places specific inventory heroes into fixed Set2 slots. Each slot is filled only if the
        /// hero is owned and the slot is empty, so existing choices are never overwritten. The
        /// dictionaries receive the same objects held in InventoryHeroes.
        /// </summary>
        private void AutoEquipSet2()
        {
            var nicoleData = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == "Player Hero Nicole");
            if (nicoleData != null && !ClientUserDataManager.Instance.UserData.Set2FrontRowHeroes.ContainsKey(1))
            {
                ClientUserDataManager.Instance.UserData.Set2FrontRowHeroes.Add(1, nicoleData);
            }

            var yiData = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == "Player Hero Yi");
            if (yiData != null && !ClientUserDataManager.Instance.UserData.Set2BackRowHeroes.ContainsKey(0))
            {
                ClientUserDataManager.Instance.UserData.Set2BackRowHeroes.Add(0, yiData);
            }

            var isabelData = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == "Player Hero Isabel");
            if (isabelData != null && !ClientUserDataManager.Instance.UserData.Set2BackRowHeroes.ContainsKey(1))
            {
                ClientUserDataManager.Instance.UserData.Set2BackRowHeroes.Add(1, isabelData);
            }

            var odinData = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == "Player Hero Odin");
            if (odinData != null && !ClientUserDataManager.Instance.UserData.Set2BackRowHeroes.ContainsKey(2))
            {
                ClientUserDataManager.Instance.UserData.Set2BackRowHeroes.Add(2, odinData);
            }
        }

        /// <summary>
        /// Works like AutoEquipSet2 for Set3: front-row slots 0 to 2 and back-row slot 1, each
        /// filled only when empty and the hero is owned.
        /// </summary>
        private void AutoEquipSet3()
        {
            var nicoleData = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == "Player Hero Nicole");
            if (nicoleData != null && !ClientUserDataManager.Instance.UserData.Set3FrontRowHeroes.ContainsKey(0))
            {
                ClientUserDataManager.Instance.UserData.Set3FrontRowHeroes.Add(0, nicoleData);
            }

            var isabelData = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == "Player Hero Isabel");
            if (isabelData != null && !ClientUserDataManager.Instance.UserData.Set3FrontRowHeroes.ContainsKey(1))
            {
                ClientUserDataManager.Instance.UserData.Set3FrontRowHeroes.Add(1, isabelData);
            }

            var odinData = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == "Player Hero Odin");
            if (odinData != null && !ClientUserDataManager.Instance.UserData.Set3FrontRowHeroes.ContainsKey(2))
            {
                ClientUserDataManager.Instance.UserData.Set3FrontRowHeroes.Add(2, odinData);
            }

            var yiData = ClientUserDataManager.Instance.UserData.InventoryHeroes.FirstOrDefault(h => h.OccupationName == "Player Hero Yi");
            if (yiData != null && !ClientUserDataManager.Instance.UserData.Set3BackRowHeroes.ContainsKey(1))
            {
                ClientUserDataManager.Instance.UserData.Set3BackRowHeroes.Add(1, yiData);
            }
        }

        private void LoadTitleScene()
        {
            // Disabled first so repeated clicks cannot start a second scene load.
            HomeButton.interactable = false;
            var targetSceneName = "TitleScene";
            var loadingSceneName = "LoadingScene";
            // GamePlay and InGameHUD are unloaded on the way to TitleScene, with LoadingScene
            // shown in between.
            var scenesToUnload = new List<string>() { "GamePlay", "InGameHUD" };
            LevelTransition.LoadLevel(targetSceneName, loadingSceneName, scenesToUnload, new List<string>() { "Menu" }, 3000, true);
        }

        /// <summary>
        /// Drives the results presentation in steps: star or title animation, then each reward in
        /// turn, then the extra-reward panel. Each wait polls a flag that an animation-event
        /// callback sets.
        /// </summary>
        private IEnumerator VisualFlow(IEnumerable<ClientRewardBase> rewards, ClientRewardBase extraReward, int dbExtraRewardId, bool isDailyCampaign, bool finishDailyCampaign)
        {
            if (!isDailyCampaign)
            {
                // Each RegisterAnimationEvent call binds a callback to a clip at a normalized
                // time. Time 1f means the clip's end.
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayVictory", 0.4f, OnStartDisplayVictory);
                // Whichever DisplayStarN clip reaches its end sets _starsDisplayed, which releases
                // the wait below.
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar1", 1f, OnStarsDisplayed);
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar2", 1f, OnStarsDisplayed);
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar3", 1f, OnStarsDisplayed);
                // One star sound for each star: one point in DisplayStar1, two in DisplayStar2 and
                // three in DisplayStar3.
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar1", 0.6666667f, OnSingleStarDisplayed);
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar2", 0.25f, OnSingleStarDisplayed);
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar2", 0.875f, OnSingleStarDisplayed);
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar3", 0.15384616f, OnSingleStarDisplayed);
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar3", 0.53846157f, OnSingleStarDisplayed);
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayStar3", 0.9230769f, OnSingleStarDisplayed);

                var starCount = GlobalCommon.GetCampaignLevelStarCount(VictoryPopup.AllHeroAlive, VictoryPopup.AllHero50PlusPercentHpLeft);
                // StarCount must be set before the triggers fire, so the animator picks the
                // matching star clip.
                Screen.Animator.SetInteger("StarCount", starCount);
                Screen.Animator.SetTrigger("NormalCampaignLevel");
                Screen.Animator.SetTrigger("DisplayStar");
                while (!_starsDisplayed)
                {
                    yield return null;
                }
            }
            else
            {
                // A daily level plays DailyCampaignTitle instead of stars. Its end sets
                // _dailyCampaignTitleDisplayed.
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DailyCampaignTitle", 0.4f, OnStartDisplayVictory);
                SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DailyCampaignTitle", 1f, OnDailyCampaignTitleDisplayed);

                Screen.Animator.SetTrigger("DailyCampaignLevel");
                while (!_dailyCampaignTitleDisplayed)
                {
                    yield return null;
                }
            }

            yield return new WaitForSeconds(WaitBetweenRewardsDuration);
            // Composite rewards are flattened into atom rewards, and each atom gets its own
            // display item.
            var atomRewards = rewards.SelectMany(r => r.GetAtomRewards()).ToList();
            // For example, with 8 atoms only the first 6 are revealed, all on
            // RewardsAnchorsLists[5]. The other 2 are still granted, but not shown.
            for (var i = 0; i < Mathf.Min(MaxDisplayRewards, atomRewards.Count); ++i)
            {
                // Cleared before each reward, so the wait below holds until this reward's own
                // end-of-clip event.
                _rewardDisplayed = false;

                // The anchor layout is picked by the shown count: with 4 atoms,
                // RewardsAnchorsLists[3] is used and must hold at least 4 anchors. With more than
                // 6 atoms, the six-anchor layout RewardsAnchorsLists[5] is used.
                var rewardObj = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab("UICommon", // bundle name
                    string.Format("Controls/{0}", atomRewards[i].GetType().Name),
                    RewardsAnchorsLists[Mathf.Min(MaxDisplayRewards, atomRewards.Count) - 1][i].gameObject,
                    Vector2.zero);
                // The prefab path comes from the atom's runtime type name under Controls/. Each
                // atom type therefore needs a prefab with a CampaignFightEndReward component.
                rewardObj.GetComponent<CampaignFightEndReward>().SetReward(atomRewards[i]);
                rewardObj.GetComponent<CampaignFightEndReward>().SetSortingLayer(Screen.SortingLayerName, 2);

                // Rare rewards play RareRewardShow, with a start sound and a splash near the end.
                // Other rewards play RewardShow.
                if (atomRewards[i].IsRareReward())
                {
                    rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator.SetTrigger("ShowRareReward");

                    SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 1f, OnRewardDisplayed);
                    // The lambda reads the shared loop variable i when it fires. It still points
                    // at this reward because the loop does not move on until the later 1f event.
                    SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 0.9756098f, () => OnRewardTouchScreen(RewardsAnchorsLists[Mathf.Min(MaxDisplayRewards, atomRewards.Count) - 1][i].gameObject));
                    SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 0f, OnRareRewardStart);
                }
                else
                {
                    rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator.SetTrigger("ShowReward");

                    SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RewardShow", 1f, OnRewardDisplayed);
                    SellaRo.Assets.Scripts.Client.Common.Helpers.AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RewardShow", 0.8333333f, () => OnRewardTouchScreen(RewardsAnchorsLists[Mathf.Min(MaxDisplayRewards, atomRewards.Count) - 1][i].gameObject));
                }
                
                // Added before the wait so that index i in _rewardObjs matches atom i.
                _rewardObjs.Add(rewardObj);
                while (!_rewardDisplayed)
                {
                    yield return null;
                }

                // Short pause between rewards. The same pause also comes once before the first
                // reward.
                yield return new WaitForSeconds(WaitBetweenRewardsDuration);
            }

            var extraRewardDisplayed = false;
            // The extra reward item is created and placed on ExtraRewardAnchor in every case.
            // Whether its panel is revealed is decided below.
            _extraRewardObj = global::Scripts.Client.Common.ResourceManager.InstantiateRectTransformPrefab("UICommon", // bundle name
                string.Format("Controls/{0}", extraReward.GetType().Name),
                ExtraRewardAnchor,
                Vector2.zero);
            _extraRewardObj.GetComponent<CampaignFightEndReward>().SetReward(extraReward);
            _extraRewardObj.GetComponent<CampaignFightEndReward>().SetSortingLayer(Screen.SortingLayerName, 3);
            var rewardAnimator = _extraRewardObj.GetComponentInChildren<CampaignFightEndReward>().RewardAnimator;
            if (rewardAnimator != null)
            {
                // The item's own reveal animation is turned off, so it sits static in the panel.
                rewardAnimator.enabled = false;
            }

            // The panel is revealed only when the reward can be claimed now: either ads are
            // removed or a rewarded video is ready. Otherwise only Home appears.
            if (ClientUserDataManager.Instance.UserData.AdRemoved || Advertisement.IsReady("rewardedVideo"))
            {
                // Fades the panel alpha from 0 to 1 over ScaleAndMoveRewardDuration. The
                // completion callback releases the wait below.
                global::Assets.Scripts.Client.Common.ITweenHelper.ValueTo(ExtraRewardPanel.gameObject, 0f, 1f, ScaleAndMoveRewardDuration, iTween.LoopType.none, iTween.EaseType.linear, d => { ExtraRewardPanel.alpha = d; }, () => { extraRewardDisplayed = true; });

                while (!extraRewardDisplayed)
                {
                    yield return null;
                }

                var pulse = WatchAdsButton.gameObject.AddComponent<PulseThis>();
                pulse.Setup(1.2f, 1.2f, 1f, iTween.EaseType.linear, 0.5f, true, 3);

                // Interaction is enabled only after the fade, so the watch button cannot be used
                // while the panel is still invisible.
                ExtraRewardPanel.interactable = true;
                HomeButton.gameObject.SetActive(true);

                // Analytics quantity is 0 when the extra reward is not a single atom reward.
                var quantity = _extraRewards is IAtomReward
                    ? (_extraRewards as IAtomReward).TheQuantity
                    : 0;

                // The ad offer is logged only for players who still see ads.
                if (!ClientUserDataManager.Instance.UserData.AdRemoved)
                {
                    AnalyticsEventHelper.AdOffer(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, _isFarthestCompletedLevel, _extraRewards.GetRewardType(), quantity);
                }
            }
            else
            {
                HomeButton.gameObject.SetActive(true);
            }

            // After Event1 level 4, the Mythril tutorial is shown once, and only if it has not
            // been viewed.
            if (!TutorialManager.Instance.TutorialViewed(TutorialManager.TutorialType.TutorialMythril)
                && GamePlayContext.CurrentFightRace == GlobalCommon.CampaignRace.Event1 && GamePlayContext.CurrentFightLevelOrder == 4)
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialMythril, 0f);
            }
        }

        /// <summary>
        /// Animation-event callback that ends the daily-title wait in VisualFlow.
        /// </summary>
        private void OnDailyCampaignTitleDisplayed()
        {
            _dailyCampaignTitleDisplayed = true;
        }

        private void OnSingleStarDisplayed()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "LevelFinishStarGet");
        }

        private void OnStartDisplayVictory()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
        }

        /// <summary>
        /// Animation-event callback that ends the star wait in VisualFlow. It is bound to the end
        /// of all three star clips.
        /// </summary>
        public void OnStarsDisplayed()
        {
            _starsDisplayed = true;
        }

        /// <summary>
        /// Animation-event callback that ends the wait for the current reward in VisualFlow.
        /// </summary>
        private void OnRewardDisplayed()
        {
            _rewardDisplayed = true;
        }

        /// <summary>
        /// Plays the reward sound and spawns a GoldSplash particle at the given reward anchor.
        /// </summary>
        private void OnRewardTouchScreen(GameObject rewardAnchor)
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ItemRewarded");
            var goldSplash = global::Scripts.Client.Common.ResourceManager.InstantiatePrefab("UICommon", // bundle name
                "Particles/GoldSplash",
                rewardAnchor,
                Vector3.zero, Quaternion.identity);

            // Puts the particles on the screen's sorting layer at order 1, while reward items use
            // order 2.
            var goldSplashParticleRenderSortingLayer = goldSplash.AddComponent<global::SellaRo.Assets.Scripts.Client.Common.Helpers.SetParticleSystemRendererSortingLayer>();
            goldSplashParticleRenderSortingLayer.SortingLayerName = Screen.SortingLayerName;
            goldSplashParticleRenderSortingLayer.SortingOrder = 1;
        }

        private void OnRareRewardStart()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
        }

        /// <summary>
        /// Opens the bundle purchase popup on the global ScreenStack. Its buy callback starts the
        /// real-money purchase and shows a loading circle tied to that pending action.
        /// </summary>
        private void OnAdsRemoverBundleButtonClicked()
        {
            global::Scripts.Client.UI.BasicControls.ScreenStack.Instance.StartCoroutine(
                global::Scripts.Client.UI.BasicControls.ScreenStack.Instance.PushScreenNew<AdRemovalBundlePurchaseScreen>(
                    "Screens/AdRemovalBundlePurchaseScreen/Screen",
                    screen =>
                    {
                        screen.Setup(new ProductAdRemovalBundle(_adsRemovalBundleProduct));
                        screen.BuyProductClicked = product =>
                        {
                            var pendingAction = OnlineShopPanel.BuyRealMoneyProduct((product as ProductAdRemovalBundle).Product);
                            global::SellaRo.Assets.Scripts.Client.UI.BasicControls.LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
                        };
                    },
                    global::Scripts.Client.UI.BasicControls.ScreenFade.FadeinTypes.ClassicPopup, true, true, false, null));
        }

        /// <summary>
        /// Ad-free users get the extra reward at once, with no video. If no video is ready, the
        /// click does nothing.
        /// </summary>
        private void OnWatchAdsClicked()
        {
            if (ClientUserDataManager.Instance.UserData.AdRemoved)
            {
                RewardUserForWatchingAds(ClientUserDataManager.Instance.UserData.UserId);
            }
            else if (Advertisement.IsReady("rewardedVideo"))
            {
                // Home is locked while the video plays. It is re-enabled on skip or failure, or
                // once the extra reward is granted and shown.
                HomeButton.interactable = false;

                // gamerSid carries the user id. HandleShowResult receives the video's outcome.
                var options = new ShowOptions() { resultCallback = HandleShowResult, gamerSid = ClientUserDataManager.Instance.UserData.UserId.ToString() };
                Advertisement.Show("rewardedVideo", options);

                var quantity = _extraRewards is IAtomReward
                    ? (_extraRewards as IAtomReward).TheQuantity
                    : 0;
                // Logged when the video starts, using the same quantity rule as the ad offer
                // event.
                AnalyticsEventHelper.AdStart(GamePlayContext.CurrentFightRace, GamePlayContext.CurrentFightLevelOrder, _isFarthestCompletedLevel, _extraRewards.GetRewardType(), quantity);
            }
        }

        /// <summary>
        /// Only a finished video claims the reward. A skipped or failed video just restores Home,
        /// and the panel stays so the player can try again.
        /// </summary>
        private void HandleShowResult(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    // Home stays disabled here; UserGotExtraRewards re-enables it once the claim
                    // has been shown.
                    RewardUserForWatchingAds(ClientUserDataManager.Instance.UserData.UserId);
                    AnalyticsEventHelper.AdComplete();
                    break;
                case ShowResult.Skipped:
                    HomeButton.interactable = true;
                    AnalyticsEventHelper.AdSkip();

                    Debug.LogWarning("Video was skipped.");
                    break;
                case ShowResult.Failed:
                    HomeButton.interactable = true;

                    Debug.LogError("Video failed to show.");
                    break;
            }
        }

        /// <summary>
        /// Asks the server to confirm the extra reward for _dbExtraRewardsId. Only a positive
        /// Result applies it, through UserGotExtraRewards.
        /// </summary>
        private void RewardUserForWatchingAds(int userId)
        {
            // The button is hidden before the request so the extra reward cannot be claimed twice.
            // On a refused claim or a network error only Home is restored, not this button.
            WatchAdsButton.gameObject.SetActive(false);

            var message = new WatchAdsAfterFightMessage(new WatchAdsAfterFightMessage.RequestData
            {
                UserId = userId,
                ExtraRewardId = _dbExtraRewardsId
            });
            // Sends the request with a 15f timeout argument. The returned pending action drives
            // the loading circle created below.
            var pendingAction = global::Assets.Scripts.Client.Common.HttpMessageManager.SendHttpMessage<WatchAdsAfterFightMessage.RequestData, WatchAdsAfterFightMessage.ResponseData>(message,
                response =>
                {
                    if (response.Result)
                    {
                        StartCoroutine(UserGotExtraRewards(_extraRewards));
                    }
                    else
                    {
                        global::Scripts.Client.UI.BasicControls.ScreenStack.Instance.PopupNoCloseButton(response.ErrorMessage, "OK", null, null, null);
                        HomeButton.interactable = true;
                    }
                },
                (error, errorDetails) =>
                {
                    global::Scripts.Client.UI.BasicControls.ScreenStack.Instance.PopupNoCloseButton("Network Error!", "OK", null, null, null);
                    HomeButton.interactable = true;
                },
                15f, null);
            Scripts.Client.UI.BasicControls.LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }
        
        /// <summary>
        /// Grants the confirmed extra reward locally, refreshes inventory and hero listeners, then
        /// animates it into the matching displayed reward.
        /// </summary>
        private IEnumerator UserGotExtraRewards(ClientRewardBase extraReward)
        {
            // Same source tag as the main rewards: DailyRift for a daily level, Campaign
            // otherwise.
            extraReward.Reward(ClientUserDataManager.Instance.UserData, _isDailyRift ? GlobalCommon.SourceAndSinks.DailyRift : GlobalCommon.SourceAndSinks.Campaign);
            ClientUserDataManager.Instance.FireUserInventoryDataRefreshedEvent();
            ClientUserDataManager.Instance.FireUserHeroDataRefreshedEvent();

            // This looks up the first displayed atom reward of the same type as the extra reward;
            // _rewardObjs holds one object for each, in order. With none, the extra reward stays
            // shown in its panel.
            var previousGotRewardIndex = _rewards.SelectMany(r => r.GetAtomRewards()).Take(_rewardObjs.Count).ToList().FindIndex(r => r.IsSameType(extraReward));
            // With no matching displayed reward, Home is restored and the coroutine stops, so no
            // merge animation plays.
            if (previousGotRewardIndex < 0)
            {
                HomeButton.interactable = true;
                yield break;
            }
            // Moving the reward's anchor to last sibling makes it draw above the other anchors
            // during the merge.
            var rewardAnchor = _rewardObjs[previousGotRewardIndex].transform.parent;
            rewardAnchor.SetAsLastSibling();

            // The item's animator is disabled so it does not override the tweened position and
            // scale.
            _extraRewardObj.GetComponentInChildren<Animator>().enabled = false;
            // Passing true keeps the world position while reparenting, so the item starts where it
            // was shown in the panel.
            _extraRewardObj.GetComponent<RectTransform>().SetParent(rewardAnchor, true);
            _extraRewardObj.GetComponent<RectTransform>().SetAsLastSibling();
            
            // Path from the item's current anchored position to zero, which is the centre of the
            // target anchor.
            var newPosition = _extraRewardObj.GetComponent<RectTransform>().anchoredPosition3D;
            var path = new[] {
                newPosition,
                new Vector3(0, 0, 0)
            };

            var currentScale = _extraRewardObj.GetComponent<RectTransform>().localScale.x;
            // Move and scale run in parallel over ScaleAndMoveRewardDuration. The scale tween goes
            // from the current x scale to 1 on both axes.
            ITweenHelper.MoveAlongPath(_extraRewardObj, path, iTween.EaseType.easeOutCubic, iTween.LoopType.none, ScaleAndMoveRewardDuration);
            ITweenHelper.ValueTo(_extraRewardObj, currentScale, 1f, ScaleAndMoveRewardDuration, iTween.LoopType.none, iTween.EaseType.linear,
                    d => { _extraRewardObj.GetComponent<RectTransform>().localScale = new Vector3(d, d, 1f); });
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");

            // Waits the full tween time, so the item has arrived before the panel is hidden and
            // the merge is applied.
            yield return new WaitForSeconds(ScaleAndMoveRewardDuration);
            
            ExtraRewardPanel.gameObject.SetActive(false);
            HomeButton.interactable = true;

            // The extra reward is merged into the matching displayed reward and pulsed, then the
            // flying copy is hidden.
            _rewardObjs[previousGotRewardIndex].GetComponent<CampaignFightEndReward>().Merge(extraReward);
            ITweenHelper.Pulse(_rewardObjs[previousGotRewardIndex], 1.3f, 1.3f, 1f, iTween.EaseType.linear, 0.25f, false, 0f);
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ItemRewarded");

            _extraRewardObj.SetActive(false);
        }
    }
}
