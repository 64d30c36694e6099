/*
 * Stores one daily campaign state as fixed-layout binary. Serialize writes the race as an Int32,
 * the level order, the finished flag, the countdown as Int64 ticks, and the three hero statistics
 * as Int32 values. Deserialize must read the same fields in the same order.
 */
using System;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common
{
    public class DailyCampaignData : IBinarySerializable
    {
        public GlobalCommon.CampaignRace Race;
        public int LevelOrder;
        public bool Finished;
        public TimeSpan CountDown = new TimeSpan();
        public int HeroTotalLevel;
        public int HighestHeroLevel;
        public int HeroTotalTier;

        public void Serialize(BinaryWriter writer)
        {
            writer.Write((int)Race);
            writer.Write(LevelOrder);
            writer.Write(Finished);
            // Stored as ticks of 100 nanoseconds, so the TimeSpan is restored exactly.
            writer.Write(CountDown.Ticks);
            writer.Write(HeroTotalLevel);
            writer.Write(HighestHeroLevel);
            writer.Write(HeroTotalTier);
        }

        public void Deserialize(BinaryReader reader)
        {
            Race = (GlobalCommon.CampaignRace)reader.ReadInt32();
            LevelOrder = reader.ReadInt32();
            Finished = reader.ReadBoolean();
            CountDown = new TimeSpan(reader.ReadInt64());
            HeroTotalLevel = reader.ReadInt32();
            HighestHeroLevel = reader.ReadInt32();
            HeroTotalTier = reader.ReadInt32();
        }
    }
}
