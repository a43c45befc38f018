/*
 * Checks the bytes produced by the three compression schemes of CorrectionFactorDecompression
 * against hand-worked points, along with the layer-difference step SecondMultiLayerCompress and
 * the rejection of malformed input. Each coefficient has the base at its position subtracted and
 * is divided by 2 to the power of the shift there. The result is then rounded, clamped to its
 * field width and packed low bits first.
 */
using System;
using Xunit;

namespace CorrectionAlgorithm.Tests
{
    public class CorrectionFactorDecompressionTests
    {
        private readonly CorrectionFactorDecompression _decompression = new CorrectionFactorDecompression();

        [Fact]
        public void CompressCommon_PacksNineValuesPerPointIntoEightBytes()
        {
            int[] baseArr = { 100, 200, 300, 400, 500, 600, 700, 800, 900 };
            // Point 1 traces as 265-100=165, (310-200)/2=55 and (469-300)/4=42.25, which becomes
            // 42; the nine widths add up to 64 bits, hence eight bytes per point.
            int[] shiftArr = { 0, 1, 2, 0, 1, 2, 0, 1, 2 };
            // Point 1 packs 165,55,42,51,195,76,21,107,153 (widths 8,7,6,7,8,7,6,7,8, low bits first).
            // Point 2 is clamped and rounded to 0,127,63,0,1,1,63,0,0.
            ushort[] coefs = { 265, 310, 469, 451, 890, 905, 721, 1014, 1512,
                               50, 3000, 4000, 200, 501, 602, 4095, 800, 899 };

            byte[] packed;
            Assert.True(_decompression.CorrectionDataCompressCommon(coefs, out packed, baseArr, shiftArr));

            // Byte 0 is all of 165, and byte 1 holds 55 in its low seven bits with the lowest bit
            // of 42 above it. In point 2, 501 against base 500 with shift 1 is 0.5 and packs as 1,
            // while a negative such as 50-100 becomes 0.
            Assert.Equal(new byte[] { 0xA5, 0x37, 0x75, 0x36, 0xCC, 0xAC, 0xD6, 0x99,
                                      0x00, 0xFF, 0x1F, 0x10, 0x10, 0xF8, 0x01, 0x00 }, packed);
        }

        [Fact]
        public void CompressPAM_PacksThreeSignedSevenBitValuesPerPointIntoFourBytes()
        {
            int[] baseArr = { 2048, 2048, 2048 };
            // Three seven-bit fields make 21 bits, padded to four bytes. Negatives are two's
            // complement, so -20 is 108, and byte 1 is 108>>1 plus the low two bits of 25 moved up
            // by six, giving 0x76.
            int[] shiftArr = { 0, 1, 2 };
            // Point 1 packs 37,-20,25; point 2 is clamped to 63,-64 and rounds to -2.
            ushort[] coefs = { 2048 + 37, 2048 - 41, 2048 + 101, 2048 + 70, 2048 - 200, 2048 - 7 };

            byte[] packed;
            Assert.True(_decompression.CorrectionDataCompressPAM(coefs, out packed, baseArr, shiftArr));

            Assert.Equal(new byte[] { 0x25, 0x76, 0x06, 0x00, 0x3F, 0xA0, 0x1F, 0x00 }, packed);
        }

        [Fact]
        public void CompressSchemes_InputNotWholePoints_ReturnFalseAndNull()
        {
            byte[] packed;
            // Ten is not a multiple of nine, and four is not a multiple of three.
            Assert.False(_decompression.CorrectionDataCompressCommon(new ushort[10], out packed, new int[9], new int[9]));
            Assert.Null(packed);
            Assert.False(_decompression.CorrectionDataCompressPAM(new ushort[4], out packed, new int[3], new int[3]));
            Assert.Null(packed);
        }

