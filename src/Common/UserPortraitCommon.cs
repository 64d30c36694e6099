using System.Collections.Generic;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// The portraits a user can pick, by portrait id: each is the sprite of a player hero.
    /// </summary>
    public static class UserPortraitCommon
    {
        private static readonly List<string> UserPortraitNames = new List<string>
        {
            "Odin",
            "Yi",
            "Nicole",
            "Isabel",
            "HowlingWolf",
        };

        /// <summary>
        /// The sprite name of the portrait id, or defaultName for an id that names no portrait.
        /// </summary>
        public static string GetUserPortraitName(int userPortraitId, string defaultName)
        {
            if (userPortraitId < 0 || userPortraitId >= UserPortraitNames.Count)
            {
                return defaultName;
            }

            return UserPortraitNames[userPortraitId];
        }
    }
}
