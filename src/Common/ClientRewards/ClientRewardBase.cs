/*
 * Defines the abstract base for rewards applied to a user's data, plus static helpers that write
 * and read any reward without the caller knowing its concrete class. Each reward is written as its
 * runtime type's full name followed by whatever its own Serialize override writes. On reading,
 * that name is looked up in this class's assembly, an instance is created through a parameterless
 * constructor, and the instance reads its own fields. Lists are prefixed with an Int32 count.
 * Subclasses supply Reward to change the user's data, GetAtomRewards to flatten into single
 * rewards, and their own RewardType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Assets.Scripts.Client.Common.User;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.User;

namespace SellaRo.Assets.Scripts.Common.ClientRewards
{
    public abstract class ClientRewardBase : IBinarySerializable
    {
        public enum RewardSource
        {
            LeaderboardDailyWinFight,
            LeaderboardDailyCardsGot,
            LeaderboardDailyTotalComboCount,

            LeaderboardThreeDaysWinFight,
            LeaderboardThreeDaysCardsGot,
            LeaderboardThreeDaysTotalComboCount,

            #region Gifts

            /// <summary>
            /// Gift sources start at 100, so SorryBonus is 101 and CustomBonus 102, kept apart from
            /// the leaderboard sources numbered 0 to 5.
            /// </summary>
            FeedbackBonus = 100,
            SorryBonus,
            CustomBonus,
            #endregion
        }

        /// <summary>
        /// The reward serializers write a reward's class name, not this value.
        /// </summary>
        public enum RewardType
        {
            Gold,
            Diamond,
            Mythril,
            ElementShardGold,
            ElementShardWood,
            ElementShardWater,
            ElementShardFire,
            ElementShardEarth,
            HeroCard,

            Stamina,
            ComboRewards,
            AdRemover,
            DoubleStamina,
        }

        public abstract void Reward(UserData userData, GlobalCommon.SourceAndSinks sourceAndSinks);
        public abstract IEnumerable<ClientRewardBase> GetAtomRewards();

        /// <summary>
        /// The empty defaults mean a subclass with no fields to store writes nothing after its type
        /// name and reads nothing back.
        /// </summary>
        public virtual void Serialize(BinaryWriter writer)
        {
        }

        public virtual void Deserialize(BinaryReader reader)
        {
        }

        public virtual bool IsRareReward()
        {
            return false;
        }

        public static void SerializeReward(BinaryWriter writer, ClientRewardBase reward)
        {
            // The full type name is the only type tag in the stream, so renaming a reward class or
            // moving it to another namespace makes data written before the change unreadable here.
            writer.Write(reward.GetType().FullName);
            reward.Serialize(writer);
        }

        public static ClientRewardBase DeserializeReward(BinaryReader reader)
        {
            var assembly = typeof(ClientRewardBase).Assembly;

            var rewardTypeName = reader.ReadString();
            // Only this assembly is searched; an unknown name gives null, and CreateInstance on
            // the next line then throws.
            var rewardType = assembly.GetType(rewardTypeName);

            // Needs a public parameterless constructor on every reward class that can appear in
            // the stream.
            var reward = Activator.CreateInstance(rewardType) as ClientRewardBase;
            reward.Deserialize(reader);

            return reward;
        }

        public static void SerializeRewards(BinaryWriter writer, List<ClientRewardBase> rewards)
        {
            // The count goes first so DeserializeRewards knows how many type-name-plus-data
            // records to read; an empty list writes just 0.
            writer.Write(rewards.Count);
            foreach (var reward in rewards)
            {
                SerializeReward(writer, reward);
            }
        }

        public static List<ClientRewardBase> DeserializeRewards(BinaryReader reader)
        {
            var count = reader.ReadInt32();
            var rewards = new List<ClientRewardBase>();
            for (var i = 0; i < count; i++)
            {
                var reward = DeserializeReward(reader);
                rewards.Add(reward);
            }
            return rewards;
        }

        public abstract override string ToString();
        public abstract RewardType GetRewardType();
    }
}
