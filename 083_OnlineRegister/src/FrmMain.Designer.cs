namespace OnlineRegister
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
            this.label1 = new System.Windows.Forms.Label();
            this.txtDogNo = new System.Windows.Forms.TextBox();
            this.btnGetResult = new System.Windows.Forms.Button();
            this.txRegResult = new System.Windows.Forms.TextBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 18);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "狗号：";
            // 
            // txtDogNo
            // 
            this.txtDogNo.Location = new System.Drawing.Point(60, 14);
            this.txtDogNo.Name = "txtDogNo";
            this.txtDogNo.Size = new System.Drawing.Size(200, 21);
            this.txtDogNo.TabIndex = 1;
            this.txtDogNo.Tag = "狗号";
            // 
            // btnGetResult
            // 
            this.btnGetResult.Location = new System.Drawing.Point(270, 13);
            this.btnGetResult.Name = "btnGetResult";
            this.btnGetResult.Size = new System.Drawing.Size(100, 23);
            this.btnGetResult.TabIndex = 2;
            this.btnGetResult.Text = "获取注册结果";
            this.btnGetResult.UseVisualStyleBackColor = true;
            this.btnGetResult.Click += new System.EventHandler(this.btnGetResult_Click);
            // 
            // txRegResult
            // 
            this.txRegResult.Location = new System.Drawing.Point(12, 48);
            this.txRegResult.Multiline = true;
            this.txRegResult.Name = "txRegResult";
            this.txRegResult.ReadOnly = true;
            this.txRegResult.Size = new System.Drawing.Size(358, 80);
            this.txRegResult.TabIndex = 3;
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(295, 138);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 4;
            this.btnExit.Text = "退出";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(382, 173);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtDogNo);
            this.Controls.Add(this.btnGetResult);
            this.Controls.Add(this.txRegResult);
            this.Controls.Add(this.btnExit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "软件电子注册（硬件注册）";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtDogNo;
        private System.Windows.Forms.Button btnGetResult;
        private System.Windows.Forms.TextBox txRegResult;
        private System.Windows.Forms.Button btnExit;
    }
}
