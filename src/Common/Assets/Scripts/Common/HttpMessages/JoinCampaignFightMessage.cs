/*
 * Carries the join request and its reply for a fight. Each side writes and reads its fields in one
 * fixed order, so the byte layout matches on client and server. The request sends the user, the
 * race as Int32, the level order, the formation set index and the two hero rows as int-keyed maps.
 * The reply carries a success flag, an error text, the fight id, the per-monster shard drops and
 * the shard element.
 */
using System.Collections.Generic;
using System.IO;
using SellaRo.Assets.Scripts.Common.User;

namespace Common.Assets.Scripts.Common.HttpMessages
{
    /// <summary>
    /// Starts a campaign or daily-rift fight with the heroes of one formation set. The server
    /// answers with the fight id and the element shards the monsters will drop.
    /// </summary>
    public class JoinCampaignFightMessage : HttpMessage<JoinCampaignFightMessage.RequestData, JoinCampaignFightMessage.ResponseData>
    {
        public JoinCampaignFightMessage(RequestData request) : base(request)
        {
        }

        public class RequestData : IBinarySerializable
        {
            public int UserId;
            public GlobalCommon.CampaignRace Race;
            public int LevelOrder;
            public int SetIndex;
            /// <summary>
            /// Both rows go through WriteMap in the dictionary's enumeration order, with each int
            /// key written before its hero.
            /// </summary>
            public Dictionary<int, UserHeroData> FrontRowHeroes = new Dictionary<int, UserHeroData>();
            public Dictionary<int, UserHeroData> BackRowHeroes = new Dictionary<int, UserHeroData>();

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(UserId);
                // Enums go on the wire as Int32 and are cast back on reading, so a number this
                // enum does not name still reads without error.
                writer.Write((int)Race);
                writer.Write(LevelOrder);
                writer.Write(SetIndex);
                writer.WriteMap(FrontRowHeroes);
                writer.WriteMap(BackRowHeroes);
            }

            public void Deserialize(BinaryReader reader)
            {
                UserId = reader.ReadInt32();
                Race = (GlobalCommon.CampaignRace)reader.ReadInt32();
                LevelOrder = reader.ReadInt32();
                SetIndex = reader.ReadInt32();
                FrontRowHeroes = reader.ReadMap<UserHeroData>();
                BackRowHeroes = reader.ReadMap<UserHeroData>();
            }
        }

        public class ResponseData : IBinarySerializable
        {
            public bool Result;
            /// <summary>
            /// Starts empty rather than null because BinaryWriter.Write(string) throws on null.
            /// </summary>
            public string ErrorMessage = string.Empty;
            public int FightId;
            public List<int> MonsterElementShardDrops = new List<int>();
            public GlobalCommon.GemElement ElementShardElement;

            public void Serialize(BinaryWriter writer)
            {
                writer.Write(Result);
                writer.Write(ErrorMessage);
                writer.Write(FightId);
                // The drop list is framed by hand the way WriteList frames lists: an Int32 count,
                // then one Int32 per drop. For example, [2, 0, 1] writes 3, 2, 0, 1.
                writer.Write(MonsterElementShardDrops.Count);
                foreach (var drop in MonsterElementShardDrops)
                {
                    writer.Write(drop);
                }
                writer.Write((int)ElementShardElement);
            }

            public void Deserialize(BinaryReader reader)
            {
                Result = reader.ReadBoolean();
                ErrorMessage = reader.ReadString();
                FightId = reader.ReadInt32();
                // A fresh list is made so that values from an earlier read are not kept.
                MonsterElementShardDrops = new List<int>();
                var dropCount = reader.ReadInt32();
                for (var i = 0; i < dropCount; i++)
                {
                    MonsterElementShardDrops.Add(reader.ReadInt32());
                }
                ElementShardElement = (GlobalCommon.GemElement)reader.ReadInt32();
            }
        }
    }
}
