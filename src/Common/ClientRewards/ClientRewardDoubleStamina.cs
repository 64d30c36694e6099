/*
 * Turns on the user's double-stamina flag and fills stamina up to the maximum that
 * GetUserMaxStamina(true) returns. No fields are written beyond the type name. TheQuantity has a
 * private setter that nothing here assigns, so it stays 0.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardDoubleStamina : ClientRewardBase, IAtomReward
    {
        public ClientRewardDoubleStamina()
        {
        }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            userData.DoubleStamina = true;
            // Current stamina comes from the client manager's user data, not from the userData
            // argument.
            var currentStamina = ClientUserDataManager.Instance.UserData.CurrentStamina;
            // Adds exactly the gap to the maximum; for example, a maximum of 100 and current
            // stamina of 30 adds 70.
            UserStaminaManager.Instance.AddStamina(GlobalCommon.GetUserMaxStamina(true) - currentStamina, false);
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return "Double Stamina x1";
        }

        public override RewardType GetRewardType()
        {
            return RewardType.DoubleStamina;
        }

        public override bool IsRareReward()
        {
            return true;
        }

        public int TheQuantity { get; private set; }
    }
}
