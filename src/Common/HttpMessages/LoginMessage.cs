/*
 * Defines the login exchange as binary data. The request holds only the user id as an Int32, and
 * the response holds a success flag, an error text and the user's data. Each Serialize and its
 * Deserialize must handle fields in the same order, or every later read is shifted.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Logs a user in. The server answers with everything it keeps about the user; Result is false
    /// and ErrorMessage says why when there is no such user.
    /// </summary>
    public class LoginMessage : HttpMessage<LoginMessage.RequestData, LoginMessage.ResponseData>
    {
        public LoginMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
            }
        }

        public class ResponseData : IBinarySerializable
        {
            public bool Result;
            /// <summary>
            /// Starts empty, not null, because BinaryWriter.Write(string) throws on null.
            /// </summary>
            public string ErrorMessage = string.Empty;
            public UserData UserData = new UserData();

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(Result);
                writer.Write(ErrorMessage);
                UserData.Serialize(writer);
            }

            public void Deserialize(BinaryReader reader)
            {
                Result = reader.ReadBoolean();
                ErrorMessage = reader.ReadString();
                // UserData reads its fields right after ErrorMessage, in the order its own
                // Serialize wrote them.
                UserData.Deserialize(reader);
            }
        }
    }
}
