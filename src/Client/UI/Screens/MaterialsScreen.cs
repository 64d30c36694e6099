/*
 * Shows the user's mythril and five element shard counts, read once in Start from the current
 * inventory data, and removes itself from ScreenStack when its close button is clicked; nothing
 * here updates the counts while it is open.
 */
namespace SellaRo.Assets.Scripts.Client.UI.Screens
{
    using global::Assets.Scripts.Client.Common.User;

    using SellaRo.Assets.Scripts.Common.User;

    using global::Scripts.Client.UI.BasicControls;

    using TMPro;

    using UnityEngine.UI;

    public class MaterialsScreen : ScreenLogic
    {
        public Button ButtonClose;
        public TMP_Text MythrilCount;
        public TMP_Text ShardGoldCount;
        public TMP_Text ShardWoodCount;
        public TMP_Text ShardWaterCount;
        public TMP_Text ShardFireCount;
        public TMP_Text ShardEarthCount;

        void Start()
        {
            this.SetInventoryData(ClientUserDataManager.Instance.UserData.InventoryData);
            this.ButtonClose.onClick.AddListener(() => ScreenStack.Instance.RemoveScreen(this));
        }

        /// <summary>
        /// Each count is written as a plain integer string; the method is public, so callers can
        /// pass newer data.
        /// </summary>
        public void SetInventoryData(UserInventoryData data)
        {
            this.MythrilCount.text = data.Mythril.ToString();
            this.ShardGoldCount.text = data.ElementShardGold.ToString();
            this.ShardWoodCount.text = data.ElementShardWood.ToString();
            this.ShardWaterCount.text = data.ElementShardWater.ToString();
            this.ShardFireCount.text = data.ElementShardFire.ToString();
            this.ShardEarthCount.text = data.ElementShardEarth.ToString();
        }
    }
}
