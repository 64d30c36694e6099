/*
 * On Start, marks the previous fight as won and sends ReportCampaignFightEnd with the fight id,
 * race and level order from GamePlayContext. The star count comes from the two static hero flags,
 * which must be set before the popup starts. A loading circle tracks the request. On success,
 * CampaignFightEndScreen is pushed with the response and this popup removes itself without a fade.
 * On a network error, a popup with no close button offers Retry, which sends the same report
 * again.
 */
using Assets.Scripts.Client.Common;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using Scripts.Client.GamePlay;
using Scripts.Client.UI.BasicControls;
using SellaRo.Assets.Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.UI.Screens.InGameHUD
{
    /// <summary>
    /// Shown when a campaign fight is won: reports the fight end to the server and hands the
    /// answer to CampaignFightEndScreen. The fight sets the two hero flags before it opens the
    /// popup; they decide the star count.
    /// </summary>
    [ScreenLogic.AssetBundle("InGameHUD")]
    public class VictoryPopup : ScreenLogic
    {
        /// <summary>
        /// These are static, so they keep their values until the next fight sets them; for example,
        /// true and false give a star count of 2.
        /// </summary>
        public static bool AllHeroAlive;
        public static bool AllHero50PlusPercentHpLeft;

        private void Start()
        {
            GamePlayContext.WonPreviousFight = true;
            ReportFightEnd();
        }

        private void ReportFightEnd()
        {
            var message = new ReportCampaignFightEndMessage(new ReportCampaignFightEndMessage.RequestData
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                FightId = GamePlayContext.CurrentFightId,
                Race = GamePlayContext.CurrentFightRace,
                LevelOrder = GamePlayContext.CurrentFightLevelOrder,
                StarCount = GlobalCommon.GetCampaignLevelStarCount(AllHeroAlive, AllHero50PlusPercentHpLeft)
            });
            var pendingAction = HttpMessageManager.SendHttpMessage<ReportCampaignFightEndMessage.RequestData, ReportCampaignFightEndMessage.ResponseData>(message,
                response =>
                {
                    ScreenStack.Instance.StartCoroutine(ScreenStack.Instance.PushScreenNew<CampaignFightEndScreen>("Screens/CampaignFightEndScreen/Screen",
                        screen => screen.FightEndResponse = response));
                    ScreenStack.Instance.RemoveScreen(this, ScreenFade.FadeoutTypes.None);
                },
                (error, errorDetails) => ScreenStack.Instance.PopupNoCloseButton("Network Error!", "Retry", ReportFightEnd));
            LoadingCircle.Create("Menu", "Common/Controls/LoadingCircle", pendingAction);
        }
    }
}
