/*
 * Gathers a user's profile, inventory, heroes, three formation sets, campaign progress, pending
 * rewards, offers and stamina state. Serialize writes them to one stream in a fixed order, and
 * Deserialize reads them back field by field in the same order. Nested objects write themselves
 * through their own Serialize, while lists and slot maps go through the WriteList/WriteMap
 * extension helpers. The hero helpers find inventory heroes by OccupationName, and
 * GetHeroesMapBySetIndex turns an index into one of the three front/back dictionary pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.User
{
    /// <summary>
    /// Everything the server keeps about one user and sends at login. Heroes sit in the inventory
    /// and in three formation sets, each with a front and a back row keyed by slot.
    /// </summary>
    public class UserData : IBinarySerializable
    {
        public int UserId;
        public string PlayerNickname = string.Empty;
        public int PortraitId;
        /// <summary>
        /// CreatedTime is sent as raw ticks and read back marked Utc, so a local time stored here
        /// would come back labelled UTC without any conversion.
        /// </summary>
        public DateTime CreatedTime = DateTime.UtcNow;

        public UserInventoryData InventoryData = new UserInventoryData();
        /// <summary>
        /// Find and FindIndex return the first hero with a given occupation, so a second entry with
        /// the same name is never reached by the hero helpers.
        /// </summary>
        public List<UserHeroData> InventoryHeroes = new List<UserHeroData>();

        public int EquippedSetIndex;
        public Dictionary<int, UserHeroData> Set1FrontRowHeroes = new Dictionary<int, UserHeroData>();
        public Dictionary<int, UserHeroData> Set1BackRowHeroes = new Dictionary<int, UserHeroData>();
        public Dictionary<int, UserHeroData> Set2FrontRowHeroes = new Dictionary<int, UserHeroData>();
        public Dictionary<int, UserHeroData> Set2BackRowHeroes = new Dictionary<int, UserHeroData>();
        public Dictionary<int, UserHeroData> Set3FrontRowHeroes = new Dictionary<int, UserHeroData>();
        public Dictionary<int, UserHeroData> Set3BackRowHeroes = new Dictionary<int, UserHeroData>();

        public UserCampaignData Campaign = new UserCampaignData();
        public DailyCampaignData DailyCampaign = new DailyCampaignData();

        public List<UserPendingRewardData> UserPendingRewards = new List<UserPendingRewardData>();
        public List<UserSpecialOfferData> UserSpecialOffers = new List<UserSpecialOfferData>();

        public int CurrentStamina;

        /// <summary>
        /// Time left until the next stamina point comes back.
        /// </summary>
        public TimeSpan StaminaRefillCountDown;

        public bool DoubleStamina;
        public bool AdRemoved;
        public bool RatedUs;

        /// <summary>
        /// AddHero appends without checking for an existing hero of the same occupation.
        /// </summary>
        public void AddHero(UserHeroData heroData)
        {
            InventoryHeroes.Add(heroData);
        }

        public void IncrementExistingHeroCount(string occupationName, int count)
        {
            // Find returns null when no hero has the occupation, and the += then throws
            // NullReferenceException, so the hero must already be in the inventory. For example,
            // CardCount 4 with count 3 becomes 7.
            InventoryHeroes.Find(h => h.OccupationName == occupationName).CardCount += count;
        }

        /// <summary>
        /// Replaces the inventory hero of the same occupation. The stored hero itself, changed in
        /// place, is left where it is, so a loop over the list can go on.
        /// </summary>
        public void UpdateHero(UserHeroData heroData)
        {
            // FindIndex returns -1 when no occupation matches, and the indexer then throws
            // ArgumentOutOfRangeException.
            var index = InventoryHeroes.FindIndex(h => h.OccupationName == heroData.OccupationName);
            // This compares references, since neither UserHeroData nor HeroData defines equality
            // of its own.
            if (InventoryHeroes[index] != heroData)
            {
                InventoryHeroes[index] = heroData;
            }
        }

        /// <summary>
        /// Set indexes are 0 to 2 for sets 1 to 3.
        /// </summary>
        public void GetHeroesMapBySetIndex(int setIndex, out Dictionary<int, UserHeroData> frontRowHeroes,
            out Dictionary<int, UserHeroData> backRowHeroes)
        {
            // For example, setIndex 1 yields the Set2 pair. The dictionaries handed out are the
            // live fields, so changes made through them change this UserData.
            switch (setIndex)
            {
                case 0:
                    frontRowHeroes = Set1FrontRowHeroes;
                    backRowHeroes = Set1BackRowHeroes;
                    break;
                case 1:
                    frontRowHeroes = Set2FrontRowHeroes;
                    backRowHeroes = Set2BackRowHeroes;
                    break;
                case 2:
                    frontRowHeroes = Set3FrontRowHeroes;
                    backRowHeroes = Set3BackRowHeroes;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("setIndex");
            }
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(UserId);
            writer.Write(PlayerNickname);
            writer.Write(PortraitId);
            // Ticks drop the DateTimeKind, and Deserialize restores it as Utc.
            writer.Write(CreatedTime.Ticks);
            // InventoryData is written by its own Serialize and later filled in place, while lists
            // and maps are replaced on read.
            InventoryData.Serialize(writer);
            writer.WriteList(InventoryHeroes);
            writer.Write(EquippedSetIndex);
            // The six maps share one type, so swapping two lines here or in Deserialize would
            // silently swap formations instead of failing.
            writer.WriteMap(Set1FrontRowHeroes);
            writer.WriteMap(Set1BackRowHeroes);
            writer.WriteMap(Set2FrontRowHeroes);
            writer.WriteMap(Set2BackRowHeroes);
            writer.WriteMap(Set3FrontRowHeroes);
            writer.WriteMap(Set3BackRowHeroes);
            Campaign.Serialize(writer);
            DailyCampaign.Serialize(writer);
            writer.WriteList(UserPendingRewards);
            writer.WriteList(UserSpecialOffers);
            writer.Write(CurrentStamina);
            // The countdown travels as ticks. For example, 5 minutes is 3,000,000,000 ticks.
            writer.Write(StaminaRefillCountDown.Ticks);
            writer.Write(DoubleStamina);
            writer.Write(AdRemoved);
            writer.Write(RatedUs);
        }

        public void Deserialize(BinaryReader reader)
        {
            UserId = reader.ReadInt32();
            PlayerNickname = reader.ReadString();
            PortraitId = reader.ReadInt32();
            CreatedTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
            InventoryData.Deserialize(reader);
            InventoryHeroes = reader.ReadList<UserHeroData>();
            EquippedSetIndex = reader.ReadInt32();
            Set1FrontRowHeroes = reader.ReadMap<UserHeroData>();
            Set1BackRowHeroes = reader.ReadMap<UserHeroData>();
            Set2FrontRowHeroes = reader.ReadMap<UserHeroData>();
            Set2BackRowHeroes = reader.ReadMap<UserHeroData>();
            Set3FrontRowHeroes = reader.ReadMap<UserHeroData>();
            Set3BackRowHeroes = reader.ReadMap<UserHeroData>();
            // Campaign and DailyCampaign are filled in place and must read exactly what their
            // Serialize wrote, or every later field is misread.
            Campaign.Deserialize(reader);
            DailyCampaign.Deserialize(reader);
            UserPendingRewards = reader.ReadList<UserPendingRewardData>();
            UserSpecialOffers = reader.ReadList<UserSpecialOfferData>();
            CurrentStamina = reader.ReadInt32();
            StaminaRefillCountDown = new TimeSpan(reader.ReadInt64());
            DoubleStamina = reader.ReadBoolean();
            AdRemoved = reader.ReadBoolean();
            RatedUs = reader.ReadBoolean();
        }
    }
}