        [Fact]
        public void CompressMultiLayerAndDynamic_PacksReferenceAndDifferencesIntoTwentyBytesPerPoint()
        {
            // Two multi-layer and two dynamic layers per point.
            // Point 1 slots: 150,105,150 | -50,45,50 | -10,-40,-63 (clamped from -200) | 0... | 310,90,250.
            // Point 2 slots: 5,5,5 | 5,5,5 | -2,-1,0 | 0... | 3,3,2.
            ushort[] coefs = { 1100, 1300, 1800, 1150, 1210, 1600, 2300, 2050, 2100, 2310, 2090, 2500,
                               1010, 1020, 1040, 1005, 1010, 1020, 2001, 2002, 2004, 2003, 2003, 2003 };

            byte[] packed;
            // Counts 2 and 2 give four layers of three values, twelve per point. The last layer of
            // each group is kept as a reference, so 1150,1210,1600 gives 150,105,150. Earlier
            // layers are stored as differences from it, so 1100 against 1150 gives -50.
            Assert.True(_decompression.CorrectionDataCompressMultiLayerAndDynamic(coefs, out packed,
                new[] { 1000, 1000, 1000 }, new[] { 0, 1, 2 }, new[] { 2000, 2000, 2000 }, new[] { 0, 0, 1 }, 2, 2));

            Assert.Equal(new byte[] { 0x96, 0xD2, 0x58, 0x72, 0xB6, 0x64, 0x76, 0x6C, 0x10, 0x00,
                                      0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x60, 0x53, 0x8B, 0x3E,
                                      0x05, 0x0A, 0x14, 0x28, 0x14, 0x0A, 0xFE, 0x3F, 0x00, 0x00,
                                      0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x30, 0x60, 0x80, 0x00 }, packed);
        }

        [Fact]
        public void SecondMultiLayerCompress_ClampsDifferencesAndKeepsLayersWithinZeroTo511()
        {
            // Last layer 10,500,0 is the reference. Layer 0 differs by -15 (would land at -5),
            // +30 (would land at 530) and +100 (clamped to 63).
            short[] diffs;
            // The input lists layers of three values in order, here 2 layers; the last two arrays
            // are the upper and lower difference limits. The output starts with the last layer,
            // followed by each earlier layer's differences.
            Assert.True(_decompression.SecondMultiLayerCompress(new short[] { -5, 530, 100, 10, 500, 0 }, out diffs, 2,
                new short[] { 63, 63, 63 }, new short[] { -63, -63, -63 }));

            Assert.Equal(new short[] { 10, 500, 0, -10, 11, 63 }, diffs);

            // Layer 1 is clamped to 0 + 63, so layer 0 differs from that rebuilt 63 by 37, not from 100 by 0.
            Assert.True(_decompression.SecondMultiLayerCompress(new short[] { 100, 0, 0, 100, 0, 0, 0, 0, 0 }, out diffs, 3,
                new short[] { 63, 63, 63 }, new short[] { -63, -63, -63 }));
            Assert.Equal(new short[] { 0, 0, 0, 63, 0, 0, 37, 0, 0 }, diffs);
        }

        [Theory]
        [InlineData(0, 0, 3, 3)]   // no layers
        [InlineData(4, 4, 24, 3)]  // more than seven layers in all
        [InlineData(7, 0, 21, 3)]  // more than six multi-layer layers
        [InlineData(0, 7, 21, 3)]  // more than six dynamic layers
        [InlineData(2, 1, 10, 3)]  // length not whole points
        [InlineData(2, 1, 9, 2)]   // base and shift arrays too short
        public void CompressMultiLayerAndDynamic_InvalidInput_ReturnsFalseAndNull(int multiLayerNum, int dynamicNum, int coefCount, int baseLength)
        {
            byte[] packed;
            // Every rejected case leaves the out array null; all four arrays share the same length
            // here.
            Assert.False(_decompression.CorrectionDataCompressMultiLayerAndDynamic(new ushort[coefCount], out packed,
                new int[baseLength], new int[baseLength], new int[baseLength], new int[baseLength], multiLayerNum, dynamicNum));
            Assert.Null(packed);
        }
    }
}
