namespace CardReader
{
    partial class Main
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.mnuCommunication = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRoutes = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPersonnel = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuBaseData = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuPlans = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuReports = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSystem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuWindow = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCommunication,
            this.mnuRoutes,
            this.mnuPersonnel,
            this.mnuBaseData,
            this.mnuPlans,
            this.mnuReports,
            this.mnuSystem,
            this.mnuWindow});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.MdiWindowListItem = this.mnuWindow;
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(800, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // mnuCommunication
            // 
            this.mnuCommunication.Name = "mnuCommunication";
            this.mnuCommunication.Text = "&Communication";
            // 
            // mnuRoutes
            // 
            this.mnuRoutes.Name = "mnuRoutes";
            this.mnuRoutes.Text = "&Routes";
            // 
            // mnuPersonnel
            // 
            this.mnuPersonnel.Name = "mnuPersonnel";
            this.mnuPersonnel.Text = "&Personnel";
            // 
            // mnuBaseData
            // 
            this.mnuBaseData.Name = "mnuBaseData";
            this.mnuBaseData.Text = "&Base Data";
            // 
            // mnuPlans
            // 
            this.mnuPlans.Name = "mnuPlans";
            this.mnuPlans.Text = "P&lans";
            // 
            // mnuReports
            // 
            this.mnuReports.Name = "mnuReports";
            this.mnuReports.Text = "R&eports";
            // 
            // mnuSystem
            // 
            this.mnuSystem.Name = "mnuSystem";
            this.mnuSystem.Text = "&System";
            // 
            // mnuWindow
            // 
            this.mnuWindow.Name = "mnuWindow";
            this.mnuWindow.Text = "&Window";
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 560);
            this.Controls.Add(this.menuStrip1);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Guard Patrol Management";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.Main_Load);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuCommunication;
        private System.Windows.Forms.ToolStripMenuItem mnuRoutes;
        private System.Windows.Forms.ToolStripMenuItem mnuPersonnel;
        private System.Windows.Forms.ToolStripMenuItem mnuBaseData;
        private System.Windows.Forms.ToolStripMenuItem mnuPlans;
        private System.Windows.Forms.ToolStripMenuItem mnuReports;
        private System.Windows.Forms.ToolStripMenuItem mnuSystem;
        private System.Windows.Forms.ToolStripMenuItem mnuWindow;
    }
}
