using System;
using Assets.Scripts.Client.GamePlay.Configs;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.GamePlay
{
    /// <summary>
    /// The computer side of a campaign fight. Only the monster scaling for the daily rift is part
    /// of this fragment.
    /// </summary>
    public class CampaignAIPlayer
    {
        /// <summary>
        /// A daily-rift monster grows with the player's team: it takes at least the team's average
        /// hero level and average tier, and a boss at least the team's highest hero level. The
        /// config entry is left unchanged; waveIndex and slotIndex name the monster's place.
        /// </summary>
        public static LevelMonsterData AdjustMonsterDataForDailyCampaign(LevelMonsterData monsterData, DailyCampaignData dailyCampaign, GlobalCommon.CampaignRace race, int levelOrder, int waveIndex, int slotIndex)
        {
            var adjusted = monsterData.Clone();
            adjusted.HeroLevel = Math.Max(adjusted.HeroLevel, monsterData.IsBoss ? dailyCampaign.HighestHeroLevel : dailyCampaign.HeroTotalLevel / 4);
            adjusted.Tier = (HeroTier)Math.Max((int)adjusted.Tier, dailyCampaign.HeroTotalTier / 4);
            return adjusted;
        }
    }
}
