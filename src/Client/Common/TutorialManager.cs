using System.Collections.Generic;
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    /// <summary>
    /// Remembers which tutorials the player has seen. The tutorial overlays are not part of this
    /// fragment: displaying one logs its name and marks it viewed.
    /// </summary>
    public class TutorialManager
    {
        public enum TutorialType
        {
            TutorialGoToInventoryScreen,
            TutorialHeroLevelUp_GoToInventory,
            Tutorial_ForceToLevel_1_4,
            TutorialShop_YouGotDiamonds,
            TutorialShop_BackToInventory,
            TutorialFormationUnlocked_GoToInventory,
            TutorialLeaderboard_GotoLeaderboard,
            TutorialDailyRift_Introduction,
            TutorialMythril,
        }

        private static TutorialManager _instance;

        public static TutorialManager Instance
        {
            get { return _instance ?? (_instance = new TutorialManager()); }
        }

        private readonly HashSet<TutorialType> _viewedTutorials = new HashSet<TutorialType>();

        public bool TutorialViewed(TutorialType tutorialType)
        {
            return _viewedTutorials.Contains(tutorialType);
        }

        public void DisplayTutorial(TutorialType tutorialType, float delay = 0f)
        {
            _viewedTutorials.Add(tutorialType);
            Debug.Log("Tutorial: " + tutorialType);
        }
    }
}
