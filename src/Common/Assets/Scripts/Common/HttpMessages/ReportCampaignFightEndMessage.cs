/*
 * Carries the fight-end report and its reply. The request is five Int32 values in fixed order:
 * user, fight, race, level order and star count. The reply writes the rewards and the extra reward
 * through ClientRewardBase's own framing. It then writes the extra reward's id, the pending
 * rewards as a counted list, and the two progress records as optional items, so whichever records
 * are present are read back.
 */
using System.Collections.Generic;
using System.IO;
using SellaRo.Assets.Scripts.Common;
using SellaRo.Assets.Scripts.Common.ClientRewards;
using SellaRo.Assets.Scripts.Common.User;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Reports a won fight. The server answers with the rewards, the extra reward an ad or COLLECT
    /// can claim, the user's pending rewards, and the new campaign progress: CampaignData for a
    /// campaign level or DailyCampaignData for a daily-rift level, the other one absent.
    /// </summary>
    public class ReportCampaignFightEndMessage : HttpMessage<ReportCampaignFightEndMessage.RequestData, ReportCampaignFightEndMessage.ResponseData>
    {
        public ReportCampaignFightEndMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            public int FightId;
            public GlobalCommon.CampaignRace Race;
            public int LevelOrder;
            public int StarCount;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                writer.Write(FightId);
                writer.Write((int)Race);
                writer.Write(LevelOrder);
                writer.Write(StarCount);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                FightId = reader.ReadInt32();
                Race = (GlobalCommon.CampaignRace)reader.ReadInt32();
                LevelOrder = reader.ReadInt32();
                StarCount = reader.ReadInt32();
            }
        }

        public class ResponseData : IBinarySerializable
        {
            public List<ClientRewardBase> Rewards = new List<ClientRewardBase>();
            /// <summary>
            /// Defaults to a ClientRewardNothing instance rather than null, so an unset extra
            /// reward still has an object to write.
            /// </summary>
            public ClientRewardBase ExtraRewards = new ClientRewardNothing();
            public int DbExtraRewardId;
            public List<UserPendingRewardData> PendingRewards = new List<UserPendingRewardData>();
            public UserCampaignData CampaignData;
            public DailyCampaignData DailyCampaignData;

            public void Serialize(BinaryWriter writer)
            {
                ClientRewardBase.SerializeRewards(writer, Rewards);
                ClientRewardBase.SerializeReward(writer, ExtraRewards);
                writer.Write(DbExtraRewardId);
                writer.WriteList(PendingRewards);
                // Null writes just a false flag. For example, for a daily-rift level CampaignData
                // writes false, and DailyCampaignData follows as true plus its bytes.
                writer.WriteOptional(CampaignData);
                writer.WriteOptional(DailyCampaignData);
            }

            public void Deserialize(BinaryReader reader)
            {
                // Reads mirror the writes one for one; reordering either side shifts every later
                // field.
                Rewards = ClientRewardBase.DeserializeRewards(reader);
                ExtraRewards = ClientRewardBase.DeserializeReward(reader);
                DbExtraRewardId = reader.ReadInt32();
                PendingRewards = reader.ReadList<UserPendingRewardData>();
                CampaignData = reader.ReadOptional<UserCampaignData>();
                DailyCampaignData = reader.ReadOptional<DailyCampaignData>();
            }
        }
    }
}
