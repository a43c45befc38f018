/*
 * Packs correction coefficients, given as 12-bit unsigned values, into compact bit fields for
 * three packet layouts. Every layout treats each coefficient the same way first: subtract a
 * per-position base, shift right with rounding, and clamp to the field's range through
 * GetRangeValue. The common layout packs 9 values into 8 bytes, and the PAM layout packs 3 signed
 * values into 4 bytes. The multi-layer layout runs each group through FirstMultiLayerCompress and
 * then SecondMultiLayerCompress, keeping one 9-bit reference per group plus 7-bit differences, and
 * packs 20 bytes per point. All fields are read-only, so calls do not depend on one another.
 */
using System;
using CorrectionAlgorithm.CommonHelp.Log;

namespace CorrectionAlgorithm
{
    /// <summary>
    /// 校正系数解压缩类
    /// 可用于元数据包括:  校正系数数据包 （AIS数据包采用“公共数据块压缩算法”，VDES数据包、AIS数据包采用“系数块压缩算法”）
    ///                                         校正系数表（固化到设备的校正系数表A，保存在系统中的校正系数表A）
    /// </summary>
    public class CorrectionFactorDecompression
    {
        /// <summary>
        /// Coefficients per point in the common layout. Each point packs into one byte fewer, 8
        /// bytes.
        /// </summary>
        private readonly int _singlePointCoefLengthCommon = 9;
        /// <summary>
        /// Coefficients per layer in the multi-layer layout. Base, shift and clamp arrays are
        /// indexed by position within this group of 3.
        /// </summary>
        private readonly int _singlePointCoefLengthMultiLayer = 3;
        /// <summary>
        /// Output bytes per point in the multi-layer layout: 21 fields of 9 or 7 bits, using 159 of
        /// 160 bits.
        /// </summary>
        private readonly int _singlePointCoefLengthByte = 20;

        /// <summary>
        /// Limit on multi-layer plus dynamic layers together. It is also the number of 3-value
        /// slots in a packed point.
        /// </summary>
        private readonly int _layerNumMax = 7;
        /// <summary>
        /// Limit on each of the two layer counts on its own.
        /// </summary>
        private readonly int _oneLayerNumMax = 6;
        /// <summary>
        /// Coefficients per point in the PAM layout. Each point takes 4 output bytes.
        /// </summary>
        private readonly int _singlePointCoefLengthPAM = 3;

        /// <summary>
        /// 按范围范围取值
        /// </summary>
        /// <param name="originalValue"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        /// <returns></returns>
        private short GetRangeValue(short originalValue, short minValue, short maxValue)
        {
            // Caps at maxValue first, then raises to minValue, so if minValue exceeds maxValue the
            // result is minValue. Example: (600, 0, 511) gives 511, and (-5, 0, 511) gives 0.
            short result = originalValue > maxValue ? maxValue : originalValue;
            result = result < minValue ? minValue : result;
            return result;
        }

