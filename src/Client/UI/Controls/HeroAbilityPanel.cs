using System;
using Assets.Scripts.Client.Common.User;
using Scripts.Client.GamePlay.Hero;
using SellaRo.Assets.Scripts.Common.User;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// The ability slots of a hero. An ability can be raised while it is below the hero's level
    /// and HeroConstants.MaxAbilityLevel, at one Mythril a level.
    /// </summary>
    public class HeroAbilityPanel : MonoBehaviour
    {
        public static bool CanUpgrade(UserHeroData hero, int abilitySlot)
        {
            if (abilitySlot >= hero.AbilityLevels.Count)
                return false;

            var abilityLevel = hero.AbilityLevels[abilitySlot];
            return abilityLevel < Math.Min(hero.HeroLevel, HeroConstants.MaxAbilityLevel)
                && ClientUserDataManager.Instance.UserData.InventoryData.Mythril > 0;
        }
    }
}
