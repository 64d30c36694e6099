/*
 * Carries one client log entry to the server: the user id, the Unity runtime platform and log type
 * as Int32, and the log text and stack trace as length-prefixed strings, read back in the same
 * order. The reply has no fields, so its body is empty.
 */
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Reports a log entry of the client, such as an error, to the server.
    /// </summary>
    public class ClientReportErrorMessage : HttpMessage<ClientReportErrorMessage.RequestData, ClientReportErrorMessage.ResponseData>
    {
        public ClientReportErrorMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            public RuntimePlatform Platform;
            /// <summary>
            /// Strings start empty rather than null because BinaryWriter.Write(string) throws
            /// ArgumentNullException on null.
            /// </summary>
            public string Log = string.Empty;
            public LogType LogType;
            public string Stacktrace = string.Empty;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                writer.Write((int)Platform);
                writer.Write(Log);
                writer.Write((int)LogType);
                writer.Write(Stacktrace);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                Platform = (RuntimePlatform)reader.ReadInt32();
                Log = reader.ReadString();
                LogType = (LogType)reader.ReadInt32();
                Stacktrace = reader.ReadString();
            }
        }

        public class ResponseData : IBinarySerializable
        {
            /// <summary>
            /// Writes and reads nothing, so zero bytes make a complete reply.
            /// </summary>
            public void Serialize(BinaryWriter writer)
            {
            }

            public void Deserialize(BinaryReader reader)
            {
            }
        }
    }
}
