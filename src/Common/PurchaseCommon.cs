/*
 * Catalogues the real-money and exchange products with their numbers. Real-money products are
 * tagged consumable or not, and their store identifiers are made by prefixing and lowercasing
 * their enum names. Exchange products get their price, content and bonus from three lookup tables
 * keyed by the same sixteen members.
 */
using System.Collections.Generic;
using System.Linq;

namespace SellaRo.Assets.Scripts.Common
{
    public class PurchaseCommon
    {
        /// <summary>
        /// Marks a real-money product as consumable or not; reading it back takes reflection on the
        /// enum member's field.
        /// </summary>
        public class IsConsumableProductAttribute : System.Attribute
        {
            public bool Value;

            public IsConsumableProductAttribute(bool value)
            {
                Value = value;
            }
        }

        /// <summary>
        /// The five diamond packs are consumable; the four bundles are not.
        /// </summary>
        public enum RealMoneyProductType
        {
            [IsConsumableProduct(true)]
            DiamondPack1,
            [IsConsumableProduct(true)]
            DiamondPack2,
            [IsConsumableProduct(true)]
            DiamondPack3,
            [IsConsumableProduct(true)]
            DiamondPack4,
            [IsConsumableProduct(true)]
            DiamondPack5,
            [IsConsumableProduct(false)]
            NewPlayerBundle,
            [IsConsumableProduct(false)]
            AdRemovalBundle,
            [IsConsumableProduct(false)]
            DoubleStaminaBundle,
            [IsConsumableProduct(false)]
            AdPlusStaminaBundle
        };

        public enum ExchangeProductType
        {
            GoldPackSmall,
            GoldPackMedium,
            GoldPackLarge,
            GoldPackSuper,
            CardPackSmall,
            CardPackMedium,
            CardPackLarge,
            CardPackSuper,
            CardPackUltra,
            ElementShardPackSmall,
            ElementShardPackMedium,
            ElementShardPackLarge,
            StaminaRefill,
            SmallStaminaRefill,
            SpecialHeroCardOffer,
            SpecialRareResourceOffer,
        }

        /// <summary>
        /// Already lowercase, so lowercasing the whole identifier or just the name gives the same
        /// result.
        /// </summary>
        private const string ProductIdentifierPrefix = "org.cytetec.heroes.";

        /// <summary>
        /// Returns one identifier per real-money member, in declaration order. Example:
        /// DiamondPack1 becomes the prefix followed by diamondpack1. Because the identifier comes
        /// from the member name, renaming a member changes its identifier.
        /// </summary>
        public static string[] GetProductIdentifiers()
        {
            var productNames = System.Enum.GetNames(typeof(RealMoneyProductType)).Cast<string>().ToList();
            return productNames.Select(n => ProductIdentifierPrefix + n.ToLower()).ToArray();
        }

        /// <summary>
        /// Same format as GetProductIdentifiers for a single member: the concatenation uses the
        /// enum's name, and then the whole string is lowercased.
        /// </summary>
        public static string GetProductIdentifier(RealMoneyProductType realMoneyProductType)
        {
            return (ProductIdentifierPrefix + realMoneyProductType).ToLower();
        }

        /// <summary>
        /// Price per exchange product. All three tables list every ExchangeProductType member, so a
        /// new member needs an entry in each, or indexer lookups for it throw KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductPriceMap = new Dictionary<ExchangeProductType, int>()
        {
            {ExchangeProductType.GoldPackSmall , 10},
            {ExchangeProductType.GoldPackMedium , 20},
            {ExchangeProductType.GoldPackLarge , 50},
            {ExchangeProductType.GoldPackSuper , 100},
            {ExchangeProductType.CardPackSmall , 5},
            {ExchangeProductType.CardPackMedium , 10},
            {ExchangeProductType.CardPackLarge , 25},
            {ExchangeProductType.CardPackSuper , 75},
            {ExchangeProductType.CardPackUltra , 250},
            {ExchangeProductType.ElementShardPackSmall , 50},
            {ExchangeProductType.ElementShardPackMedium , 100},
            {ExchangeProductType.ElementShardPackLarge , 200},
            {ExchangeProductType.StaminaRefill , 5},
            {ExchangeProductType.SmallStaminaRefill , 1},
            {ExchangeProductType.SpecialHeroCardOffer , 3},
            {ExchangeProductType.SpecialRareResourceOffer , 5},
        };

        /// <summary>
        /// Base amount each product grants. Example: GoldPackMedium costs 20 and gives 4000, plus
        /// 200 from the bonus table.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductContentMap = new Dictionary<ExchangeProductType, int>()
        {
            {ExchangeProductType.GoldPackSmall , 2000},
            {ExchangeProductType.GoldPackMedium , 4000},
            {ExchangeProductType.GoldPackLarge , 10000},
            {ExchangeProductType.GoldPackSuper , 20000},
            {ExchangeProductType.CardPackSmall , 20},
            {ExchangeProductType.CardPackMedium , 40},
            {ExchangeProductType.CardPackLarge , 100},
            {ExchangeProductType.CardPackSuper , 300},
            {ExchangeProductType.CardPackUltra , 1000},
            {ExchangeProductType.ElementShardPackSmall , 25},
            {ExchangeProductType.ElementShardPackMedium , 50},
            {ExchangeProductType.ElementShardPackLarge , 100},
            {ExchangeProductType.StaminaRefill , 1},
            {ExchangeProductType.SmallStaminaRefill , 1},
            {ExchangeProductType.SpecialHeroCardOffer , 10},
            {ExchangeProductType.SpecialRareResourceOffer , 2},
        };

        /// <summary>
        /// Extra amount on top of the content table; it is zero for the smallest packs and for all
        /// stamina refills and special offers.
        /// </summary>
        public static readonly Dictionary<ExchangeProductType, int> ExchangeProductBonusContentMap = new Dictionary<ExchangeProductType, int>()
        {
            {ExchangeProductType.GoldPackSmall , 0},
            {ExchangeProductType.GoldPackMedium , 200},
            {ExchangeProductType.GoldPackLarge , 1000},
            {ExchangeProductType.GoldPackSuper , 3000},
            {ExchangeProductType.CardPackSmall , 0},
            {ExchangeProductType.CardPackMedium , 0},
            {ExchangeProductType.CardPackLarge , 10},
            {ExchangeProductType.CardPackSuper , 45},
            {ExchangeProductType.CardPackUltra , 200},
            {ExchangeProductType.ElementShardPackSmall , 0},
            {ExchangeProductType.ElementShardPackMedium , 5},
            {ExchangeProductType.ElementShardPackLarge , 15},
            {ExchangeProductType.StaminaRefill , 0},
            {ExchangeProductType.SmallStaminaRefill , 0},
            {ExchangeProductType.SpecialHeroCardOffer , 0},
            {ExchangeProductType.SpecialRareResourceOffer , 0},
        };
    }
}
