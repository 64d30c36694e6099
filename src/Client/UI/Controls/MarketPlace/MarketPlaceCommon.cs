using System.Globalization;
using SellaRo.Assets.Scripts.Client.InGamePurchase;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    /// <summary>
    /// Reads the number out of a store price text such as "$4.99".
    /// </summary>
    public static class MarketPlaceCommon
    {
        /// <summary>
        /// Index of the first digit in the price text, or -1 when it has none.
        /// </summary>
        public static int GetFirstDigitIndex(string price)
        {
            for (int i = 0; i < price.Length; i++)
            {
                if (char.IsDigit(price[i]))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The number that starts at the price text's first digit: "$4.99" gives 4.99.
        /// </summary>
        public static float GetPrice(IMarketPlaceProduct product)
        {
            var price = product.ProductPrice;
            var start = GetFirstDigitIndex(price);
            var end = start;
            while (end < price.Length && (char.IsDigit(price[end]) || price[end] == '.'))
            {
                end++;
            }

            return float.Parse(price.Substring(start, end - start), CultureInfo.InvariantCulture);
        }
    }
}
