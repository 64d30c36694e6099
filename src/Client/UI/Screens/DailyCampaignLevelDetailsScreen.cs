/*
 * Shows a campaign level's details before a fight and starts that fight. Start wires the two
 * buttons, then fills the title, a trimmed list of monster cards and the first-time rewards from
 * GamePlayConfigManager, all keyed by the Race and LevelOrder fields. The class is also its own
 * comparer, so monster lists sort with non-bosses first and weaker monsters before stronger ones.
 * The fight button checks stamina and may route through a diamond exchange that calls the same
 * check again. On a successful join, the static success handler stores the fight context in
 * GamePlayContext and loads the level scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.GamePlay;
using SellaRo.Assets.Scripts.Client.GamePlay.Configs;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Common;
using SellaRo.Assets.Scripts.Client.UI.Controls;
using SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using static SellaRo.Assets.Scripts.Common.DailyBonus;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using static SellaRo.Assets.Scripts.Common.PurchaseCommon;
using SellaRo.Assets.Scripts.Common.User;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using GlobalCommon = Common.Assets.Scripts.Common.GlobalCommon;
using Common.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.Common;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
	/// <summary>
	/// Implements both comparer interfaces on the screen itself so SetupMonsters can pass this to
	/// List.Sort.
	/// </summary>
	public class DailyCampaignLevelDetailsScreen : ScreenLogic, IEqualityComparer<LevelMonsterData>, IComparer<LevelMonsterData>
	{
		/// <summary>
		/// Upper bound on monster cards, kept by removing the weakest non-bosses. Bosses are never
		/// removed, so a level with more than four distinct boss occupations still shows all of
		/// them.
		/// </summary>
		private const int MaxDisplayMonster = 4;

		/// <summary>
		/// Race and LevelOrder must be assigned by the code that opens the screen before Start
		/// runs, because Start reads them once to build every section.
		/// </summary>
		[HideInInspector]
		public GlobalCommon.CampaignRace Race;
		
		[HideInInspector]
		public int LevelOrder;
		
		public Button ButtonFight;
		public Button ButtonCancel;
		public TMP_Text Title;
		public GameObject MonstersParent;
		public CampaignMonsterHeroCard MonsterHeroCardPrefab;
		public GameObject RewardsParent;

		/// <summary>
		/// Builds the whole screen once, so changing Race or LevelOrder after Start does not
		/// refresh the title, monsters or rewards.
		/// </summary>
		private void Start()
		{
			ButtonFight.onClick.AddListener(OnFightClicked);
			ButtonCancel.onClick.AddListener(OnCancelClicked);
			
			SetupTitleAndDescription(Race, LevelOrder);
			SetupMonsters(Race, LevelOrder);
			SetupRewards(Race, LevelOrder);
		}

		/// <summary>
		/// Creates one reward widget under RewardsParent for each first-time loot drop. Each count
		/// comes from DailyCampaignLootDrop.GetLootDropCount, using the player's daily campaign
		/// HeroTotalLevel and the drop's MinDropCount. The displayed amount therefore depends on
		/// the player's hero total level as well as the configured minimum.
		/// </summary>
		private void SetupRewards(GlobalCommon.CampaignRace race, int levelOrder)
		{
			List<LootDropItemData> rewards = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].LootDropsFirstTime;
			foreach (LootDropItemData lootDrop in rewards)
			{
				switch (lootDrop.LootType)
				{
					case GlobalCommon.LootDropType.Gold:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardGold", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Gold,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}

					// All five hero card drop types share one prefab and are passed as
					// DailyBonusType.RandomHeroCard, so the widget gets the same type for each of
					// them.
					case GlobalCommon.LootDropType.FixedHeroCard:
					case GlobalCommon.LootDropType.RandomOwnedHeroCard:
					case GlobalCommon.LootDropType.RandomHeroCard:
					case GlobalCommon.LootDropType.RandomAreaHeroCard:
					case GlobalCommon.LootDropType.RandomNewHeroCard:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardHeroCard", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.RandomHeroCard,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}

					case GlobalCommon.LootDropType.Diamond:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardDiamond", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Diamond,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}

					// The four element shard cases use the same prefab and differ only in the
					// DailyBonusType passed to Setup.
					case GlobalCommon.LootDropType.ElementShardGold:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardGold,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}

					case GlobalCommon.LootDropType.ElementShardWood:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWood,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}

					case GlobalCommon.LootDropType.ElementShardWater:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardWater,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}

					case GlobalCommon.LootDropType.ElementShardFire:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardFire,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}

					case GlobalCommon.LootDropType.ElementShardEarth:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardElementShard", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.ElementShardEarth,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}

					case GlobalCommon.LootDropType.Mythril:
					{
						GameObject prefab = ResourceManager.InstantiateRectTransformPrefab("Menu", "Screens/DailyBonusScreen/ClientRewardMythril", RewardsParent, Vector2.zero);
						prefab.GetComponent<DailyBonusItem>().Setup(DailyBonusType.Mythril,DailyCampaignLootDrop.GetLootDropCount(ClientUserDataManager.Instance.UserData.DailyCampaign.HeroTotalLevel, lootDrop.MinDropCount));
						break;
					}
					// Drop types without a case get no widget; the loop logs a message and moves
					// on to the next drop.
					default:
						Debug.Log("OK, the daily rift rewards are not set correctly yet.");
						break;
				}
			}
		}

		/// <summary>
		/// Gathers every monster of every wave after daily campaign adjustment and keeps one
		/// strongest entry per occupation. It then sorts those entries and trims them to
		/// MaxDisplayMonster before creating a card for each.
		/// </summary>
		private void SetupMonsters(GlobalCommon.CampaignRace race, int levelOrder)
		{
			List<LevelMonsterData> levelMonsterDatas = new List<LevelMonsterData>();

			int waveCount = GamePlayConfigManager.Instance.GetWaveCount(race, levelOrder);
			// Wave indexes start at 0 and stop before waveCount.
			for (int waveIndex = 0; waveIndex < waveCount; waveIndex++)
			{
				List<LevelMonsterData> frontRow = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(race, levelOrder, waveIndex, true);
				int frontRowMonsterCount = frontRow.Count;
				List<LevelMonsterData> backRow = GamePlayConfigManager.Instance.GetLevelMonsterConfigs(race, levelOrder, waveIndex, false);

				// The index passed for each monster is its slot within the wave. Front row
				// monsters take 0 to frontRowMonsterCount-1 and back row monsters continue from
				// there, so with three front monsters the first back monster gets slot 3.
				levelMonsterDatas.AddRange(frontRow.Select((t, j) => CampaignAIPlayer.AdjustMonsterDataForDailyCampaign(t, ClientUserDataManager.Instance.UserData.DailyCampaign, Race, levelOrder,
					waveIndex, j)).ToList());
				levelMonsterDatas.AddRange(backRow.Select((t, j) => CampaignAIPlayer.AdjustMonsterDataForDailyCampaign(t, ClientUserDataManager.Instance.UserData.DailyCampaign, Race, levelOrder,
					waveIndex, j + frontRowMonsterCount)));
			}

			List<LevelMonsterData> distinctMonsterDatas = new List<LevelMonsterData>();
			// Distinct compares occupation strings here, giving one pass per occupation in
			// first-seen order.
			List<string> occupations = levelMonsterDatas.Select(lm => lm.OccupationName).Distinct().ToList();
			foreach (string ocName in occupations)
			{
				List<LevelMonsterData> monstersFromSameOccupation = levelMonsterDatas.Where(lm => lm.OccupationName == ocName).ToList();
				// Sorting with Compare puts the strongest entry last: bosses after non-bosses,
				// then higher Tier, then higher HeroLevel. Last() therefore keeps, for example, a
				// level 12 copy over a level 8 copy of the same tier.
				monstersFromSameOccupation.Sort(this);

				distinctMonsterDatas.Add(monstersFromSameOccupation.Last());
			}

			levelMonsterDatas = distinctMonsterDatas;
			// The final sort puts the weakest non-bosses first and bosses at the end, which the
			// trimming loop below relies on.
			levelMonsterDatas.Sort(this);

			if (levelMonsterDatas.Count > MaxDisplayMonster)
			{
				int monsterToRemoveCount = levelMonsterDatas.Count - MaxDisplayMonster;
				// Each pass removes the first non-boss still in the list, which is the weakest one
				// left. For example, six entries with one boss lose two non-bosses and leave four.
				// If only bosses remain, the loop breaks early and the list stays above the limit.
				for (int i = 0; i < monsterToRemoveCount; i++)
				{
					LevelMonsterData firstNonBossMonster = levelMonsterDatas.FirstOrDefault(m => m.IsBoss == false);
					if (firstNonBossMonster == null)
					{
						break;
					}
					
					levelMonsterDatas.Remove(firstNonBossMonster);
				}
			}

			foreach (LevelMonsterData monsterLevelConfig in levelMonsterDatas)
			{
				// The card's local position is reset to zero after it is parented to
				// MonstersParent.
				GameObject monsterHeroCard = Instantiate(MonsterHeroCardPrefab.gameObject, Vector3.zero, Quaternion.identity, MonstersParent.transform);
				monsterHeroCard.transform.localPosition = Vector3.zero;

				monsterHeroCard.GetComponent<CampaignMonsterHeroCard>().SetMonsterData(monsterLevelConfig);
			}
		}

		/// <summary>
		/// Races at or after RaceDaily in the enum show only the level number. Earlier races show a
		/// one-based race number before it, so a race whose value is 0 with level order 3 reads
		/// "Level 1-3", using the localized word for level.
		/// </summary>
		private void SetupTitleAndDescription(GlobalCommon.CampaignRace race, int levelOrder)
		{
			if (race >= GlobalCommon.CampaignRace.RaceDaily)
			{
				Title.text = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue("UI.Common.Level"), levelOrder);
			}
			else
			{
				Title.text = string.Format("{0} {1}-{2}", LanguageManager.Instance.GetTextValue("UI.Common.Level"), (int)race + 1, levelOrder);
			}
		}

		private void OnCancelClicked()
		{
			ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
		}

		/// <summary>
		/// A fight starts only when stamina is above zero; otherwise one of two popups is shown and
		/// StartFight is not called. If the player has diamonds, the popup offers an exchange;
		/// without them, it offers the shop.
		/// </summary>
		private void OnFightClicked()
		{
			if (ClientUserDataManager.Instance.UserData.CurrentStamina <= 0)
			{
				if (ClientUserDataManager.Instance.UserData.InventoryData.Diamond > 0)
				{
					string yes = string.Format("Yes {0}-1", InlineSpritesHelper.SetSizeAndVerticalOffset(
						InlineSpritesHelper.GetSpriteTag(InlineSpritesHelper.SpriteTag.Diamond), 150, -0.15f));
					ScreenStack.Instance.PopupExtraButton("You heroes have depleted their stamina!\n\nDo you want to exchange 1 diamond for 2 stamina and continue the fight?", "Back", yes, null, OnExchangeStaminaClicked,null, null);
				}
				else
				{
					ScreenStack.Instance.PopupExtraButton("You heroes have depleted their stamina!\n\nTake a break while they recover their stamina, or purchase instant stamina refill from the shop", "Back", "Go To Shop", null, OnGoToShopClicked,null,null);
				}
				return;
			}
			
			StartFight();
		}

		/// <summary>
		/// Runs the exchange as a PendingAction passed to a loading circle. Its completion callback
		/// calls OnFightClicked again, so stamina is rechecked; if it is still zero, the stamina
		/// popup appears again instead of a fight.
		/// </summary>
		private void OnExchangeStaminaClicked()
		{
			PendingAction pendingAction = PendingAction.CreateNew("Exchange for small stamina refill", DoExchangeSmallStaminaRefill, pendingAction =>
			{
				OnFightClicked();
			});
			
			LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction, null);	
		}

		/// <summary>
		/// Coroutine that waits for the request to answer. Both the success and the error callbacks
		/// clear purchasing, and the loop yields one frame at a time until then. The coroutine
		/// therefore does not end before the reward is applied or the error is handled.
		/// </summary>
		private IEnumerator DoExchangeSmallStaminaRefill()
		{
			UserData userData = ClientUserDataManager.Instance.UserData;
			var message = new ExchangeDiamondForProductMessage(new ExchangeDiamondForProductMessage.RequestData
			{
				UserId = userData.UserId, 
				ProductType = PurchaseCommon.ExchangeProductType.SmallStaminaRefill
			});

			bool purchasing = true;
			HttpMessageManager.SendHttpMessage(message,
				response =>
				{
					// The server's reward is passed to ObtainRewards tagged with the instant
					// stamina refill sink.
					ClientUserDataManager.Instance.ObtainRewards(new List<ClientRewardBase> { response.Reward }, GlobalCommon.SourceAndSinks.Sink_InstantStaminaRefill);

					purchasing = false;
				}
				, (e, ed) =>
				{
					OnNetworkError(e, ed);
					purchasing = false;
				});

			while (purchasing)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Closes this screen first, then switches the shop panel to its resources toggle and
		/// focuses that panel.
		/// </summary>
		private void OnGoToShopClicked()
		{
			ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
			MainScreen.Instance.GetSubPanel<OnlineShopPanel>((int)MainScreen.PanelTypes.InAppPurchases).ResourcesToggle.isOn = true;
			MainScreen.Instance.FocusOnSubPanel((int)MainScreen.PanelTypes.InAppPurchases);	
		}

		/// <summary>
		/// Sends the join request with the front and back hero rows of the currently equipped set
		/// and hands the pending action to a loading circle. The PlayedOldLevel flags below are set
		/// right away, before any response arrives, so they are set whatever the join outcome.
		/// </summary>
		private void StartFight()
		{
			int equippedSetIndex = ClientUserDataManager.Instance.UserData.EquippedSetIndex;
			ClientUserDataManager.Instance.UserData.GetHeroesMapBySetIndex(equippedSetIndex, out Dictionary<int, UserHeroData> frontRow,  out Dictionary<int, UserHeroData> backRow);
			
			PendingAction pendingAction = OnlineUserDataAdapter.JoinCampaignFight(Race, LevelOrder, equippedSetIndex, frontRow, backRow,
				response =>
				{
					OnJoinFightSuccess(response, Race, LevelOrder);	
				},
				error =>
				{
					OnJoinFightFailed(this, error);
				}, OnNetworkError);
			LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction, null);
			
			// A level counts as old when Race is at or before RaceDaily4 and differs from the
			// user's current campaign race or level order. In that case CampaignPanel records
			// which level was played; otherwise the flag is cleared.
			if (Race <= GlobalCommon.CampaignRace.RaceDaily4 && (Race != ClientUserDataManager.Instance.UserData.Campaign.Race || LevelOrder != ClientUserDataManager.Instance.UserData.Campaign.LevelOrder))
			{
				CampaignPanel.PlayedOldLevel = true;
				CampaignPanel.PlayedRace = Race;
				CampaignPanel.PlayedLevelOrder = LevelOrder;
			}
			else
			{
				CampaignPanel.PlayedOldLevel = false;
			}
		}

		/// <summary>
		/// Shows the server's error text in a popup with a single OK button.
		/// </summary>
		public static void OnJoinFightFailed(MonoBehaviour behaviour, string error)
		{
			ScreenStack.Instance.PopupNoCloseButton(error, "OK", null, null, null);
		}

		/// <summary>
		/// Runs after a successful join. It records a level-start analytics event, deducts stamina
		/// and resets the last game's stats. It then stores the fight id, race, level order and
		/// element shard drops in GamePlayContext before starting the scene load.
		/// </summary>
		public static void OnJoinFightSuccess(JoinCampaignFightMessage.ResponseData response, GlobalCommon.CampaignRace race, int levelOrder)
		{
			AnalyticsEventHelper.LevelStart(race, levelOrder, true, AnalyticsEventHelper.GetFormationType(ClientUserDataManager.Instance.UserData.EquippedSetIndex));

			UserStaminaManager.Instance.DedecutStamina();
			
			PlayerStatsManager.Instance.LastGameStats.Reset();

			GamePlayContext.CurrentFightId = response.FightId;
			GamePlayContext.CurrentFightRace = race;
			GamePlayContext.CurrentFightLevelOrder = levelOrder;

			GamePlayContext.ElementShardDrops = response.MonsterElementShardDrops;
			GamePlayContext.ElementShardElement = response.ElementShardElement;

			string levelSceneName = GamePlayConfigManager.Instance.CampaignLevelConfigs[race][levelOrder].SceneName;
			// Scene choice works in two steps: an empty config scene name falls back to
			// "GamePlay", and CampaignPanel.SceneName replaces the result unless it holds "Use
			// Level Scene". For example, an empty config name with "Use Level Scene" loads bundle
			// "Levels/GamePlay" and scene "GamePlay".
			levelSceneName = string.IsNullOrEmpty(levelSceneName) ? "GamePlay" : levelSceneName;
			string sceneName = (CampaignPanel.SceneName == "Use Level Scene") ? levelSceneName : CampaignPanel.SceneName;
			
			string bundlePath = "Levels/" + sceneName;
			string scenePath = sceneName;
			string loadingScenePath = "LoadingScene";
			// The Menu bundle and the GamePlay and InGameHUD scenes are passed for unloading,
			// along with LoadingScene as the loading scene and a wait value of 3000.
			List<string> bundlesToUnload = new List<string> { "Menu" };
			List<string> scenesToUnload = new List<string> { "GamePlay", "InGameHUD" };
			int waitBeforeLoad = 3000;
			LevelTransition.LoadLevelFromBundle(bundlePath, scenePath, loadingScenePath, bundlesToUnload, scenesToUnload, waitBeforeLoad, true);
		}

		/// <summary>
		/// The error text and details are ignored; only the network problem icon is shown.
		/// </summary>
		private void OnNetworkError(string error, string errorDetails)
		{
			NetworkProblemIcon.Create("Menu", "Common/Controls/NetworkProblemIcon");
		}

		#region IEqualityComparer implementation

		/// <summary>
		/// Two monster entries count as equal when they share an OccupationName, and GetHashCode
		/// hashes that same name so that equal entries hash alike.
		/// </summary>
		public bool Equals(LevelMonsterData x, LevelMonsterData y)
		{
			return x.OccupationName == y.OccupationName;
		}

		public int GetHashCode(LevelMonsterData monsterData)
		{
			return monsterData.OccupationName.GetHashCode();
		}

		#endregion

		#region IComparer implementation

		/// <summary>
		/// Orders non-bosses before bosses; within the same group, a lower Tier comes first and
		/// equal tiers fall back to HeroLevel. For example, two tier 2 bosses with levels 10 and 7
		/// compare as 3, so the level 7 boss sorts first.
		/// </summary>
		public int Compare(LevelMonsterData x, LevelMonsterData y)
		{
			if (x.IsBoss)
			{
				return y.IsBoss ? x.Tier != y.Tier ? (int) x.Tier - (int) y.Tier : x.HeroLevel - y.HeroLevel : 1;
			}

			return y.IsBoss ? -1 : x.Tier != y.Tier ? (int)x.Tier - (int)y.Tier : x.HeroLevel - y.HeroLevel;

		}

		#endregion
	}
	
}
