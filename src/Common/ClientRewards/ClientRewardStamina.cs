/*
 * Grants stamina. Reward passes the short Stamina value to the stamina manager with true and
 * ignores the userData argument. No analytics event is sent. The value is stored as an Int16 after
 * the type name. It is not rare, and it is its own only atom reward.
 */
using System.Collections.Generic;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Client.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardStamina : ClientRewardBase, IAtomReward
    {
        public short Stamina;

        public int TheQuantity
        {
            get { return Stamina; }
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            // The base writes nothing, so the Int16 follows the type name directly, and
            // Deserialize reads it from the same place.
            base.Serialize(writer);
            writer.Write(Stamina);
        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            base.Deserialize(reader);
            Stamina = reader.ReadInt16();
        }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            // The userData parameter is not used; stamina changes only through the manager
            // singleton.
            UserStaminaManager.Instance.AddStamina(Stamina, true);
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        public override string ToString()
        {
            return string.Format("{0} Stamina", Stamina);
        }

        public override RewardType GetRewardType()
        {
            return RewardType.Stamina;
        }
    }
}
