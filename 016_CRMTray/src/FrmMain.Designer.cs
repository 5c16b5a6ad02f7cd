namespace CRMTray
{
    partial class FrmMain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.数据库备份ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.数据库恢复ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.数据库自动备份ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.附件自动备份ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.系统定时服务ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.任我搜服务ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.cRM数据库连接设置ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.软件电子注册ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.客户主分类搬移ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.部门搬移ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.表单导入导出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.数据导入ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.安装阿拉丁狗驱动ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.软件狗检查ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.关于ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.退出ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.BalloonTipText = "任我行CRM 系统工具";
            this.notifyIcon1.BalloonTipTitle = "任我行CRM 系统工具";
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "任我行CRM 系统工具";
            this.notifyIcon1.Visible = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.数据库备份ToolStripMenuItem,
            this.数据库恢复ToolStripMenuItem,
            this.toolStripSeparator1,
            this.数据库自动备份ToolStripMenuItem,
            this.附件自动备份ToolStripMenuItem,
            this.系统定时服务ToolStripMenuItem,
            this.任我搜服务ToolStripMenuItem,
            this.toolStripSeparator2,
            this.cRM数据库连接设置ToolStripMenuItem,
            this.toolStripSeparator3,
            this.软件电子注册ToolStripMenuItem,
            this.toolStripMenuItem1,
            this.客户主分类搬移ToolStripMenuItem,
            this.部门搬移ToolStripMenuItem,
            this.表单导入导出ToolStripMenuItem,
            this.数据导入ToolStripMenuItem,
            this.toolStripSeparator4,
            this.安装阿拉丁狗驱动ToolStripMenuItem,
            this.软件狗检查ToolStripMenuItem,
            this.toolStripSeparator5,
            this.关于ToolStripMenuItem,
            this.退出ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(185, 414);
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
            // 
            // 数据库备份ToolStripMenuItem
            // 
            this.数据库备份ToolStripMenuItem.Name = "数据库备份ToolStripMenuItem";
            this.数据库备份ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.数据库备份ToolStripMenuItem.Text = "数据库备份";
            this.数据库备份ToolStripMenuItem.ToolTipText = "手工备份数据库";
            this.数据库备份ToolStripMenuItem.Click += new System.EventHandler(this.数据库备份ToolStripMenuItem_Click);
            // 
            // 数据库恢复ToolStripMenuItem
            // 
            this.数据库恢复ToolStripMenuItem.Name = "数据库恢复ToolStripMenuItem";
            this.数据库恢复ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.数据库恢复ToolStripMenuItem.Text = "数据库恢复";
            this.数据库恢复ToolStripMenuItem.ToolTipText = "手工恢复数据库";
            this.数据库恢复ToolStripMenuItem.Click += new System.EventHandler(this.数据库恢复ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(181, 6);
            // 
            // 数据库自动备份ToolStripMenuItem
            // 
            this.数据库自动备份ToolStripMenuItem.Name = "数据库自动备份ToolStripMenuItem";
            this.数据库自动备份ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.数据库自动备份ToolStripMenuItem.Text = "数据库自动备份服务";
            this.数据库自动备份ToolStripMenuItem.ToolTipText = "根据用户设定，数据库在指定的时间和间隔自动备份数据库，建议启用";
            this.数据库自动备份ToolStripMenuItem.Click += new System.EventHandler(this.数据库自动备份ToolStripMenuItem_Click);
            // 
            // 附件自动备份ToolStripMenuItem
            // 
            this.附件自动备份ToolStripMenuItem.Name = "附件自动备份ToolStripMenuItem";
            this.附件自动备份ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.附件自动备份ToolStripMenuItem.Text = "附件自动备份服务";
            this.附件自动备份ToolStripMenuItem.ToolTipText = "根据用户设定，CRM附件在指定的时间和间隔自动备份，建议启用";
            this.附件自动备份ToolStripMenuItem.Click += new System.EventHandler(this.附件自动备份ToolStripMenuItem_Click);
            // 
            // 系统定时服务ToolStripMenuItem
            // 
            this.系统定时服务ToolStripMenuItem.Name = "系统定时服务ToolStripMenuItem";
            this.系统定时服务ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.系统定时服务ToolStripMenuItem.Text = "系统定时任务服务";
            this.系统定时服务ToolStripMenuItem.ToolTipText = "系统在指定时间间隔检查CRM中是否有待处理任务，如收发邮件等，如果没有启用，系统将不会收发外部邮件，数据同步等，建议启用";
            this.系统定时服务ToolStripMenuItem.Click += new System.EventHandler(this.系统定时服务ToolStripMenuItem_Click);
            // 
            // 任我搜服务ToolStripMenuItem
            // 
            this.任我搜服务ToolStripMenuItem.Name = "任我搜服务ToolStripMenuItem";
            this.任我搜服务ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.任我搜服务ToolStripMenuItem.Text = "任我搜服务";
            this.任我搜服务ToolStripMenuItem.Visible = false;
            this.任我搜服务ToolStripMenuItem.Click += new System.EventHandler(this.任我搜服务ToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(181, 6);
            // 
            // cRM数据库连接设置ToolStripMenuItem
            // 
            this.cRM数据库连接设置ToolStripMenuItem.Name = "cRM数据库连接设置ToolStripMenuItem";
            this.cRM数据库连接设置ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.cRM数据库连接设置ToolStripMenuItem.Text = "数据库连接设置";
            this.cRM数据库连接设置ToolStripMenuItem.ToolTipText = "设置CRM访问的数据库或账务系统的数据库，请正确设置，否则将无法使用";
            this.cRM数据库连接设置ToolStripMenuItem.Click += new System.EventHandler(this.cRM数据库连接设置ToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(181, 6);
            // 
            // 软件电子注册ToolStripMenuItem
            // 
            this.软件电子注册ToolStripMenuItem.Name = "软件电子注册ToolStripMenuItem";
            this.软件电子注册ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.软件电子注册ToolStripMenuItem.Text = "软件电子注册";
            this.软件电子注册ToolStripMenuItem.ToolTipText = "为了更好的服务您，请注册您购买的产品，如果不注册，系统将在首次使用一个月后将无法使用";
            this.软件电子注册ToolStripMenuItem.Click += new System.EventHandler(this.软件电子注册ToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(181, 6);
            // 
            // 客户主分类搬移ToolStripMenuItem
            // 
            this.客户主分类搬移ToolStripMenuItem.Name = "客户主分类搬移ToolStripMenuItem";
            this.客户主分类搬移ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.客户主分类搬移ToolStripMenuItem.Text = "客户主分类搬移";
            this.客户主分类搬移ToolStripMenuItem.Visible = false;
            this.客户主分类搬移ToolStripMenuItem.Click += new System.EventHandler(this.客户主分类搬移ToolStripMenuItem_Click);
            // 
            // 部门搬移ToolStripMenuItem
            // 
            this.部门搬移ToolStripMenuItem.Name = "部门搬移ToolStripMenuItem";
            this.部门搬移ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.部门搬移ToolStripMenuItem.Text = "部门搬移";
            this.部门搬移ToolStripMenuItem.Visible = false;
            this.部门搬移ToolStripMenuItem.Click += new System.EventHandler(this.部门搬移ToolStripMenuItem_Click);
            // 
            // 表单导入导出ToolStripMenuItem
            // 
            this.表单导入导出ToolStripMenuItem.Name = "表单导入导出ToolStripMenuItem";
            this.表单导入导出ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.表单导入导出ToolStripMenuItem.Text = "表单导入导出";
            this.表单导入导出ToolStripMenuItem.Click += new System.EventHandler(this.表单导入导出ToolStripMenuItem_Click);
            // 
            // 数据导入ToolStripMenuItem
            // 
            this.数据导入ToolStripMenuItem.Name = "数据导入ToolStripMenuItem";
            this.数据导入ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.数据导入ToolStripMenuItem.Text = "数据导入";
            this.数据导入ToolStripMenuItem.Visible = false;
            this.数据导入ToolStripMenuItem.Click += new System.EventHandler(this.数据导入ToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(181, 6);
            // 
            // 安装阿拉丁狗驱动ToolStripMenuItem
            // 
            this.安装阿拉丁狗驱动ToolStripMenuItem.Name = "安装阿拉丁狗驱动ToolStripMenuItem";
            this.安装阿拉丁狗驱动ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.安装阿拉丁狗驱动ToolStripMenuItem.Text = "安装狗驱动";
            this.安装阿拉丁狗驱动ToolStripMenuItem.ToolTipText = "如果无法检测到软件狗，尝试安装狗驱动";
            this.安装阿拉丁狗驱动ToolStripMenuItem.Click += new System.EventHandler(this.安装阿拉丁狗驱动ToolStripMenuItem_Click);
            // 
            // 软件狗检查ToolStripMenuItem
            // 
            this.软件狗检查ToolStripMenuItem.Name = "软件狗检查ToolStripMenuItem";
            this.软件狗检查ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.软件狗检查ToolStripMenuItem.Text = "软件狗检查";
            this.软件狗检查ToolStripMenuItem.Click += new System.EventHandler(this.软件狗检查ToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(181, 6);
            // 
            // 关于ToolStripMenuItem
            // 
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.关于ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.关于ToolStripMenuItem.Text = "关于";
            this.关于ToolStripMenuItem.Click += new System.EventHandler(this.关于ToolStripMenuItem_Click);
            // 
            // 退出ToolStripMenuItem
            // 
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.退出ToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.退出ToolStripMenuItem.Text = "退出";
            this.退出ToolStripMenuItem.Click += new System.EventHandler(this.退出ToolStripMenuItem_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(252, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(252, 109);
            this.ControlBox = false;
            this.Controls.Add(this.toolStrip1);
            this.Name = "FrmMain";
            this.ShowInTaskbar = false;
            this.Text = "任我行CRM系统工具";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 数据库备份ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 数据库恢复ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 数据库自动备份ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 附件自动备份ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 系统定时服务ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem cRM数据库连接设置ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem 软件电子注册ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem 软件狗检查ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem 关于ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 退出ToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripMenuItem 安装阿拉丁狗驱动ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 客户主分类搬移ToolStripMenuItem;
        public System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.ToolStripMenuItem 表单导入导出ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 任我搜服务ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 数据导入ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 部门搬移ToolStripMenuItem;
    }
}
