// Stand-in for the game's server: a loopback HTTP server that answers the client's messages.
// Each message is POSTed to /<MessageName> with the binary RequestData as body and the user id in the
// X-User-Id header; the answer is the binary ResponseData (200), or 500 with the error text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Common.Assets.Scripts.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace GameServerStandIn
{
    /// <summary>
    /// The users file: every user the server knows, as JSON. Other parts may add stored fields.
    /// </summary>
    public partial class UsersFile
    {
        public List<UserData> Users = new List<UserData>();

        /// <summary>
        /// When each user's stamina was last counted, by user id.
        /// </summary>
        public Dictionary<int, DateTime> StaminaCountedAt = new Dictionary<int, DateTime>();
    }

    /// <summary>
    /// Handlers are methods of this partial class named On + message name, taking the user (from the
    /// X-User-Id header) and the request data and returning the response data. A handler reports an
    /// error by throwing: the client gets HTTP 500 with the exception's message as the body text.
    /// After a handler returns, the users file is written back. Requests are handled one at a time.
    /// </summary>
    public partial class GameServer
    {
        public const string PortSetting = "GAME_SERVER_PORT";
        public const int DefaultPort = 5080;
        private const string UserIdHeader = "X-User-Id";

        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            Converters = { new StringEnumConverter() },
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        };

        private readonly object _lock = new object();
        private readonly string _usersFilePath;
        private int _port;
        private HttpListener _listener;
        private Thread _thread;

        private GameServer(string usersFilePath)
        {
            _usersFilePath = usersFilePath;
            File = JsonConvert.DeserializeObject<UsersFile>(System.IO.File.ReadAllText(usersFilePath), JsonSettings);
        }

        public UsersFile File { get; private set; }

        /// <summary>
        /// The address to give HttpMessageManager.ServerUrl.
        /// </summary>
        public string Url
        {
            get { return string.Format("http://127.0.0.1:{0}/", _port); }
        }

        /// <summary>
        /// Every line the server printed, oldest first.
        /// </summary>
        public List<string> Lines { get; } = new List<string>();

        /// <summary>
        /// Starts listening on 127.0.0.1:port (port 0: a free port) with the users of the given file.
        /// </summary>
        public static GameServer Start(int port, string usersFilePath)
        {
            var server = new GameServer(usersFilePath);
            server._port = port != 0 ? port : FreePort();
            server._listener = new HttpListener();
            server._listener.Prefixes.Add(server.Url);
            server._listener.Start();
            server._thread = new Thread(server.Serve) { IsBackground = true, Name = "GameServer" };
            server._thread.Start();
            return server;
        }

        /// <summary>
        /// Stops listening; a second call does nothing.
        /// </summary>
        public void Stop()
        {
            if (!_listener.IsListening)
            {
                return;
            }
            _listener.Close();
            _thread.Join();
        }

        public UserData FindUser(int userId)
        {
            return File.Users.FirstOrDefault(u => u.UserId == userId);
        }

        /// <summary>
        /// Writes the users file back. Called after every handled message.
        /// </summary>
        public void Save()
        {
            System.IO.File.WriteAllText(_usersFilePath, JsonConvert.SerializeObject(File, JsonSettings));
        }

        /// <summary>
        /// Prints a line to the console and keeps it in Lines.
        /// </summary>
        public void Print(string line)
        {
            lock (Lines)
            {
                Lines.Add(line);
            }
            Console.WriteLine(line);
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                lock (_lock)
                {
                    Answer(context);
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var messageName = context.Request.Url.AbsolutePath.Trim('/');
            int userId;
            int.TryParse(context.Request.Headers[UserIdHeader], out userId);
            int status;
            byte[] body;
            try
            {
                body = Dispatch(messageName, userId, ReadBody(context.Request));
                status = 200;
                Save();
                Print(string.Format("{0} user {1}: ok", messageName, userId));
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                status = 500;
                body = System.Text.Encoding.UTF8.GetBytes(e.Message);
                Print(string.Format("{0} user {1}: error: {2}", messageName, userId, e.Message));
            }
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = status == 200 ? "application/octet-stream" : "text/plain; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away.
            }
        }

        private byte[] Dispatch(string messageName, int userId, byte[] requestBytes)
        {
            var handler = GetType().GetMethod("On" + messageName, BindingFlags.Public | BindingFlags.Instance);
            if (handler == null)
            {
                throw new InvalidOperationException("Unknown message " + messageName);
            }

            // Login finds its user from the request; every other message needs a known user.
            var user = FindUser(userId);
            if (user == null && messageName != "Login")
            {
                throw new InvalidOperationException("Unknown user " + userId);
            }

            if (user != null)
            {
                RegainStamina(user);
            }

            var request = (IBinarySerializable)Activator.CreateInstance(handler.GetParameters()[1].ParameterType);
            using (var reader = new BinaryReader(new MemoryStream(requestBytes)))
            {
                request.Deserialize(reader);
            }
            var response = (IBinarySerializable)handler.Invoke(this, new object[] { user, request });
            return response.ToBytes();
        }

        /// <summary>
        /// Stamina comes back over time as it does on the client.
        /// </summary>
        private void RegainStamina(UserData user)
        {
            var now = DateTime.UtcNow;
            DateTime countedAt;
            if (File.StaminaCountedAt.TryGetValue(user.UserId, out countedAt))
            {
                UserStaminaManager.RegainStamina(user, now - countedAt);
            }
            File.StaminaCountedAt[user.UserId] = now;
        }

        private static byte[] ReadBody(HttpListenerRequest request)
        {
            using (var stream = new MemoryStream())
            {
                request.InputStream.CopyTo(stream);
                return stream.ToArray();
            }
        }
    }
}
