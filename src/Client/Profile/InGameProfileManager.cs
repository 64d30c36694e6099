/*
 * Keeps one shared list of named debug switches, each bound to its own PlayerPreferences key, so
 * flipping a switch stores its value and any code reading that key sees the change.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Client.Profile
{
    /// <summary>
    /// The debug switches shown on the in-game debug screen, one per debug key in PlayerPreferences.
    /// </summary>
    public class InGameProfileManager
    {
        /// <summary>
        /// Built once by the static initializer; every caller shares this instance and its module
        /// objects.
        /// </summary>
        public static readonly InGameProfileManager Instance = new InGameProfileManager();

        /// <summary>
        /// Two modules given the same key would read and write one stored value, so a new switch
        /// needs its own key.
        /// </summary>
        public readonly List<InGameProfileModule> ProfileModules = new List<InGameProfileModule>
        {
            new InGameProfileModule("Player 100x damage", PlayerPreferences.StrGamePlayCheat100XDamage),
            new InGameProfileModule("Player fixed 1 damage", PlayerPreferences.StrGamePlayFixed1Damage),
            new InGameProfileModule("Enemy 100x damage", PlayerPreferences.StrEnemyCheat100XDamage),
            new InGameProfileModule("Enemy fixed 1 damage", PlayerPreferences.StrEnemyFixed1Damage),
            new InGameProfileModule("100x energy charge", PlayerPreferences.StrEnergyCharge100X),
            new InGameProfileModule("Debug window", PlayerPreferences.StrInGameDebugWindowEnable),
            new InGameProfileModule("Debug window shows log", PlayerPreferences.StrInGameDebugWindowShowLog)
        };
    }
}
