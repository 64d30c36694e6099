using System;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Client.Common.App42Cloud;
using SellaRo.Assets.Scripts.Client.Common.Helpers;
using SellaRo.Assets.Scripts.Client.InGamePurchase;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.PlayerStats;
using Scripts.Client.UI.BasicControls;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SellaRo.Assets.Scripts.Client
{
    /// <summary>
    /// The title scene's script: creates the kept managers, logs the user in and shows MainScreen
    /// with the user's data.
    /// The other managers (heroes, configs, tutorials, dialogue, sound) make themselves on first use.
    /// </summary>
    public class GameStart : MonoBehaviour
    {
        /// <summary>
        /// The setting (an environment variable) that holds the id of the user to log in.
        /// </summary>
        public const string UserIdSetting = "GAME_USER_ID";

        /// <summary>
        /// The scene holding this script; the game goes back to it after a fight.
        /// </summary>
        public const string TitleScene = "TitleScene";

        private const int DefaultUserId = 1001;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            Keep(new GameObject("InGameDebugManager")).AddComponent<InGameDebugManager>();
            SceneManager.sceneLoaded += OnSceneLoaded;

            var stats = Keep(new GameObject("PlayerStatsManager"));
            stats.AddComponent<FpsDisplay>();
            stats.AddComponent<PlayerStatsManager>();
            Keep(new GameObject("UserStaminaManager")).AddComponent<UserStaminaManager>();
            Keep(new GameObject("App42ClientManager")).AddComponent<App42ClientManager>();
            RemoteSettingsTest.Initialize();
        }

        private void Start()
        {
            Login();
        }

        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        /// <summary>
        /// Back in the title scene the start runs again: it logs in and shows a new MainScreen.
        /// </summary>
        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name == TitleScene)
            {
                Login();
            }
        }

        private static GameObject Keep(GameObject go)
        {
            DontDestroyOnLoad(go);
            return go;
        }

        private void Login()
        {
            var setting = Environment.GetEnvironmentVariable(UserIdSetting);
            var userId = string.IsNullOrEmpty(setting) ? DefaultUserId : int.Parse(setting);
            ClientUserDataManager.Instance.UserData.UserId = userId;
            HttpMessageManager.SendHttpMessage(new LoginMessage(new LoginMessage.RequestData { UserId = userId }),
                OnLoggedIn, (error, text) => OnLoginFailed(error + " " + text));
        }

        private void OnLoggedIn(LoginMessage.ResponseData response)
        {
            if (!response.Result)
            {
                OnLoginFailed(response.ErrorMessage);
                return;
            }

            var userData = response.UserData;
            ClientUserDataManager.Instance.UserData = userData;
            App42ClientManager.Instance.SignIn(userData.UserId);
            UnityPurchaser.UserId = userData.UserId;
            UnityPurchaser.Initialize();
            StartCoroutine(ScreenStack.Instance.PushScreenNew<MainScreen>("Screens/MainScreen/Screen"));
        }

        private void OnLoginFailed(string error)
        {
            ScreenStack.Instance.PopupNoCloseButton("Could not log in: " + error, "Retry", Login);
        }
    }
}
