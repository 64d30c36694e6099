using System.Collections.Generic;
using UnityEngine;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Scripts.Client.GamePlay
{
    /// <summary>
    /// What the menus and the fight hand each other: the fight being played, its shard drops, and
    /// how the last fight ended. Instance holds the objects of the fight scene.
    /// </summary>
    public class GamePlayContext
    {
        public static int CurrentFightId;
        public static CampaignRace CurrentFightRace;
        public static int CurrentFightLevelOrder;

        public static List<int> ElementShardDrops = new List<int>();
        public static GemElement ElementShardElement;

        public static bool WonPreviousFight;
        public static bool CampaignProgressChangedAfterPreviousFight;
        public static bool GotNewHeroAfterPreviousFight;

        public static readonly GamePlayContext Instance = new GamePlayContext();

        public readonly List<GameObject> GamePlayObjects = new List<GameObject>();
    }
}
