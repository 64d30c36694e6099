namespace Common.Assets.Scripts.Common
{
    /// <summary>
    /// Hero card tiers from lowest to highest; a tier-up moves a hero to the next value.
    /// </summary>
    public enum HeroTier
    {
        None,
        Original,
        Common,
        Rare,
        Epic,
        Legendary,
    }
}
