/*
 * Extends the stamina reward with a diamond cost, which is serialized after the base reward's
 * fields and charged when the reward is applied.
 */
using System.IO;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// Stamina bought with diamonds (ExchangeDiamondForProduct); applying it also takes the
    /// diamond price, as PurchasedItemGoldPack does for gold.
    /// </summary>
    public class PurchasedItemStaminaRefill : ClientRewardStamina, IDiamondExchanged
    {
        public int DiamondCost { get; set; }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);
            // DiamondCost comes after the base fields, and Deserialize reads the base first, so
            // both methods must keep base-then-cost order.
            writer.Write(DiamondCost);
        }

        public override void Deserialize(BinaryReader reader)
        {
            base.Deserialize(reader);
            DiamondCost = reader.ReadInt32();
        }

        /// <summary>
        /// Applying the reward logs the diamond sink, subtracts the cost, then grants stamina
        /// through the base. For example, DiamondCost 50 with 120 diamonds leaves 70 before the
        /// stamina is added.
        /// </summary>
        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            // The amount is negated so the event records diamonds leaving the user.
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.Diamond, -DiamondCost);
            userData.InventoryData.Diamond -= DiamondCost;
            base.Reward(userData, sourceAndSinks);
        }
    }
}
