using Assets.Scripts.Client.GamePlay.Configs;
using Scripts.Client.GamePlay.Hero;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// A monster of a level on the level details screens: name, level, tier and a boss mark.
    /// </summary>
    public class CampaignMonsterHeroCard : MonoBehaviour
    {
        public TMP_Text NameText;
        public TMP_Text LevelText;
        public TMP_Text TierText;
        public GameObject BossIcon;

        public void SetMonsterData(LevelMonsterData monsterData)
        {
            NameText.text = LanguageManager.Instance.GetTextValue(HeroFactory.Instance.GetHeroOccupation(monsterData.OccupationName).ClientDisplayName);
            LevelText.text = string.Format("{0} {1}", LanguageManager.Instance.GetTextValue("UI.Common.Level"), monsterData.HeroLevel);
            TierText.text = monsterData.Tier.ToString();
            BossIcon.SetActive(monsterData.IsBoss);
        }
    }
}
