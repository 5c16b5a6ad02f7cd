/*
 * Lets the user pick a folder that exists on the database server rather than on the local machine.
 * ShowDir builds a SQL-login connection to master, loads the drive list into a private dialog
 * before showing it, and returns the chosen path or the old one. The dialog's tree fills lazily.
 * Each folder node starts with one empty placeholder child. When the node is first expanded, the
 * placeholder is replaced by the rows GetSubItems reads from xp_dirtree for that node's full path,
 * which each node keeps in its Tag.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using ZalvoLio.Frame.SqlHandle;

namespace ZalvoLio.Frame.ServerDirBrowse
{
    /// <summary>
    /// 浏览数据库服务器上的目录：备份文件写在数据库服务器上，所以目录要在服务器那边选。
    /// 驱动器由 xp_fixeddrives 列出，子目录由 xp_dirtree 列出（都在 master 库上执行）。
    /// </summary>
    public static class DirEx
    {
        /// <summary>
        /// 打开目录选择对话框，返回选中的目录；取消（或连接不上服务器）时返回 selectedPath。
        /// </summary>
        /// <param name="showFiles">是否同时列出文件</param>
        /// <param name="selectedPath">原来的目录</param>
        /// <param name="server">数据库服务器</param>
        /// <param name="user">登录名</param>
        /// <param name="password">密码</param>
        public static string ShowDir(bool showFiles, string selectedPath, string server, string user, string password)
        {
            // windowsAuth is false, so browsing always logs in with the given SQL Server user and
            // password. A null database gives master, where the xp_ procedures are called.
            string connStr = new SMOHelper(server, user, password, false).GetConnectionString(null);
            using (DirBrowseForm form = new DirBrowseForm(connStr, showFiles))
            {
                // Drives are loaded before ShowDialog, so a server that can't be reached shows one
                // message and the dialog never opens.
                try
                {
                    form.LoadDrives();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("连接数据库发生错误：" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return selectedPath;
                }
                // Cancel, or OK with nothing selected, falls through and keeps the old path.
                if (form.ShowDialog() == DialogResult.OK && !string.IsNullOrEmpty(form.SelectedPath))
                {
                    return form.SelectedPath;
                }
            }
            return selectedPath;
        }

        /// <summary>
        /// 服务器上 path 下一层的子目录（showFiles 时也列文件）：每行一个名称和是否文件。
        /// </summary>
        public static DataTable GetSubItems(string connStr, string path, bool showFiles)
        {
            DataTable table = new DataTable();
            using (SqlConnection con = new SqlConnection(connStr))
            using (SqlCommand cmd = new SqlCommand("exec master.dbo.xp_dirtree @path, 1, @files", con))
            {
                // Depth 1 lists only the direct children of path. The result has columns for name
                // and depth, plus a third file flag column only when @files is 1;
                // Tree_BeforeExpand relies on that shape.
                cmd.Parameters.AddWithValue("@path", path);
                cmd.Parameters.AddWithValue("@files", showFiles ? 1 : 0);
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    da.Fill(table);
                }
            }
            return table;
        }

        private class DirBrowseForm : Form
        {
            private readonly string connStr;
            private readonly bool showFiles;
            private readonly TreeView tree = new TreeView();
            private readonly Button btnOK = new Button();
            private readonly Button btnCancel = new Button();

            public DirBrowseForm(string connStr, bool showFiles)
            {
                this.connStr = connStr;
                this.showFiles = showFiles;
                this.Text = "选择服务器上的目录";
                this.ClientSize = new Size(360, 400);
                this.StartPosition = FormStartPosition.CenterParent;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.MaximizeBox = false;
                this.MinimizeBox = false;
                tree.Location = new Point(8, 8);
                tree.Size = new Size(344, 348);
                tree.BeforeExpand += Tree_BeforeExpand;
                btnOK.Text = "确定";
                btnOK.Location = new Point(196, 366);
                btnOK.DialogResult = DialogResult.OK;
                btnCancel.Text = "取消";
                btnCancel.Location = new Point(277, 366);
                btnCancel.DialogResult = DialogResult.Cancel;
                this.AcceptButton = btnOK;
                this.CancelButton = btnCancel;
                this.Controls.Add(tree);
                this.Controls.Add(btnOK);
                this.Controls.Add(btnCancel);
            }

            public string SelectedPath
            {
                // Placeholder children have a null Tag and every other node holds its full server
                // path, so selecting a file node returns the file's path.
                get { return tree.SelectedNode == null ? null : (string)tree.SelectedNode.Tag; }
            }

            public void LoadDrives()
            {
                DataTable drives = new DataTable();
                using (SqlConnection con = new SqlConnection(connStr))
                using (SqlDataAdapter da = new SqlDataAdapter("exec master.dbo.xp_fixeddrives", con))
                {
                    da.Fill(drives);
                }
                foreach (DataRow row in drives.Rows)
                {
                    // xp_fixeddrives returns one row per fixed drive with the letter first. Letter
                    // C becomes both the node text and the path C:\.
                    string path = Convert.ToString(row[0]) + ":\\";
                    AddNode(tree.Nodes, path, path);
                }
            }

            private void AddNode(TreeNodeCollection nodes, string text, string path)
            {
                TreeNode node = new TreeNode(text);
                node.Tag = path;
                // A placeholder child makes the node expandable; its real children load on expand.
                node.Nodes.Add(new TreeNode());
                nodes.Add(node);
            }

            private void Tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
            {
                // Only a node whose single child is the untouched placeholder (null Tag) is
                // loaded. Already loaded folders, and folders left empty after a load, return
                // here. So each folder is queried at most once, and after an error the node stays
                // empty and is not queried again.
                if (e.Node.Nodes.Count != 1 || e.Node.Nodes[0].Tag != null)
                {
                    return;
                }
                e.Node.Nodes.Clear();
                try
                {
                    string parent = (string)e.Node.Tag;
                    foreach (DataRow row in GetSubItems(connStr, parent, showFiles).Rows)
                    {
                        string name = Convert.ToString(row[0]);
                        // The third column exists only when files were requested, and a value of 1
                        // marks a file. A file is added as a leaf with no placeholder, so it
                        // cannot be expanded.
                        bool isFile = row.Table.Columns.Count > 2 && Convert.ToInt32(row[2]) == 1;
                        if (isFile)
                        {
                            e.Node.Nodes.Add(new TreeNode(name) { Tag = parent.TrimEnd('\\') + "\\" + name });
                        }
                        else
                        {
                            // The join trims a trailing backslash first: C:\ plus Data gives
                            // C:\Data, and C:\Data plus Bak gives C:\Data\Bak.
                            AddNode(e.Node.Nodes, name, parent.TrimEnd('\\') + "\\" + name);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
    }
}
