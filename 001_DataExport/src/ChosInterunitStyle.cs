/*
 * Shows the customer main categories from the given table in a modal list and, once one is
 * confirmed, copies that row's TypeID, Name and UsetempletID into the public properties. Items are
 * added in the table's row order, so a list index is also the row index that Confirm reads back.
 * Sorting or filtering the list on its own would break that link. The caller may set StyleID
 * before showing the form to preselect a row, and should read the results only when the dialog
 * returns OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace DataExport
{
    /// <summary>
    /// 选择客户主分类：列出主分类表（Name、TypeID、UsetempletID，按 TypeID 排序），下级分类按 TypeID
    /// 的层级缩进。确定后 StyleID、StyleName、CoTempleteId 为选中的分类；StyleID 预先给定时选中该分类。
    /// </summary>
    public class ChosInterunitStyle : Form
    {
        private readonly DataTable styles;
        private readonly ListBox lbStyle = new ListBox();
        private readonly Button btnOK = new Button();
        private readonly Button btnCancel = new Button();

        public ChosInterunitStyle(DataTable styles)
        {
            this.styles = styles;
            this.Text = "选择客户主分类";
            this.ClientSize = new Size(300, 360);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            lbStyle.Location = new Point(8, 8);
            lbStyle.Size = new Size(284, 310);
            // Double-clicking an item confirms the same way as the OK button, including the check
            // for an empty selection.
            lbStyle.DoubleClick += delegate { Confirm(); };
            btnOK.Text = "确定";
            btnOK.Location = new Point(136, 328);
            btnOK.Click += delegate { Confirm(); };
            btnCancel.Text = "取消";
            btnCancel.Location = new Point(217, 328);
            // Cancel closes the modal dialog without running Confirm, so StyleID keeps whatever
            // the caller set and StyleName and CoTempleteId stay unset.
            btnCancel.DialogResult = DialogResult.Cancel;
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Controls.Add(lbStyle);
            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
            this.Load += ChosInterunitStyle_Load;
        }

        /// <summary>
        /// 主分类ID
        /// </summary>
        public string StyleID { get; set; }

        /// <summary>
        /// 主分类名称
        /// </summary>
        public string StyleName { get; private set; }

        /// <summary>
        /// 主分类使用的模板ID
        /// </summary>
        public int CoTempleteId { get; private set; }

        private void ChosInterunitStyle_Load(object sender, EventArgs e)
        {
            foreach (DataRow row in styles.Rows)
            {
                string typeId = Convert.ToString(row["TypeID"]);
                // Each level of the category tree adds five characters to the TypeID.
                int level = Math.Max(0, typeId.Length / 5 - 1);
                // For example, a ten-character TypeID gives level 1 and four leading spaces, while
                // a TypeID of five or fewer characters gives level 0.
                int index = lbStyle.Items.Add(new string(' ', level * 4) + Convert.ToString(row["Name"]));
                // The match is an exact string comparison against the preset StyleID. If several
                // rows match, the last one stays selected.
                if (typeId == StyleID)
                {
                    lbStyle.SelectedIndex = index;
                }
            }
        }

        private void Confirm()
        {
            // With nothing selected the dialog stays open and keeps no values.
            if (lbStyle.SelectedIndex < 0)
            {
                MessageBox.Show("请选择客户主分类！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            DataRow row = styles.Rows[lbStyle.SelectedIndex];
            StyleID = Convert.ToString(row["TypeID"]);
            StyleName = Convert.ToString(row["Name"]);
            CoTempleteId = Convert.ToInt32(row["UsetempletID"]);
            // Setting DialogResult closes the modal form, and ShowDialog then returns OK.
            this.DialogResult = DialogResult.OK;
        }
    }
}
