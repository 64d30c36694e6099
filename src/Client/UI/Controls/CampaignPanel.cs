using Assets.Scripts.Client.Common.User;
using Assets.Scripts.Client.GamePlay.Configs;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.Screens;
using UnityEngine.UI;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace SellaRo.Assets.Scripts.Client.UI.Controls
{
    /// <summary>
    /// MainScreen's campaign page: opens the details of the user's current level and of today's
    /// daily rift level. The statics tell the menu which level the last fight replayed, and which
    /// scene the fights load.
    /// </summary>
    public class CampaignPanel : MainScreen.SubPanel
    {
        /// <summary>
        /// "Use Level Scene" loads each level's own scene; any other value is loaded for every
        /// level.
        /// </summary>
        public static string SceneName = "Use Level Scene";

        public static bool PlayedOldLevel;
        public static CampaignRace PlayedRace;
        public static int PlayedLevelOrder;

        public Button ButtonCurrentLevel;
        public Button ButtonDailyRift;

        private void Start()
        {
            ButtonCurrentLevel.onClick.AddListener(OnCurrentLevelClicked);
            ButtonDailyRift.onClick.AddListener(OnDailyRiftClicked);
        }

        public override void GettingFocus()
        {
        }

        public override void LostFocus()
        {
        }

        private void OnCurrentLevelClicked()
        {
            var campaign = ClientUserDataManager.Instance.UserData.Campaign;
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<CampaignLevelDetailsScreen>("Screens/CampaignLevelDetailsScreen/Screen", screen =>
            {
                screen.Race = campaign.Race;
                // A campaign past the last level (all finished) opens the last level.
                screen.LevelOrder = System.Math.Min(campaign.LevelOrder, GamePlayConfigManager.LevelsPerArea);
            }, ScreenFade.FadeinTypes.ClassicPopup, true));
        }

        private void OnDailyRiftClicked()
        {
            var dailyCampaign = ClientUserDataManager.Instance.UserData.DailyCampaign;
            ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<DailyCampaignLevelDetailsScreen>("Screens/DailyCampaignLevelDetailsScreen/Screen", screen =>
            {
                screen.Race = dailyCampaign.Race;
                screen.LevelOrder = dailyCampaign.LevelOrder;
            }, ScreenFade.FadeinTypes.ClassicPopup, true));
        }
    }
}
