/*
 * A purchased diamond pack: when granted, it logs a currency event and adds its Quantity, exposed
 * as DiamondQuantity, to the user's diamonds.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    public class PurchasedItemDiamondPack : ClientRewardDiamond
    {
        public PurchasedItemDiamondPack()
        {
        }

        public int DiamondQuantity
        {
            get
            {
                return Quantity;
            }
        }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            // The event uses the caller's source and a positive amount, and it is sent before the
            // balance changes.
            AnalyticsEventHelper.CurrencyEvent(
                sourceAndSinks, GlobalCommon.CurrencyType.Diamond, DiamondQuantity);
            userData.InventoryData.Diamond += DiamondQuantity;
        }

        /// <summary>
        /// Yields only itself, so the pack counts as one atomic reward.
        /// </summary>
        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return string.Format("A DiamondPack contains {0} diamonds", DiamondQuantity);
        }
    }
}
