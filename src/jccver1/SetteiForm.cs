/*
 * Edits the QSL mark table, which maps each mark to CFM, WKD or ---, for the CSV or the HAMLOG
 * source picked by the constructor flag. The table is loaded through CommonMethod when the
 * matching file exists. It is edited in the list through the text box, the combo box and the add
 * and delete buttons, and Hozon writes it back only on Save. Save also sets the static GCflg,
 * which the next tally reads. Cancel leaves both the file and the flag unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace jccver1
{
    /// <summary>
    /// QSL設定画面。QSL記号ごとの判定（CFM/WKD/---）を QSLsetC.csv または QSLsetH.csv に保存し、
    /// GCCの扱いを選ぶ。
    /// </summary>
    public class SetteiForm : Form
    {
        // "gc" のとき、6桁のコードを先頭4桁のJCCにも加算する
        public static string GCflg = "";

        /// <summary>
        /// This is chosen once in the constructor and written relative to the current folder.
        /// </summary>
        private readonly string fileName;
        private ListView lvQsl = new ListView { Location = new Point(10, 10), Size = new Size(300, 260), View = View.Details, FullRowSelect = true, HideSelection = false };
        private TextBox txtKigo = new TextBox { Location = new Point(10, 280), Width = 80 };
        private ComboBox cmbFlg = new ComboBox { Location = new Point(95, 280), Width = 70, DropDownStyle = ComboBoxStyle.DropDownList };
        private CheckBox chkGC = new CheckBox { Text = "GCC（区を市にも加算）", Location = new Point(10, 320), AutoSize = true };

        public SetteiForm(bool hamlog)
        {
            fileName = hamlog ? "QSLsetH.csv" : "QSLsetC.csv";
            Text = "QSL設定（" + fileName + "）";
            ClientSize = new Size(320, 385);
            FormBorderStyle = FormBorderStyle.FixedDialog;

            lvQsl.Columns.Add("QSL記号", 140);
            lvQsl.Columns.Add("判定", 140);
            // Without the file the list starts empty, and saving creates the file.
            if (File.Exists(fileName))
            {
                foreach (var d in hamlog ? CommonMethod.QslmakeH() : CommonMethod.QslmakeC())
                {
                    lvQsl.Items.Add(new ListViewItem(new[] { d.Kigo, d.Flg }));
                }
            }
            lvQsl.SelectedIndexChanged += lvQsl_SelectedIndexChanged;
            // These three strings are the only judgements offered, and CFM is preselected.
            cmbFlg.Items.AddRange(new object[] { "CFM", "WKD", "---" });
            cmbFlg.SelectedIndex = 0;
            chkGC.Checked = GCflg == "gc";

            var btnTuika = new Button { Text = "追加", Location = new Point(170, 279), Width = 65 };
            var btnSakujo = new Button { Text = "削除", Location = new Point(245, 279), Width = 65 };
            // Save's DialogResult closes the dialog with OK after its Click handler has written
            // the file.
            var btnHozon = new Button { Text = "保存", Location = new Point(150, 350), DialogResult = DialogResult.OK };
            var btnCancel = new Button { Text = "キャンセル", Location = new Point(235, 350), DialogResult = DialogResult.Cancel };
            btnTuika.Click += btnTuika_Click;
            btnSakujo.Click += btnSakujo_Click;
            btnHozon.Click += btnHozon_Click;
            // Escape maps to Cancel, which saves nothing.
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lvQsl, txtKigo, cmbFlg, btnTuika, btnSakujo, chkGC, btnHozon, btnCancel });
        }

        // 選んだ行を編集欄へ
        private void lvQsl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvQsl.SelectedItems.Count > 0)
            {
                txtKigo.Text = lvQsl.SelectedItems[0].Text;
                cmbFlg.SelectedItem = lvQsl.SelectedItems[0].SubItems[1].Text;
            }
        }

        // 記号の追加（同じ記号があれば判定を置き換える）
        private void btnTuika_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in lvQsl.Items)
            {
                // The match is exact and case-sensitive, so J and j are separate marks. A replaced
                // row keeps its position, and rows are saved in list order.
                if (item.Text == txtKigo.Text)
                {
                    item.SubItems[1].Text = (string)cmbFlg.SelectedItem;
                    return;
                }
            }
            lvQsl.Items.Add(new ListViewItem(new[] { txtKigo.Text, (string)cmbFlg.SelectedItem }));
        }

        private void btnSakujo_Click(object sender, EventArgs e)
        {
            // Removing an item shrinks SelectedItems, so the first selected row is taken until
            // none remain.
            while (lvQsl.SelectedItems.Count > 0)
            {
                lvQsl.SelectedItems[0].Remove();
            }
        }

        private void btnHozon_Click(object sender, EventArgs e)
        {
            var data = new List<DataClass2>();
            foreach (ListViewItem item in lvQsl.Items)
            {
                data.Add(new DataClass2 { Kigo = item.Text, Flg = item.SubItems[1].Text });
            }
            Hozon(fileName, data);
            // This is set in the Click handler before the dialog returns, so the tally that
            // follows Save sees the new choice.
            GCflg = chkGC.Checked ? "gc" : "";
        }

        // QSL設定の書き込み（QslmakeC/QslmakeH が読む「記号,判定」の行）
        public static void Hozon(string path, List<DataClass2> data)
        {
            // Passing false overwrites the whole file. Each entry is written as mark, comma,
            // judgement on its own line in Shift_JIS, in list order.
            using (var writer = new StreamWriter(path, false, Encoding.GetEncoding("shift_jis")))
            {
                foreach (var d in data)
                {
                    writer.WriteLine(d.Kigo + "," + d.Flg);
                }
            }
        }
    }
}
