using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Assets.Scripts.Client.GamePlay.Configs
{
    /// <summary>
    /// A campaign or daily-rift level as the level config file describes it.
    /// </summary>
    public class CampaignLevelConfig
    {
        public CampaignRace Race;
        public int LevelOrder;
        public string Name;
        public string SceneName;
        public List<LootDropItemData> LootDropsFirstTime = new List<LootDropItemData>();
        public List<LootDropItemData> LootDropsAfterwards = new List<LootDropItemData>();
        public int ElementShardDropRateOf10000;
        public GemElement ElementShardDropElement;

        /// <summary>
        /// Waves in fight order; each wave holds its front and back row monsters.
        /// </summary>
        public List<List<LevelMonsterData>> Waves = new List<List<LevelMonsterData>>();
    }

    /// <summary>
    /// Level configs read from Resources/LevelConfigs.json. Wave indexes are 0-based.
    /// </summary>
    public class GamePlayConfigManager
    {
        /// <summary>
        /// Every area has this many levels; the level after the last one is level 1 of the next
        /// race.
        /// </summary>
        public const int LevelsPerArea = 20;

        private static GamePlayConfigManager _instance;

        public static GamePlayConfigManager Instance
        {
            get { return _instance ?? (_instance = new GamePlayConfigManager()); }
        }

        public readonly Dictionary<CampaignRace, Dictionary<int, CampaignLevelConfig>> CampaignLevelConfigs = new Dictionary<CampaignRace, Dictionary<int, CampaignLevelConfig>>();

        public readonly Dictionary<CampaignRace, Dictionary<int, List<List<LevelMonsterData>>>> LevelMonsterConfigs = new Dictionary<CampaignRace, Dictionary<int, List<List<LevelMonsterData>>>>();

        public GamePlayConfigManager()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "LevelConfigs.json");
            var levels = JObject.Parse(File.ReadAllText(path))["Levels"].ToObject<List<CampaignLevelConfig>>();
            foreach (var level in levels)
            {
                if (!CampaignLevelConfigs.ContainsKey(level.Race))
                {
                    CampaignLevelConfigs.Add(level.Race, new Dictionary<int, CampaignLevelConfig>());
                    LevelMonsterConfigs.Add(level.Race, new Dictionary<int, List<List<LevelMonsterData>>>());
                }

                CampaignLevelConfigs[level.Race][level.LevelOrder] = level;
                LevelMonsterConfigs[level.Race][level.LevelOrder] = level.Waves;
            }
        }

        public int GetWaveCount(CampaignRace race, int levelOrder)
        {
            return LevelMonsterConfigs[race][levelOrder].Count;
        }

        /// <summary>
        /// The monsters of one row of the wave at waveIndex (0-based), in config order.
        /// </summary>
        public List<LevelMonsterData> GetLevelMonsterConfigs(CampaignRace race, int levelOrder, int waveIndex, bool frontRow)
        {
            return LevelMonsterConfigs[race][levelOrder][waveIndex].Where(m => m.IsFrontRow == frontRow).ToList();
        }

        /// <summary>
        /// The level that follows race/levelOrder: the next level of the same race, or level 1 of
        /// the next race after the last level. After the last level of Area4 the campaign stands
        /// one past it, all levels finished; the campaign panel still opens the last level.
        /// </summary>
        public void ProceedToNextLevel(CampaignRace race, int levelOrder, out CampaignRace nextRace, out int nextLevelOrder)
        {
            nextRace = race;
            nextLevelOrder = levelOrder + 1;
            if (levelOrder < LevelsPerArea || race == CampaignRace.Area4)
                return;

            nextRace = race + 1;
            nextLevelOrder = 1;
        }
    }
}
