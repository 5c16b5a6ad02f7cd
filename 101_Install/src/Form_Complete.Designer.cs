namespace Install {
	partial class Form_Complete {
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
			this.btn_complete = new System.Windows.Forms.Button();
			this.checkBox3 = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.uiControl1 = new UIControl();
			this.lblName = new System.Windows.Forms.TextBox();
			this.lblPath = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// btn_complete
			// 
			this.btn_complete.Location = new System.Drawing.Point(462, 345);
			this.btn_complete.Name = "btn_complete";
			this.btn_complete.Size = new System.Drawing.Size(75, 23);
			this.btn_complete.TabIndex = 1;
			this.btn_complete.Text = "完成(&F)";
			this.btn_complete.UseVisualStyleBackColor = true;
			this.btn_complete.Click += new System.EventHandler(this.btn_complete_Click);
			// 
			// checkBox3
			// 
			this.checkBox3.AutoSize = true;
			this.checkBox3.Checked = true;
			this.checkBox3.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBox3.Location = new System.Drawing.Point(43, 171);
			this.checkBox3.Name = "checkBox3";
			this.checkBox3.Size = new System.Drawing.Size(96, 16);
			this.checkBox3.TabIndex = 4;
			this.checkBox3.Text = "查看版本说明";
			this.checkBox3.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(43, 128);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(125, 12);
			this.label1.TabIndex = 5;
			this.label1.Text = "数据库备份文件路径：";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(41, 93);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(125, 12);
			this.label3.TabIndex = 7;
			this.label3.Text = "数据库备份文件名称：";
			// 
			// uiControl1
			// 
			this.uiControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(233)))), ((int)(((byte)(216)))));
			this.uiControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiControl1.Location = new System.Drawing.Point(0, 0);
			this.uiControl1.Name = "uiControl1";
			this.uiControl1.Size = new System.Drawing.Size(541, 369);
			this.uiControl1.TabIndex = 0;
			// 
			// lblName
			// 
			this.lblName.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblName.Location = new System.Drawing.Point(173, 89);
			this.lblName.Name = "lblName";
			this.lblName.ReadOnly = true;
			this.lblName.Size = new System.Drawing.Size(339, 21);
			this.lblName.TabIndex = 8;
			// 
			// lblPath
			// 
			this.lblPath.ForeColor = System.Drawing.SystemColors.WindowText;
			this.lblPath.Location = new System.Drawing.Point(174, 122);
			this.lblPath.Name = "lblPath";
			this.lblPath.ReadOnly = true;
			this.lblPath.Size = new System.Drawing.Size(339, 21);
			this.lblPath.TabIndex = 8;
			// 
			// Form_Complete
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(541, 369);
			this.Controls.Add(this.lblPath);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBox3);
			this.Controls.Add(this.btn_complete);
			this.Controls.Add(this.uiControl1);
			this.Name = "Form_Complete";
			this.Text = "CRM安装程序-完成安装";
			this.Load += new System.EventHandler(this.Form_Complete_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btn_complete;
		private System.Windows.Forms.CheckBox checkBox3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private UIControl uiControl1;
		private System.Windows.Forms.TextBox lblName;
		private System.Windows.Forms.TextBox lblPath;


	}
}
