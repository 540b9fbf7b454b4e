/*
 * Data holders for the tally. DataClassC is one listed code, with one CountClass per band and mode
 * pair; its totals are summed from those records on each read. DataClass2 maps a QSL mark to its
 * judgement text. DataGroupClass is a prefecture row carrying its achievement flag and the count
 * of confirmed codes. HamlogData names the log columns by the positions its comments give.
 */
using System.Collections.Generic;
using System.Linq;

namespace jccver1
{
    public class DataClassC
    {
        public enum CategoryEnum
        {
            Unknown,
            JCC,
            JCG,
            Toku
        }

        public CategoryEnum Category { get; set; }          // JCC/JCG/TOKU
        public int kenCode { get; set; }                    // 県コード
        public string code { get; set; }                    // JCCコード
        public string name { get; set; }                    // 所属
        /// <summary>
        /// The tally adds at most one entry per band and mode pair, and the getters below sum over
        /// this list.
        /// </summary>
        public List<CountClass> Counts { get; set; } = new List<CountClass>();  // contacts

        /// <summary>
        /// These values are computed anew on every read, so sorting and filtering on them repeat
        /// the sum each time.
        /// </summary>
        public int CFMCount { get => Counts.Sum(t => t.CFMCount); }     // CFM
        public int WKDCount { get => Counts.Sum(t => t.WKDCount); }     // WKD

        /// <summary>
        /// Because the tally keeps one entry per pair, this returns that entry's CFM count, or 0
        /// when the pair was never worked.
        /// </summary>
        public int GetCFMCount(AppDefine.FrequencyEnum eFrequency, AppDefine.RadioWaveTypeEnum eRadioWaveType)
        {
            return Counts.Where(t => t.EFrequency == eFrequency && t.ERadioWaveType == eRadioWaveType).Sum(t => t.CFMCount);
        }
        public int GetWKDCount(AppDefine.FrequencyEnum eFrequency, AppDefine.RadioWaveTypeEnum eRadioWaveType)
        {
            return Counts.Where(t => t.EFrequency == eFrequency && t.ERadioWaveType == eRadioWaveType).Sum(t => t.WKDCount);
        }

        /// <summary>
        /// CFM_b and WKD_b are stored values that are independent of Counts; the tally does not set
        /// them.
        /// </summary>
        public int CFM_b { get; set; }  // CFM 履歴
        public int WKD_b { get; set; }  // WKD 履歴
        /// <summary>
        /// Sums across all modes on one band, for example CW and FT8 on the same band together.
        /// </summary>
        public int GetCFMFrequency(AppDefine.FrequencyEnum eFrequency)
        {
            return Counts.Where(t => t.EFrequency == eFrequency).Sum(t => t.CFMCount);
        }
        public int GetWKDFrequency(AppDefine.FrequencyEnum eFrequency)
        {
            return Counts.Where(t => t.EFrequency == eFrequency).Sum(t => t.WKDCount);
        }
        /// <summary>
        /// Sums one mode across every band.
        /// </summary>
        public int GetCFMRadioWave(AppDefine.RadioWaveTypeEnum eRadioWaveType)
        {
            return Counts.Where(t => t.ERadioWaveType == eRadioWaveType).Sum(t => t.CFMCount);
        }
        public int GetWKDRadioWave(AppDefine.RadioWaveTypeEnum eRadioWaveType)
        {
            return Counts.Where(t => t.ERadioWaveType == eRadioWaveType).Sum(t => t.WKDCount);
        }


        /// <summary>
        /// Three x/y pairs, read from columns 3 to 8 of the code list in the order a, b, c.
        /// </summary>
        public int xajiku { get; set; }
        public int yajiku { get; set; }

        public int xbjiku { get; set; }
        public int ybjiku { get; set; }

        public int xcjiku { get; set; }
        public int ycjiku { get; set; }

        /// <summary>
        /// Returning name lets list controls show the code's name when they display the object.
        /// </summary>
        public override string ToString() { return name; }
    }
    public class CountClass
    {
        /// <summary>
        /// CFMCount and WKDCount start at 0; the tally only increments them.
        /// </summary>
        public CountClass(AppDefine.FrequencyEnum eFrequency,AppDefine.RadioWaveTypeEnum eRadioWaveType)
        {
            EFrequency = eFrequency;
            ERadioWaveType = eRadioWaveType;
        }
        
        public AppDefine.FrequencyEnum EFrequency { get; set; }        //周波数帯
        public AppDefine.RadioWaveTypeEnum ERadioWaveType { get; set; }        //電波形式

        public int CFMCount { get; set; }        //CFM数
        public int WKDCount { get; set; }        //WKD数
    }

    public class DataClass2
    {
        public string Kigo { get; set; }         //QSL記号
        /// <summary>
        /// Compared as an exact string against "---", "CFM" and "WKD"; other values earn no credit.
        /// </summary>
        public string Flg { get; set; }         //判定
    }
    public class GunName
    {
        public int kenCode { get; set; }
        public int guncode { get; set; }
        public string gun { get; set; }
        public string machimura { get; set; }
        public string yomi { get; set; }         //読み
    }

    /// <summary>
    /// The numbers in the comments are CSV column positions; matome reads positions 5, 6, 7 and 9
    /// of LogList.csv.
    /// </summary>
    public class HamlogData
    {
        public string Call { get; set; } //コール 0
        public string Date { get; set; } //日付 1
        public string Time { get; set; } //時刻 2
        public string His { get; set; } //ＩＮデータ 3
        public string My { get; set; } //	ＯＵＴデータ 4
        public string Denpa { get; set; } //	周波数 5
        public string Kata { get; set; } //	運用形態 ｃｏｄｅ 6
        public string Jcode { get; set; } //相手局JCC_NO 7
        public string Gl { get; set; } //自局JCC_NO 8
        public string Qsl { get; set; } //QSL 9
        public string Name { get; set; } //名前 10
        public string Qth { get; set; } //QTH 11
        public string Re1 { get; set; } //備考 12
        public string Re2 { get; set; } // 13
    }

    public class DataGroupClass
    {
        public int parentCode { get; set; }     //親コード（地域）
        public string Name { get; set; }     //地域名称
        /// <summary>
        /// Starts from the third CSV column and is set to 1 when every listed code in the
        /// prefecture has a CFM.
        /// </summary>
        public int Flg { get; set; }    //達成フラグ
        public int xjiku { get; set; } //地域座標用X
        public int yjiku { get; set; } //地域座標用Ｙ
        /// <summary>
        /// Each confirmed JCC, JCG or Toku code in the prefecture adds 1, and the tally never
        /// resets this value.
        /// </summary>
        public int KenCount { get; set; } //CFM済みコード数
        public int FrqCount { get; set; }

        //県一覧
        public List<DataClassC> TiikiList { get; set; }
        public override string ToString() { return Name; }
    }

    public class MapDetaClass
    {
        public int kenCode { get; set; }     //県コード
        public int jenecode { get; set; } //群コード

        public string name { get; set; }         //名称
        public int xu { get; set; }
        public int yu { get; set; }
        public int xl { get; set; }
        public int yl { get; set; }
    }
}
