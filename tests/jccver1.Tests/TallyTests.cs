/*
 * Runs CommonMethod's loaders on small logs and checks the static tallies they leave. The
 * constructor gives each test a fresh temporary folder, makes it current, and fills it with the
 * shipped code lists and a default QSL table; Dispose removes it. This matters because
 * CommonMethod reads from the current folder and keeps its results in statics. Kiroku is one
 * shared set of eight records. SyukeiKekka holds the totals that both the CSV and HAMLOG loaders
 * must give for it. The other tests alter single records or call helpers directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using jccver1;
using Xunit;

// CommonMethod は静的な状態を持ち、カレントフォルダを読むので並列に走らせない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace jccver1.Tests
{
    public class TallyTests : IDisposable
    {
        // LogList.csv の並び: 5周波数, 6モード, 7コード, 9QSL
        private static readonly string[] Kiroku =
        {
            "JA1AAA,24/01/02,1200J,599,599,7.025,CW,100105,PM95,J,,,,",
            "JA1BBB,24/01/03,1300J,59,59,21.2,SSB,1001,PM95,J,,,,",
            "JA1BBB,24/02/03,1300J,599,599,7.01,CW,1001,PM95,N,,,,",
            "JA2CCC,24/01/04,1400J,-10,-12,14.074,FT8,2001,PM85,N,,,,",
            "JA3DDD,24/01/05,1500J,59,59,145.0,FM,2501AB,PM74,J,,,,",
            "JA1FFF,24/01/07,1700J,59,59,50.2,SSB,,PM95,J,,,,",
            "JA1GGG,24/01/08,1800J,59,59,430.1,FM,9999,PM95,J,,,,",
            "JA7EEE,24/01/06,1600J,599,599,7.02,CW,0601,QM08,*,,,,",
        };

        /// <summary>
        /// The original folder is saved here so Dispose can restore it for later tests and the
        /// runner.
        /// </summary>
        private readonly string saki = Environment.CurrentDirectory;
        /// <summary>
        /// A new GUID per instance keeps test folders apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "jcctest" + Guid.NewGuid().ToString("N"));

        public TallyTests()
        {
            // 出荷するデータファイルを入れたフォルダで動かす
            Directory.CreateDirectory(dir);
            foreach (var f in new[] { "todoufuken.csv", "JCC_JCG_TOKU.csv" })
            {
                // The source is the test binary folder, so both files must be deployed beside the
                // test assembly.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(dir, f));
            }
            Environment.CurrentDirectory = dir;
            // GCflg is static and one test sets it, so every test starts from empty.
            SetteiForm.GCflg = "";
            // In the default table J is CFM, N is WKD and * is ignored.
            Kaku("QSLsetC.csv", "J,CFM", "N,WKD", "*,---");
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = saki;
            Directory.Delete(dir, true);
        }

        private static void Kaku(string file, params string[] lines)
        {
            File.WriteAllLines(file, lines, Encoding.GetEncoding("shift_jis"));
        }

        private static DataClassC Code(string code)
        {
            // Returns null for an unlisted code, so the caller's next member access throws.
            return CommonMethod.JCCdata.Find(x => x.code == code);
        }

        // LoadDataCsv と LoadDataTH が同じ記録から出すはずの集計
        private static void SyukeiKekka()
        {
            // One record has no code. The three CFM are 100105, 1001 on SSB and 2501AB; the two
            // WKD are 1001 on CW and 2001. 9999 and the starred 0601 add to neither.
            Assert.Equal(8, CommonMethod.Soukensu);
            Assert.Equal(1, CommonMethod.Jcckensu);
            Assert.Equal(3, CommonMethod.CFMkensu);
            Assert.Equal(2, CommonMethod.WKDkensu);
            Assert.Equal(new[] { 2, 47, 0, 0, 1, 23 }, new[] { CommonMethod.JCCCount, CommonMethod.JCCkazu,
                CommonMethod.JCGCount, CommonMethod.JCGkazu, CommonMethod.TOKUCount, CommonMethod.TOKUkazu });
            Assert.Equal(new[] { "1001", "100105", "2501", "2001" }, CommonMethod.JCCdata.Take(4).Select(x => x.code));
            Assert.Equal(new[] { 1, 1 }, new[] { Code("2501").CFMCount, Code("2001").WKDCount });

            var tokyo = CommonMethod.KenCodeList.Find(x => x.Name == "東京都");
            var osaka = CommonMethod.KenCodeList.Find(x => x.Name == "大阪府");
            Assert.Equal(new[] { 2, 0 }, new[] { tokyo.KenCount, tokyo.Flg });
            Assert.Equal(new[] { 1, 1 }, new[] { osaka.KenCount, osaka.Flg });

            // 7MHz CW の CFM は 100105 だけ（1001 の CW は WKD）、21MHz SSB と 145MHz FM に1件ずつ
            Assert.Equal(1, CommonMethod.SyuKei[2, 2]);
            Assert.Equal(1, CommonMethod.SyuKei[6, 3]);
            Assert.Equal(1, CommonMethod.SyuKei[10, 5]);
        }

        [Fact]
        public void LogListの集計()
        {
            Kaku("LogList.csv", Kiroku);
            CommonMethod.LoadDataCsv();
            SyukeiKekka();
        }

        [Fact]
        public void バンドとモードで数える()
        {
            Kaku("LogList.csv", Kiroku);
            CommonMethod.LoadDataCsv();

            var d = Code("1001");
            Assert.Equal(new[] { 1, 0 }, new[] { d.GetCFMCount(AppDefine.FrequencyEnum.M21, AppDefine.RadioWaveTypeEnum.SSB),
                d.GetWKDCount(AppDefine.FrequencyEnum.M21, AppDefine.RadioWaveTypeEnum.SSB) });
            Assert.Equal(new[] { 0, 1 }, new[] { d.GetCFMFrequency(AppDefine.FrequencyEnum.M7), d.GetWKDFrequency(AppDefine.FrequencyEnum.M7) });
            Assert.Equal(new[] { 0, 1 }, new[] { d.GetCFMRadioWave(AppDefine.RadioWaveTypeEnum.CW), d.GetWKDRadioWave(AppDefine.RadioWaveTypeEnum.CW) });
            Assert.Equal(new[] { 1, 1 }, new[] { d.CFMCount, d.WKDCount });
        }

        [Fact]
        public void HAMLOGデータの集計()
        {
            // THW2VBNET の代用品が読むデータファイル。6文字のコードから英字と空白を除く
            Kaku("QSLsetH.csv", "J,CFM", "N,WKD", "*,---");
            // Apart from the padded code the records are unchanged, so SyukeiKekka must hold as
            // for the CSV.
            Kaku("log.txt", Kiroku.Select(x => x.Replace("2501AB", "2501A ")).ToArray());
            ChizForm.datafile_path = Path.Combine(dir, "log.txt");
            CommonMethod.LoadDataTH();
            Assert.True(CommonMethod.hamlogdll_ok);
            SyukeiKekka();
        }

        [Fact]
        public void GCCは区のCFMを市にも加える()
        {
            // Only the 100105 record remains, on 7MHz CW.
            Kaku("LogList.csv", Kiroku[0]);
            CommonMethod.LoadDataCsv();
            Assert.Equal(new[] { 1, 0 }, new[] { Code("100105").CFMCount, Code("1001").CFMCount });

            // The flag is read at load time, so the load is rerun. Code 1001 then also gets the
            // CFM, in its 7MHz CW count too.
            SetteiForm.GCflg = "gc";
            CommonMethod.LoadDataCsv();
            Assert.Equal(new[] { 1, 1 }, new[] { Code("100105").CFMCount, Code("1001").CFMCount });
            Assert.Equal(1, Code("1001").GetCFMCount(AppDefine.FrequencyEnum.M7, AppDefine.RadioWaveTypeEnum.CW));
        }

        [Fact]
        public void 設定画面の保存を集計が読む()
        {
            // Hozon output reads back through QslmakeC in file order.
            SetteiForm.Hozon("QSLsetC.csv", new[] { new DataClass2 { Kigo = "JE", Flg = "WKD" }, new DataClass2 { Kigo = "J", Flg = "CFM" } }.ToList());
            Assert.Equal(new[] { "JE:WKD", "J:CFM" }, CommonMethod.QslmakeC().Select(x => x.Kigo + ":" + x.Flg));

            // The 1001 record's mark becomes JE, so it tallies as WKD while J still gives 2501 a
            // CFM.
            Kaku("LogList.csv", Kiroku[1].Replace(",J,", ",JE,"), Kiroku[4]);
            CommonMethod.LoadDataCsv();
            Assert.Equal(new[] { 0, 1 }, new[] { Code("1001").CFMCount, Code("1001").WKDCount });
            Assert.Equal(1, Code("2501").CFMCount);
        }

        [Fact]
        public void バンドの境界とモード名()
        {
            // 2.0 still falls in M1d9, 2.01 and 0 fall in no band, and 30.0 is inside M28.
            Assert.Equal(AppDefine.FrequencyEnum.M1d9, AppDefine.AnalyzeFrequency(2.0));
            Assert.Equal(AppDefine.FrequencyEnum.Unknown, AppDefine.AnalyzeFrequency(2.01));
            Assert.Equal(AppDefine.FrequencyEnum.M28, AppDefine.AnalyzeFrequency(30.0));
            Assert.Equal(AppDefine.FrequencyEnum.M430, AppDefine.AnalyzeFrequency(430.0));
            Assert.Equal(AppDefine.FrequencyEnum.Unknown, AppDefine.AnalyzeFrequency(0));
            Assert.Equal(AppDefine.RadioWaveTypeEnum.FT8, AppDefine.ConvertRadioWaveType("FT8"));
            // Mode names match case-sensitively.
            Assert.Equal(AppDefine.RadioWaveTypeEnum.Unknown, AppDefine.ConvertRadioWaveType("ssb"));
        }

        [Fact]
        public void コードの種別()
        {
            // Four digits give JCC, five give JCG and six give Toku; a letter or an empty string
            // gives Unknown.
            Assert.Equal(DataClassC.CategoryEnum.JCC, CommonMethod.GetCategory("0101"));
            Assert.Equal(DataClassC.CategoryEnum.JCG, CommonMethod.GetCategory("01001"));
            Assert.Equal(DataClassC.CategoryEnum.Toku, CommonMethod.GetCategory("100101"));
            Assert.Equal(DataClassC.CategoryEnum.Unknown, CommonMethod.GetCategory("1001A"));
            Assert.Equal(DataClassC.CategoryEnum.Unknown, CommonMethod.GetCategory(""));
        }

        [Fact]
        public void 英字を除くのは6文字のコードだけ()
        {
            // 5文字の "2501A" はそのまま残り、一覧に無いので数えない。小文字も除かない
            Kaku("LogList.csv", Kiroku[4].Replace("2501AB", "2501A"), Kiroku[4].Replace("2501AB", "2501ab"), Kiroku[4]);
            CommonMethod.LoadDataCsv();
            Assert.Equal(1, Code("2501").CFMCount);
            Assert.Equal(1, CommonMethod.CFMkensu);
        }

        [Fact]
        public void 周波数は丸めてバンドの行に入る()
        {
            // Loading an empty log resets the static tally, so only the Syuyaku calls below are
            // counted.
            Kaku("LogList.csv");
            CommonMethod.LoadDataCsv();
            CommonMethod.Syuyaku("2.6", "CW");     // 3 に丸めて 3-4 の行
            CommonMethod.Syuyaku("2.5", "SSB");    // 偶数への丸めで 2、1-2 の行
            CommonMethod.Syuyaku("9.0", "CW");     // どの行にも入らない
            CommonMethod.Syuyaku("7.1", "cw");     // モード名は大文字だけ
            Assert.Equal(1, CommonMethod.SyuKei[1, 2]);
            Assert.Equal(1, CommonMethod.SyuKei[0, 3]);
            // Across all 13 rows and the five mode columns, only the first two calls were counted.
            Assert.Equal(2, Enumerable.Range(0, 13).Sum(i => Enumerable.Range(2, 5).Sum(j => CommonMethod.SyuKei[i, j])));
        }
    }
}
