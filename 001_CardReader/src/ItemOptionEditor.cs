/*
 * Shows a small dialog that adds a new named option row to LogicTable or renames an existing one,
 * depending on whether the caller set pOptionID to 0. The constructor opens one OleDb connection,
 * which FindRepeat, GetNewOptionID and the save in buttonX1_Click all share; FormClosing closes
 * it. On OK the name is trimmed and checked for being empty, for its GB2312 byte length and for
 * duplicates, then inserted under a freshly computed LogicID or updated in place. After a save the
 * parent ItemManage form reloads its option list, and in add mode the user may keep entering names
 * without closing the dialog.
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
    public partial class ItemOptionEditor : DevComponents.DotNetBar.Office2007Form
    {
        /// <summary>
        /// Module key passed as the first argument to each cStr.GetStr call in this form.
        /// </summary>
        const string mName = "ItemOptionEditor";
        /// <summary>
        /// 0 means add mode; any other value is the LogicID to rename. The caller sets it before
        /// showing the form, since Load and buttonX1_Click both read it.
        /// </summary>
        public int pOptionID;
        /// <summary>
        /// Current name, copied into the text box on Load only in edit mode.
        /// </summary>
        public string pOptionName = "";
        /// <summary>
        /// Single connection opened in the constructor and used by every query here; FormClosing
        /// closes and disposes it.
        /// </summary>
        OleDbConnection cnn = new OleDbConnection();
        /// <summary>
        /// Once true, later adds skip the "add more?" prompt and just clear the box. It is public,
        /// so a caller can set it before showing the form to suppress the prompt from the start.
        /// </summary>
        public Boolean AskForMore;
        /// <summary>
        /// Must be an ItemManage form, because after each save it is cast and its LoadOptions is
        /// called to refresh the list.
        /// </summary>
        public Form pParent;
        /// <summary>
        /// Chooses the ID strategy in buttonX1_Click: true takes the highest LogicID plus one and
        /// caps at 249, false takes the lowest unused ID next to an existing one.
        /// </summary>
        Boolean DispatchDataToChild;

        public ItemOptionEditor()
        {
            InitializeComponent();

            try
            {
                // If building or opening the connection fails, only a message is shown; the form
                // still opens, and each later query fails inside its own try block and reports the
                // error.
                CConnection cConnection = new CConnection(Application.StartupPath);
                cnn.ConnectionString = cConnection.getConnection();
                cnn.Open();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void ItemOptionEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Close only when open, since the constructor may have failed to open the connection.
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        private void ItemOptionEditor_Load(object sender, EventArgs e)
        {
            LoadInterface();

            // Resets the font of each top-level control to the system default; a failure on one
            // control is swallowed so the rest are still updated.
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

            // Overrides the title LoadInterface just set, choosing add or edit wording by
            // pOptionID.
            if (pOptionID == 0)
            {
                this.Text = cStr.GetStr(mName, "Title1", "Add New Option Item");
            }
            else
            {
                this.Text = cStr.GetStr(mName, "Title2", "Edit Option Item");
            }

            label1.Text = cStr.GetStr(mName, "OptionName", "Option Name:");
            buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");

            if (pOptionID != 0)
            {
                textBoxX1.Text = pOptionName;                
            }
        }

        /// <summary>
        /// Only this method sets DispatchDataToChild; Load calls it before setting the title.
        /// </summary>
        private void LoadInterface()
        {
            this.Text = cStr.GetStr(mName, "Title", "");
            // Any returned value other than "0" turns child dispatch on.
            DispatchDataToChild = !cStr.GetSet(Application.StartupPath + "\\Settings.xml",
                 "Settings", "DispatchDataToChildRoute", "0").Equals("0");           
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            int Loc;
            String str;

            // Validation, the duplicate check and the saved value all use the trimmed text, so
            // leading or trailing spaces never reach the table.
            str = textBoxX1.Text.Trim();

            //must input label name
            if (str.Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoOptionName", "Please input the option name"), this.Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxX1.Focus();
                return;
            }

            // The text box limits input to 12 characters, but GB2312 stores Chinese characters in
            // two bytes each, so the byte count is checked too: six Chinese characters give 12
            // bytes and pass, seven give 14 and are rejected.
            if (System.Text.Encoding.GetEncoding("GB2312").GetByteCount(str) > 12)
            {
                MessageBox.Show(cStr.GetStr(mName, "NameTooLong", "The option name contains too many characters, it's max length is 12 characters or 6 chinese words"),
                    this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                textBoxX1.Focus();
                return;
            }

            //find repeat
            Loc = FindRepeat(pOptionID, str);
            // FindRepeat returns 1 for a duplicate, 0 for none and -1 after a query error it has
            // already reported. Only 1 shows the duplicate message, but both 1 and -1 stop the
            // save.
            if (Loc != 0)
            {
                if (Loc > 0)
                {
                    MessageBox.Show(string.Format(cStr.GetStr(mName, "OptionRepeat", "The option name {0} is exists, please input a new option name."), str),
                        this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                textBoxX1.Focus();
                return;
            }

            OleDbCommand aCmd = new OleDbCommand();
            aCmd.Connection = cnn;

            try
            {
                int OptionNum;
                if (pOptionID == 0)
                {
                    // With dispatch on, BaseIndex 1 gives the highest LogicID plus one; with it
                    // off, BaseIndex 0 gives the lowest free ID beside an existing one.
                    OptionNum = GetNewOptionID(DispatchDataToChild ? 1 : 0);
                    // IDs 0 to 249 fit; for example, a highest existing ID of 249 yields 250 and
                    // the insert is refused.
                    if ((DispatchDataToChild) && (OptionNum > 249))
                    {
                        MessageBox.Show(cStr.GetStr(mName, "OutofID", "The optional item count is up to 250, it's full"));
                        return;
                    }

                    // The new ID is an int concatenated into the SQL, while the name goes through
                    // the ? parameter.
                    aCmd.CommandText = "Insert Into LogicTable (LogicID, LogicName) Values (" + OptionNum +
                        ",?)";
                }
                else
                {
                    aCmd.CommandText = "Update LogicTable Set LogicName=?" +
                        " Where LogicID=" + pOptionID;
                }
                // OleDb binds ? placeholders by position, so this single parameter fills the one ?
                // in either statement; its name is not matched.
                aCmd.Parameters.AddWithValue("@LogicName", textBoxX1.Text.Trim());
                aCmd.ExecuteNonQuery();
                // Loc is reused as the save outcome: 0 on success, -1 after an error. Only 0
                // continues to the follow-up below.
                Loc = 0;
            }
            catch (System.Exception ex)
            {
                Loc = -1;
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            aCmd.Dispose();

            if (Loc == 0)
            {
                //ask for add more
                if (pOptionID == 0)
                {
                    // Only the first successful add asks whether to continue; answering Yes sets
                    // AskForMore so later adds keep the dialog open without asking.
                    if (!AskForMore)
                    {
                        if (MessageBox.Show(cStr.GetStr(mName, "AskForMore", "Unit saved ok\nDo you want to add more unit?"), this.Text,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            // Setting DialogResult before Close lets the caller's ShowDialog
                            // return OK.
                            this.DialogResult = DialogResult.OK;
                            this.Close();
                        }
                        else
                        {
                            textBoxX1.Text = "";
                            AskForMore = true;
                            ((ItemManage)pParent).LoadOptions();
                            textBoxX1.Focus();
                        }
                    }
                    else
                    {
                        ((ItemManage)pParent).LoadOptions();
                        // Later adds refresh the parent list and clear the box without prompting.
                        textBoxX1.Text = "";
                    }
                }
                else
                {
                    ((ItemManage)pParent).LoadOptions();
                    // Edit mode closes after one successful rename.
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Returns the ID for a new LogicTable row, or -1 after a query error. With BaseIndex 1 it
        /// reads the highest LogicID and adds 1 (IDs 3 and 7 give 8; an empty table gives 1). With
        /// BaseIndex 0 the union lists every neighbour, ID-1 or ID+1, that is not already taken,
        /// drops negatives and takes the smallest: IDs 0,1,2,5 give candidates 3,4,6 and return 3,
        /// and an empty table gives 0.
        /// </summary>
        private int GetNewOptionID(int BaseIndex = 1)
        {
            OleDbCommand aCmd;
            int Loc = -1;

            aCmd = new OleDbCommand();
            aCmd.Connection = cnn;

            try
            {
                if (BaseIndex == 1)
                    aCmd.CommandText = "Select Top 1 LogicID From LogicTable Order By LogicID DESC";
                else
                    aCmd.CommandText = "SELECT TOP 1 nid FROM (SELECT LogicID - 1 AS nid FROM LogicTable WHERE " +
                        "((LogicID - 1) NOT IN (SELECT LogicID FROM LogicTable AS LogicTable_3)) " +
                        "UNION" +
                        " SELECT LogicID + 1 AS nid FROM LogicTable AS LogicTable_2 WHERE ((LogicID + 1) NOT IN " +
                        "(SELECT LogicID FROM LogicTable AS LogicTable_1))) AS A " +
                        "WHERE (nid >= 0) ORDER BY nid";

                OleDbDataReader aRs = aCmd.ExecuteReader();
                if (aRs.Read())
                {
                    // aRs[0] is the top row's value, converted through its string form. BaseIndex
                    // is added as the step above it, which adds nothing for the gap query.
                    Loc = Convert.ToInt32(aRs[0].ToString()) + BaseIndex;
                }
                else
                {
                    // No row means an empty table, so numbering starts at BaseIndex.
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

        /// <summary>
        /// Returns 1 if another row already has this name, 0 if not, and -1 when the query throws.
        /// In edit mode the row being edited is excluded, so keeping the same name does not count
        /// as a duplicate.
        /// </summary>
        private int FindRepeat(int OptionID, String OptionName)
        {
            OleDbCommand aCmd;
            int Loc = -1;

            aCmd = new OleDbCommand();
            aCmd.Connection = cnn;

            try
            {
                if (OptionID == 0)
                    aCmd.CommandText = "Select LogicName From LogicTable Where LogicName=?";
                else
                    aCmd.CommandText = "Select LogicName From LogicTable Where LogicName=?" +
                        " And LogicID<>" + OptionID;
                aCmd.Parameters.AddWithValue("@LogicName", OptionName);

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
                // Loc keeps its initial -1 here, which the caller treats as a stop without the
                // duplicate message.
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            aCmd.Dispose();

            return Loc;
        }

        private void textBoxX1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in the name box runs the same save path as the OK button; the handler does not
            // read its arguments, so null is passed.
            if (e.KeyChar == '\r')
            {
                this.buttonX1_Click(this, null);
            }
        }
    }
}
