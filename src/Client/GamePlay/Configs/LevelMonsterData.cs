using Common.Assets.Scripts.Common;

namespace Assets.Scripts.Client.GamePlay.Configs
{
    /// <summary>
    /// One monster of a level wave, as the level config lists it.
    /// </summary>
    public class LevelMonsterData
    {
        public string OccupationName;
        public int HeroLevel;
        public HeroTier Tier;
        public bool IsBoss;
        public bool IsFrontRow;

        public LevelMonsterData Clone()
        {
            return (LevelMonsterData)MemberwiseClone();
        }
    }
}
