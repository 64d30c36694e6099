/*
 * Grants diamonds. Reward logs a diamond currency event for analytics, then adds Quantity to the
 * inventory. The stored form is one Int32 after the type name that the base helper writes. Always
 * counts as rare, and it is its own only atom reward.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardDiamond : ClientRewardBase, IAtomReward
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
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.Diamond, Quantity);
            userData.InventoryData.Diamond += Quantity;
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return string.Format("{0} Diamond", Quantity);
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(Quantity);
        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            Quantity = reader.ReadInt32();
        }

        public override bool IsRareReward()
        {
            return true;
        }

        public override RewardType GetRewardType()
        {
            return RewardType.Diamond;
        }
    }
}
