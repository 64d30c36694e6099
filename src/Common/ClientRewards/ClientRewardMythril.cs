/*
 * Grants mythril. Reward logs a mythril currency event, then adds Quantity to the inventory. The
 * quantity is a short and is stored as an Int16 after the base type name. Always counts as rare,
 * and it is its own only atom reward.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardMythril : ClientRewardBase, IAtomReward
    {
        /// <summary>
        /// A short, so the range is -32768 to 32767; Serialize writes two bytes because the
        /// overload follows the field's type.
        /// </summary>
        public short Quantity;

        public int TheQuantity
        {
            get { return Quantity; }
        }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.Mythril, Quantity);
            userData.InventoryData.Mythril += Quantity;
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return string.Format("{0} Mythril", Quantity);
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(Quantity);
        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            Quantity = reader.ReadInt16();
        }

        public override bool IsRareReward()
        {
            return true;
        }

        public override RewardType GetRewardType()
        {
            return RewardType.Mythril;
        }
    }
}
