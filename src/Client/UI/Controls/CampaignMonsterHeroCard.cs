using Assets.Scripts.Client.GamePlay.Configs;
using Scripts.Client.GamePlay.Hero;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// A monster of a level on the level details screens, by name.
    /// </summary>
    public class CampaignMonsterHeroCard : MonoBehaviour
    {
        public TMP_Text NameText;

        public void SetMonsterData(LevelMonsterData monsterData)
        {
            NameText.text = LanguageManager.Instance.GetTextValue(HeroFactory.Instance.GetHeroOccupation(monsterData.OccupationName).ClientDisplayName);
        }
    }
}
