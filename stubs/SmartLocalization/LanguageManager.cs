// Stand-in for SmartLocalization (LanguageManager): one language, read from the key=value file
// Resources/Strings.txt beside the running assembly (src/Resources/Strings.txt in the project).
// Lines starting with '#' and blank lines are skipped; a missing key gives the key itself.
using System;
using System.Collections.Generic;
using System.IO;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager _instance;

        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LanguageManager(Path.Combine(AppContext.BaseDirectory, "Resources", "Strings.txt"));
                }

                return _instance;
            }
        }

        private LanguageManager(string path)
        {
            foreach (var line in File.ReadAllLines(path))
            {
                var separator = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || separator < 0)
                {
                    continue;
                }

                _texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }

        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