        #region 公共数据块压缩算法
        /// <summary>
        /// 公共数据块压缩算法
        /// 40 bit的相邻的系数的解压缩
        /// </summary>
        /// <param name="coefsUInt16">12bit系数数组</param>
        /// <param name="coefsByte">40bit系数数组</param>
        /// <param name="baseArrU12">基础值数组12bit</param>
        /// <param name="shiftArrU2">shift值数组</param>
        /// <returns>成功失败</returns>
        public bool CorrectionDataCompressCommon(UInt16[] coefsUInt16, out byte[] coefsByte, int[] baseArrU12, int[] shiftArrU2)
        {
            coefsByte = null;
            // Rejects input that is not made of whole points, leaving coefsByte null. An empty
            // array passes and yields an empty result. baseArrU12 and shiftArrU2 need at least 9
            // entries, one per position.
            if (coefsUInt16.Length % _singlePointCoefLengthCommon != 0)
            {
                return false;
            }

            int coefsGroupNum = coefsUInt16.Length / _singlePointCoefLengthCommon;
            int pointByteLength = _singlePointCoefLengthCommon - 1;
            coefsByte = new byte[coefsGroupNum * pointByteLength];

            // Field widths are 8, 7, 6, 7, 8, 7, 6, 7 and 8 bits, 64 in total, so 9 clamped values
            // fill exactly 8 bytes.
            short[] maxArr = new short[] { 255, 127, 63, 127, 255, 127, 63, 127, 255 };
            // Reused for every point. Each entry is overwritten before the point is packed.
            short[] clampedCoefs = new short[] { 0, 0, 0, 0, 0, 0, 0, 0, 0 };
            short originalValue = 0;
            short resultValue = 0;
            for (int i = 0; i < coefsGroupNum; i++)
            {
                for (int j = 0; j < _singlePointCoefLengthCommon; j++)
                {
                    originalValue = (short)(coefsUInt16[i * _singlePointCoefLengthCommon + j] - baseArrU12[j]);
                    if (shiftArrU2[j] > 0)
                    {
                        // Adding half of 2^shift before shifting rounds to nearest, with ties
                        // going up. Example: value 1000, base 900, shift 2 gives (100 + 2) >> 2 =
                        // 25. With shift 0 the difference passes through unchanged.
                        resultValue = (short)((originalValue + (1 << (shiftArrU2[j] - 1))) >> shiftArrU2[j]);
                    }
                    else
                    {
                        resultValue = (short)(originalValue >> (shiftArrU2[j]));
                    }
                    // Negative results clamp to 0 and large ones to the field maximum, so every
                    // value fits its width.
                    clampedCoefs[j] = GetRangeValue(resultValue, 0, maxArr[j]);
                }

                // Bits form one 64-bit stream, low bit first: value 0 in bits 0-7, 1 in 8-14, 2 in
                // 15-20, 3 in 21-27, 4 in 28-35, 5 in 36-42, 6 in 43-48, 7 in 49-55 and 8 in
                // 56-63. Masks split fields that cross a byte boundary; for example, value 2 puts
                // its bit 0 in the top bit of byte 1 and its bits 1-5 in byte 2.
                coefsByte[i * pointByteLength] = (byte)(clampedCoefs[0] & 0xff);
                coefsByte[i * pointByteLength + 1] = (byte)((clampedCoefs[1] & 0x7f) | ((clampedCoefs[2] & 0x00000001) << 7));
                coefsByte[i * pointByteLength + 2] = (byte)(((clampedCoefs[2] & 0x3e) >> 1) | ((clampedCoefs[3] & 0x07) << 5));
                coefsByte[i * pointByteLength + 3] = (byte)(((clampedCoefs[3] & 0x78) >> 3) | ((clampedCoefs[4] & 0x0f) << 4));
                coefsByte[i * pointByteLength + 4] = (byte)(((clampedCoefs[4] & 0xf0) >> 4) | ((clampedCoefs[5] & 0x0f) << 4));
                coefsByte[i * pointByteLength + 5] = (byte)(((clampedCoefs[5] & 0x70) >> 4) | ((clampedCoefs[6] & 0x1f) << 3));
                coefsByte[i * pointByteLength + 6] = (byte)(((clampedCoefs[6] & 0x20) >> 5) | ((clampedCoefs[7] & 0x7f) << 1));
                coefsByte[i * pointByteLength + 7] = (byte)(clampedCoefs[8] & 0xff);
            }

            return true;
        }
        #endregion

