/*
 * Sends a user id and an offer id, and reads back the granted rewards, the gold and diamond totals
 * and the offer list. ResponseData walks its four fields in one order on both sides. The rewards
 * go through ClientRewardBase's list helpers, the totals as two ints, and the offers through the
 * WriteList/ReadList extension pair.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Buys one of the user's special offers. The server answers with the rewards, the user's gold
    /// and diamonds after paying, and the user's offers as they are now.
    /// </summary>
    public class UseSpecialOfferMessage : HttpMessage<UseSpecialOfferMessage.RequestData, UseSpecialOfferMessage.ResponseData>
    {
        public UseSpecialOfferMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            public int OfferId;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                writer.Write(OfferId);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                OfferId = reader.ReadInt32();
            }
        }

        public class ResponseData : IBinarySerializable
        {
            public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();
            public int UserGold;
            public int UserDiamond;
            /// <summary>
            /// The list starts empty so Serialize has a list to write even when no offers were set.
            /// </summary>
            public List<UserSpecialOfferData> RefreshedSpecialOfferData = new List<UserSpecialOfferData>();

            public void Serialize(BinaryWriter writer)
            {
                ClientRewardBase.SerializeRewards(writer, Rewards);
                writer.Write(UserGold);
                writer.Write(UserDiamond);
                writer.WriteList(RefreshedSpecialOfferData);
            }

            public void Deserialize(BinaryReader reader)
            {
                Rewards = ClientRewardBase.DeserializeRewards(reader);
                UserGold = reader.ReadInt32();
                UserDiamond = reader.ReadInt32();
                // ReadList's result replaces the default list rather than being added to it.
                RefreshedSpecialOfferData = reader.ReadList<UserSpecialOfferData>();
            }
        }
    }
}
