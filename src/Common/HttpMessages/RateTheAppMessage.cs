using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Tells the server that the user rated the app. The request carries nothing: the server takes
    /// the user from the user id HttpMessageManager sends with every message.
    /// </summary>
    public class RateTheAppMessage : HttpMessage<RateTheAppMessage.RequestData, RateTheAppMessage.ResponseData>
    {
        public RateTheAppMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public void Serialize(BinaryWriter writer)
            {
            }

            public void Deserialize(BinaryReader reader)
            {
            }
        }

        public class ResponseData : IBinarySerializable
        {
            public void Serialize(BinaryWriter writer)
            {
            }

            public void Deserialize(BinaryReader reader)
            {
            }
        }
    }
}