        #region 系数块压缩算法 - AIS数据包（PAM算法）
        /// <summary>
        /// 系数块压缩算法 - AIS数据包（PAM算法）  --   修改于20230328  功率 幅度
        /// 12 bit的系数的解压缩
        /// </summary>
        /// <param name="coefsUInt16">12bit系数数组</param>
        /// <param name="coefsByte">16bit系数数组</param>
        /// <param name="baseArrU12">基础值数组12bit</param>
        /// <param name="shiftArrU2">shift值数组</param>
        /// <returns>成功失败</returns>
        public bool CorrectionDataCompressPAM(UInt16[] coefsUInt16, out byte[] coefsByte, int[] baseArrU12, int[] shiftArrU2)
        {
            coefsByte = null;
            // Same whole-point and base/shift rules as the common layout, but with 3 values per
            // point, so each array needs 3 entries.
            if (coefsUInt16.Length % _singlePointCoefLengthPAM != 0)
            {
                return false;
            }

            int coefsGroupNum = coefsUInt16.Length / _singlePointCoefLengthPAM;
            int pointByteLength = _singlePointCoefLengthPAM + 1;
            coefsByte = new byte[coefsGroupNum * pointByteLength];

            //渐近线处理小于 0 ，幅度 0-256dBm 与功率同步
            short[] maxArr = new short[] { 63, 63, 63 };
            // The range -64..63 is exactly a 7-bit two's-complement field, so signed values
            // survive the masking below.
            short[] minArr = new short[] { -64, -64, -64 };
            short[] clampedCoefs = new short[_singlePointCoefLengthPAM];
            short originalValue = 0;
            short resultValue = 0;
            for (int i = 0; i < coefsGroupNum; i++)
            {
                for (int j = 0; j < _singlePointCoefLengthPAM; j++)
                {
                    originalValue = (short)(coefsUInt16[i * _singlePointCoefLengthPAM + j] - baseArrU12[j]);
                    if (shiftArrU2[j] > 0)
                    {
                        // The arithmetic shift keeps the sign: difference -5 with shift 2 gives
                        // (-5 + 2) >> 2 = -1.
                        resultValue = (short)((originalValue + (1 << (shiftArrU2[j] - 1))) >> shiftArrU2[j]);
                    }
                    else
                    {
                        resultValue = (short)(originalValue >> (shiftArrU2[j]));
                    }
                    clampedCoefs[j] = GetRangeValue(resultValue, minArr[j], maxArr[j]);
                }

                // Three 7-bit fields, low bit first: value 0 in bits 0-6, 1 in bits 7-13, 2 in
                // bits 14-20. Masking with 0x7f keeps the two's-complement form, so -1 packs as
                // 0x7F and -64 as 0x40.
                coefsByte[i * pointByteLength] = (byte)((clampedCoefs[0] & 0x7f) | ((clampedCoefs[1] & 0x00000001) << 7));
                coefsByte[i * pointByteLength + 1] = (byte)(((clampedCoefs[1] & 0x7e) >> 1) | ((clampedCoefs[2] & 0x03) << 6));
                coefsByte[i * pointByteLength + 2] = (byte)(((clampedCoefs[2] & 0x7c) >> 2));
                // Bits 21-31 of each 4-byte point stay zero.
                coefsByte[i * pointByteLength + 3] = 0x00;
            }

            return true;
        }
        #endregion

