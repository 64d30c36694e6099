using System;
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;

namespace Assets.Scripts.Client.Common.User
{
    /// <summary>
    /// Holds the logged-in user's data on the client, applies rewards to it and tells the screens
    /// when the inventory or the heroes changed. Hero cards obtained in this session are flagged
    /// as new.
    /// </summary>
    public class ClientUserDataManager
    {
        private static ClientUserDataManager _instance;

        private readonly HashSet<string> _newHeroCards = new HashSet<string>();

        public static ClientUserDataManager Instance
        {
            get { return _instance ?? (_instance = new ClientUserDataManager()); }
        }

        public UserData UserData = new UserData();

        public event Action UserInventoryDataRefreshed;

        public event Action UserHeroDataRefreshed;

        /// <summary>
        /// Applies every reward to UserData, then raises both refreshed events.
        /// </summary>
        public void ObtainRewards(IEnumerable<ClientRewardBase> rewards, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            foreach (var reward in rewards)
            {
                reward.Reward(UserData, sourceAndSinks);
            }

            FireUserInventoryDataRefreshedEvent();
            FireUserHeroDataRefreshedEvent();
        }

        public bool IsHeroCardNew(string occupationName)
        {
            return _newHeroCards.Contains(occupationName);
        }

        public void SetHeroCardNew(string occupationName, bool isNew)
        {
            if (isNew)
            {
                _newHeroCards.Add(occupationName);
            }
        }

        public void FireUserInventoryDataRefreshedEvent()
        {
            if (UserInventoryDataRefreshed != null)
            {
                UserInventoryDataRefreshed();
            }
        }

        public void FireUserHeroDataRefreshedEvent()
        {
            if (UserHeroDataRefreshed != null)
            {
                UserHeroDataRefreshed();
            }
        }
    }
}
