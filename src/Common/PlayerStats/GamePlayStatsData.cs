/*
 * Holds per-game play counters plus one float per move. They are written to and read from a binary
 * stream in a fixed field order, and Reset zeroes them so the object can be reused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Assets.Scripts.Common;

namespace SellaRo.Assets.Scripts.Common.PlayerStats
{
    public class GamePlayStatsData : IBinarySerializable
    {
        /// <summary>
        /// One value per move; this is the only variable-length part of the serialized form.
        /// </summary>
        public List<float> EquavalentGemCountPerMove = new List<float>();

        public int MoveGemCount { get; set; }
        public int ComboCount { get; set; }
        public int CascadeCount { get; set; }
        public int Match5CountStraightLine { get; set; }
        public int Match5CountCrossLine { get; set; }
        public int Match4Count { get; set; }
        public int EnergyChargeCount { get; set; }

        /// <summary>
        /// Layout: seven Int32 counters, an Int32 list count, then that many Singles. Example: two
        /// moves take 7*4 + 4 + 2*4 = 40 bytes. Deserialize has to read in this same order.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write(MoveGemCount);
            writer.Write(ComboCount);
            writer.Write(CascadeCount);
            writer.Write(Match5CountStraightLine);
            writer.Write(Match5CountCrossLine);
            writer.Write(Match4Count);
            writer.Write(EnergyChargeCount);
            writer.Write(EquavalentGemCountPerMove.Count);
            foreach(var gemCount in EquavalentGemCountPerMove)
            {
                writer.Write(gemCount);
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            MoveGemCount = reader.ReadInt32();
            ComboCount = reader.ReadInt32();
            CascadeCount = reader.ReadInt32();
            Match5CountStraightLine = reader.ReadInt32();
            Match5CountCrossLine = reader.ReadInt32();
            Match4Count = reader.ReadInt32();
            EnergyChargeCount = reader.ReadInt32();
            // Read values are added to the existing list, so deserialize into a new instance or
            // one just Reset to avoid keeping older entries.
            var equavalentGemCountPerMoveCount = reader.ReadInt32();
            for(int i=0;i< equavalentGemCountPerMoveCount;i++)
            {
                EquavalentGemCountPerMove.Add(reader.ReadSingle());
            }
        }

        public void Reset()
        {
            MoveGemCount = 0;
            ComboCount = 0;
            CascadeCount = 0;
            Match5CountStraightLine = 0;
            Match5CountCrossLine = 0;
            Match4Count = 0;
            EnergyChargeCount = 0;
            EquavalentGemCountPerMove.Clear();
        }
    }
}
