using System.Collections.Generic;
using SelreVel.Core.Util;
using Xunit;

namespace SelreVel.Core.Tests
{
    /// <summary>Bar series decompression (AGCompression), on streams written bit by bit as the server sends them.</summary>
    public class CompressionTests
    {
        /// <summary>Writes bits most significant first, as the decoder reads them.</summary>
        private sealed class Bits
        {
            private readonly List<byte> bytes = new List<byte>();
            private int bit;

            public Bits Put(int value, int count)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    if (bit == 0) bytes.Add(0);
                    if (((value >> i) & 1) != 0) bytes[bytes.Count - 1] |= (byte)(0x80 >> bit);
                    bit = (bit + 1) & 7;
                }
                return this;
            }

            public Bits Align() { bit = 0; return this; }

            public Bits Raw(byte[] data) { Align(); bytes.AddRange(data); return this; }

            public byte[] ToArray() { return bytes.ToArray(); }
        }

        private static int[] Ints(byte[] data)
        {
            int[] v = new int[data.Length / 4];
            for (int i = 0; i < v.Length; i++) v[i] = BytePacker.unpack4ByteNum(data, i * 4);
            return v;
        }

        private static byte[] Phase(int[] values, int phase)
        {
            byte[] b = new byte[values.Length];
            for (int i = 0; i < values.Length; i++) b[i] = (byte)(values[i] >> (8 * phase));
            return b;
        }

        [Fact]
        public void RawPhases_GiveTheInt32Values()
        {
            int[] values = { 100, -5, 70000 };
            Bits s = new Bits().Put(1, 1).Put(0, 1).Put(3, 2).Put(values.Length - 1, 8);
            for (int p = 0; p < 4; p++) s.Put(1, 1).Put(0, 1).Raw(Phase(values, p));
            Assert.Equal(values, Ints(new AGCompression().uncompressedData(s.ToArray())));
        }

        [Fact]
        public void FilledPhasesAndForwardDeltas_AreRebuilt()
        {
            // Phase 0 holds the deltas 1, 2, 3; the other phases are zero or a filled byte.
            Bits s = new Bits().Put(1, 1).Put(1, 1).Put(3, 2).Put(2, 8);
            // reconstruct: unsigned, no 0x80 bias, no scaling, forward deltas from 1000
            s.Put(0, 1).Put(0, 1).Put(0, 2).Put(1, 1).Put(1, 1).Put(1000, 32);
            s.Put(1, 1).Put(0, 1).Raw(new byte[] { 1, 2, 3 });
            s.Put(0, 1).Put(0, 1);                         // phase 1: zeros
            s.Put(0, 1).Put(0, 1);                         // phase 2: zeros
            s.Put(0, 1).Put(0, 1);                         // phase 3: zeros
            Assert.Equal(new[] { 1001, 1003, 1006 }, Ints(new AGCompression().uncompressedData(s.ToArray())));

            Bits f = new Bits().Put(1, 1).Put(0, 1).Put(3, 2).Put(1, 8);
            f.Put(0, 1).Put(1, 1).Put(7, 8);               // phase 0: every byte 7
            for (int p = 1; p < 4; p++) f.Put(0, 1).Put(0, 1);
            Assert.Equal(new[] { 7, 7 }, Ints(new AGCompression().uncompressedData(f.ToArray())));
        }

        [Fact]
        public void StreamLargerThanTheBuffer_GivesNoData()
        {
            // Without the byte-count bit the count has 16 bits: 65536 four-byte values do not fit.
            byte[] s = new Bits().Put(0, 1).Put(0, 1).Put(3, 2).Put(0xFFFF, 16).ToArray();
            Assert.Empty(new AGCompression().uncompressedData(s));
        }
    }
}
