/*
 * Holds a player's currencies, experience potions and gem-crafting materials, and writes or reads
 * them as one fixed binary layout. Serialize and Deserialize must walk the fields in the same
 * order with the same widths. The two element methods map a gem element to one of five shard
 * fields, and the setter also reports the change to analytics.
 */
using System;
using System.IO;
using Common.Assets.Scripts.Common;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// Gold and Diamond are 32-bit counts, while every other count is a 16-bit short, so those
    /// values stay within -32768 to 32767.
    /// </summary>
    public class UserInventoryData : IBinarySerializable
    {
        /// <summary>
        ///     ゴールド
        /// </summary>
        public int Gold;

        /// <summary>
        ///     ダイヤモンド
        /// </summary>
        public int Diamond;

        /// <summary>
        ///     経験値の小ポーション
        /// </summary>
        public short ExpPotionSmall;

        /// <summary>
        ///     経験値の中ポーション
        /// </summary>
        public short ExpPotionMedium;

        /// <summary>
        ///     経験値の大ポーション
        /// </summary>
        public short ExpPotionLarge;

        /// <summary>
        ///     宝石類錬成用のリソース
        /// </summary>
        public short Mythril;

        /// <summary>
        ///     宝石錬成用素材
        /// </summary>
        public short ElementShardGold;

        /// <summary>
        /// The remaining shard fields are the ones the element methods reach through
        /// GemElement.Wood, Water, Fire and Earth.
        /// </summary>
        public short ElementShardWood;
        public short ElementShardWater;
        public short ElementShardFire;
        public short ElementShardEarth;

        /// <summary>
        /// The layout is two ints of 4 bytes each, then nine shorts of 2 bytes each, for 26 bytes
        /// in total.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Gold);
            writer.Write(Diamond);
            writer.Write(ExpPotionSmall);
            writer.Write(ExpPotionMedium);
            writer.Write(ExpPotionLarge);
            writer.Write(Mythril);
            writer.Write(ElementShardGold);
            writer.Write(ElementShardWood);
            writer.Write(ElementShardWater);
            writer.Write(ElementShardFire);
            writer.Write(ElementShardEarth);
        }

        /// <summary>
        /// Reading a field out of order or with another width shifts every later field, so any
        /// change here must be mirrored in Serialize.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            Gold = reader.ReadInt32();
            Diamond = reader.ReadInt32();
            ExpPotionSmall = reader.ReadInt16();
            ExpPotionMedium = reader.ReadInt16();
            ExpPotionLarge = reader.ReadInt16();
            Mythril = reader.ReadInt16();
            ElementShardGold = reader.ReadInt16();
            ElementShardWood = reader.ReadInt16();
            ElementShardWater = reader.ReadInt16();
            ElementShardFire = reader.ReadInt16();
            ElementShardEarth = reader.ReadInt16();
        }

        /// <summary>
        /// Any element other than the five handled here throws instead of returning zero.
        /// </summary>
        public short GetElementShardCount(GemElement element)
        {
            switch (element)
            {
                case GemElement.Gold:
                    return ElementShardGold;
                case GemElement.Wood:
                    return ElementShardWood;
                case GemElement.Water:
                    return ElementShardWater;
                case GemElement.Fire:
                    return ElementShardFire;
                case GemElement.Earth:
                    return ElementShardEarth;
                default:
                    throw new ArgumentOutOfRangeException("element");
            }
        }

        /// <summary>
        /// The difference is taken as an int before the field is overwritten. For example, a stored
        /// 30 set to 12 gives a diff of -18. An unknown element throws before anything is changed
        /// or reported.
        /// </summary>
        public void SetElementShardCount(GemElement element, short value, SourceAndSinks sourceAndSinks)
        {
            int diff;

            switch (element)
            {
                case GemElement.Gold:
                    diff = value - ElementShardGold;
                    ElementShardGold = value;
                    break;
                case GemElement.Wood:
                    diff = value - ElementShardWood;
                    ElementShardWood = value;
                    break;
                case GemElement.Water:
                    diff = value - ElementShardWater;
                    ElementShardWater = value;
                    break;
                case GemElement.Fire:
                    diff = value - ElementShardFire;
                    ElementShardFire = value;
                    break;
                case GemElement.Earth:
                    diff = value - ElementShardEarth;
                    ElementShardEarth = value;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("element");
            }

            // The signed difference goes to analytics: positive for a gain, negative for a loss,
            // and zero when the count is unchanged.
            AnalyticsEventHelper.CurrencyEvent(sourceAndSinks, CurrencyType.ElementShard, diff);
        }
    }
}
