/*
 * A gold pack bought with diamonds: it carries a DiamondCost alongside the inherited Quantity, and
 * when granted it adds the gold and takes away the diamonds.
 */
using System.IO;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    public class PurchasedItemGoldPack : ClientRewardGold, IDiamondExchanged
    {

        public PurchasedItemGoldPack()
        {

        }

        public int GoldQuantity
        {
            get
            {
                return Quantity;
            }
        }

        public int DiamondCost { get; set; }

        /// <summary>
        /// DiamondCost follows the base fields in the stream, and Deserialize reads it back from
        /// the same place.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            writer.Write(DiamondCost);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            DiamondCost = reader.ReadInt32();
        }

        /// <summary>
        /// Logs two currency events, gold from the caller's source and a negative diamond amount to
        /// the fixed shop gold-pack sink, then updates both balances. Example: Quantity 4000 and
        /// DiamondCost 20 give gold +4000 and diamonds -20.
        /// </summary>
        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            AnalyticsEventHelper.CurrencyEvent(
                sourceAndSinks, GlobalCommon.CurrencyType.Gold, GoldQuantity);
            AnalyticsEventHelper.CurrencyEvent(
                GlobalCommon.SourceAndSinks.Sink_Shop_GoldPack, GlobalCommon.CurrencyType.Diamond, -DiamondCost);
            userData.InventoryData.Gold += GoldQuantity;
            userData.InventoryData.Diamond -= DiamondCost;
        }

        public override string ToString()
        {
            return string.Format("A GoldPack contains {0} gold", GoldQuantity);
        }
    }
}
