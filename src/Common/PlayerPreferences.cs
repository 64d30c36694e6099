/*
 * Holds string constants that name settings: current language, sound and music switches, gameplay,
 * enemy and energy cheats, in-game debug window switches, and editor-only fake session values. A
 * const's literal is copied into the code that refers to it at compile time, so changing one takes
 * a rebuild of its users.
 */
namespace SellaRo.Assets.Scripts.Common
{
    public class PlayerPreferences
    {
        public const string StrCurrentLanguage = "CurrentLanguage";

        public const string StrGamePlayCheat100XDamage = "GamePlayCheat100XDamage";

        public const string StrGamePlayFixed1Damage = "GamePlayFixed1Damage";

        public const string StrEnemyCheat100XDamage = "EnemyCheat100XDamage";

        public const string StrEnemyFixed1Damage = "StrEnemyFixed1Damage";

        public const string StrInGameDebugWindowEnable = "StrInGameDebugWindowEnable";

        public const string StrInGameDebugWindowShowLog = "StrStrInGameDebugWindowShowLog";

        public const string StrEnergyCharge100X = "StrEnergyCharge100X";

        public const string SfxOn = "SfxOn";

        public const string MusicOn = "MusicOn";

        public const string EditorFakeFBSession = "EditorFakeFBSession";

        public const string EditorFakeFBAccessToken = "EditorFakeFBAccessToken";
    }
}