        #region 系数块压缩算法 - 基站数据包
        /// <summary>
        /// 系数块压缩算法 - 基站数据包（多层）
        /// </summary>
        /// <param name="coefsUInt16">12bit系数数组</param>
        /// <param name="coefsByte">8bit系数数组</param>
        /// <param name="multiLayerBaseArrU12">基础值数组12bit -- 多层</param>
        /// <param name="multiLayerShiftArrU2">shift值数组 -- 多层</param>
        /// <param name="dynamicBaseArrU12">基础值数组12bit -- 动态</param>
        /// <param name="dynamicShiftArrU2">shift值数组 -- 动态</param>
        /// <param name="multiLayerLayerNum">多层层数</param>
        /// <param name="dynamicLayerNum">动态层数</param>
        /// <returns>成功失败</returns>
        public bool CorrectionDataCompressMultiLayerAndDynamic(UInt16[] coefsUInt16, out byte[] coefsByte,
                                   int[] multiLayerBaseArrU12, int[] multiLayerShiftArrU2,
                                   int[] dynamicBaseArrU12, int[] dynamicShiftArrU2, 
                                      int multiLayerLayerNum, int dynamicLayerNum)
        {
            coefsByte = null;
            try
            {
                //多层+动态层数都为0，或者总层数超过最大值，就直接报错
                if((multiLayerLayerNum == 0 && dynamicLayerNum == 0) || 
                            (multiLayerLayerNum + dynamicLayerNum) > _layerNumMax || 
                                multiLayerLayerNum > _oneLayerNumMax ||
                                            dynamicLayerNum > _oneLayerNumMax){
                    return false;
                }

                //输入校正系数的总个数
                int singleCoefNum = _singlePointCoefLengthMultiLayer * (multiLayerLayerNum + dynamicLayerNum);

                //不整除报错
                if (coefsUInt16.Length % singleCoefNum != 0){
                    return false;
                }

                //总个数除以每个点的个数求出有几个点
                int groupNum = coefsUInt16.Length / singleCoefNum;
                //计算最终的一个点的系数个数
                int groupLength = _singlePointCoefLengthByte * groupNum;
                // Example: 4 multi-layer and 3 dynamic layers give 21 values per point. 42 input
                // values then make 2 points and 40 output bytes, while 40 values fail the
                // divisibility check.
                coefsByte = new byte[groupLength];

                // The first pass clamps every layer to 0..511, a 9-bit field.
                short[] maxArr = new short[] { 511, 511, 511 };
                // Differences between neighbouring layers are clamped to -63..63, which fits the
                // 7-bit signed fields.
                short[] maxFirstArr = new short[] { 63, 63, 63 };
                short[] minFirstArr = new short[] { -63, -63, -63 };

                //逐个点进行压缩
                for (int i = 0; i < groupNum; i++)
                {
                    //取多层的每个点系数
                    UInt16[] multiLayerCoefsUInt16 = new ushort[multiLayerLayerNum * _singlePointCoefLengthMultiLayer];
                    UInt16[] dynamicCoefsUInt16 = new ushort[dynamicLayerNum * _singlePointCoefLengthMultiLayer];
                    // 21 slots, 3 per possible layer, zeroed for every point so that slots neither
                    // group fills pack as zero.
                    short[] multiLayerResultCoefsUInt16 = new short[_singlePointCoefLengthMultiLayer * _layerNumMax];
                    for (int j = 0; j < singleCoefNum; j++)
                    {
                        UInt16 uint16Value = coefsUInt16[i * singleCoefNum + j];
                        // The first 3 * multiLayerLayerNum values of a point belong to the
                        // multi-layer group, and the rest to the dynamic group.
                        if (j < multiLayerLayerNum * _singlePointCoefLengthMultiLayer)
                        {
                            multiLayerCoefsUInt16[j] = uint16Value;
                        }
                        else
                        {
                            dynamicCoefsUInt16[j - multiLayerLayerNum * _singlePointCoefLengthMultiLayer] = uint16Value;
                        }
                    }

                    // Where dynamic differences start. With no multi-layer layers it stays 3,
                    // leaving slots 0-2 zero.
                    int outLength = _singlePointCoefLengthMultiLayer;
                    //多层压缩到单点
                    if (multiLayerLayerNum > 0)
                    {
                        short[] firstCoefsUInt16;
                        if (!FirstMultiLayerCompress(multiLayerCoefsUInt16, out firstCoefsUInt16, multiLayerBaseArrU12,
                            multiLayerShiftArrU2, multiLayerLayerNum, maxArr))
                        {
                            return false;
                        }

                        short[] secondCoefsUInt16;
                        SecondMultiLayerCompress(firstCoefsUInt16, out secondCoefsUInt16, multiLayerLayerNum, maxFirstArr, minFirstArr);
                        // Checks that the second pass returned one value per first-pass value
                        // before copying.
                        if (secondCoefsUInt16 == null || secondCoefsUInt16.Length != firstCoefsUInt16.Length)
                        {
                            return false;
                        }
                        // Multi-layer output fills slots 0 to 3 * multiLayerLayerNum - 1: its
                        // reference triple first, then one difference triple for each remaining
                        // layer.
                        for (int g = 0; g < secondCoefsUInt16.Length; g++)
                        {
                            multiLayerResultCoefsUInt16[g] = secondCoefsUInt16[g];
                        }
                        outLength = secondCoefsUInt16.Length;
                    }

                    short[] dynamicFirstCoefsUInt16;
                    if (dynamicLayerNum > 0)
                    {
                        if (!FirstMultiLayerCompress(dynamicCoefsUInt16, out dynamicFirstCoefsUInt16, dynamicBaseArrU12,
                            dynamicShiftArrU2, dynamicLayerNum, maxArr))
                        {
                            return false;
                        }

                        short[] dynamicSecondCoefsUInt16;
                        SecondMultiLayerCompress(dynamicFirstCoefsUInt16, out dynamicSecondCoefsUInt16, dynamicLayerNum, maxFirstArr, minFirstArr);
                        if (dynamicSecondCoefsUInt16 == null || dynamicSecondCoefsUInt16.Length != dynamicFirstCoefsUInt16.Length)
                        {
                            return false;
                        }
                        // Starts at 3 to skip the dynamic group's reference triple, which goes to
                        // the last three slots below. Only the dynamic differences follow the
                        // multi-layer output.
                        for (int g = _singlePointCoefLengthMultiLayer; g < dynamicSecondCoefsUInt16.Length; g++)
                        {
                            multiLayerResultCoefsUInt16[outLength] = dynamicSecondCoefsUInt16[g];
                            outLength++;
                        }
                        // Slots 18-20 are packed as 9-bit fields, matching the reference's 0..511
                        // range, with reference value 0 in slot 18.
                        multiLayerResultCoefsUInt16[multiLayerResultCoefsUInt16.Length - 1] = dynamicSecondCoefsUInt16[2];
                        multiLayerResultCoefsUInt16[multiLayerResultCoefsUInt16.Length - 2] = dynamicSecondCoefsUInt16[1];
                        multiLayerResultCoefsUInt16[multiLayerResultCoefsUInt16.Length - 3] = dynamicSecondCoefsUInt16[0];//这里保证顺序一致
                    }

                    // Bit stream, low bit first: slots 0-2 take 9 bits each (bits 0-26), slots
                    // 3-17 take 7 bits each (bits 27-131), and slots 18-20 take 9 bits each (bits
                    // 132-158). The top bit of byte 19 stays zero. Example: 2 multi-layer and 2
                    // dynamic layers fill slots 0-5 from the multi-layer group and 6-8 with
                    // dynamic differences. Slots 9-17 stay zero, and 18-20 hold the dynamic
                    // reference.
                    coefsByte[i * _singlePointCoefLengthByte] = (byte)(multiLayerResultCoefsUInt16[0] & 0xff);
                    coefsByte[i * _singlePointCoefLengthByte + 1] = (byte)(((multiLayerResultCoefsUInt16[0] & 0x100) >> 8) | ((multiLayerResultCoefsUInt16[1] & 0x7f) << 1));
                    coefsByte[i * _singlePointCoefLengthByte + 2] = (byte)(((multiLayerResultCoefsUInt16[1] & 0x180) >> 7) | ((multiLayerResultCoefsUInt16[2] & 0x3F) << 2));
                    coefsByte[i * _singlePointCoefLengthByte + 3] = (byte)(((multiLayerResultCoefsUInt16[2] & 0x1C0) >> 6) | ((multiLayerResultCoefsUInt16[3] & 0x1F) << 3));
                    coefsByte[i * _singlePointCoefLengthByte + 4] = (byte)(((multiLayerResultCoefsUInt16[3] & 0x60) >> 5) | ((multiLayerResultCoefsUInt16[4] & 0x3F) << 2));

                    coefsByte[i * _singlePointCoefLengthByte + 5] = (byte)(((multiLayerResultCoefsUInt16[4] & 0x40) >> 6) | ((multiLayerResultCoefsUInt16[5] & 0x7F) << 1));
                    coefsByte[i * _singlePointCoefLengthByte + 6] = (byte)((multiLayerResultCoefsUInt16[6] & 0x7f) | ((multiLayerResultCoefsUInt16[7] & 0x01) << 7));
                    coefsByte[i * _singlePointCoefLengthByte + 7] = (byte)(((multiLayerResultCoefsUInt16[7] & 0x7E) >> 1) | ((multiLayerResultCoefsUInt16[8] & 0x03) << 6));
                    coefsByte[i * _singlePointCoefLengthByte + 8] = (byte)(((multiLayerResultCoefsUInt16[8] & 0x7C) >> 2) | ((multiLayerResultCoefsUInt16[9] & 0x07) << 5));
                    coefsByte[i * _singlePointCoefLengthByte + 9] = (byte)(((multiLayerResultCoefsUInt16[9] & 0x78) >> 3) | ((multiLayerResultCoefsUInt16[10] & 0x0F) << 4));

                    coefsByte[i * _singlePointCoefLengthByte + 10] = (byte)(((multiLayerResultCoefsUInt16[10] & 0x070) >> 4) | ((multiLayerResultCoefsUInt16[11] & 0x1F) << 3));
                    coefsByte[i * _singlePointCoefLengthByte + 11] = (byte)(((multiLayerResultCoefsUInt16[11] & 0x60) >> 5) | ((multiLayerResultCoefsUInt16[12] & 0x3F) << 2));
                    coefsByte[i * _singlePointCoefLengthByte + 12] = (byte)(((multiLayerResultCoefsUInt16[12] & 0x40) >> 6) | ((multiLayerResultCoefsUInt16[13] & 0x7F) << 1));

                    coefsByte[i * _singlePointCoefLengthByte + 13] = (byte)((multiLayerResultCoefsUInt16[14] & 0x7f) | ((multiLayerResultCoefsUInt16[15] & 0x01) << 7));
                    coefsByte[i * _singlePointCoefLengthByte + 14] = (byte)(((multiLayerResultCoefsUInt16[15] & 0x7E) >> 1) | ((multiLayerResultCoefsUInt16[16] & 0x03) << 6));
                    coefsByte[i * _singlePointCoefLengthByte + 15] = (byte)(((multiLayerResultCoefsUInt16[16] & 0x7C) >> 2) | ((multiLayerResultCoefsUInt16[17] & 0x07) << 5));
                    coefsByte[i * _singlePointCoefLengthByte + 16] = (byte)(((multiLayerResultCoefsUInt16[17] & 0x78) >> 3) | ((multiLayerResultCoefsUInt16[18] & 0x0F) << 4));
                    coefsByte[i * _singlePointCoefLengthByte + 17] = (byte)(((multiLayerResultCoefsUInt16[18] & 0x1F0) >> 4) | ((multiLayerResultCoefsUInt16[19] & 0x07) << 5));
                    coefsByte[i * _singlePointCoefLengthByte + 18] = (byte)(((multiLayerResultCoefsUInt16[19] & 0x1F8) >> 3) | ((multiLayerResultCoefsUInt16[20] & 0x03) << 6));
                    coefsByte[i * _singlePointCoefLengthByte + 19] = (byte)(((multiLayerResultCoefsUInt16[20] & 0x1FC) >> 2));
                }

                return true;
            }
            catch (Exception ex)
            {
                ex.ToString();
                // Any exception ends the call with false and a null coefsByte, the same as a
                // failed check. One example is an index error when a base or shift array has fewer
                // than 3 entries.
                coefsByte = null;
                return false;
            }
        }

