/*
 * Provides the dialog for adding a row to UnitTable or renaming one, with pUnitID 0 meaning add.
 * The constructor opens an OleDb connection that FindRepeat, GetNewUnitID and the save in
 * buttonX2_Click share, and FormClosing releases it. Saving checks for empty text, a 16-byte
 * GB2312 limit and duplicate names, then inserts under a computed UnitID or updates by ID. After
 * each save the parent ItemManage reloads its units, and in add mode the user can keep adding
 * names after the first prompt.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data.OleDb;
using CardReader;

namespace CardReader
{
    public partial class ItemUnitEditor : DevComponents.DotNetBar.Office2007Form
    {
        /// <summary>
        /// Module key given as the first argument of every cStr.GetStr call here.
        /// </summary>
        const string mName = "ItemUnitEditor";
        /// <summary>
        /// 0 selects add mode; otherwise it is the UnitID being renamed. LoadInterface, Load and
        /// the save all read it, so set it before showing the form.
        /// </summary>
        public int pUnitID;
        public string pUnitName = "";
        /// <summary>
        /// Opened in the constructor and shared by all queries; FormClosing closes and disposes it.
        /// </summary>
        OleDbConnection cnn = new OleDbConnection();
        /// <summary>
        /// Private, so it starts false for each dialog: the first add prompts, and later adds just
        /// clear the box.
        /// </summary>
        Boolean AskForMore;
        /// <summary>
        /// Cast to ItemManage after each save to call LoadUnits.
        /// </summary>
        public Form pParent;
        /// <summary>
        /// Set in LoadInterface from Settings.xml. When true, new IDs fill the lowest gap and are
        /// capped at 249; otherwise they follow the highest UnitID.
        /// </summary>
        Boolean DispatchDataToChild;

        public ItemUnitEditor()
        {
            InitializeComponent();

            try
            {
                // A failure to open only shows the message; later queries then fail inside their
                // own try blocks.
                CConnection cConnection = new CConnection(Application.StartupPath);
                cnn.ConnectionString = cConnection.getConnection();
                cnn.Open();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ItemUnitEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void ItemUnitEditor_Load(object sender, EventArgs e)
        {

            // Sets the title and captions from pUnitID, so pUnitID must already be set when the
            // form loads.
            LoadInterface();

            // Applies the default system font to each top-level control, ignoring any control that
            // throws.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                try
                {
                    this.Controls[i].Font = SystemFonts.DefaultFont;
                }
                catch (System.Exception)
                {
                }
            }
            if (pUnitID != 0)
            {
                textBoxX1.Text = pUnitName;
            }
        }

        private void LoadInterface()
        {
            if (pUnitID == 0)
            {
                this.Text = cStr.GetStr(mName, "Title1", "Add New Unit");
            }
            else
            {
                this.Text = cStr.GetStr(mName, "Title2", "Edit Unit Information");
            }

            label1.Text = cStr.GetStr(mName, "UnitName", "Unit Name:");
            buttonX2.Text = cStr.GetStr(mName, "OK", "&Save");
            buttonX1.Text = cStr.GetStr(mName, "Cancel", "&Cancel");

            //check if dispatch the data to child
            DispatchDataToChild = !(cStr.GetSet(Application.StartupPath + "\\Settings.xml",
                 "Settings", "DispatchDataToChildRoute", "0").Equals("0"));
        }

        /// <summary>
        /// Returns 1 when some other row already uses this name, 0 when none does, and -1 on a
        /// query error. With a nonzero UnitID that row is excluded, so saving an unchanged name in
        /// edit mode passes.
        /// </summary>
        private int FindRepeat(int UnitID, String UnitName)
        {
            OleDbCommand aCmd;
            int Loc = -1;

            aCmd = new OleDbCommand();
            aCmd.Connection = cnn;

            try
            {
                if (UnitID == 0)
                    aCmd.CommandText = "Select UnitID from UnitTable Where UnitName=?";
                else
                    aCmd.CommandText = "Select UnitID from UnitTable Where UnitName=?" +
                    " And UnitID<>" + UnitID;
                // OleDb fills ? by position; the parameter name is not used for matching.
                aCmd.Parameters.AddWithValue("@UnitName", UnitName);

                OleDbDataReader aRs = aCmd.ExecuteReader();
                if (aRs.Read())
                {
                    Loc = 1;
                }
                else
                {
                    Loc = 0;
                }
                aRs.Close();
                aRs.Dispose();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Loc = -1;
            }

            aCmd.Dispose();

            return Loc; 
        }

        /// <summary>
        /// Returns the UnitID for a new row, or -1 on error. With BaseIndex 1 the query sorts all
        /// UnitIDs descending and only the first row is read, giving the highest plus 1 (IDs 2 and
        /// 9 give 10; an empty table gives 1). With BaseIndex 0 the union collects ID-1 and ID+1
        /// values not in use, keeps those &gt;= 0 and returns the smallest: IDs 1,2,6 give
        /// candidates 0,3,5,7 and return 0, and an empty table gives 0.
        /// </summary>
        private int GetNewUnitID( int BaseIndex = 1 )
        {
            OleDbCommand aCmd;
            int Loc = -1;

            aCmd = new OleDbCommand();
            aCmd.Connection = cnn;

            try
            {
                if( BaseIndex == 1 )
                    aCmd.CommandText = "Select UnitID From UnitTable Order By UnitID DESC";
                else
                    aCmd.CommandText = "SELECT TOP 1 nid FROM (SELECT UnitID - 1 AS nid FROM UnitTable WHERE " +
                        "((UnitID - 1) NOT IN (SELECT UnitID FROM UnitTable AS UnitTable_3)) " +
                        "UNION" +
                        " SELECT UnitID + 1 AS nid FROM UnitTable AS UnitTable_2 WHERE ((UnitID + 1) NOT IN " +
                        "(SELECT UnitID FROM UnitTable AS UnitTable_1))) AS A " +
                        "WHERE (nid >= 0) ORDER BY nid";

                OleDbDataReader aRs = aCmd.ExecuteReader();
                if (aRs.Read())
                {
                    // Adding BaseIndex gives the step after the highest ID; for the gap query it
                    // adds nothing.
                    Loc = Convert.ToInt32(aRs[0].ToString()) + BaseIndex;
                }
                else
                {
                    Loc = BaseIndex;
                }
                aRs.Close();
                aRs.Dispose();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Loc = -1;
            }

            aCmd.Dispose();

            return Loc;
        }        

        private void buttonX2_Click(object sender, EventArgs e)
        {
            // Checks the raw text; nothing in this handler trims it, so the name is checked and
            // stored exactly as typed.
            if (textBoxX1.Text.Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoUnitName", "Please input unit name"), this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxX1.Focus();
                return;
            }

            // MaxLength caps input at 16 characters, but Chinese characters take two GB2312 bytes
            // each, so eight Chinese characters (16 bytes) pass and nine (18 bytes) are rejected.
            if (System.Text.Encoding.GetEncoding("GB2312").GetByteCount(textBoxX1.Text) > 16)
            {
                MessageBox.Show(cStr.GetStr(mName, "NameTooLong", "The unit name contains too many characters, the max length is 16 characters or 8 chinese words"),
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);                
                textBoxX1.Focus();
                return;
            }

            int Loc = 0;
            String str;
            str = textBoxX1.Text;

            //find repeat
            Loc = FindRepeat(pUnitID, str);
            // 1 means a duplicate and shows a message; -1 means FindRepeat already reported an
            // error. Either way the save stops.
            if (Loc != 0)
            {
                if (Loc > 0)
                {
                    MessageBox.Show(string.Format(cStr.GetStr(mName, "UnitNameRepeat", "The unit name {0} is exists, please input a new unit name."), str),
                        this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                textBoxX1.Focus();
                return;
            }

            OleDbCommand aCmd = new OleDbCommand();
            aCmd.Connection = cnn;

            try
            {
                if (pUnitID == 0)
                {
                    // Loc now holds the new UnitID: with dispatch on it comes from the gap query
                    // (BaseIndex 0), with it off from the highest ID plus 1.
                    Loc = GetNewUnitID(DispatchDataToChild ? 0 : 1);
                    // IDs up to 249 are accepted; a result of 250 or more is refused when dispatch
                    // is on.
                    if ((DispatchDataToChild) && (Loc > 249))
                    {
                        MessageBox.Show(cStr.GetStr(mName, "OutofID","The count of unit is up to 249, it's full"));
                        return;
                    }

                    // The ID is concatenated as an int, while the name is bound through the ?
                    // parameter.
                    aCmd.CommandText = "Insert Into UnitTable (UnitID, UnitName) Values (" + Loc +
                        ",?)";
                }
                else
                {
                    aCmd.CommandText = "Update UnitTable Set UnitName=?" +
                        " Where UnitID=" + pUnitID;
                }
                aCmd.Parameters.AddWithValue("@UnitName", str);
                aCmd.ExecuteNonQuery();

                //ask for add more
                if (pUnitID == 0)
                {
                    // Only the first add in this dialog asks; Yes keeps the dialog open and sets
                    // AskForMore so later adds skip the question.
                    if (!AskForMore)
                    {
                        if (MessageBox.Show(cStr.GetStr(mName, "AskForMore", "Unit added ok\nDo you want to add any more?"), this.Text,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            // The caller's ShowDialog receives this OK result.
                            this.DialogResult = DialogResult.OK;
                            this.Close();
                        }
                        else
                        {
                            textBoxX1.Text = "";
                            AskForMore = true;
                            ((ItemManage)pParent).LoadUnits();
                            textBoxX1.Focus();
                        }
                    }
                    else
                    {
                        // Later adds clear the box and refresh the parent list without asking.
                        textBoxX1.Text = "";
                        ((ItemManage)pParent).LoadUnits();
                    }
                }
                else
                {
                    ((ItemManage)pParent).LoadUnits();
                    // Edit mode closes after one successful rename.
                    this.DialogResult = DialogResult.OK;
                    aCmd.Dispose();
                    this.Close();
                }
            }
            catch (System.Exception ex)
            {
                // Any failure in the ID lookup, the insert or update, or the parent refresh lands
                // here and leaves the dialog open.
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            aCmd.Dispose();
        }

        private void textBoxX1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Enter triggers the save; the click handler does not read its arguments, so null
                // is passed.
                this.buttonX2_Click(this, null);
            }
        }

    }
}
