using System;
using System.Collections;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using UnityEngine.Networking;

namespace Assets.Scripts.Client.Common
{
    /// <summary>
    /// Sends messages to the game server: the request data is posted in binary to the server
    /// address plus the message name, with the user id in a header, and the binary answer is read
    /// into the response data. A failed or timed-out request calls the error callback with the
    /// error and the server's answer text.
    /// </summary>
    public static class HttpMessageManager
    {
        public const string UserIdHeader = "X-User-Id";

        /// <summary>
        /// The setting (an environment variable) that holds the game server's address.
        /// </summary>
        public const string ServerUrlSetting = "GAME_SERVER_URL";

        private const string DefaultServerUrl = "http://127.0.0.1:5080/";

        private const float DefaultTimeout = 30f;

        private static string _serverUrl;

        /// <summary>
        /// Ends with a slash. Taken from the ServerUrlSetting setting unless set here; without
        /// either it is the loopback default. RemoteSettingsTest.ServerUrl, the live server's
        /// address, is not used.
        /// </summary>
        public static string ServerUrl
        {
            get { return _serverUrl ?? Environment.GetEnvironmentVariable(ServerUrlSetting) ?? DefaultServerUrl; }
            set { _serverUrl = value; }
        }

        /// <summary>
        /// The returned action finishes after the callback has run; onFinished is then called.
        /// </summary>
        public static PendingAction SendHttpMessage<TRequest, TResponse>(HttpMessage<TRequest, TResponse> message,
            Action<TResponse> onSuccess = null, Action<string, string> onError = null, float timeout = DefaultTimeout,
            Action<PendingAction> onFinished = null)
            where TRequest : IBinarySerializable, new()
            where TResponse : IBinarySerializable, new()
        {
            return PendingAction.CreateNew("Send " + message.MessageName,
                () => DoSendHttpMessage(message, onSuccess, onError, timeout), onFinished);
        }

        private static IEnumerator DoSendHttpMessage<TRequest, TResponse>(HttpMessage<TRequest, TResponse> message,
            Action<TResponse> onSuccess, Action<string, string> onError, float timeout)
            where TRequest : IBinarySerializable, new()
            where TResponse : IBinarySerializable, new()
        {
            var request = new UnityWebRequest(ServerUrl + message.MessageName, "POST");
            request.uploadHandler = new UploadHandlerRaw(message.Request.ToBytes());
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/octet-stream");
            request.SetRequestHeader(UserIdHeader, ClientUserDataManager.Instance.UserData.UserId.ToString());
            request.timeout = (int)Math.Ceiling(timeout);
            yield return request.SendWebRequest();

            if (request.isNetworkError || request.isHttpError)
            {
                UnityEngine.Debug.Log(string.Format("{0} failed: {1}", message.MessageName, request.error));
                if (onError != null)
                {
                    onError(request.error, request.downloadHandler.text);
                }
            }
            else if (onSuccess != null)
            {
                onSuccess(BinarySerializableExtensions.FromBytes<TResponse>(request.downloadHandler.data));
            }

            request.Dispose();
        }
    }
}