        /// <summary>
        /// 基站双波束实时功能发射矫正因子的第一次压缩方法
        /// </summary>
        /// <param name="coefsUInt16"></param>
        /// <param name="outCoefsUInt16"></param>
        /// <param name="baseArrU12"></param>
        /// <param name="shiftArrU2"></param>
        /// <param name="multiLayerLayerNum"></param>
        /// <param name="maxCoef"></param>
        /// <returns></returns>
        public bool FirstMultiLayerCompress(UInt16[] coefsUInt16, out short[] outCoefsUInt16, int[] baseArrU12, int[] shiftArrU2, int multiLayerLayerNum, short[] maxCoef)
        {
            // The output has the same length as the input, but only the first multiLayerLayerNum *
            // 3 entries are computed. The input must hold at least that many values, and
            // baseArrU12, shiftArrU2 and maxCoef each need 3 entries, shared by every layer.
            outCoefsUInt16 = new short[coefsUInt16.Length];

            short originalValue = 0;//原始值
            short resultValue = 0;//中间值
            for (int i = 0; i < multiLayerLayerNum; i++)
            {
                for (int j = 0; j < _singlePointCoefLengthMultiLayer; j++)
                {
                    originalValue = (short)(coefsUInt16[i * _singlePointCoefLengthMultiLayer + j] - baseArrU12[j]);
                    if (shiftArrU2[j] > 0)
                    {
                        // Same rounding shift as the other layouts. Example: difference 1023 with
                        // shift 1 gives (1023 + 1) >> 1 = 512, which the clamp with maxCoef 511
                        // turns into 511.
                        resultValue = (short)((originalValue + (1 << (shiftArrU2[j] - 1))) >> shiftArrU2[j]);
                    }
                    else
                    {
                        resultValue = (short)(originalValue >> (shiftArrU2[j]));
                    }

                    outCoefsUInt16[i * _singlePointCoefLengthMultiLayer + j] = GetRangeValue(resultValue, 0, maxCoef[j]);
                }
            }
            return true;
        }

