/*
 * Carries the claim for pending rewards and its reply. The request writes the user id, then the
 * ids as an Int32 count followed by each id. The reply writes a result flag, then the rewards
 * through ClientRewardBase's own framing. Deserialize reads the fields in the same order Serialize
 * writes them.
 */
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;
using Common.Assets.Scripts.Common.HttpMessages;
using SellaRo.Assets.Scripts.Common.ClientRewards;

namespace SellaRo.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Collects pending rewards by id. The server answers with the rewards to grant.
    /// </summary>
    public class ClaimPendingUserRewardMessage : HttpMessage<ClaimPendingUserRewardMessage.RequestData, ClaimPendingUserRewardMessage.ResponseData>
    {
        public ClaimPendingUserRewardMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            public List<int> PendingRewardIds = new List<int>();

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                // For example, user 7 claiming ids 4 and 9 writes 7, 2, 4, 9.
                writer.Write(PendingRewardIds.Count);
                foreach (var id in PendingRewardIds)
                {
                    writer.Write(id);
                }
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                // The list is rebuilt, so ids read earlier into this object are dropped; a count
                // of 0 leaves it empty.
                PendingRewardIds = new List<int>();
                var count = reader.ReadInt32();
                for (var i = 0; i < count; i++)
                {
                    PendingRewardIds.Add(reader.ReadInt32());
                }
            }
        }

        public class ResponseData : IBinarySerializable
        {
            public bool Result;
            public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(Result);
                ClientRewardBase.SerializeRewards(writer, Rewards);
            }

            public void Deserialize(BinaryReader reader)
            {
                Result = reader.ReadBoolean();
                Rewards = ClientRewardBase.DeserializeRewards(reader);
            }
        }
    }
}
