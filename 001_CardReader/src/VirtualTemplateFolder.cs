/*
 * Asks the user for a name under which to save a plan template, and refuses empty names and names
 * already in use. The constructor opens an OleDb connection from the CConnection string built with
 * the startup path. Load shows the localized texts, puts the caller's FileName in the box and
 * lists every saved TemplateName in sorted order. Save accepts a name only if it differs from
 * every listed one, then stores it in FileName and ends with OK. FormClosing releases the
 * connection, so a caller sets FileName before showing the dialog and reads it back after OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;

namespace CardReader
{
    /// <summary>
    /// Asks the name a new plan template is saved under (PlanTemplates.TemplateName). The
    /// templates already saved are listed; a name may be used once.
    /// </summary>
    public partial class VirtualTemplateFolder : DevComponents.DotNetBar.Office2007Form
    {
        const string mName = "VirtualTemplateFolder";
        /// <summary>
        /// Prefills the name box on Load; after OK it holds the trimmed name that was accepted.
        /// </summary>
        public string FileName = "";
        OleDbConnection cnn = new OleDbConnection();

        public VirtualTemplateFolder()
        {
            InitializeComponent();

            // If opening fails, only the message is shown; the dialog still opens, Load's query
            // then fails into its own catch, and the list stays empty.
            try
            {
                CConnection cConnection = new CConnection(Application.StartupPath);
                cnn.ConnectionString = cConnection.getConnection();
                cnn.Open();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Runs after Save too, because Save calls Close; the connection stays open for the
        /// dialog's whole life.
        /// </summary>
        private void VirtualTemplateFolder_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void VirtualTemplateFolder_Load(object sender, EventArgs e)
        {
            this.Text = cStr.GetStr(mName, "Title", "Save Plan Template");
            label1.Text = cStr.GetStr(mName, "Templates", "Saved templates:");
            label2.Text = cStr.GetStr(mName, "TemplateName", "Template Name:");
            buttonX2.Text = cStr.GetStr(mName, "OK", "&Save");
            buttonX1.Text = cStr.GetStr(mName, "Cancel", "&Cancel");
            textBoxX1.Text = FileName;

            OleDbCommand aCmd = new OleDbCommand();
            aCmd.Connection = cnn;
            try
            {
                aCmd.CommandText = "Select TemplateName From PlanTemplates Order By TemplateName";
                OleDbDataReader aRs = aCmd.ExecuteReader();
                while (aRs.Read())
                {
                    listBox1.Items.Add(aRs[0].ToString());
                }
                aRs.Close();
                aRs.Dispose();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            aCmd.Dispose();
        }

        private void buttonX2_Click(object sender, EventArgs e)
        {
            // The trimmed text is what is checked and returned, so "  Night " is saved as "Night"
            // and also matches a listed "night".
            string str = textBoxX1.Text.Trim();
            if (str.Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoName", "Please input template name"), this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxX1.Focus();
                return;
            }
            // The list holds every saved name, and names are compared as the database does,
            // ignoring case.
            foreach (object o in listBox1.Items)
            {
                if (string.Compare(o.ToString(), str, true) == 0)
                {
                    MessageBox.Show(string.Format(cStr.GetStr(mName, "NameRepeat", "The template name {0} is exists, please input a new name."), str),
                        this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    textBoxX1.Focus();
                    return;
                }
            }
            FileName = str;
            // Setting DialogResult before Close makes ShowDialog return OK; the Cancel button
            // returns Cancel through its designer-set DialogResult.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void textBoxX1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter arrives as '\r' and acts as Save; the null event argument is harmless because
            // buttonX2_Click reads neither of its arguments.
            if (e.KeyChar == '\r')
            {
                this.buttonX2_Click(this, null);
            }
        }
    }
}
