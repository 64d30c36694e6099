using System;
using System.IO;
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Game.Tests.Ui;
using GameServerStandIn;
using SellaRo.Assets.Scripts.Client;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Starts each test on an empty engine with the game server stand-in running in-process on a free
    /// loopback port, on a copy of the sample users file (user 1001).
    /// </summary>
    public abstract class ServerTestBase : EngineTestBase, IDisposable
    {
        protected const int SampleUserId = 1001;

        private readonly string _usersFile = Path.GetTempFileName();

        protected ServerTestBase()
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "users.json"), _usersFile, true);
            Server = GameServer.Start(0, _usersFile);
            HttpMessageManager.ServerUrl = Server.Url;
            ClientUserDataManager.Instance.UserData = new UserData();
        }

        protected GameServer Server { get; private set; }

        /// <summary>
        /// The server's users file (a copy of the sample).
        /// </summary>
        protected string UsersFile
        {
            get { return _usersFile; }
        }

        protected UserData SampleUser
        {
            get { return Server.FindUser(SampleUserId); }
        }

        /// <summary>
        /// Runs the start as the first scene would and returns the MainScreen it shows.
        /// </summary>
        protected static MainScreen StartGame()
        {
            new GameObject("GameStart").AddComponent<GameStart>();
            EngineLoop.RunUntilIdle();
            return MainScreen.Instance;
        }

        public new void Dispose()
        {
            Server.Stop();
            HttpMessageManager.ServerUrl = null;
            base.Dispose();
            File.Delete(_usersFile);
        }
    }
}
