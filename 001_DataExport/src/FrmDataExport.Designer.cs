namespace DataExport
{
    partial class FrmDataExport
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.联系人字段 = new System.Windows.Forms.Label();
            this.dbGridLinkman = new System.Windows.Forms.DataGridView();
            this.dbGrid = new System.Windows.Forms.DataGridView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lkChosStyle = new System.Windows.Forms.LinkLabel();
            this.label2 = new System.Windows.Forms.Label();
            this.txStyleName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.btnExport = new System.Windows.Forms.Button();
            this.lbRecoundCount = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.cbPage = new System.Windows.Forms.CheckBox();
            this.tbPageSize = new System.Windows.Forms.TextBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dbGridLinkman)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dbGrid)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(580, 551);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.tableLayoutPanel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 21);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(572, 526);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "客户数据导出";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.联系人字段, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.dbGridLinkman, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.dbGrid, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 68F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(566, 520);
            this.tableLayoutPanel1.TabIndex = 9;
            // 
            // 联系人字段
            // 
            this.联系人字段.AutoSize = true;
            this.联系人字段.Location = new System.Drawing.Point(3, 377);
            this.联系人字段.Name = "联系人字段";
            this.联系人字段.Size = new System.Drawing.Size(65, 12);
            this.联系人字段.TabIndex = 4;
            this.联系人字段.Text = "联系人字段";
            // 
            // dbGridLinkman
            // 
            this.dbGridLinkman.AllowUserToAddRows = false;
            this.dbGridLinkman.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dbGridLinkman.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dbGridLinkman.Location = new System.Drawing.Point(3, 396);
            this.dbGridLinkman.Name = "dbGridLinkman";
            this.dbGridLinkman.RowTemplate.Height = 23;
            this.dbGridLinkman.Size = new System.Drawing.Size(560, 121);
            this.dbGridLinkman.TabIndex = 3;
            // 
            // dbGrid
            // 
            this.dbGrid.AllowUserToAddRows = false;
            this.dbGrid.CausesValidation = false;
            this.dbGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dbGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dbGrid.Location = new System.Drawing.Point(3, 71);
            this.dbGrid.Name = "dbGrid";
            this.dbGrid.RowTemplate.Height = 23;
            this.dbGrid.Size = new System.Drawing.Size(560, 303);
            this.dbGrid.TabIndex = 2;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lkChosStyle);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.txStyleName);
            this.panel1.Controls.Add(this.label4);
            this.panel1.Controls.Add(this.btnExport);
            this.panel1.Controls.Add(this.lbRecoundCount);
            this.panel1.Controls.Add(this.label3);
            this.panel1.Controls.Add(this.cbPage);
            this.panel1.Controls.Add(this.tbPageSize);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(560, 62);
            this.panel1.TabIndex = 5;
            // 
            // lkChosStyle
            // 
            this.lkChosStyle.AutoSize = true;
            this.lkChosStyle.Location = new System.Drawing.Point(242, 7);
            this.lkChosStyle.Name = "lkChosStyle";
            this.lkChosStyle.Size = new System.Drawing.Size(29, 12);
            this.lkChosStyle.TabIndex = 11;
            this.lkChosStyle.TabStop = true;
            this.lkChosStyle.Text = "选择";
            this.lkChosStyle.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lkChosStyle_LinkClicked);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 12);
            this.label2.TabIndex = 10;
            this.label2.Text = "主分类";
            // 
            // txStyleName
            // 
            this.txStyleName.Location = new System.Drawing.Point(57, 3);
            this.txStyleName.Name = "txStyleName";
            this.txStyleName.ReadOnly = true;
            this.txStyleName.Size = new System.Drawing.Size(182, 21);
            this.txStyleName.TabIndex = 9;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.label4.ForeColor = System.Drawing.Color.White;
            this.label4.Location = new System.Drawing.Point(357, 35);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(149, 12);
            this.label4.TabIndex = 8;
            this.label4.Text = "数据导出只支持导出格式一";
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(268, 29);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(75, 23);
            this.btnExport.TabIndex = 7;
            this.btnExport.Text = "导出数据";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // lbRecoundCount
            // 
            this.lbRecoundCount.AutoSize = true;
            this.lbRecoundCount.Location = new System.Drawing.Point(202, 8);
            this.lbRecoundCount.Name = "lbRecoundCount";
            this.lbRecoundCount.Size = new System.Drawing.Size(0, 12);
            this.lbRecoundCount.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(192, 34);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 12);
            this.label3.TabIndex = 6;
            this.label3.Text = "条数/页";
            // 
            // cbPage
            // 
            this.cbPage.AutoSize = true;
            this.cbPage.Location = new System.Drawing.Point(6, 31);
            this.cbPage.Name = "cbPage";
            this.cbPage.Size = new System.Drawing.Size(72, 16);
            this.cbPage.TabIndex = 4;
            this.cbPage.Text = "分页导出";
            this.cbPage.UseVisualStyleBackColor = true;
            this.cbPage.Click += new System.EventHandler(this.cbPage_Click);
            // 
            // tbPageSize
            // 
            this.tbPageSize.Enabled = false;
            this.tbPageSize.Location = new System.Drawing.Point(85, 28);
            this.tbPageSize.Name = "tbPageSize";
            this.tbPageSize.Size = new System.Drawing.Size(100, 21);
            this.tbPageSize.TabIndex = 5;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "Excel文件|*.xlsx";
            // 
            // FrmDataExport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 551);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.Name = "FrmDataExport";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CRM数据导出";
            this.Load += new System.EventHandler(this.FrmDataExport_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dbGridLinkman)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dbGrid)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.DataGridView dbGrid;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tbPageSize;
        private System.Windows.Forms.CheckBox cbPage;
        private System.Windows.Forms.Label lbRecoundCount;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnExport;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.DataGridView dbGridLinkman;
        private System.Windows.Forms.Label 联系人字段;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txStyleName;
        private System.Windows.Forms.LinkLabel lkChosStyle;
    }
}