        /// <summary>
        /// 基站双波束实时功能发射矫正因子的第二次压缩方法
        /// </summary>
        /// <param name="coefsUInt16"></param>
        /// <param name="outCoefsUInt16"></param>
        /// <param name="multiLayerLayerNum"></param>
        /// <param name="maxCoefDiff">0波束 int 其他层 9bit</param>
        /// <param name="minCoefDiff"></param>
        /// <returns></returns>
        public bool SecondMultiLayerCompress(short[] coefsUInt16, out short[] outCoefsUInt16, int multiLayerLayerNum, short[] maxCoefDiff, short[] minCoefDiff)
        {
            // Output layout: slots 0-2 hold the last layer unchanged as the reference. Each
            // earlier layer i goes to slots from (last - i) * 3 onward as a difference, so layer 0
            // ends up last.
            outCoefsUInt16 = new short[coefsUInt16.Length];
            // Each layer as the decoder rebuilds it from the reference and the stored differences.
            short[] rebuiltCoefs = (short[])coefsUInt16.Clone();

            short originalDiffValue = 0;
            short result = 0;
            int layerIndex = multiLayerLayerNum - 1;
            // Works from the last layer toward layer 0, so each earlier layer is expressed against
            // the layer after it as rebuilt, and clamping errors do not add up across layers.
            for (int i = layerIndex; i >= 0; i--)
            {
                for (int j = 0; j < _singlePointCoefLengthMultiLayer; j++)
                {
                    if (i == layerIndex)
                    {
                        // Reference triple: the last layer's first-pass values, kept at the full
                        // 0..511 range.
                        outCoefsUInt16[(layerIndex - i) * _singlePointCoefLengthMultiLayer + j] = coefsUInt16[i * _singlePointCoefLengthMultiLayer + j];
                    }
                    else
                    {
                        originalDiffValue = (short)(coefsUInt16[(i) * _singlePointCoefLengthMultiLayer + j] - rebuiltCoefs[(i + 1) * _singlePointCoefLengthMultiLayer + j]);//i波束与i+1波束的差值，如0波束与1波束的差值
                        // Example: rebuilt next layer 100 and this layer 300 give difference 200,
                        // which is stored as 63. This layer is then rebuilt as 163, and the layer
                        // before it is compared against that.
                        originalDiffValue = GetRangeValue(originalDiffValue, minCoefDiff[j], maxCoefDiff[j]);
                        result = (short)(rebuiltCoefs[(i + 1) * _singlePointCoefLengthMultiLayer + j] + originalDiffValue);//差值与后一个波束差值，如差值与1波束校正系数相加，得到0波束校正系数
                        rebuiltCoefs[i * _singlePointCoefLengthMultiLayer + j] = GetRangeValue(result, 0, 511);

                        // If the rebuilt sum would leave 0..511, the stored difference becomes the
                        // one that lands exactly on the bound, 0 - next or 511 - next. This
                        // matches the clamped rebuiltCoefs entry.
                        if (result < 0)
                        {
                            outCoefsUInt16[(layerIndex - i) * _singlePointCoefLengthMultiLayer + j] =
                                (short)(0 - rebuiltCoefs[(i + 1) * _singlePointCoefLengthMultiLayer + j]);

                            continue;
                        }
                        if (result > 511)
                        {
                            outCoefsUInt16[(layerIndex - i) * _singlePointCoefLengthMultiLayer + j] =
                                        (short)(511 - rebuiltCoefs[(i + 1) * _singlePointCoefLengthMultiLayer + j]);

                            continue;
                        }

                        outCoefsUInt16[(layerIndex - i) * _singlePointCoefLengthMultiLayer + j] = originalDiffValue;
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
