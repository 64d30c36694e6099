namespace SellaRo.Assets.Scripts.Client.UI.Controls.DailyBonus
{
    /// <summary>
    /// The hero card reward card, which can also stand for a card of a hero the player owns or of
    /// one the player has not found yet.
    /// </summary>
    public class DailyBonusItemHeroCard : DailyBonusItem
    {
        public void SetupOwnedHeroCard()
        {
            NameText.text = "Owned Hero Card";
            QuantityText.text = string.Empty;
        }

        public void SetupNewHeroCard()
        {
            NameText.text = "New Hero Card";
            QuantityText.text = string.Empty;
        }
    }
}
