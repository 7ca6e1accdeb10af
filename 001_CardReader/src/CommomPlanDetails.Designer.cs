namespace CardReader
{
    partial class CommomPlanDetails
    {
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
            this.components = new System.ComponentModel.Container();
            this.expandablePanel1 = new DevComponents.DotNetBar.ExpandablePanel();
            this.checkBoxX7 = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.label5 = new System.Windows.Forms.Label();
            this.checkBoxX6 = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.buttonX3 = new DevComponents.DotNetBar.ButtonX();
            this.checkBoxX5 = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.buttonX2 = new DevComponents.DotNetBar.ButtonX();
            this.checkBoxX4 = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.checkBoxX3 = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.checkBoxX2 = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.buttonX1 = new DevComponents.DotNetBar.ButtonX();
            this.checkBoxX1 = new DevComponents.DotNetBar.Controls.CheckBoxX();
            this.listViewEx1 = new DevComponents.DotNetBar.Controls.ListViewEx();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.label4 = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.comboTree1 = new DevComponents.DotNetBar.Controls.ComboTree();
            this.label3 = new System.Windows.Forms.Label();
            this.dateTimeInput2 = new DevComponents.Editors.DateTimeAdv.DateTimeInput();
            this.label2 = new System.Windows.Forms.Label();
            this.dateTimeInput1 = new DevComponents.Editors.DateTimeAdv.DateTimeInput();
            this.label1 = new System.Windows.Forms.Label();
            this.expandableSplitter1 = new DevComponents.DotNetBar.ExpandableSplitter();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.rp = new Microsoft.Reporting.WinForms.ReportViewer();
            this.panel4 = new System.Windows.Forms.Panel();
            this.labelX1 = new DevComponents.DotNetBar.LabelX();
            this.expandablePanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dateTimeInput2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateTimeInput1)).BeginInit();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // expandablePanel1
            // 
            this.expandablePanel1.CollapseDirection = DevComponents.DotNetBar.eCollapseDirection.RightToLeft;
            this.expandablePanel1.Controls.Add(this.checkBoxX7);
            this.expandablePanel1.Controls.Add(this.checkBoxX6);
            this.expandablePanel1.Controls.Add(this.checkBoxX5);
            this.expandablePanel1.Controls.Add(this.checkBoxX4);
            this.expandablePanel1.Controls.Add(this.buttonX3);
            this.expandablePanel1.Controls.Add(this.buttonX2);
            this.expandablePanel1.Controls.Add(this.buttonX1);
            this.expandablePanel1.Controls.Add(this.checkBoxX3);
            this.expandablePanel1.Controls.Add(this.checkBoxX2);
            this.expandablePanel1.Controls.Add(this.checkBoxX1);
            this.expandablePanel1.Controls.Add(this.label5);
            this.expandablePanel1.Controls.Add(this.listViewEx1);
            this.expandablePanel1.Controls.Add(this.label4);
            this.expandablePanel1.Controls.Add(this.panel2);
            this.expandablePanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.expandablePanel1.Location = new System.Drawing.Point(0, 0);
            this.expandablePanel1.Name = "expandablePanel1";
            this.expandablePanel1.Size = new System.Drawing.Size(207, 742);
            this.expandablePanel1.TabIndex = 0;
            this.expandablePanel1.TitleHeight = 22;
            this.expandablePanel1.TitleText = "Requirement Panel";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.comboTree1);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.dateTimeInput2);
            this.panel2.Controls.Add(this.label2);
            this.panel2.Controls.Add(this.dateTimeInput1);
            this.panel2.Controls.Add(this.label1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(207, 132);
            this.panel2.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.label1.Size = new System.Drawing.Size(207, 22);
            this.label1.Text = "From:";
            // 
            // dateTimeInput1
            // 
            this.dateTimeInput1.ButtonDropDown.Visible = true;
            this.dateTimeInput1.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dateTimeInput1.Dock = System.Windows.Forms.DockStyle.Top;
            this.dateTimeInput1.Format = DevComponents.Editors.eDateTimePickerFormat.Custom;
            this.dateTimeInput1.Name = "dateTimeInput1";
            this.dateTimeInput1.ShowUpDown = true;
            this.dateTimeInput1.Size = new System.Drawing.Size(207, 20);
            this.dateTimeInput1.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.label2.Size = new System.Drawing.Size(207, 22);
            this.label2.Text = "To:";
            // 
            // dateTimeInput2
            // 
            this.dateTimeInput2.ButtonDropDown.Visible = true;
            this.dateTimeInput2.CustomFormat = "yyyy-MM-dd HH:mm:ss";
            this.dateTimeInput2.Dock = System.Windows.Forms.DockStyle.Top;
            this.dateTimeInput2.Format = DevComponents.Editors.eDateTimePickerFormat.Custom;
            this.dateTimeInput2.Name = "dateTimeInput2";
            this.dateTimeInput2.ShowUpDown = true;
            this.dateTimeInput2.Size = new System.Drawing.Size(207, 20);
            this.dateTimeInput2.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.label3.Size = new System.Drawing.Size(207, 22);
            this.label3.Text = "Patrol Route:";
            // 
            // comboTree1
            // 
            this.comboTree1.ButtonDropDown.Visible = true;
            this.comboTree1.Dock = System.Windows.Forms.DockStyle.Top;
            this.comboTree1.Name = "comboTree1";
            this.comboTree1.Size = new System.Drawing.Size(207, 22);
            this.comboTree1.TabIndex = 5;
            this.comboTree1.SelectedIndexChanged += new System.EventHandler(this.comboTree1_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Top;
            this.label4.Name = "label4";
            this.label4.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.label4.Size = new System.Drawing.Size(207, 22);
            this.label4.Text = "Patrol Spot:";
            // 
            // listViewEx1
            // 
            this.listViewEx1.CheckBoxes = true;
            this.listViewEx1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listViewEx1.Dock = System.Windows.Forms.DockStyle.Top;
            this.listViewEx1.FullRowSelect = true;
            this.listViewEx1.Name = "listViewEx1";
            this.listViewEx1.Size = new System.Drawing.Size(207, 200);
            this.listViewEx1.TabIndex = 6;
            this.listViewEx1.UseCompatibleStateImageBehavior = false;
            this.listViewEx1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Spot Name";
            this.columnHeader1.Width = 113;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Card ID";
            this.columnHeader2.Width = 73;
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.Name = "label5";
            this.label5.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
            this.label5.Size = new System.Drawing.Size(207, 22);
            this.label5.Text = "Filter";
            // 
            // checkBoxX1
            // 
            this.checkBoxX1.Location = new System.Drawing.Point(8, 410);
            this.checkBoxX1.Name = "checkBoxX1";
            this.checkBoxX1.Size = new System.Drawing.Size(190, 22);
            this.checkBoxX1.TabIndex = 7;
            this.checkBoxX1.Text = "Punctual";
            // 
            // checkBoxX2
            // 
            this.checkBoxX2.Location = new System.Drawing.Point(8, 434);
            this.checkBoxX2.Name = "checkBoxX2";
            this.checkBoxX2.Size = new System.Drawing.Size(190, 22);
            this.checkBoxX2.TabIndex = 8;
            this.checkBoxX2.Text = "Unpunctual";
            this.checkBoxX2.TextColor = System.Drawing.Color.Blue;
            // 
            // checkBoxX3
            // 
            this.checkBoxX3.Location = new System.Drawing.Point(8, 458);
            this.checkBoxX3.Name = "checkBoxX3";
            this.checkBoxX3.Size = new System.Drawing.Size(190, 22);
            this.checkBoxX3.TabIndex = 9;
            this.checkBoxX3.Text = "Miss";
            this.checkBoxX3.TextColor = System.Drawing.Color.Red;
            // 
            // checkBoxX4 .. checkBoxX7: the analysis reads none of them, so they stay hidden.
            // 
            this.checkBoxX4.Location = new System.Drawing.Point(8, 482);
            this.checkBoxX4.Name = "checkBoxX4";
            this.checkBoxX4.Size = new System.Drawing.Size(190, 22);
            this.checkBoxX4.Visible = false;
            this.checkBoxX5.Location = new System.Drawing.Point(8, 482);
            this.checkBoxX5.Name = "checkBoxX5";
            this.checkBoxX5.Size = new System.Drawing.Size(190, 22);
            this.checkBoxX5.Visible = false;
            this.checkBoxX6.Location = new System.Drawing.Point(8, 482);
            this.checkBoxX6.Name = "checkBoxX6";
            this.checkBoxX6.Size = new System.Drawing.Size(190, 22);
            this.checkBoxX6.Visible = false;
            this.checkBoxX7.Location = new System.Drawing.Point(8, 482);
            this.checkBoxX7.Name = "checkBoxX7";
            this.checkBoxX7.Size = new System.Drawing.Size(190, 22);
            this.checkBoxX7.Visible = false;
            // 
            // buttonX1
            // 
            this.buttonX1.Location = new System.Drawing.Point(120, 490);
            this.buttonX1.Name = "buttonX1";
            this.buttonX1.Size = new System.Drawing.Size(78, 24);
            this.buttonX1.TabIndex = 10;
            this.buttonX1.Text = "Search";
            this.buttonX1.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // buttonX2
            // 
            this.buttonX2.Enabled = false;
            this.buttonX2.Location = new System.Drawing.Point(120, 520);
            this.buttonX2.Name = "buttonX2";
            this.buttonX2.Size = new System.Drawing.Size(78, 24);
            this.buttonX2.TabIndex = 11;
            this.buttonX2.Text = "Print";
            this.buttonX2.Click += new System.EventHandler(this.buttonX2_Click);
            // 
            // buttonX3
            // 
            this.buttonX3.Enabled = false;
            this.buttonX3.Location = new System.Drawing.Point(120, 550);
            this.buttonX3.Name = "buttonX3";
            this.buttonX3.Size = new System.Drawing.Size(78, 24);
            this.buttonX3.TabIndex = 12;
            this.buttonX3.Text = "Export";
            this.buttonX3.Click += new System.EventHandler(this.buttonX3_Click);
            // 
            // expandableSplitter1
            // 
            this.expandableSplitter1.Location = new System.Drawing.Point(207, 0);
            this.expandableSplitter1.Name = "expandableSplitter1";
            this.expandableSplitter1.Size = new System.Drawing.Size(3, 742);
            this.expandableSplitter1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Name = "panel1";
            this.panel1.TabIndex = 1;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.labelX1);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(782, 24);
            // 
            // labelX1
            // 
            this.labelX1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelX1.Name = "labelX1";
            this.labelX1.Text = "Loading Data... Please Wait.";
            this.labelX1.TextAlignment = System.Drawing.StringAlignment.Center;
            this.labelX1.Visible = false;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.rp);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Name = "panel3";
            // 
            // rp
            // 
            this.rp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rp.Name = "rp";
            this.rp.TabIndex = 0;
            // 
            // CommomPlanDetails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(992, 742);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.expandableSplitter1);
            this.Controls.Add(this.expandablePanel1);
            this.Name = "CommomPlanDetails";
            this.Text = "Patrol Result Details";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CommomPlanDetails_FormClosing);
            this.Load += new System.EventHandler(this.CommomPlanDetails_Load);
            this.expandablePanel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dateTimeInput2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateTimeInput1)).EndInit();
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
