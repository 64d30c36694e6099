using System;
using System.Collections;
using System.Collections.Generic;
using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.game;
using com.shephertz.app42.paas.sdk.csharp.user;
using UnityEngine;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Client.Common.App42Cloud
{
    // Inside the namespace, as SellaRo.Assets.Scripts.Client.Common.User would hide the class.
    using App42User = com.shephertz.app42.paas.sdk.csharp.user.User;

    /// <summary>
    /// The game's client of the App42 cloud: signs the user in and reads the leaderboards and
    /// user profiles. Each request returns its callback item; the answer reaches the caller's
    /// delegate on a later frame, in a coroutine of this object, unless the item was force-quit.
    /// </summary>
    public class App42ClientManager : MonoBehaviour
    {
        public static App42ClientManager Instance;

        /// <summary>
        /// The keys of the game's App42 app are not part of this fragment.
        /// </summary>
        private const string ApiKey = "";
        private const string SecretKey = "";

        public bool UserAuthenticated { get; private set; }

        private ScoreBoardService _scoreBoardService;
        private UserService _userService;
        private string _userName;

        private void Awake()
        {
            Instance = this;
            var serviceApi = new ServiceAPI(ApiKey, SecretKey);
            _scoreBoardService = serviceApi.BuildScoreBoardService();
            _userService = serviceApi.BuildUserService();
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Signs the game user in; a user the cloud does not know yet is created first.
        /// UserAuthenticated turns true when either succeeds.
        /// </summary>
        public void SignIn(int userId)
        {
            _userName = App42Common.GetUserName(userId, false);
            var password = userId.ToString();
            Send<App42User>(
                callBack => _userService.Authenticate(_userName, password, callBack),
                user => UserAuthenticated = true,
                authenticateException => Send<App42User>(
                    callBack => _userService.CreateUser(_userName, password, null, callBack),
                    user => UserAuthenticated = true,
                    createException => Debug.LogError("App42 sign-in failed: " + createException.Message)));
        }

        public App42CallbackItemBase GetTopScores(LeaderboardType leaderboardType, int max, Action<Game> onSuccess, Action<Exception> onException)
        {
            return Send(callBack => _scoreBoardService.GetTopNRankers(leaderboardType.ToString(), max, callBack), onSuccess, onException);
        }

        public App42CallbackItemBase GetUsers(IList<string> userNames, Action<IList<App42User>> onSuccess, Action<Exception> onException)
        {
            return Send(callBack => _userService.GetUsers(userNames, callBack), onSuccess, onException);
        }

        /// <summary>
        /// Answers a Game whose first score is the signed-in user's, with its rank.
        /// </summary>
        public App42CallbackItemBase GetMyScoreAndRanking(LeaderboardType leaderboardType, Action<Game> onSuccess, Action<Exception> onException)
        {
            return Send(callBack => _scoreBoardService.GetUserRanking(leaderboardType.ToString(), _userName, callBack), onSuccess, onException);
        }

        private App42CallbackItemBase Send<T>(Action<App42CallBack> request, Action<T> onSuccess, Action<Exception> onException)
        {
            var item = new App42CallbackItem<T>(onSuccess, onException);
            request(item);
            StartCoroutine(DispatchWhenAnswered(item));
            return item;
        }

        private static IEnumerator DispatchWhenAnswered(App42CallbackItemBase item)
        {
            do
            {
                yield return null;
            }
            while (!item.TryDispatch());
        }
    }
}
