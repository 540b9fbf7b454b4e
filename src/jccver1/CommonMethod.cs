/*
 * Loads the reference tables from Shift-JIS CSV files into shared static lists: prefectures,
 * listed JCC/JCG/Toku codes and the QSL mark table. It then tallies a contact log against those
 * tables, either LogList.csv (LoadDataCsv then matome) or records read through the TurboHamlog DLL
 * (LoadDataTH then Htcall). For each log entry, the code is looked up in JCCdata and the QSL mark
 * is mapped through Qslset to CFM or WKD. The result is added to a per band and mode CountClass on
 * that code, and for CFM also to the SyuKei band table. After the log, the code list is sorted,
 * fully confirmed prefectures are flagged, and per-category totals are written to the static
 * counters. Bunrui must run before the tally, because it fills the band ranges that Syuyaku
 * matches against.
 */
namespace jccver1
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using TurboHamlog;

    public static class CommonMethod
    {
        // 各種データ
        public static List<DataClassC> JCCdata = new List<DataClassC>();       // 全データ
        /// <summary>
        /// Holds the marks read by QslmakeC or QslmakeH, depending on which loader ran last.
        /// </summary>
        public static List<DataClass2> Qslset = new List<DataClass2>();         // QSL判定データ
        /// <summary>
        /// Prefecture rows; the tally looks them up by parentCode to set Flg and KenCount.
        /// </summary>
        public static List<DataGroupClass> KenCodeList = new List<DataGroupClass>(); // 地域群データ
        public static List<GunName> Gunset = new List<GunName>();               // 郡名称データ

        // 各バンド集計
        public static int[,] SyuKei = new int[13, 7];

        // HamlogDLLの利用可否を管理するフラグ
        public static bool hamlogdll_ok = false;


        // 集計結果
        public static int Soukensu;
        /// <summary>
        /// Counts log entries whose code is empty after letter removal; those entries are still
        /// included in Soukensu.
        /// </summary>
        public static int Jcckensu;
        /// <summary>
        /// Counts entries on listed codes whose mark maps to CFM; a second credit through the
        /// four-digit rule is not added here.
        /// </summary>
        public static int CFMkensu;
        /// <summary>
        /// Counts entries on listed codes whose mark maps to WKD.
        /// </summary>
        public static int WKDkensu;
        /// <summary>
        /// JCCCount, JCGCount and TOKUCount count confirmed codes per category; the matching kazu
        /// fields count all listed codes of that category.
        /// </summary>
        public static int JCCCount;
        public static int JCCkazu;
        public static int JCGCount;
        public static int JCGkazu;
        public static int TOKUCount;
        public static int TOKUkazu;
        /// <summary>
        /// 新形式対応
        /// </summary>
        public static void LoadDataCsv()
        {
            // Without the QSL table, nothing is loaded and the static lists keep whatever an
            // earlier load left in them.
            if(File.Exists("QSLsetC.csv") == false)
            {
                MessageBox.Show("QSLsetC.csvが見つかりません", "ファイルがありません", MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            // Each loader call replaces the lists with new objects, so counts, flags and KenCount
            // start from the CSV values rather than accumulating across runs. matome opens
            // LogList.csv without checking for it; LogListchek reports whether that file exists.
            KenCodeList = Kencodemake();
            JCCdata = Jccmake();
            Qslset = QslmakeC();
            Bunrui();
            matome(JCCdata, Qslset, KenCodeList);
            return;
        }

        /// <summary>
        /// 旧形式対応
        /// </summary>
        public static void LoadDataTH()
        {
            // Same early return as LoadDataCsv, but for the table that Htcall uses.
            if(File.Exists("QSLsetH.csv") == false)
            {
                MessageBox.Show("QSLsetH.csvが見つかりません", "ファイルがありません", MessageBoxButtons.OK, MessageBoxIcon.None);
                return;
            }

            // Only SUCCESS from Init sets hamlogdll_ok. Any other value, or a missing
            // DLL, leaves hamlogdll_ok unchanged, and Htcall then says the DLL is not usable.
            try
            {
                if (TurboHamlog.HamlogDLL.Init() == TurboHamlog.HamlogDLL.SUCCESS)
                {
                    hamlogdll_ok = true;
                }
            }
            catch (DllNotFoundException)
            {
            }

            // Same load order as LoadDataCsv; Bunrui clears SyuKei before Htcall adds to it.
            KenCodeList = Kencodemake();
            JCCdata = Jccmake();
            Qslset = QslmakeH();
            Bunrui();



            // Htcall reports a missing DLL or log path itself, so this load finishes without a
            // tally in those cases.
            Htcall(JCCdata, Qslset, KenCodeList);

        }

        // チェック処理
        public static bool LogListchek()
        {
            return File.Exists("LogList.csv");
        } 

        // 都道府県コードリストの作成
        public static List<DataGroupClass> Kencodemake()
        {
            // Each line needs five comma-separated fields: code, name, flag, x, y. A non-numeric
            // field, such as a header line, makes Int32.Parse throw FormatException, and a short
            // line throws IndexOutOfRangeException.
            List<DataGroupClass> data = new List<DataGroupClass>();
            using (StreamReader reader = new StreamReader("todoufuken.csv", Encoding.GetEncoding("shift_jis")))
            {
                string line = string.Empty;

                while ((line = reader.ReadLine()) != null)
                {
                    // 都道府県一覧の取得
                    string[] values = line.Split(',');

                    // KenCount starts at 0 on each new object; the tally only ever adds to it.
                    data.Add(new DataGroupClass
                    {
                        parentCode = Int32.Parse(values[0]),
                        Name = values[1],
                        Flg = Int32.Parse(values[2]),
                        xjiku = Int32.Parse(values[3]),
                        yjiku = Int32.Parse(values[4])
                    });
                }

                return data;
            }
        }

        // JCC/JCG/特別記念局一覧の作成
        public static List<DataClassC> Jccmake()
        {
            // Each line needs nine fields: prefecture code, code, name, and three x/y coordinate
            // pairs, all parsed as integers except code and name.
            List<DataClassC> data = new List<DataClassC>();
            using (StreamReader reader = new StreamReader("JCC_JCG_TOKU.csv", Encoding.GetEncoding("shift_jis")))
            {
                string line = string.Empty;

                // 個別データの製作
                while ((line = reader.ReadLine()) != null)
                {
                    // JCC/JCG/特別記念局一覧の取得
                    string[] values = line.Split(',');

                    // Category comes from the digit count of the code field, so it matches what
                    // the tally compares against the log code.
                    data.Add(new DataClassC
                    {
                        Category = GetCategory(values[1]),
                        kenCode = Int32.Parse(values[0]),
                        code = values[1],
                        name = values[2],
                        xajiku = Int32.Parse(values[3]),
                        yajiku = Int32.Parse(values[4]),
                        xbjiku = Int32.Parse(values[5]),
                        ybjiku = Int32.Parse(values[6]),
                        xcjiku = Int32.Parse(values[7]),
                        ycjiku = Int32.Parse(values[8])
                    });
                }

                return data;
            }
        }

        /// <summary>
        /// コードの形態（JCC/JCG/Toku)判定。
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static DataClassC.CategoryEnum GetCategory(string code)
        {
            // Only the count of digits decides the category: "0101" gives JCC, a five-digit string
            // gives JCG, six digits give Toku. Anything else, including letters, spaces or an
            // empty field, gives Unknown, and Unknown codes are left out of every category total.
            if (Regex.IsMatch(code, @"^[0-9]{4}$"))
                return DataClassC.CategoryEnum.JCC;

            if (Regex.IsMatch(code, @"^[0-9]{5}$"))
                return DataClassC.CategoryEnum.JCG;

            if (Regex.IsMatch(code, @"^[0-9]{6}$"))
                return DataClassC.CategoryEnum.Toku;

            return DataClassC.CategoryEnum.Unknown;
        }

        // QSL設定の取得
        public static List<DataClass2> QslmakeC()
        {
            // Each line holds a mark as written in the log's QSL field and its judgement. The
            // tally acts only on the judgements "CFM" and "WKD"; any other text counts for
            // nothing.
            List<DataClass2> data = new List<DataClass2>();
            using (StreamReader reader = new StreamReader("QSLsetC.csv", Encoding.GetEncoding("shift_jis")))
            {
                string line = string.Empty;

                while ((line = reader.ReadLine()) != null)
                {
                    // QSL記号と判定の取得
                    string[] values = line.Split(',');

                    // Both fields are kept as raw strings, so lookups in the tally need an exact,
                    // case-sensitive match on the mark.
                    data.Add(new DataClass2
                    {
                        Kigo = values[0],
                        Flg = values[1]
                    });
                }

                return data;
            }
        }

        // QSL設定の取得
        public static List<DataClass2> QslmakeH()
        {
            // Same layout and rules as QslmakeC, read from the table used for DLL-sourced logs.
            List<DataClass2> data = new List<DataClass2>();
            using (StreamReader reader = new StreamReader("QSLsetH.csv", Encoding.GetEncoding("shift_jis")))
            {
                string line = string.Empty;

                while ((line = reader.ReadLine()) != null)
                {
                    // QSL記号と判定の取得
                    string[] values = line.Split(',');

                    data.Add(new DataClass2
                    {
                        Kigo = values[0],
                        Flg = values[1]
                    });
                }

                return data;
            }
        }


        /// <summary>
        /// LogList.csvの集計
        /// </summary>
        /// <param name="JCCdata"></param>
        /// <param name="Qslset"></param>
        /// <param name="groups"></param>
        public static void matome(List<DataClassC> JCCdata, List<DataClass2> Qslset, List<DataGroupClass> groups)
        {

            // Every line is split on commas and must have at least ten fields, because index 9 is
            // read; a shorter line throws IndexOutOfRangeException and ends the tally.
            using (StreamReader reader = new StreamReader("LogList.csv", Encoding.GetEncoding("shift_jis")))
            {
                string line = string.Empty;
                // Only the file-level counters are reset here. Per-code Counts are not cleared, so
                // running matome twice on the same JCCdata doubles them.
                Soukensu = 0;
                Jcckensu = 0;
                CFMkensu = 0;
                WKDkensu = 0;
                // Limits the unknown-mark warning to one message box per tally, however many
                // entries carry unknown marks.
                int msgflg = 0;

                // アルファベット配列
                string[] alphabets = { "A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z"};

                while ((line = reader.ReadLine()) != null)
                {
                    // データの切り出しとプロパティに割り当て
                    string[] values = line.Split(',');
                    // ５周波数，６モード，７相手のJCC/JCG，９QSL

                    string hStr = values[5];
                    string hMode = values[6];
                    string hJcode = values[7];
                    string hQsl = values[9];

                    // ================================
                    // 周波数を数値に変換
                    double h = 0;
                    // If parsing fails, h stays 0, which is then classified by AnalyzeFrequency.
                    double.TryParse(hStr, out h);



                    // JCCコードの切り出し
                    // 6桁で数字以外を含む場合は英字を除去
                    if (hJcode.Length == 6 && !Regex.IsMatch(hJcode, @"^[0-9]{6}$"))
                    {
                        // Only uppercase A–Z are removed, for example "10001A" becomes "10001",
                        // which is then looked up as a five-digit code. Lowercase letters and
                        // other characters stay, so such a code keeps its length.
                        foreach (string s in alphabets)
                        {
                            hJcode = hJcode.Replace(s, "");
                        }
                    }



                    // Frequencyの集計振り分け
                    AppDefine.FrequencyEnum EFrequency = AppDefine.AnalyzeFrequency(h);
                    // RadioWaveの集計振り分け
                    AppDefine.RadioWaveTypeEnum ERadioWave = AppDefine.ConvertRadioWaveType(hMode);

                    // コードが空の件数
                    if (hJcode == "")
                    {
                        // Other code does not skip an empty code; the entry still goes through the
                        // lookup and is counted in Soukensu.
                        Jcckensu++;
                    }



                    // 登録済　JCC/JCG/特別記念局のコードリストを参照…ヒット処理
                    var tempdata = JCCdata.Find(x => x.code == hJcode);
                    // Only codes present in the code list are tallied; an unlisted code affects
                    // nothing but the file-level counters.
                    if (tempdata != null)
                    {
                        // 無ければ、Countsに履歴作る
                        if (tempdata.Counts.Exists(t => t.EFrequency == EFrequency && t.ERadioWaveType == ERadioWave) == false)
                        {
                            // Keeps exactly one CountClass per band and mode pair on each code, so
                            // the Find below always returns that single entry.
                            tempdata.Counts.Add(new CountClass(EFrequency, ERadioWave));
                        }


                        // The entry exists even when the mark is unknown or "---", so a worked
                        // band and mode appears with zero counts.
                        var countdata = tempdata.Counts.Find(t => t.EFrequency == EFrequency && t.ERadioWaveType == ERadioWave);

                        // QSL記号の参照
                        var flgdata = Qslset.Find(x => x.Kigo == hQsl);
                        // The first row whose mark equals the log's QSL text decides; later
                        // duplicate marks in the table are never used.
                        if (flgdata != null)
                        {
                            // QSLの記号の確認とフラグ立て
                            switch (flgdata.Flg)
                            {
                                // This judgement counts nothing, although the band and mode entry
                                // was already created above.
                                case "---":
                                    break;
                                case "CFM":
                                    // A confirmation is credited three times: to the code's band
                                    // and mode entry, to the SyuKei band table using the raw
                                    // frequency text, and to CFMkensu.
                                    countdata.CFMCount += 1;

                                    // 周波数ごとの集計
                                    Syuyaku(hStr, hMode);

                                    CFMkensu++;
                                    break;
                                case "WKD":
                                    // WKD entries are not added to the SyuKei band table.
                                    countdata.WKDCount += 1;
                                    WKDkensu++;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            // QSLの記号が存在しない場合の処理
                            if (msgflg == 0)
                            {
                                // The message tells the user to delete the table and restart so
                                // the mark can be set again; the entry itself gets no CFM or WKD
                                // credit.
                                MessageBox.Show(@"TurboHAMLOGデータのQSL欄に未登録の記号パターンが見つかりました" + Environment.NewLine +
                                  "再設定が必要です" + Environment.NewLine +
                                  "QSLsetC.csvを削除後に再起動するとQSL設定画面が開きます", "未登録のQSL記号について");
                                msgflg = 1;
                            }
                        }
                    }

                    // GCCの処理
                    if (SetteiForm.GCflg == "gc")
                    {
                        // 6桁の場合は、先頭4桁のJCCにも加算する
                        if (hJcode.Length == 6)
                        {
                            // After letter removal, a length-6 code has no uppercase letters left.
                            // For example, "100101" also credits code "1001", and "10010A" became
                            // "10010" so it skips this branch.
                            string charJCC = hJcode.Substring(0, 4);

                            // This second credit goes only to the per-code counts. CFMkensu,
                            // WKDkensu and SyuKei are not incremented again, and an unknown mark
                            // is skipped without a warning.
                            var tempdata2 = JCCdata.Find(x => x.code == charJCC);
                            if (tempdata2 != null)
                            {
                                // 無ければ、Countsに履歴作る
                                if (tempdata2.Counts.Exists(t => t.EFrequency == EFrequency && t.ERadioWaveType == ERadioWave) == false)
                                {
                                    tempdata2.Counts.Add(new CountClass(EFrequency, ERadioWave));
                                }


                                var countdata2 = tempdata2.Counts.Find(t => t.EFrequency == EFrequency && t.ERadioWaveType == ERadioWave);

                                // QSL記号の参照
                                var flgdata2 = Qslset.Find(x => x.Kigo == hQsl);
                                if (flgdata2 != null)
                                {
                                    // QSLの記号の確認とフラグ立て
                                    switch (flgdata2.Flg)
                                    {
                                        case "---":
                                            break;
                                        case "CFM":
                                            countdata2.CFMCount += 1;
                                            break;
                                        case "WKD":
                                            countdata2.WKDCount += 1;
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }

                    // 総数として加算
                    Soukensu++;
                }
            }

            // データ加工終了 … 条件に従ってソート
            JCCdata.Sort((a, b) =>
            {
                // Orders codes by CFMCount descending, then WKDCount descending, then code
                // ascending. For example, two codes with CFM 3 are ordered WKD 1 before WKD 0.
                // Both counts are re-summed from Counts on every comparison.
                var scmp = b.CFMCount.CompareTo(a.CFMCount);
                if (scmp != 0)
                {
                    return scmp;
                }
                scmp = b.WKDCount.CompareTo(a.WKDCount);
                if (scmp != 0)
                {
                    return scmp;
                }
                return a.code.CompareTo(b.code);
            });


            // 都道府県ごとの達成チェック
            for (var i = 1; i <= 47; i++)
            {
                // A prefecture is flagged when no listed code in it has CFMCount 0, which includes
                // a prefecture with no listed codes at all. A prefecture row must exist for each
                // value from 1 to 47, or the Find returns null and throws. Flg is only ever set to
                // 1 here, never cleared.
                if (JCCdata.Find(x => (x.kenCode == i) && (x.CFMCount == 0)) == null)
                {
                    // 全て確認済みの県にフラグを立てる
                    groups.Find(x => x.parentCode == i).Flg = 1;
                }
            }

            // 種別ごとの集計
            JCCCount = 0;
            // These totals are recomputed from JCCdata on every tally, unlike KenCount, which only
            // accumulates.
            JCCkazu = 0;
            JCGCount = 0;
            JCGkazu = 0;
            TOKUCount = 0;
            TOKUkazu = 0;

            // Totals per category: kazu is the number of listed codes and Count is how many have
            // at least one confirmation. KenCount adds every confirmed code, of all three
            // categories, to its prefecture. Every kenCode in the code list must exist in the
            // prefecture list.
            foreach (var v in JCCdata.FindAll(x => x.Category == DataClassC.CategoryEnum.JCC))
            {
                JCCkazu++;
                if (v.CFMCount >= 1)
                {
                    JCCCount += 1;
                    groups.Find(x => x.parentCode == v.kenCode).KenCount += 1;
                }
            }

            // Same counting as the JCC loop, for five-digit codes.
            foreach (var v in JCCdata.FindAll(x => x.Category == DataClassC.CategoryEnum.JCG))
            {
                JCGkazu++;
                if (v.CFMCount >= 1)
                {
                    JCGCount += 1;
                    groups.Find(x => x.parentCode == v.kenCode).KenCount += 1;
                }
            }

            // Same counting for six-digit codes; Unknown codes fall into none of the three loops.
            foreach (var v in JCCdata.FindAll(x => x.Category == DataClassC.CategoryEnum.Toku))
            {
                TOKUkazu++;
                if (v.CFMCount >= 1)
                {
                    TOKUCount += 1;
                    groups.Find(x => x.parentCode == v.kenCode).KenCount += 1;
                }
            }
        }
        // 各バンド集計
        private static void Bunrui()
        {

            // Fills the 13 rows of SyuKei. Column 0 is the inclusive lower bound, column 1 the
            // inclusive upper bound, and columns 2 to 6 are the CW, SSB, FT8, FM and AM counts
            // that Syuyaku adds to. The ranges do not overlap, so a value falls in at most one
            // row.
            int[] A = { 1, 3, 7, 10, 14, 18, 21, 24, 28, 50, 144, 430, 1200 };
            int[] B = { 2, 4, 8, 12, 15, 19, 22, 25, 30, 54, 146, 440, 1300 };


            // The loop length follows A, so A and B must both keep 13 entries to match the first
            // dimension of SyuKei.
            for (int i = 0; i < A.Length; i++)
            {
                SyuKei[i, 0] = A[i];
                SyuKei[i, 1] = B[i];
                // Clears all five mode counters, so each load starts the band table from zero.
                SyuKei[i, 2] = 0;
                SyuKei[i, 3] = 0;
                SyuKei[i, 4] = 0;
                SyuKei[i, 5] = 0;
                SyuKei[i, 6] = 0;
            }

        }


        // 解析部分
        // バンド・モードごとの集計
        public static void Syuyaku(string syuhasu, string keisiki)
        {

            double temp = 0;
            // If parsing fails, temp stays 0, which is below every lower bound, so nothing is
            // counted.
            double.TryParse(syuhasu, out temp);

            // Convert.ToInt32 rounds to the nearest integer, with halves going to the even value.
            // For example, "7.025" gives 7 and falls in row 2 (7 to 8), "3.5" gives 4 and falls in
            // row 1 (3 to 4), and "5.3" gives 5, which lies in no row, so nothing is added.
            int ttValue = Convert.ToInt32(temp);
            // Checks all 13 rows instead of stopping at the first match; with non-overlapping
            // ranges, at most one row is still updated.
            for (int ittw = 0; ittw < 13; ittw++)
            {
                int start = SyuKei[ittw, 0];

                int end = SyuKei[ittw, 1];

                if ((start <= ttValue) && (ttValue <= end))
                {

                    // Modes are compared as exact strings. A mode outside these five, or in a
                    // different case, adds to no column, although the caller has already counted
                    // the CFM.
                    if (keisiki == "CW")
                    {
                        SyuKei[ittw, 2] += 1;
                    }

                    if (keisiki == "SSB")
                    {
                        SyuKei[ittw, 3] += 1;
                    }

                    if (keisiki == "FT8")
                    {
                        SyuKei[ittw, 4] += 1;
                    }

                    if (keisiki == "FM")
                    {
                        SyuKei[ittw, 5] += 1;
                    }

                    if (keisiki == "AM")
                    {
                        SyuKei[ittw, 6] += 1;
                    }

                }

            }
        }


        /// <summary>
        /// Performs the same tally as matome, but reads the records from the HAMLOG database
        /// through the DLL and uses the QSLsetH table. Here, space is also removed from
        /// six-character codes, so "1001 A" becomes "1001".
        /// </summary>
        public static void Htcall(List<DataClassC> JCCdata, List<DataClass2> Qslset, List<DataGroupClass> KenCodeList)
        {
            //データ詳査部分

            string[] alphabets = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z", " " };



            // LogからJCCコードを取り出し、一覧と比較してワークド、コンファームをそれぞれカウントする。

            Soukensu = 0;
            // Counters are reset before any check, so if the DLL or the data path is unavailable,
            // the file-level totals read 0.
            Jcckensu = 0;
            CFMkensu = 0;
            WKDkensu = 0;

            // Shows the unknown-mark warning at most once per call, as in matome.
            int msgflg = 0;



            // DLLが正しく組み込まれているかの確認…
            if (hamlogdll_ok)
            {
                // The database path comes from ChizForm; an empty path skips the tally with a
                // message.
                if (ChizForm.datafile_path != "")
                {
                    // HDBを開く
                    if (TurboHamlog.HamlogDLL.HamlogOpen(0, ChizForm.datafile_path, 0) == TurboHamlog.HamlogDLL.SUCCESS)
                    {
                        // HamlogClose follows this try/catch, so the database is closed after
                        // normal completion or after a HamlogDLLException. If that exception stops
                        // the loop part way, the sort, prefecture flags and category totals are
                        // skipped, but the counts already added stay on the codes.
                        try
                        {
                            // 件数の取得
                            int cnt = TurboHamlog.HamlogDLL.dbf_rcount(0, true); //true=現在のデータだけ
                            // Records are numbered from 1, so the loop runs from 1 through cnt
                            // inclusive.
                            for (int i = 1; i <= cnt; i++)
                            {

                                var jj = TurboHamlog.HamlogDLL.Read(0, i, 0);

                                // The fields the DLL returns are used the way matome uses CSV
                                // columns 5, 6, 7 and 9.
                                string hStr = jj.Freq;
                                string hMode = jj.Mode;
                                var hJcode = jj.Code;
                                string hQsl = jj.QSL;

                                // ================================
                                // 周波数を数値に変換
                                double h = 0;
                                // A frequency that cannot be parsed leaves h at 0, as in matome.
                                double.TryParse(hStr, out h);


                                // JCCコードの切り出し
                                // 6桁で数字以外を含む場合は英字と空白を除去
                                if (hJcode.Length == 6 && !Regex.IsMatch(hJcode, @"^[0-9]{6}$"))
                                {
                                    // Spaces are removed as well as letters, so a code padded with
                                    // blanks inside a six-character field is reduced to its
                                    // digits.
                                    foreach (string s in alphabets)
                                    {
                                        hJcode = hJcode.Replace(s, "");
                                    }
                                }




                                // コードが空の件数
                                if (hJcode == "")
                                {
                                    // Empty codes are counted but still go through the lookup and
                                    // into Soukensu.
                                    Jcckensu++;
                                }

                                // Frequencyの集計振り分け
                                AppDefine.FrequencyEnum EFrequency = AppDefine.AnalyzeFrequency(h);
                                // RadioWaveの集計振り分け
                                AppDefine.RadioWaveTypeEnum ERadioWave = AppDefine.ConvertRadioWaveType(hMode);





                                // 登録済　JCC/JCG/特別記念局のコードリストを参照…ヒット処理
                                var tempdata = JCCdata.Find(x => x.code == hJcode);
                                if (tempdata != null)
                                {
                                    // 無ければ、Countsに履歴作る
                                    if (tempdata.Counts.Exists(t => t.EFrequency == EFrequency && t.ERadioWaveType == ERadioWave) == false)
                                    {
                                        // Creates the band and mode entry on first use, so each
                                        // pair has one CountClass per code.
                                        tempdata.Counts.Add(new CountClass(EFrequency, ERadioWave));
                                    }


                                    var countdata = tempdata.Counts.Find(t => t.EFrequency == EFrequency && t.ERadioWaveType == ERadioWave);


                                    // QSL記号の参照
                                    var flgdata = Qslset.Find(x => x.Kigo == hQsl);
                                    // An unknown mark gives no credit and triggers the single
                                    // warning below.
                                    if (flgdata != null)
                                    {
                                        // QSLの記号の確認とフラグ立て
                                        switch (flgdata.Flg)
                                        {
                                            case "---":
                                                break;
                                            case "CFM":
                                                // Credits the code, the SyuKei band table and
                                                // CFMkensu, as in matome.
                                                countdata.CFMCount += 1;

                                                // 周波数ごとの集計
                                                Syuyaku(hStr, hMode);
                                                CFMkensu++;
                                                break;
                                            case "WKD":
                                                countdata.WKDCount += 1;
                                                WKDkensu++;
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // QSLの記号が存在しない場合の処理
                                        if (msgflg == 0)
                                        {
                                            // The message names QSLsetH.csv, the table this tally
                                            // uses.
                                            MessageBox.Show(@"TurboHAMLOGデータのQSL欄に未登録の記号パターンが見つかりました" + Environment.NewLine +
                                              "再設定が必要です" + Environment.NewLine +
                                              "QSLsetH.csvを削除後に再起動するとQSL設定画面が開きます", "未登録のQSL記号について");
                                            msgflg = 1;
                                        }
                                    }
                                }


                                // GCC(ゴルゴ）の処理
                                if (SetteiForm.GCflg == "gc")
                                {
                                    // 6桁の場合は、先頭4桁のJCCにも加算する
                                    if (hJcode.Length == 6)
                                    {
                                        // The four-digit credit applies only to a code that is
                                        // still six characters long after letter and space
                                        // removal.
                                        string charJCC = hJcode.Substring(0, 4);

                                        var tempdata2 = JCCdata.Find(x => x.code == charJCC);
                                        if (tempdata2 != null)
                                        {
                                            // 無ければ、Countsに履歴作る
                                            if (tempdata2.Counts.Exists(t => t.EFrequency == EFrequency && t.ERadioWaveType == ERadioWave) == false)
                                            {
                                                tempdata2.Counts.Add(new CountClass(EFrequency, ERadioWave));
                                            }


                                            var countdata2 = tempdata2.Counts.Find(t => t.EFrequency == EFrequency && t.ERadioWaveType == ERadioWave);

                                            // QSL記号の参照
                                            var flgdata2 = Qslset.Find(x => x.Kigo == hQsl);
                                            // The second credit changes only the per-code counts,
                                            // so file-level totals count each record once.
                                            if (flgdata2 != null)
                                            {
                                                // QSLの記号の確認とフラグ立て
                                                switch (flgdata2.Flg)
                                                {
                                                    case "---":
                                                        break;
                                                    case "CFM":
                                                        countdata2.CFMCount += 1;
                                                        break;
                                                    case "WKD":
                                                        countdata2.WKDCount += 1;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // 総数として加算
                                Soukensu++;

                            }
                            // データ加工終了 … 条件に従ってソート
                            JCCdata.Sort((a, b) =>
                            {
                                // Same ordering as in matome: CFM descending, WKD descending, then
                                // code ascending.
                                var scmp = b.CFMCount.CompareTo(a.CFMCount);
                                if (scmp != 0)
                                {
                                    return scmp;
                                }
                                scmp = b.WKDCount.CompareTo(a.WKDCount);
                                if (scmp != 0)
                                {
                                    return scmp;
                                }

                                return a.code.CompareTo(b.code);
                            });


                            // 都道府県ごとの達成チェック
                            for (var i = 1; i <= 47; i++)
                            {
                                // Same prefecture rule as in matome, applied to KenCodeList; every
                                // prefecture code from 1 to 47 must exist in it.
                                if (JCCdata.Find(x => (x.kenCode == i) && (x.CFMCount == 0)) == null)
                                {
                                    // 全て確認済みの県にフラグを立てる
                                    KenCodeList.Find(x => x.parentCode == i).Flg = 1;
                                }
                            }


                            // 種別ごとの集計
                            JCCCount = 0;
                            // The category totals and per-prefecture KenCount are built exactly as
                            // in matome.
                            JCCkazu = 0;
                            JCGCount = 0;
                            JCGkazu = 0;
                            TOKUCount = 0;
                            TOKUkazu = 0;

                            foreach (var v in JCCdata.FindAll(x => x.Category == DataClassC.CategoryEnum.JCC))
                            {
                                JCCkazu++;
                                if (v.CFMCount >= 1)
                                {
                                    JCCCount += 1;
                                    KenCodeList.Find(x => x.parentCode == v.kenCode).KenCount += 1;
                                }
                            }

                            foreach (var v in JCCdata.FindAll(x => x.Category == DataClassC.CategoryEnum.JCG))
                            {
                                JCGkazu++;
                                if (v.CFMCount >= 1)
                                {
                                    JCGCount += 1;
                                    KenCodeList.Find(x => x.parentCode == v.kenCode).KenCount += 1;
                                }
                            }

                            foreach (var v in JCCdata.FindAll(x => x.Category == DataClassC.CategoryEnum.Toku))
                            {
                                TOKUkazu++;
                                if (v.CFMCount >= 1)
                                {
                                    TOKUCount += 1;
                                    KenCodeList.Find(x => x.parentCode == v.kenCode).KenCount += 1;
                                }
                            }

                        }
                        catch (TurboHamlog.HamlogDLLException e)
                        {
                            // 例外処理
                            MessageBox.Show("失敗(" + e.Message + ")");

                        }

                        // HDBのOpenに対するClose処理。
                        TurboHamlog.HamlogDLL.HamlogClose(0, 0);
                    }
                    else
                    {
                        // HDB Open失敗
                        MessageBox.Show("失敗(HDBが開けない)");
                    }
                }
                else
                {
                    // Shown when no HAMLOG data path is set, so no record is read.
                    MessageBox.Show("データがセットされていません");

                }
            }
            else
            {
                // Shown when Init did not return SUCCESS or the DLL was not found during
                // LoadDataTH.
                MessageBox.Show("THW2VBNET.dllが利用できません。");
            }
        }

    }
}
