using System.Globalization;

namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    /// <summary>
    /// TextMeshPro rich-text tags for the currency sprites shown inline in texts.
    /// </summary>
    public static class InlineSpritesHelper
    {
        public enum SpriteTag
        {
            Diamond,
            Gold
        }

        public static string GetSpriteTag(SpriteTag spriteTag)
        {
            return string.Format("<sprite name=\"{0}\">", spriteTag);
        }

        /// <summary>
        /// Wraps the text in a size (percent) and a vertical offset (em) tag.
        /// </summary>
        public static string SetSizeAndVerticalOffset(string text, int sizePercent, float verticalOffset)
        {
            return string.Format(CultureInfo.InvariantCulture, "<size={0}%><voffset={1}em>{2}</voffset></size>",
                sizePercent, verticalOffset, text);
        }
    }
}
