/*
 * Grants a purchase's rewards to the user data on Start, then plays a reveal sequence before the
 * player can leave. A coroutine waits for the screen's title animation to end. It then shows each
 * atomic reward one at a time in an anchor layout chosen by how many are shown, and waits for each
 * reward's show animation to finish. Animation-event callbacks set two flags that the coroutine
 * polls, so the sequence moves forward only when the animators fire those events. The home button
 * appears last; it closes the screen and runs follow-ups chosen by the public flags and the
 * RewardsCollected callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.Audio;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.CampaignFightEndRewards;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using TMPro;
using UnityEngine.UI;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    [AssetBundle("Menu")]
    public class PurchaseSuccessScreen : ScreenLogic
    {
        /// <summary>
        /// When set, closing through the home button opens the shop's back-to-inventory tutorial.
        /// </summary>
        [HideInInspector]
        public bool ShowTutorialBackToInventoryScreen;
        /// <summary>
        /// When set, closing through the home button makes the main screen's in-app purchases panel
        /// show its hero packs again.
        /// </summary>
        [HideInInspector]
        public bool RefreshOnlineShopPanelProductPanels;

        /// <summary>
        /// Eleven is the most rewards shown at once, which matches the eleven anchor layouts below.
        /// </summary>
        private const int MaxDisplayRewards = 11;

        // Set in Editor.
        public TMP_Text Title;
        public Button HomeButton;
        public RectTransform RewardsBottomLine;
        /// <summary>
        /// Invoked last in OnHomeButtonClicked, and only if something is assigned.
        /// </summary>
        public Action RewardsCollected;
        public SourceAndSinks RewardSource;

        /// <summary>
        /// List N holds the anchors used when exactly N rewards are shown, so it needs at least N
        /// entries. For example, 3 rewards go under RewardsAnchorList3[0], [1] and [2].
        /// </summary>
        public List<RectTransform> RewardsAnchorList1 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList2 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList3 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList4 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList5 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList6 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList7 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList8 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList9 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList10 = new List<RectTransform>();
        public List<RectTransform> RewardsAnchorList11 = new List<RectTransform>();

        /// <summary>
        /// Filled in Start in order 1 to 11, so index count - 1 picks the layout for that count.
        /// </summary>
        public List<List<RectTransform>> RewardsAnchorsLists = new List<List<RectTransform>>();

        // Set manually.
        public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();

        /// <summary>
        /// Collects every reward object that VisualFlow instantiates.
        /// </summary>
        private readonly List<GameObject> _rewardObjs = new List<GameObject>();

        /// <summary>
        /// Set only by animation-event callbacks and polled by VisualFlow to pace the sequence.
        /// </summary>
        private bool _titleDisplayed;
        private bool _rewardDisplayed;

        /// <summary>
        /// Pause in seconds after the title and after each reward.
        /// </summary>
        private const float WaitBetweenRewardsDuration = 0.1f;

        private void Start()
        {
            _titleDisplayed = false;
            _rewardDisplayed = false;

            // The add order matters, because VisualFlow selects a layout by position in this list.
            RewardsAnchorsLists.Add(RewardsAnchorList1);
            RewardsAnchorsLists.Add(RewardsAnchorList2);
            RewardsAnchorsLists.Add(RewardsAnchorList3);
            RewardsAnchorsLists.Add(RewardsAnchorList4);
            RewardsAnchorsLists.Add(RewardsAnchorList5);
            RewardsAnchorsLists.Add(RewardsAnchorList6);
            RewardsAnchorsLists.Add(RewardsAnchorList7);
            RewardsAnchorsLists.Add(RewardsAnchorList8);
            RewardsAnchorsLists.Add(RewardsAnchorList9);
            RewardsAnchorsLists.Add(RewardsAnchorList10);
            RewardsAnchorsLists.Add(RewardsAnchorList11);

            // Obtain rewards.
            ClientUserDataManager.Instance.ObtainRewards(Rewards, RewardSource);

            // Rewards must already be assigned here, because they are granted just above and then
            // displayed from the same list.
            StartCoroutine(VisualFlow(Rewards));

            // Set home button.
            HomeButton.onClick.AddListener(OnHomeButtonClicked);
            // Kept hidden until VisualFlow has shown every displayed reward.
            HomeButton.gameObject.SetActive(false);
        }

        private void OnHomeButtonClicked()
        {
            // Hiding the button at once stops a second click from running these steps again.
            HomeButton.gameObject.SetActive(false);
            ScreenStack.Instance.RemoveScreen(this);

            if (ShowTutorialBackToInventoryScreen)
            {
                TutorialManager.Instance.DisplayTutorial(TutorialManager.TutorialType.TutorialShop_BackToInventory);
            }
            if (RefreshOnlineShopPanelProductPanels)
            {
                // The panel type enum is cast to the sub-panel index that MainScreen expects.
                var onlineShopPanel = MainScreen.Instance.GetSubPanel<OnlineShopPanel>((int)MainScreen.PanelTypes.InAppPurchases);
                onlineShopPanel.ShowHeroPacks();
            }
            if (RewardsCollected != null)
            {
                RewardsCollected();
            }
        }

        private IEnumerator VisualFlow(List<ClientRewardBase> rewards)
        {
            // Each reward is flattened into its atomic parts, and the layout and display count
            // depend on this total.
            var atomRewards = rewards.SelectMany(r=>r.GetAtomRewards()).ToList();
            // The bottom line is moved down to make room. 10 or more atoms shift it by 360 and 7
            // to 9 atoms shift it by 180, so 8 atoms give -180 and 6 leave it where it is.
            if (atomRewards.Count >= 10)
            {
                RewardsBottomLine.anchoredPosition += new Vector2(0, -360);
            }
            else if (atomRewards.Count >= 7)
            {
                RewardsBottomLine.anchoredPosition += new Vector2(0, -180);
            }

            // The event at the clip's end sets _titleDisplayed, and the one at 44/66 of the clip
            // plays the title sound.
            AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayTitle", 1f, OnTitleDisplayed);
            AnimationEventHandler.RegisterAnimationEvent(Screen.Animator, "DisplayTitle", 44f / 66f, OnStartDisplayTitle);

            while(!_titleDisplayed)
            {
                yield return null;
            }

            yield return new WaitForSeconds(WaitBetweenRewardsDuration);

            // With 14 atoms, 11 are shown using RewardsAnchorList11, and the other 3 are granted
            // but not displayed.
            var displayCount = Mathf.Min(MaxDisplayRewards, atomRewards.Count);
            for (int i = 0; i < displayCount; i++)
            {
                // Resetting the flag makes the wait below block on this reward's own end event,
                // not the previous one's.
                _rewardDisplayed = false;

                // Display reward.
                var rewardObj =
                    ResourceManager.InstantiateRectTransformPrefab("UICommon",
                        "Controls/" + atomRewards[i].GetType().Name,
                        RewardsAnchorsLists[displayCount - 1][i].gameObject);

                // The prefab above comes from "Controls/" plus the reward's runtime type name,
                // parented under anchor i of the chosen layout.
                rewardObj.GetComponent<CampaignFightEndReward>().SetReward(atomRewards[i]);
                // Sorting order 2 keeps the reward above the gold splash, which
                // OnRewardTouchScreen places at order 1.
                rewardObj.GetComponent<CampaignFightEndReward>().SetSortingLayer(Screen.SortingLayerName, 2);

                // Rare rewards play a different trigger and clip and add a sound at the clip's
                // start.
                if (atomRewards[i].IsRareReward())
                {
                    rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator.SetTrigger("ShowRareReward");
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 1f, OnRewardDisplayed);
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 40f / 41f, () => OnRewardTouchScreen(RewardsAnchorsLists[displayCount - 1][i].gameObject));
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RareRewardShow", 0f, OnRareRewardStart);
                }
                else
                {
                    rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator.SetTrigger("ShowReward");
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RewardShow", 1f, OnRewardDisplayed);
                    // At 5/6 of the clip the reward "lands", which plays a sound and spawns
                    // particles at its anchor.
                    AnimationEventHandler.RegisterAnimationEvent(rewardObj.GetComponent<CampaignFightEndReward>().RewardAnimator, "RewardShow", 5f / 6f, () => OnRewardTouchScreen(RewardsAnchorsLists[displayCount - 1][i].gameObject));
                }

                _rewardObjs.Add(rewardObj);

                // Control stays here until OnRewardDisplayed fires at the end of this reward's
                // show clip.
                while (!_rewardDisplayed)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(WaitBetweenRewardsDuration);
            }

            // The button is enabled only after the whole reveal, so the screen cannot be closed
            // mid-sequence.
            HomeButton.gameObject.SetActive(true);

            // The check uses the original rewards, not the atoms. An ad-removal purchase is passed
            // to a CampaignFightEndScreen only if one is on the stack.
            if (rewards.Any(r=>r.GetRewardType() == ClientRewardBase.RewardType.AdRemover))
            {
                var campaignScreen = ScreenStack.Instance.GetScreen<CampaignFightEndScreen>();

                if (campaignScreen != null)
                {
                    campaignScreen.OnPurchasedAdsRemovalBundle();
                }
            }
        }

        private void OnStartDisplayTitle()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
        }

        private void OnTitleDisplayed()
        {
            _titleDisplayed = true;
        }

        /// <summary>
        /// Unlike the other callbacks this one is public, and it only releases the wait in
        /// VisualFlow.
        /// </summary>
        public void OnRewardDisplayed()
        {
            _rewardDisplayed = true;
        }

        /// <summary>
        /// Plays the landing sound and spawns a gold splash under the given anchor, rendered on the
        /// screen's sorting layer.
        /// </summary>
        private void OnRewardTouchScreen(GameObject rewardAnchor)
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "ItemRewarded");

            var particles = ResourceManager.InstantiatePrefab("UICommon", "Particles/GoldSplash",
                                              rewardAnchor);
            var setParticleRenderer = particles.AddComponent<SetParticleSystemRendererSortingLayer>();
            setParticleRenderer.SortingLayerName = Screen.SortingLayerName;
            setParticleRenderer.SortingOrder = 1;
        }

        private void OnRareRewardStart()
        {
            SFXPlayer.Instance.PlayOneShot(SFXPlayer.SfxGroup.UI, "HeroLevelUp");
        }
    }
}
