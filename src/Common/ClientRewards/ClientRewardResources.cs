/*
 * Abstract bundle of several currencies granted together. Gold and Diamond are Int32 values;
 * Mythril and the five element shards are single bytes. The stored form after the type name is two
 * Int32 values and then six bytes, 14 bytes in total, in the order the fields are declared. Reward
 * sends one analytics event each for gold, diamond and mythril, plus one for the sum of all
 * shards, then adds every field to the inventory. GetAtomRewards is left abstract, so each
 * concrete subclass decides how the bundle flattens.
 */
using System.Text;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public abstract class ClientRewardResources : ClientRewardBase
    {
        public int Gold;
        public int Diamond;
        /// <summary>
        /// Byte fields hold only 0 to 255 per grant.
        /// </summary>
        public byte Mythril;
        public byte ElementShardGold;
        public byte ElementShardWood;
        public byte ElementShardWater;
        public byte ElementShardFire;
        public byte ElementShardEarth;

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            // The base writes nothing, so the 14-byte layout starts right after the type name.
            base.Serialize(writer);

            writer.Write(Gold);
            writer.Write(Diamond);
            writer.Write(Mythril);
            writer.Write(ElementShardGold);
            writer.Write(ElementShardWood);
            writer.Write(ElementShardWater);
            writer.Write(ElementShardFire);
            writer.Write(ElementShardEarth);
        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            base.Deserialize(reader);

            Gold = reader.ReadInt32();
            Diamond = reader.ReadInt32();
            Mythril = reader.ReadByte();
            ElementShardGold = reader.ReadByte();
            ElementShardWood = reader.ReadByte();
            ElementShardWater = reader.ReadByte();
            ElementShardFire = reader.ReadByte();
            ElementShardEarth = reader.ReadByte();
        }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            // Events are sent even for zero amounts, because none of these calls is guarded.
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.Gold, Gold);
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.Diamond, Diamond);
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.Mythril, Mythril);
            // The bytes are promoted to int before adding, so the sum cannot wrap; at most it is 5
            // × 255 = 1275.
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, GlobalCommon.CurrencyType.ElementShard,
                ElementShardGold + ElementShardWood + ElementShardWater + ElementShardFire + ElementShardEarth);

            userData.InventoryData.Gold += Gold;
            userData.InventoryData.Mythril += Mythril;
            userData.InventoryData.Diamond += Diamond;
            userData.InventoryData.ElementShardGold += ElementShardGold;
            userData.InventoryData.ElementShardWood += ElementShardWood;
            userData.InventoryData.ElementShardWater += ElementShardWater;
            userData.InventoryData.ElementShardFire += ElementShardFire;
            userData.InventoryData.ElementShardEarth += ElementShardEarth;
        }

        /// <summary>
        /// True only when all eight fields are zero; this does not depend on any flattening a
        /// subclass defines.
        /// </summary>
        public bool HasNothing()
        {
            return Gold == 0 &&
                Diamond == 0 &&
                Mythril == 0 &&
                ElementShardGold == 0 &&
                ElementShardWood == 0 &&
                ElementShardWater == 0 &&
                ElementShardFire == 0 &&
                ElementShardEarth == 0;
        }

        public override string ToString()
        {
            // Tracks whether an earlier part was written, so the ", " separator is placed only
            // between parts.
            var anyOneFound = false;
            var sb = new StringBuilder();
            if (Gold > 0)
            {
                sb.AppendFormat("{0} Gold", Gold);
                anyOneFound = true;
            }

            if (Diamond > 0)
            {
                sb.AppendFormat("{0}{1} Diamond", anyOneFound ? ", " : string.Empty, Diamond);
                anyOneFound = true;
            }

            if (Mythril > 0)
            {
                sb.AppendFormat("{0}{1} Mythril", anyOneFound ? ", " : string.Empty, Mythril);
                anyOneFound = true;
            }

            if (ElementShardGold > 0)
            {
                sb.AppendFormat("{0}{1} ElementShardGold", anyOneFound ? ", " : string.Empty, ElementShardGold);
                anyOneFound = true;
            }

            if (ElementShardWood > 0)
            {
                sb.AppendFormat("{0}{1} ElementShardWood", anyOneFound ? ", " : string.Empty, ElementShardWood);
                anyOneFound = true;
            }

            if (ElementShardWater > 0)
            {
                sb.AppendFormat("{0}{1} ElementShardWater", anyOneFound ? ", " : string.Empty, ElementShardWater);
                anyOneFound = true;
            }

            if (ElementShardFire > 0)
            {
                sb.AppendFormat("{0}{1} ElementShardFire", anyOneFound ? ", " : string.Empty, ElementShardFire);
                anyOneFound = true;
            }

            if (ElementShardEarth > 0)
            {
                sb.AppendFormat("{0}{1} ElementShardEarth", anyOneFound ? ", " : string.Empty, ElementShardEarth);
                anyOneFound = true;
            }

            // Only positive fields appear, in a fixed order; for example, Gold 50 and Mythril 2
            // give "50 Gold, 2 Mythril", and an all-zero bundle gives an empty string.
            return sb.ToString();
        }

        public override RewardType GetRewardType()
        {
            return RewardType.ComboRewards;
        }
    }
}
