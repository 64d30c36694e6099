/*
 * Sends the user id and the typed feedback text as an int followed by a string. The response has
 * no fields, so an empty answer is all the client gets back.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Sends the text the user wrote in the feedback screen.
    /// </summary>
    public class SubmitUserFeedbackMessage : HttpMessage<SubmitUserFeedbackMessage.RequestData, SubmitUserFeedbackMessage.ResponseData>
    {
        public SubmitUserFeedbackMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            /// <summary>
            /// Content starts empty rather than null because BinaryWriter.Write(string) throws
            /// ArgumentNullException on null, which would make Serialize fail.
            /// </summary>
            public string Content = string.Empty;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                // Write(string) puts a 7-bit encoded length before the UTF-8 bytes, and ReadString
                // uses that length to read the text back.
                writer.Write(Content);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                Content = reader.ReadString();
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
