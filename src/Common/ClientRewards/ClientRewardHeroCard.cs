/*
 * Grants a hero card. A new hero is added to the user from the carried HeroData and marked as a
 * new card in the client manager. Otherwise the named hero's existing count is raised by Quantity.
 * The stored form is Quantity (Int32), then IsNew (bool), then HeroData's own serialized form.
 * Counts as rare only when the hero is new.
 */
using System.Collections.Generic;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public class ClientRewardHeroCard : ClientRewardBase, IAtomReward
    {
        public int Quantity;
        /// <summary>
        /// Created up front so Deserialize can fill it in place; without this, HeroData.Deserialize
        /// would be called on null.
        /// </summary>
        public UserHeroData HeroData = new UserHeroData();
        public bool IsNew;

        public int TheQuantity
        {
            get { return Quantity; }
        }

        public override void Serialize(System.IO.BinaryWriter writer)
        {
            writer.Write(Quantity);
            writer.Write(IsNew);
            HeroData.Serialize(writer);
        }

        public override void Deserialize(System.IO.BinaryReader reader)
        {
            Quantity = reader.ReadInt32();
            IsNew = reader.ReadBoolean();
            HeroData.Deserialize(reader);
        }

        public override void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks)
        {
            // In the new-hero branch Quantity is not read; only HeroData is added.
            if (IsNew)
            {
                userData.AddHero(HeroData);
                ClientUserDataManager.Instance.SetHeroCardNew(HeroData.OccupationName, true);
            }
            else
            {
                userData.IncrementExistingHeroCount(HeroData.OccupationName, Quantity);
            } 
        }

        public override IEnumerable<ClientRewardBase> GetAtomRewards()
        {
            yield return this;
        }

        /// <summary>
        /// True when Quantity is 0, whatever IsNew says.
        /// </summary>
        public bool HasNothing()
        {
            return Quantity == 0;
        }

        public override string ToString()
        {
            return string.Format("{0} x {1} hero card", Quantity, HeroData.OccupationName);
        }

        public override bool IsRareReward()
        {
            return IsNew;
        }

        public override RewardType GetRewardType()
        {
            return RewardType.HeroCard;
        }
    }
}
