using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Client.GamePlay.PendingActions;
using SellaRo.Assets.Scripts.Common.User;
using static Common.Assets.Scripts.Common.GlobalCommon;

namespace Assets.Scripts.Client.Common.User
{
    /// <summary>
    /// The user-data requests that go through the game server.
    /// </summary>
    public static class OnlineUserDataAdapter
    {
        /// <summary>
        /// Asks the server to start a campaign fight with the given hero set. A refusal calls
        /// onFailed with the server's message; a network problem calls onNetworkError.
        /// </summary>
        public static PendingAction JoinCampaignFight(CampaignRace race, int levelOrder, int setIndex,
            Dictionary<int, UserHeroData> frontRowHeroes, Dictionary<int, UserHeroData> backRowHeroes,
            Action<JoinCampaignFightMessage.ResponseData> onSuccess, Action<string> onFailed, Action<string, string> onNetworkError)
        {
            var message = new JoinCampaignFightMessage(new JoinCampaignFightMessage.RequestData
            {
                UserId = ClientUserDataManager.Instance.UserData.UserId,
                Race = race,
                LevelOrder = levelOrder,
                SetIndex = setIndex,
                FrontRowHeroes = frontRowHeroes,
                BackRowHeroes = backRowHeroes
            });

            return HttpMessageManager.SendHttpMessage<JoinCampaignFightMessage.RequestData, JoinCampaignFightMessage.ResponseData>(message,
                response =>
                {
                    if (response.Result)
                    {
                        onSuccess(response);
                    }
                    else
                    {
                        onFailed(response.ErrorMessage);
                    }
                },
                onNetworkError);
        }
    }
}
