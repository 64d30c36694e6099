/*
 * Pairs a request naming a user and an exchange product with a response that carries exactly one
 * reward object. Each class writes its fields to the stream and reads them back in the same fixed
 * order, so a change to one side's Serialize must be matched in its Deserialize.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Buys an exchange product with diamonds at its PurchaseCommon price. The server answers with
    /// the product as a reward, which also takes the diamonds when it is applied.
    /// </summary>
    public class ExchangeDiamondForProductMessage : HttpMessage<ExchangeDiamondForProductMessage.RequestData, ExchangeDiamondForProductMessage.ResponseData>
    {
        public ExchangeDiamondForProductMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            public PurchaseCommon.ExchangeProductType ProductType;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                // ProductType goes out as its int value, so renumbering or reordering
                // ExchangeProductType members changes which product an int on the wire decodes to.
                writer.Write((int)ProductType);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                ProductType = (PurchaseCommon.ExchangeProductType)reader.ReadInt32();
            }
        }

        public class ResponseData : IBinarySerializable
        {
            /// <summary>
            /// The default ClientRewardNothing gives a response built without a reward an object
            /// that SerializeReward can still write.
            /// </summary>
            public ClientRewardBase Reward = new ClientRewardNothing();

            public void Serialize(BinaryWriter writer)
            {
                ClientRewardBase.SerializeReward(writer, Reward);
            }

            public void Deserialize(BinaryReader reader)
            {
                // The default reward is replaced by whatever object DeserializeReward returns from
                // the stream.
                Reward = ClientRewardBase.DeserializeReward(reader);
            }
        }
    }
}
