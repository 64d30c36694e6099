/*
 * A purchased reward that turns off ads by setting the user's AdRemoved flag; it counts as its own
 * single atomic reward.
 */
using System.Collections.Generic;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    public class PurchasedItemAdRemover : ClientRewardAdRemover
    {

        public PurchasedItemAdRemover()
        {

        }

        /// <summary>
        /// Setting the flag again changes nothing further, and no analytics event is sent.
        /// </summary>
        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            userData.AdRemoved = true;
        }   

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return "One Ad Remover";
        }
    }
}
