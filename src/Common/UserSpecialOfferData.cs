/*
 * Describes one offer: the reward type, extra and quantity, the price type and amount, and an
 * availability window. Its fields are written in a fixed order, with enums as ints and the two
 * times as ticks, and read back in the same order.
 */
using System;
using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// A timed shop offer for one user, buyable from AvailableFrom until ExpireOn (both UTC).
    /// RewardTypeExtra names the hero of a hero-card offer.
    /// </summary>
    public class UserSpecialOfferData : IBinarySerializable
    {
        /// <summary>
        /// The members take C# default numbering, so Diamond is written as 0 and Gold as 1.
        /// Reordering them changes what stored values mean.
        /// </summary>
        public enum PriceType
        {
            Diamond,
            Gold,
        }

        public int Id;
        public ClientRewardBase.RewardType RewardType;
        /// <summary>
        /// RewardTypeExtra starts empty because Write(string) throws on null and Serialize always
        /// writes it.
        /// </summary>
        public string RewardTypeExtra = string.Empty;
        public int RewardQuantity;
        public PriceType RequiredPriceType;
        public int Price;
        public DateTime AvailableFrom;
        public DateTime ExpireOn;

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write((int)RewardType);
            writer.Write(RewardTypeExtra);
            writer.Write(RewardQuantity);
            writer.Write((int)RequiredPriceType);
            writer.Write(Price);
            // Only ticks are written, and Deserialize labels both times Utc, so times set in
            // another kind come back with their meaning shifted.
            writer.Write(AvailableFrom.Ticks);
            writer.Write(ExpireOn.Ticks);
        }

        public void Deserialize(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            RewardType = (ClientRewardBase.RewardType)reader.ReadInt32();
            RewardTypeExtra = reader.ReadString();
            RewardQuantity = reader.ReadInt32();
            RequiredPriceType = (PriceType)reader.ReadInt32();
            Price = reader.ReadInt32();
            AvailableFrom = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
            ExpireOn = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
        }
    }
}
