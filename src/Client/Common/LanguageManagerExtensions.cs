using System;
using SmartLocalization;

namespace Scripts.Client.Common
{
    public static class LanguageManagerExtensions
    {
        /// <summary>
        /// Formats the localised text of key with args. A text whose placeholders do not match
        /// the args is returned unformatted instead of throwing.
        /// </summary>
        public static string SafeFormat(this LanguageManager languageManager, string key, params object[] args)
        {
            var text = languageManager.GetTextValue(key);
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                return text;
            }
        }
    }
}
