// Stand-in for Unity Remote Settings (UnityEngine.RemoteSettings): the values come from a JSON object
// in the file named by the setting REMOTE_SETTINGS_FILE (none when unset); Updated fires once, in the
// first frame that has a subscriber, when the file is read.
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        private static JObject _values = new JObject();
        private static bool _delivered;

        public static event UpdatedEventHandler Updated;

        public static string GetString(string key, string defaultValue)
        {
            var token = _values[key];
            return token == null ? defaultValue : (string)token;
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            var token = _values[key];
            return token == null ? defaultValue : (bool)token;
        }

        internal static bool IsPending
        {
            get { return !_delivered && Updated != null; }
        }

        internal static void Deliver()
        {
            if (!IsPending)
            {
                return;
            }
            _delivered = true;
            var file = Environment.GetEnvironmentVariable("REMOTE_SETTINGS_FILE");
            _values = string.IsNullOrEmpty(file) ? new JObject() : JObject.Parse(File.ReadAllText(file));
            Updated();
        }

        internal static void Reset()
        {
            _values = new JObject();
            _delivered = false;
            Updated = null;
        }
    }
}
