/*
 * Sends the user id and the id of a fight's extra reward, and reads back only a success flag with
 * an error text, not any reward objects. The request is two ints, and the response is a bool
 * followed by a string, read in that order.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Claims the extra reward of a fight after an ad, or at once for ad-free users.
    /// </summary>
    public class WatchAdsAfterFightMessage : HttpMessage<WatchAdsAfterFightMessage.RequestData, WatchAdsAfterFightMessage.ResponseData>
    {
        public WatchAdsAfterFightMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            public int ExtraRewardId;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                writer.Write(ExtraRewardId);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                ExtraRewardId = reader.ReadInt32();
            }
        }

        public class ResponseData : IBinarySerializable
        {
            public bool Result;
            /// <summary>
            /// ErrorMessage starts empty because BinaryWriter.Write(string) throws on null and
            /// Serialize always writes it.
            /// </summary>
            public string ErrorMessage = string.Empty;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(Result);
                writer.Write(ErrorMessage);
            }

            public void Deserialize(BinaryReader reader)
            {
                Result = reader.ReadBoolean();
                ErrorMessage = reader.ReadString();
            }
        }
    }
}
