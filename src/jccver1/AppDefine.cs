/*
 * Defines the band and mode categories, along with two static converters that map a frequency
 * given in MHz or a mode string onto them. Both converters return Unknown for anything they do not
 * match.
 */
using System.Windows.Forms;

namespace jccver1
{
    public class AppDefine
    {
        /// <summary>
        /// Band buckets returned by AnalyzeFrequency. Unknown is the first member, so it is also
        /// the enum's default value.
        /// </summary>
        public enum FrequencyEnum
        {
            Unknown,
            M1d9,
            M3d5,
            M7,
            M10,
            M14,
            M18,
            M21,
            M24,
            M28,
            M50,
            M144,
            M430,
            M1200,
            M2400
        }

        /// <summary>
        /// Mode buckets returned by ConvertRadioWaveType. Unknown is the first member and therefore
        /// the default value.
        /// </summary>
        public enum RadioWaveTypeEnum
        {
            Unknown,
            CW,
            SSB,
            FM,
            FT8,
            AM
        }

        // ******************************************************
        // 周波数帯域タイプへ分類(周波数:MHzで渡すこと)
        // ******************************************************
        public static FrequencyEnum AnalyzeFrequency(double frequency)
        {
            // Each range is inclusive at both ends, and no two ranges overlap, so the order of the
            // checks does not change the result. For example, 7.074 gives M7, while 5.0 or 2.5
            // fall between ranges and give Unknown. A value given in kHz, such as 7074, matches no
            // range and also returns Unknown.
            if (1.0 <= frequency && frequency <= 2.0)
            {
                return FrequencyEnum.M1d9;
            }
            else if (3.0 <= frequency && frequency <= 4.0)
            {
                return FrequencyEnum.M3d5;
            }
            else if (7.0 <= frequency && frequency <= 8.0)
            {
                return FrequencyEnum.M7;
            }
            else if (10.0 <= frequency && frequency <= 11.0)
            {
                return FrequencyEnum.M10;
            }
            else if (14.0 <= frequency && frequency <= 15.0)
            {
                return FrequencyEnum.M14;
            }
            else if (18.0 <= frequency && frequency <= 19.0)
            {
                return FrequencyEnum.M18;
            }
            else if (21.0 <= frequency && frequency <= 22.0)
            {
                return FrequencyEnum.M21;
            }
            else if (24.0 <= frequency && frequency <= 25.0)
            {
                return FrequencyEnum.M24;
            }
            else if (28.0 <= frequency && frequency <= 30.0)
            {
                return FrequencyEnum.M28;
            }
            else if (50.0 <= frequency && frequency <= 54.0)
            {
                return FrequencyEnum.M50;
            }
            else if (144.0 <= frequency && frequency <= 146.0)
            {
                return FrequencyEnum.M144;
            }
            else if (430.0 <= frequency && frequency <= 440.0)
            {
                return FrequencyEnum.M430;
            }
            else if (1260.0 <= frequency && frequency <= 1300.0)
            {
                // This bucket covers 1260 to 1300 MHz, so 1200.0 itself returns Unknown.
                return FrequencyEnum.M1200;
            }
            else if (2400.0 <= frequency && frequency <= 2450.0)
            {
                return FrequencyEnum.M2400;
            }
            else
            {
                return FrequencyEnum.Unknown;
            }
        }

        // ******************************************************
        // 変調タイプを変換
        // ******************************************************
        public static RadioWaveTypeEnum ConvertRadioWaveType(string radioWaveType)
        {
            // Matching is exact and case-sensitive, so "ssb", "USB" or "LSB" return Unknown. A
            // null string matches no case and falls to the default, which is also Unknown.
            switch (radioWaveType)
            {
                case "FM":
                    return RadioWaveTypeEnum.FM;

                case "AM":
                    return RadioWaveTypeEnum.AM;

                case "SSB":
                    return RadioWaveTypeEnum.SSB;

                case "CW":
                    return RadioWaveTypeEnum.CW;

                case "FT8":
                    return RadioWaveTypeEnum.FT8;
                default:
                    return RadioWaveTypeEnum.Unknown;
            }
        }
    }
}
