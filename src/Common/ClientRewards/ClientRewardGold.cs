/*
 * Grants gold. Reward logs a gold currency event, then adds Quantity to the inventory. The stored
 * form is one Int32 after the base type name. It does not override IsRareReward, so gold is never
 * rare, and it is its own only atom reward.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardGold : ClientRewardBase, IAtomReward
    {
        public int Quantity;

        /// <summary>
        /// Exposes Quantity through the IAtomReward property.
        /// </summary>
        public int TheQuantity
        {
            get { return Quantity; }
        }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.Gold, Quantity);
            userData.InventoryData.Gold += Quantity;
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return string.Format("{0} Gold", Quantity);
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(Quantity);
        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            Quantity = reader.ReadInt32();
        }

        public override RewardType GetRewardType()
        {
            return RewardType.Gold;
        }
    }
}
