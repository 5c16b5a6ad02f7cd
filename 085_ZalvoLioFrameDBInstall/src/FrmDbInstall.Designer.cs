namespace ZalvoLio.Frame.DBInstall
{
    partial class FrmDbInstall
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

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDbInstall));
            this.liNotice = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // liNotice
            // 
            this.liNotice.AutoSize = true;
            this.liNotice.Location = new System.Drawing.Point(71, 24);
            this.liNotice.Name = "liNotice";
            this.liNotice.Size = new System.Drawing.Size(179, 12);
            this.liNotice.TabIndex = 1;
            this.liNotice.Text = "正在进行数据库安装，请稍后...";
            // 
            // FrmDbInstall
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(354, 65);
            this.ControlBox = false;
            this.Controls.Add(this.liNotice);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrmDbInstall";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "任我行CRM数据库安装";
            this.Load += new System.EventHandler(this.FrmRestore_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label liNotice;


    }
}
