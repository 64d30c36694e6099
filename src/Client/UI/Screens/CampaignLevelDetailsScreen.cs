/*
 * Shows the details of one campaign level before a fight: its title, the stars earned, enemy cards
 * and possible rewards, and handles the fight, cancel and info buttons. Start wires the buttons
 * and builds every section from Race and LevelOrder, so both must be set before Start runs. Fight
 * first checks stamina and may open a no-stamina popup whose callbacks refill stamina with
 * diamonds (then retry the fight), open the shop, or buy a stamina bundle. When the level equals
 * the campaign progress stored in user data, a before-battle dialogue plays first and the fight
 * starts when it ends. StartFight asks the server to join the fight, and the static
 * OnJoinFightSuccess then deducts stamina, fills GamePlayContext and loads the level scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using SmartLocalization;

using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using static Common.Assets.Scripts.Common.GlobalCommon;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.Configs;
using Assets.Scripts.Client.GamePlay.Configs;
using Common;
using Common.Assets.Scripts.Common.HttpMessages;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Client.Common;

namespace SellaRo.Assets.Scripts.Client.UI.Screens {
	/// <summary>
	/// The screen is also its own monster comparer: equality is by OccupationName, and the order
	/// puts non-bosses before bosses, then sorts by Tier, then by HeroLevel; SetupMonsters uses
	/// both.
	/// </summary>
	public class CampaignLevelDetailsScreen : ScreenLogic, IEqualityComparer<LevelMonsterData>, IComparer<LevelMonsterData> {
		/// <summary>
		/// Upper limit on enemy cards; only non-boss monsters are trimmed to reach it.
		/// </summary>
		private const int MaxDisplayMonster = 4;

		/// <summary>
		/// Races at or above this value never set the CampaignPanel replay fields in StartFight.
		/// </summary>
		private const CampaignRace FirstUntrackedRace = (CampaignRace)104;

		/// <summary>
		/// Hidden from the inspector; the code that creates the screen must assign it before Start,
		/// which reads it only once.
		/// </summary>
		[HideInInspector]
		public CampaignRace Race;

		[HideInInspector]
		public int LevelOrder;

		public Button ButtonFight;

		public Button ButtonCancel;

		public TMP_Text Title;

		public Button ButtonInfo;

		public GameObject MonstersParent;

		public GameObject InfoPanel;

		public Button FullScreenTouchArea;

		public CampaignMonsterHeroCard MonsterHeroCardPrefab;

		public GameObject RewardsParent;

		/// <summary>
		/// Star images are switched on by position, so the first starCount images stay visible.
		/// </summary>
		public List<Image> Stars = new List<Image>();

		private void Start() {
			// The touch area starts hidden so it only catches taps while the info panel is open.
			FullScreenTouchArea.gameObject.SetActive(false);

			ButtonFight.onClick.AddListener(OnFightClicked);
			ButtonCancel.onClick.AddListener(OnCancelClicked);
			ButtonInfo.onClick.AddListener(OnInfoClicked);
			FullScreenTouchArea.onClick.AddListener(ExitInfoPanel);
			SetupTitleAndDescription(Race, LevelOrder);
			SetupStars(Race, LevelOrder);
			SetupMonsters(Race, LevelOrder);
			SetupRewards(Race, LevelOrder);
		}

		/// <summary>
		/// A race or level missing from StarCountMap gives 0 stars. With 2 stars and 3 images,
		/// images 0 and 1 are shown and image 2 is hidden; a count above Stars.Count simply shows
		/// every image.
		/// </summary>
		private void SetupStars(CampaignRace race, int levelOrder) {
			var starCount = 0;
			var campaignProgress = ClientUserDataManager.Instance.UserData.Campaign;
			if( campaignProgress.StarCountMap.ContainsKey( race ) && campaignProgress.StarCountMap[race].ContainsKey( levelOrder ) )
				starCount = campaignProgress.StarCountMap[race][levelOrder];
			
			for (var j = 0; j < Stars.Count; j++)
				Stars [j].gameObject.SetActive (j < starCount);	
		}

		private void SetupMonsters(CampaignRace race, int levelOrder) {
			List<LevelMonsterData> monsters = new List<LevelMonsterData>();

			// Races at or above RaceDaily build their list wave by wave, with each monster
			// adjusted for the player's daily campaign; other races read the static
			// LevelMonsterConfigs directly.
			if (race >= CampaignRace.RaceDaily)
			{
				var waveCount = GamePlayConfigManager.Instance.GetWaveCount(race, levelOrder);
				for (var waveIndex = 0; waveIndex < waveCount; waveIndex++)
				{
					List<LevelMonsterData> frontRowMonsterConfigs = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(race, levelOrder, waveIndex, true);
					var frontRowMonsterCount = frontRowMonsterConfigs.Count;
					List<LevelMonsterData> backRowMonsterConfigs = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(race, levelOrder, waveIndex, false);

					monsters.AddRange(frontRowMonsterConfigs.Select((LevelMonsterData t, int j) => SellaRo.Assets.Scripts.Client.GamePlay.CampaignAIPlayer.AdjustMonsterDataForDailyCampaign(t, ClientUserDataManager.Instance.UserData.DailyCampaign, Race, levelOrder, waveIndex, j)).ToList<LevelMonsterData>());
					// Back-row indices continue after the front row, so with 3 front monsters the
					// first back monster is adjusted with index 3.
					monsters.AddRange(backRowMonsterConfigs.Select((LevelMonsterData t, int j) => SellaRo.Assets.Scripts.Client.GamePlay.CampaignAIPlayer.AdjustMonsterDataForDailyCampaign(t, ClientUserDataManager.Instance.UserData.DailyCampaign, Race, levelOrder, waveIndex, j + frontRowMonsterCount)));
				}

				// For each occupation, only the strongest entry by Compare is kept (the last one
				// after sorting). For example, Tier 1 Level 5 and Tier 2 Level 3 of one occupation
				// keep the Tier 2 entry.
				List<LevelMonsterData> distinctMonsterDatas = new List<LevelMonsterData>();
				List<string> occupations = monsters.Select((LevelMonsterData lm) => lm.OccupationName).Distinct().ToList();
				foreach (var ocName in occupations)
				{
					List<LevelMonsterData> monstersFromSameOccupation = monsters.Where((LevelMonsterData lm) => lm.OccupationName == ocName).ToList();
					monstersFromSameOccupation.Sort(this);
					distinctMonsterDatas.Add(monstersFromSameOccupation.Last());
				}
				monsters = distinctMonsterDatas;
				monsters.Sort(this);
			}
			else
			{
				// Distinct(this) keeps the first monster of each occupation in wave order, not the
				// strongest one.
				monsters = GamePlayConfigManager.Instance.LevelMonsterConfigs[race][levelOrder].SelectMany(wave => wave).Distinct(this).ToList();
				monsters.Sort(this);
			}
			// After sorting, the first non-boss is always the weakest one, so each pass removes
			// the weakest. Six monsters with one boss lose two non-bosses and leave four. If only
			// bosses remain, the loop stops and more than four cards are shown.
			if (monsters.Count > MaxDisplayMonster)
			{
				var extraMonsterCount = monsters.Count - MaxDisplayMonster;
				for (var i = 0; i < extraMonsterCount; i++)
				{
					var lowGradeMonster = monsters.FirstOrDefault(m => !m.IsBoss);
					if (lowGradeMonster == null)
						break;
					monsters.Remove(lowGradeMonster);
				}
			}

			foreach (var monster in monsters)
			{
				GameObject mhCardGo = Instantiate(MonsterHeroCardPrefab.gameObject, Vector3.zero, Quaternion.identity, MonstersParent.transform);
				// Resets the card to the parent's local origin after parenting.
				mhCardGo.transform.localPosition = Vector3.zero;
				mhCardGo.GetComponent<CampaignMonsterHeroCard>().SetMonsterData(monster);
			}
		}

		/// <summary>
		/// One icon is shown per loot type that is present, however many entries of that type
		/// exist. The gold and shard amounts come from DailyCampaignLootDrop.GetLootDropCount with
		/// the daily campaign HeroTotalLevel and 0 for every race, not from the level's own
		/// entries.
		/// </summary>
		private void SetupRewards(CampaignRace race, int levelOrder)
		{
			List<LootDropItemData> rewardConfigs = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].LootDropsAfterwards;
			var dropRate = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].ElementShardDropRateOf10000;
			var elementType = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].ElementShardDropElement;

			if (rewardConfigs.Any(ri => ri.LootType == LootDropType.Gold)) {
				var goldDisplay = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardGold", RewardsParent, Vector2.zero);
				goldDisplay.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Gold,
					DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, 0));
			}

			if (rewardConfigs.Any(ri => ri.LootType == LootDropType.RandomOwnedHeroCard))
			{
				var chOwnedGo = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardHeroCard", RewardsParent, Vector2.zero);
				chOwnedGo.GetComponent<DailyBonusItemHeroCard>().SetupOwnedHeroCard();
			}

			if (rewardConfigs.Any(ri => ri.LootType == LootDropType.RandomNewHeroCard))
			{
				var chNewGo = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardHeroCard", RewardsParent, Vector2.zero);
				chNewGo.GetComponent<DailyBonusItemHeroCard>().SetupNewHeroCard();
			}

			// Shards appear only with a positive drop rate and a non-Void element. An element
			// outside the five cases below still creates the prefab, but Setup is never called on
			// it.
			if (dropRate > 0 && elementType != GemElement.Void) {
				var elementShardGo = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);

				switch (elementType) {
					case GemElement.Gold:
						elementShardGo.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardGold,
							DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, 0));
						break;
					case GemElement.Wood:
						elementShardGo.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWood,
							DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, 0));
						break;
					case GemElement.Water:
						elementShardGo.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWater,
							DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, 0));
						break;
					case GemElement.Fire:
						elementShardGo.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardFire,
							DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, 0));
						break;
					case GemElement.Earth:
						elementShardGo.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardEarth,
							DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, 0));
						break;
				}

			}
		}

		/// <summary>
		/// Daily races show "Level N"; other races show "Level R-N" with R equal to the race value
		/// plus one. For example, race value 0 and levelOrder 5 give "Level 1-5", where the word
		/// "Level" is localized.
		/// </summary>
		private void SetupTitleAndDescription(CampaignRace race, int levelOrder) {
			if (race >= CampaignRace.RaceDaily)
			{
				Title.text = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue("UI.Common.Level"), levelOrder);
			}
			else
			{
				Title.text = string.Format("{0} {1}-{2}", LanguageManager.Instance.GetTextValue("UI.Common.Level"), 1 + (int)race, levelOrder);
			}

		}

		private void OnCancelClicked() {
			ScreenStack.Instance.RemoveScreen(this);
		}

		/// <summary>
		/// Also enables the full-screen area, whose click calls ExitInfoPanel to hide both again.
		/// </summary>
		private void OnInfoClicked() {
			InfoPanel.SetActive(true);
			FullScreenTouchArea.gameObject.SetActive(true);
			
		}

		private void ExitInfoPanel()
		{
			InfoPanel.SetActive(false);
			FullScreenTouchArea.gameObject.SetActive(false);
		}

		private void OnFightClicked() {
			// With zero or negative stamina the fight is not started; the popup callbacks below
			// decide what happens next.
			if (ClientUserDataManager.Instance.UserData.CurrentStamina <= 0) {
				StartCoroutine( ScreenStack.Instance.PushScreenNew<NoStaminaPopup>("Screens/NoStaminaPopup/Screen",
					popup => {
						popup.ExchangeSmallStaminaRefillClicked = OnExchangeStaminaClicked;
						popup.GoToShopClicked = OnGoToShopClicked;
						popup.PurchaseDoubleStaminaClicked = OnPurchaseDoubleStaminaClicked;
					}, ScreenFade.FadeinTypes.ClassicPopup, true, true ));
				return;
			}

			UserCampaignData campaignData = ClientUserDataManager.Instance.UserData.Campaign;
			// The dialogue handler is added here and removed in OnDialogueFinished, so each Fight
			// click starts at most one fight through it.
			if (campaignData.Race == Race && campaignData.LevelOrder == LevelOrder) {
				DialogueManager.Instance.DialogueFinishedHandler += OnDialogueFinished;
				DialogueManager.Instance.BeginDialogue(DialogueManager.GetDialogueName(Race, LevelOrder, DialogueManager.DialogueType.BeforeBattle));
			}
			else {
				StartFight();
			}
		}

		private void OnPurchaseDoubleStaminaClicked(UnityEngine.Purchasing.Product theProduct) {
			// The popup coroutine runs on ScreenStack rather than on this screen. When the
			// purchase pending action finishes, this details screen is removed from the stack.
			ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<DoubleStaminaBundlePurchaseScreen>("Screens/DoubleStaminaBundlePurchaseScreen/Screen", screen => {
				screen.Setup( new SellaRo.Assets.Scripts.Client.InGamePurchase.ProductDoubleStaminaBundle( theProduct ) );
				screen.BuyProductClicked = ( product =>
				{
					PendingAction pa = OnlineShopPanel.BuyRealMoneyProduct((product as SellaRo.Assets.Scripts.Client.InGamePurchase.ProductDoubleStaminaBundle).Product);
					pa.OnFinished += pendingAction =>
					{
						ScreenStack.Instance.RemoveScreen(this);
					};
					LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pa);
				} );
			}, ScreenFade.FadeinTypes.ClassicPopup, true, true));
		}

		/// <summary>
		/// After the exchange pending action finishes, OnFightClicked runs again, so the stamina
		/// check is repeated before any fight starts.
		/// </summary>
		private void OnExchangeStaminaClicked() {
			PendingAction pa = PendingAction.CreateNew(
				"Exchange for small stamina refill",
				DoExchangeSmallStaminaRefill,
				pendingAction => {
					OnFightClicked();
				});
			LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pa);
		}

		/// <summary>
		/// Keeps the pending action alive until either the success or the error callback clears
		/// purchasing. A success grants the returned reward through ObtainRewards.
		/// </summary>
		private IEnumerator DoExchangeSmallStaminaRefill() {
			UserData userData = ClientUserDataManager.Instance.UserData;
			ExchangeDiamondForProductMessage message = new ExchangeDiamondForProductMessage( new ExchangeDiamondForProductMessage.RequestData {
				UserId = userData.UserId, 
				ProductType = ExchangeProductType.SmallStaminaRefill
			} );
			bool purchasing = true;
			HttpMessageManager.SendHttpMessage<ExchangeDiamondForProductMessage.RequestData, ExchangeDiamondForProductMessage.ResponseData>(message, response => {
				ClientUserDataManager.Instance.ObtainRewards(new List<ClientRewardBase> {response.Reward}, SourceAndSinks.Sink_InstantStaminaRefill);
				purchasing = false;
			}, (error, errorDetails) => {
				OnNetworkError(error, errorDetails);	
				purchasing = false;
			});
			while (purchasing)
				yield return null;
		}

		private void OnGoToShopClicked() {
			// Removes this screen before switching to the shop sub-panel with its resources tab
			// selected.
			ScreenStack.Instance.RemoveScreen(this);

			MainScreen.Instance.GetSubPanel<OnlineShopPanel>((int)MainScreen.PanelTypes.InAppPurchases).ResourcesToggle.isOn = true;
			MainScreen.Instance.FocusOnSubPanel((int)MainScreen.PanelTypes.InAppPurchases);
		}

		private void OnDialogueFinished() {
			// Unsubscribes first so that a later dialogue ending cannot start a second fight.
			DialogueManager.Instance.DialogueFinishedHandler -= OnDialogueFinished;
			StartFight();
		}

		private void StartFight() {

			// The equipped hero set is split into front and back rows and sent with the join
			// request; the loading circle follows the request's pending action.
			var teamIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
			Dictionary<int, UserHeroData> frontRowHeroes;
			Dictionary<int, UserHeroData> backRowHeroes;
			ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(teamIndex, out frontRowHeroes, out backRowHeroes);
			
			PendingAction pa = OnlineUserDataAdapter.JoinCampaignFight(Race, LevelOrder, teamIndex, frontRowHeroes, backRowHeroes,
				response => {
					OnJoinFightSuccess(response, Race, LevelOrder);
				}, error => {
					OnJoinFightFailed(this, error);
				}, OnNetworkError );
			LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pa);

			// The replay fields are set at once and do not wait for the server reply.
			// PlayedOldLevel is true only for tracked races whose race or level differs from the
			// stored campaign progress, and then the race and level are recorded too.
			if (Race < FirstUntrackedRace &&
				(Race != ClientUserDataManager.Instance.UserData.Campaign.Race || LevelOrder != ClientUserDataManager.Instance.UserData.Campaign.LevelOrder))
			{
				SellaRo.Assets.Scripts.Client.UI.Controls.CampaignPanel.PlayedOldLevel = true;
				SellaRo.Assets.Scripts.Client.UI.Controls.CampaignPanel.PlayedRace = Race;
				SellaRo.Assets.Scripts.Client.UI.Controls.CampaignPanel.PlayedLevelOrder = LevelOrder;
			}
			else
			{
				SellaRo.Assets.Scripts.Client.UI.Controls.CampaignPanel.PlayedOldLevel = false;
			}
		}

		/// <summary>
		/// Shows the server error in a popup with no close button and a single "OK" button.
		/// </summary>
		public static void OnJoinFightFailed(MonoBehaviour behaviour, string error) {
			ScreenStack.Instance.PopupNoCloseButton(error, "OK");
		}

		/// <summary>
		/// Runs after the server accepts the fight. It logs the level start, deducts stamina,
		/// resets last-game stats, and stores the fight id and shard drops in GamePlayContext for
		/// the gameplay scene.
		/// </summary>
		public static void OnJoinFightSuccess(JoinCampaignFightMessage.ResponseData response, CampaignRace race, int levelOrder) {
			var isCurrentLevel = ClientUserDataManager.Instance.UserData.Campaign.Race == race &&
				ClientUserDataManager.Instance.UserData.Campaign.LevelOrder == levelOrder;
			AnalyticsEventHelper.LevelStart(race, levelOrder, isCurrentLevel, AnalyticsEventHelper.GetFormationType(ClientUserDataManager.Instance.UserData.EquippedSetIndex));
			UserStaminaManager.Instance.DedecutStamina();
			PlayerStatsManager.Instance.LastGameStats.Reset();

			GamePlayContext.CurrentFightId = response.FightId;
			GamePlayContext.CurrentFightRace = race;
			GamePlayContext.CurrentFightLevelOrder = levelOrder;

			GamePlayContext.ElementShardDrops = response.MonsterElementShardDrops;
			GamePlayContext.ElementShardElement = response.ElementShardElement;

			var levelSceneName = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].SceneName;
			// An empty scene name in the level config falls back to "GamePlay".
			// CampaignPanel.SceneName overrides it unless it equals "Use Level Scene". For
			// example, an empty config with "Use Level Scene" loads the asset "GamePlay" from
			// "Levels/GamePlay".
			levelSceneName = string.IsNullOrEmpty(levelSceneName) ? "GamePlay" : levelSceneName;
			var levelName = SellaRo.Assets.Scripts.Client.UI.Controls.CampaignPanel.SceneName == "Use Level Scene" ? levelSceneName : SellaRo.Assets.Scripts.Client.UI.Controls.CampaignPanel.SceneName;
			var assetFolder = "Levels/" + levelName;
			var assetName = levelName;
			LevelTransition.LoadLevelFromBundle(assetFolder, assetName, "LoadingScene", new List<string>{"Menu"}, new List<string>{"GamePlay", "InGameHUD"}, 3000);
		}

		/// <summary>
		/// Shows the network problem icon; the error text and details are not displayed.
		/// </summary>
		private void OnNetworkError(string error, string errorDetails) {
			NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
		}

		/// <summary>
		/// Matches GetHashCode below, since both use only OccupationName, so Distinct treats
		/// monsters of the same occupation as duplicates.
		/// </summary>
		public bool Equals(LevelMonsterData x, LevelMonsterData y) {
			return x.OccupationName == y.OccupationName;
		}

		public int GetHashCode(LevelMonsterData monsterData) {
			return monsterData.OccupationName.GetHashCode();
		}

		/// <summary>
		/// Returns a positive value when x sorts after y. A non-boss Tier 2 against a boss Tier 1
		/// gives -1, so non-bosses come first. Two non-bosses of Tier 1 at Level 7 and Level 4 give
		/// 3, so Level 4 comes first.
		/// </summary>
		public int Compare(LevelMonsterData x, LevelMonsterData y) {
			if (x.IsBoss) {
				if (! y.IsBoss)
					return 1;
				if (x.Tier != y.Tier)
					return x.Tier - y.Tier;
				return x.HeroLevel - y.HeroLevel;
			}
			else {
				if (y.IsBoss)
					return -1;
				if (x.Tier != y.Tier)
					return x.Tier - y.Tier;
				return x.HeroLevel - y.HeroLevel;
			}
		}
	}
}
