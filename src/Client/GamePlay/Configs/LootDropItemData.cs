using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Assets.Scripts.Client.GamePlay.Configs
{
    /// <summary>
    /// One loot entry of a level: what drops and how many. OccupationName names the hero of a
    /// FixedHeroCard drop.
    /// </summary>
    public class LootDropItemData
    {
        public LootDropType LootType;
        public int MinDropCount;
        public int MaxDropCount;
        public string OccupationName;
    }
}
