/*
 * Grants shards of one element. Reward logs an ElementShard currency event, then adds Quantity to
 * the inventory counter for that element. GetRewardType maps the element to the matching
 * per-element RewardType in the same way. The stored form is the element as an Int32 followed by
 * the quantity as an Int16, and Deserialize reads them back in that order. Deserialize casts any
 * integer to the enum without checking it, so an out-of-range element only fails later, when
 * Reward or GetRewardType throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardElementShard : ClientRewardBase, IAtomReward
    {
        public GlobalCommon.GemElement Element;
        /// <summary>
        /// Held as a short, so the quantity fits in -32768 to 32767 and is written as two bytes.
        /// </summary>
        public short Quantity;

        public int TheQuantity
        {
            get { return Quantity; }
        }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            // The analytics event is sent before the switch, so an unknown element is still logged
            // before the throw leaves the inventory unchanged.
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.ElementShard, Quantity);
            switch (Element)
            {
                case GlobalCommon.GemElement.Gold:
                    userData.InventoryData.ElementShardGold += Quantity;
                    break;
                case GlobalCommon.GemElement.Wood:
                    userData.InventoryData.ElementShardWood += Quantity;
                    break;
                case GlobalCommon.GemElement.Water:
                    userData.InventoryData.ElementShardWater += Quantity;
                    break;
                case GlobalCommon.GemElement.Fire:
                    userData.InventoryData.ElementShardFire += Quantity;
                    break;
                case GlobalCommon.GemElement.Earth:
                    userData.InventoryData.ElementShardEarth += Quantity;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return string.Format("{0} {1} Shard", Quantity, Element);
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            // The element is widened to four bytes, but the quantity stays two bytes; both methods
            // must keep this layout and order.
            writer.Write((int)Element);
            writer.Write(Quantity);
        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            Element = (GlobalCommon.GemElement)reader.ReadInt32();
            Quantity = reader.ReadInt16();
        }

        public override bool IsRareReward()
        {
            return true;
        }

        public override RewardType GetRewardType()
        {
            // Must stay in step with the switch in Reward so that each element grants and reports
            // the same kind.
            switch (Element)
            {
                case GlobalCommon.GemElement.Gold:
                    return RewardType.ElementShardGold;
                case GlobalCommon.GemElement.Wood:
                    return RewardType.ElementShardWood;
                case GlobalCommon.GemElement.Water:
                    return RewardType.ElementShardWater;
                case GlobalCommon.GemElement.Fire:
                    return RewardType.ElementShardFire;
                case GlobalCommon.GemElement.Earth:
                    return RewardType.ElementShardEarth;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
