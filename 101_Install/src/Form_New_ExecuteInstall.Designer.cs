namespace Install {
	partial class Form_New_ExecuteInstall {
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		/// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) ) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要
		/// 使用代码编辑器修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_New_ExecuteInstall));
			this.btn_cancel = new System.Windows.Forms.Button();
			this.lb_tip = new System.Windows.Forms.Label();
			this.progress = new System.Windows.Forms.ProgressBar();
			this.b_work = new System.ComponentModel.BackgroundWorker();
			this.uiControl1 = new UIControl();
			this.btn_replty = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// btn_cancel
			// 
			this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btn_cancel.Enabled = false;
			this.btn_cancel.Location = new System.Drawing.Point(450, 345);
			this.btn_cancel.Name = "btn_cancel";
			this.btn_cancel.Size = new System.Drawing.Size(87, 23);
			this.btn_cancel.TabIndex = 0;
			this.btn_cancel.Text = "取消(C)";
			this.btn_cancel.UseVisualStyleBackColor = false;
			this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
			// 
			// lb_tip
			// 
			this.lb_tip.AutoSize = true;
			this.lb_tip.BackColor = System.Drawing.Color.Transparent;
			this.lb_tip.ForeColor = System.Drawing.Color.Green;
			this.lb_tip.Location = new System.Drawing.Point(12, 233);
			this.lb_tip.Name = "lb_tip";
			this.lb_tip.Size = new System.Drawing.Size(71, 12);
			this.lb_tip.TabIndex = 1;
			this.lb_tip.Text = "等待安装...";
			// 
			// progress
			// 
			this.progress.Location = new System.Drawing.Point(14, 211);
			this.progress.Name = "progress";
			this.progress.Size = new System.Drawing.Size(523, 19);
			this.progress.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progress.TabIndex = 2;
			// 
			// b_work
			// 
			this.b_work.WorkerReportsProgress = true;
			this.b_work.WorkerSupportsCancellation = true;
			this.b_work.DoWork += new System.ComponentModel.DoWorkEventHandler(this.b_work_DoWork);
			this.b_work.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.b_work_ProgressChanged);
			this.b_work.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.b_work_RunWorkerCompleted);
			// 
			// uiControl1
			// 
			this.uiControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(233)))), ((int)(((byte)(216)))));
			this.uiControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiControl1.Location = new System.Drawing.Point(0, 0);
			this.uiControl1.Name = "uiControl1";
			this.uiControl1.Size = new System.Drawing.Size(541, 369);
			this.uiControl1.TabIndex = 6;
			// 
			// btn_replty
			// 
			this.btn_replty.Enabled = false;
			this.btn_replty.Location = new System.Drawing.Point(357, 345);
			this.btn_replty.Name = "btn_replty";
			this.btn_replty.Size = new System.Drawing.Size(87, 23);
			this.btn_replty.TabIndex = 0;
			this.btn_replty.Text = "重试(&R)";
			this.btn_replty.UseVisualStyleBackColor = false;
			this.btn_replty.Click += new System.EventHandler(this.btn_replty_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 196);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(59, 12);
			this.label1.TabIndex = 7;
			this.label1.Text = "安装进度:";
			// 
			// Form_New_ExecuteInstall
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(233)))), ((int)(((byte)(216)))));
			this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.CancelButton = this.btn_cancel;
			this.ClientSize = new System.Drawing.Size(541, 369);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lb_tip);
			this.Controls.Add(this.progress);
			this.Controls.Add(this.btn_replty);
			this.Controls.Add(this.btn_cancel);
			this.Controls.Add(this.uiControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "Form_New_ExecuteInstall";
			this.Text = "CRM安装程序-正在安装";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btn_cancel;
		private System.Windows.Forms.Label lb_tip;
		private System.Windows.Forms.ProgressBar progress;
		private System.ComponentModel.BackgroundWorker b_work;
		private UIControl uiControl1;
		private System.Windows.Forms.Button btn_replty;
		private System.Windows.Forms.Label label1;
	}
}
