using System.IO;
using Common.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common
{
    /// <summary>
    /// A reward waiting on the server for the user to collect it, such as a leaderboard prize.
    /// RewardSourceExtra tells rewards of one source apart, e.g. the rank of a leaderboard prize.
    /// </summary>
    public class UserPendingRewardData : IBinarySerializable
    {
        public int Id;
        public ClientRewardBase.RewardSource RewardSource;
        public string RewardSourceExtra = string.Empty;
        public string Description = string.Empty;
        public ClientRewardBase.RewardType RewardType;
        public int RewardQuantity;

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Id);
            writer.Write((int)RewardSource);
            writer.Write(RewardSourceExtra);
            writer.Write(Description);
            writer.Write((int)RewardType);
            writer.Write(RewardQuantity);
        }

        public void Deserialize(BinaryReader reader)
        {
            Id = reader.ReadInt32();
            RewardSource = (ClientRewardBase.RewardSource)reader.ReadInt32();
            RewardSourceExtra = reader.ReadString();
            Description = reader.ReadString();
            RewardType = (ClientRewardBase.RewardType)reader.ReadInt32();
            RewardQuantity = reader.ReadInt32();
        }
    }
}
