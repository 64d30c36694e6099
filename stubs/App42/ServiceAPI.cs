// Stand-in for the App42 cloud SDK (com.shephertz.app42.paas.sdk.csharp): ServiceAPI builds the
// score-board and user services, which answer from the in-memory data of App42Data. Every call
// answers its App42CallBack synchronously, before it returns.
using System;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;

namespace com.shephertz.app42.paas.sdk.csharp
{
    public interface App42CallBack
    {
        void OnSuccess(object response);
        void OnException(Exception e);
    }

    public class App42Exception : Exception
    {
        private readonly int _appErrorCode;

        public App42Exception(string message, int appErrorCode) : base(message)
        {
            _appErrorCode = appErrorCode;
        }

        public int GetAppErrorCode()
        {
            return _appErrorCode;
        }
    }

    public class ServiceAPI
    {
        public ServiceAPI(string apiKey, string secretKey)
        {
        }

        public ScoreBoardService BuildScoreBoardService()
        {
            return new ScoreBoardService();
        }

        public UserService BuildUserService()
        {
            return new UserService();
        }
    }
}

// The SDK's reward service: the game imports its namespace and uses nothing of it. A namespace
// reaches another assembly only with a type in it.
namespace com.shephertz.app42.paas.sdk.csharp.reward
{
    internal static class NamespaceMarker
    {
    }
}
