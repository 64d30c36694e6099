using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SellaRo.Assets.Scripts.Client.UI.Controls.MarketPlace
{
    /// <summary>
    /// Hero card pack tile: name, price, contents, an optional bonus line and a lock over the tile.
    /// </summary>
    public abstract class MarketPlaceHeroCardPackPanel : MarketPlaceProductPanel
    {
        public TMP_Text ProductName;
        public TMP_Text DiamondPrice;
        public TMP_Text ContentsText;
        public RectTransform BonusContentsParent;
        public TMP_Text BonusContentsText;
        public Button Lock;
    }
}
