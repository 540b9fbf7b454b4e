/*
 * Shows the tally that CommonMethod builds from either LogList.csv or a TurboHAMLOG data file:
 * totals, code categories, prefectures, band-by-mode counts and per-code CFM/WKD. Syukei is the
 * one path that loads data and refills every view. It runs at startup when LogList.csv exists,
 * after a HAMLOG file is chosen, and after settings are saved. lastHamlog remembers the last
 * source, so the settings button edits and reapplies the matching QSL file. The band and mode
 * boxes only re-filter the code list from counts already held in CommonMethod.JCCdata.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace jccver1
{
    /// <summary>
    /// メイン画面。CommonMethod の集計結果（総数、種別、都道府県、コード別、バンド×モード）を表示する。
    /// </summary>
    public class ChizForm : Form
    {
        // TurboHAMLOGデータファイルのパス（Htcall が開く）
        public static string datafile_path = "";

        // 最後の集計（null:まだ、false:LogList.csv、true:HAMLOGデータ）
        private bool? lastHamlog = null;

        /// <summary>
        /// The first label holds total, CFM, WKD and no-code record counts; the second holds
        /// confirmed/total pairs per category. Syukei fills both.
        /// </summary>
        private Label lblSoukei = new Label { Location = new Point(200, 8), Size = new Size(780, 18) };
        private Label lblSyubetu = new Label { Location = new Point(200, 28), Size = new Size(780, 18) };
        /// <summary>
        /// Index 0 of each box is a plain string meaning all, and enum values follow it, so
        /// CodeHyouji tells them apart by type rather than by index.
        /// </summary>
        private ComboBox cmbBand = new ComboBox { Location = new Point(10, 56), Width = 130, DropDownStyle = ComboBoxStyle.DropDownList };
        private ComboBox cmbMode = new ComboBox { Location = new Point(150, 56), Width = 130, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// Arguments alternate header and width; lvBand's five mode columns match SyuKei columns 2
        /// to 6.
        /// </summary>
        private ListView lvCode = NewListView(10, 85, 420, 545, "コード", 80, "名称", 170, "CFM", 70, "WKD", 70);
        private ListView lvKen = NewListView(440, 56, 240, 574, "都道府県", 100, "CFM済", 60, "全確認", 60);
        private ListView lvBand = NewListView(690, 56, 300, 300, "MHz", 70, "CW", 45, "SSB", 45, "FT8", 45, "FM", 45, "AM", 45);

        public ChizForm()
        {
            Text = "JCC/JCG 集計";
            ClientSize = new Size(1000, 640);

            var btnHamlog = new Button { Text = "HAMLOG", Location = new Point(10, 12), Width = 85 };
            var btnSettei = new Button { Text = "設定", Location = new Point(100, 12), Width = 85 };
            btnHamlog.Click += btnHamlog_Click;
            btnSettei.Click += btnSettei_Click;

            // 先頭は「全て」、以降はバンド・モードの一覧
            cmbBand.Items.Add("全バンド");
            // Every declared member becomes a choice, in declaration order and including Unknown.
            foreach (AppDefine.FrequencyEnum f in Enum.GetValues(typeof(AppDefine.FrequencyEnum)))
            {
                cmbBand.Items.Add(f);
            }
            cmbMode.Items.Add("全モード");
            foreach (AppDefine.RadioWaveTypeEnum m in Enum.GetValues(typeof(AppDefine.RadioWaveTypeEnum)))
            {
                cmbMode.Items.Add(m);
            }
            // Index 0 is set before the handlers are attached, so building the form does not run
            // CodeHyouji before any tally exists.
            cmbBand.SelectedIndex = 0;
            cmbMode.SelectedIndex = 0;
            cmbBand.SelectedIndexChanged += (s, e) => CodeHyouji();
            cmbMode.SelectedIndexChanged += (s, e) => CodeHyouji();

            Controls.AddRange(new Control[] { btnHamlog, btnSettei, lblSoukei, lblSyubetu, cmbBand, cmbMode, lvCode, lvKen, lvBand });
            Shown += ChizForm_Shown;
        }

        /// <summary>
        /// Columns must come as (string header, int width) pairs; a wrong type in either slot
        /// throws at the cast.
        /// </summary>
        private static ListView NewListView(int x, int y, int w, int h, params object[] columns)
        {
            var lv = new ListView { Location = new Point(x, y), Size = new Size(w, h), View = View.Details, FullRowSelect = true };
            for (int i = 0; i < columns.Length; i += 2)
            {
                lv.Columns.Add((string)columns[i], (int)columns[i + 1]);
            }
            return lv;
        }

        // 起動時、LogList.csvがあれば集計する
        private void ChizForm_Shown(object sender, EventArgs e)
        {
            // Running on Shown means a settings dialog opened by Syukei is owned by an already
            // visible window. Without LogList.csv the views stay empty until HAMLOG is pressed.
            if (CommonMethod.LogListchek())
            {
                Syukei(false);
            }
        }

        // TurboHAMLOGデータファイルを選んで集計（CommonMethod はカレントフォルダを読むので、フォルダは戻す）
        private void btnHamlog_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog { Title = "TurboHAMLOGのデータファイルを選択", RestoreDirectory = true })
            {
                // The HAMLOG load reads this static path, and cancelling stores an empty string.
                // RestoreDirectory puts the current folder back, because CommonMethod reads its
                // files from there.
                datafile_path = dlg.ShowDialog(this) == DialogResult.OK ? dlg.FileName : "";
            }
            Syukei(true);
        }

        // QSL設定。保存したら最後の集計をやり直す
        private void btnSettei_Click(object sender, EventArgs e)
        {
            // lastHamlog == true is false for both null and false, so before any tally the CSV
            // settings file is edited.
            using (var f = new SetteiForm(lastHamlog == true))
            {
                // The tally is redone only after OK, and only if a tally has already run, reusing
                // that tally's source.
                if (f.ShowDialog(this) == DialogResult.OK && lastHamlog.HasValue)
                {
                    Syukei(lastHamlog.Value);
                }
            }
        }

        // 集計と表示。QSL設定ファイルが無ければ先に設定画面を開く
        private void Syukei(bool hamlog)
        {
            // This is set before loading, so the settings button follows this source even if the
            // load throws.
            lastHamlog = hamlog;
            // The dialog's result is ignored, so cancelling it still goes on to load.
            if (File.Exists(hamlog ? "QSLsetH.csv" : "QSLsetC.csv") == false)
            {
                using (var f = new SetteiForm(hamlog))
                {
                    f.ShowDialog(this);
                }
            }

            if (hamlog)
            {
                CommonMethod.LoadDataTH();
            }
            else
            {
                CommonMethod.LoadDataCsv();
            }

            lblSoukei.Text = string.Format("総件数 {0}　CFM {1}　WKD {2}　コード無し {3}",
                CommonMethod.Soukensu, CommonMethod.CFMkensu, CommonMethod.WKDkensu, CommonMethod.Jcckensu);
            lblSyubetu.Text = string.Format("JCC {0}/{1}　JCG {2}/{3}　区 {4}/{5}",
                CommonMethod.JCCCount, CommonMethod.JCCkazu, CommonMethod.JCGCount, CommonMethod.JCGkazu,
                CommonMethod.TOKUCount, CommonMethod.TOKUkazu);

            lvKen.Items.Clear();
            foreach (var k in CommonMethod.KenCodeList)
            {
                // A ○ appears only when Flg is 1.
                lvKen.Items.Add(new ListViewItem(new[] { k.Name, k.KenCount.ToString(), k.Flg == 1 ? "○" : "" }));
            }

            lvBand.Items.Clear();
            // Each SyuKei row holds the lower and upper band bounds in columns 0 and 1 and the
            // per-mode counts after them, so a row holding 3 and 4 is shown as 3-4.
            for (int i = 0; i < CommonMethod.SyuKei.GetLength(0); i++)
            {
                var item = new ListViewItem(CommonMethod.SyuKei[i, 0] + "-" + CommonMethod.SyuKei[i, 1]);
                for (int j = 2; j < CommonMethod.SyuKei.GetLength(1); j++)
                {
                    item.SubItems.Add(CommonMethod.SyuKei[i, j].ToString());
                }
                lvBand.Items.Add(item);
            }

            CodeHyouji();
        }

        // コード別のCFM/WKD（選んだバンド・モードで数える）
        private void CodeHyouji()
        {
            // BeginUpdate and EndUpdate suppress redrawing while every code row is rebuilt.
            lvCode.BeginUpdate();
            lvCode.Items.Clear();
            foreach (var d in CommonMethod.JCCdata)
            {
                int cfm, wkd;
                // Pattern matching fails on the all strings, so the narrowest count is chosen:
                // band and mode, band only, mode only, or the totals. For example, 7MHz with all
                // modes calls GetCFMFrequency(M7), which the tests give as 0 CFM and 1 WKD for
                // code 1001.
                if (cmbBand.SelectedItem is AppDefine.FrequencyEnum f && cmbMode.SelectedItem is AppDefine.RadioWaveTypeEnum m)
                {
                    cfm = d.GetCFMCount(f, m);
                    wkd = d.GetWKDCount(f, m);
                }
                else if (cmbBand.SelectedItem is AppDefine.FrequencyEnum fb)
                {
                    cfm = d.GetCFMFrequency(fb);
                    wkd = d.GetWKDFrequency(fb);
                }
                else if (cmbMode.SelectedItem is AppDefine.RadioWaveTypeEnum mm)
                {
                    cfm = d.GetCFMRadioWave(mm);
                    wkd = d.GetWKDRadioWave(mm);
                }
                else
                {
                    cfm = d.CFMCount;
                    wkd = d.WKDCount;
                }
                lvCode.Items.Add(new ListViewItem(new[] { d.code, d.name, cfm.ToString(), wkd.ToString() }));
            }
            lvCode.EndUpdate();
        }
    }
}
