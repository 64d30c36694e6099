/*
 * Sends a store purchase's product id, quantity, transaction id, raw receipt and platform to be
 * checked. It reads back a verdict, an error text and the granted items. The request writes int,
 * string, int, string, string, int, and the response writes bool, string and a reward list, so
 * each Serialize must change together with its Deserialize.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Asks the server to check a store receipt. When it is valid the server answers with the
    /// purchased items; otherwise Result is false and ErrorMessage says why.
    /// </summary>
    public class ValidateInGamePurchaseReceiptMessage : HttpMessage<ValidateInGamePurchaseReceiptMessage.RequestData, ValidateInGamePurchaseReceiptMessage.ResponseData>
    {
        public ValidateInGamePurchaseReceiptMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            /// <summary>
            /// The string fields default to empty because BinaryWriter.Write(string) throws on
            /// null, and all three are written unconditionally.
            /// </summary>
            public string ProductIdentifier = string.Empty;
            public int Quantity;
            public string TransactionIdentifier = string.Empty;
            public string ReceiptPayload = string.Empty;
            public RuntimePlatform Platform;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                writer.Write(ProductIdentifier);
                writer.Write(Quantity);
                writer.Write(TransactionIdentifier);
                writer.Write(ReceiptPayload);
                // Platform goes out as the int value of Unity's RuntimePlatform. Deserialize casts
                // it back without a range check, so an int that names no member becomes an unnamed
                // enum value instead of an error.
                writer.Write((int)Platform);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                ProductIdentifier = reader.ReadString();
                Quantity = reader.ReadInt32();
                TransactionIdentifier = reader.ReadString();
                ReceiptPayload = reader.ReadString();
                Platform = (RuntimePlatform)reader.ReadInt32();
            }
        }

        public class ResponseData : IBinarySerializable
        {
            public bool Result;
            /// <summary>
            /// ErrorMessage must be non-null when Serialize runs, so it starts empty and stays
            /// empty unless something sets it.
            /// </summary>
            public string ErrorMessage = string.Empty;
            /// <summary>
            /// PurchasedItems starts empty, so a response with Result false and no items still has
            /// a list to serialize.
            /// </summary>
            public List<ClientRewardBase> PurchasedItems = new List<ClientRewardBase>();

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(Result);
                writer.Write(ErrorMessage);
                ClientRewardBase.SerializeRewards(writer, PurchasedItems);
            }

            public void Deserialize(BinaryReader reader)
            {
                Result = reader.ReadBoolean();
                ErrorMessage = reader.ReadString();
                PurchasedItems = ClientRewardBase.DeserializeRewards(reader);
            }
        }
    }
}
