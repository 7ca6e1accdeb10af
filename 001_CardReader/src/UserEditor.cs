/*
 * Runs a dialog that adds or edits one operator row in the Operator table over OleDb, including
 * its name, password, remark, manage group and one true/false column per right. The constructor
 * opens one connection that every query shares. Load then fills labels, the group combo and the
 * rights list, and either loads the edited user or trims the list to the rights the logged-in user
 * holds. OK sends control to AddNewUser when iUserID is 0 and to UpdateUserInfo otherwise. Callers
 * set iUserID and sName before showing the form, and read them back after it returns OK.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data;
using Client = CardReader;

namespace CardReader
{
    public partial class UserEditor : DevComponents.DotNetBar.Office2007Form
    {
        /// <summary>
        /// Section key passed to every cStr.GetStr and ParamStr lookup, so all localized text for
        /// this dialog comes from one section.
        /// </summary>
        const string mName="UserEditor";
        /// <summary>
        /// Zero selects add mode and any other value is the Operator ID being edited. After a
        /// successful add it holds the newly assigned ID.
        /// </summary>
        public int iUserID = 0;
        public int iGroupID = 0;
        /// <summary>
        /// Right names, each used both as an Operator column name and as a list item Name.
        /// LoadRightList reassigns this from a comma-separated list before use.
        /// </summary>
        private string[] RtArray = new string[]{"Download","Upload","Init","AddUser","ClearMeter","ExportFile",
        "Plan","CardManage","EditCheckItem","BaseData","SystemSetting","SetRoute","SetTeam"};
        /// <summary>
        /// Descriptions matched to RtArray by index. LoadRightList may replace them with a
        /// newline-split localized list.
        /// </summary>
        private string[] RtDescription = new string[] {"Allow to read data from patrol device",
            "Allow to upgrade the device settings",
            "Allow to clear all the data in the database",
            "Allow to Add/Remove/Edit system user",
            "Allow to clear the device data(Exclude fingerprint information)",
            "Allow to export or print the patrol data",
            "Allow to set or edit the patrol plan",
            "Allow to Add/Remove/Change the place card, user card and user fingerprint information",
        "Allow to edit the check items",
        "Allow to Add/Remove/Edit the base data",
        "Allow to config the system options(Important)",
        "Allow to Add/Remove/Edit the patrol route",
        "Allow to Add/Remove/Edit the patrol team"}; 
         
        /// <summary>
        /// Maps right name to description. Its keys drive the per-right loops in LoadUser and
        /// ApplyOwnerPermission, and it is cleared and set to null when the form closes.
        /// </summary>
        Hashtable rtTable=new Hashtable();
        /// <summary>
        /// Single connection shared by every query in the form. It is opened in the constructor and
        /// closed in FormClosing.
        /// </summary>
        private OleDbConnection cnn = new OleDbConnection();
        
        /// <summary>
        /// Name shown in the user name box when editing. After a successful save it holds the
        /// trimmed name that was written.
        /// </summary>
        public string sName="";
        /// <summary>
        /// True while Load fills the list, so check changes made by code pass listViewEx1_ItemCheck
        /// unchanged.
        /// </summary>
        private bool isLoading = true;
        public UserEditor()
        {
            InitializeComponent();
            // The connection string is built from the application's startup folder.
            Client.CConnection conn = new Client.CConnection(Application.StartupPath);
            // A failed open is swallowed here, leaving the connection closed for the queries that
            // follow.
            try
            {
                cnn.ConnectionString = conn.getConnection();
                cnn.Open();
            }
            catch (System.Exception)
            {

            }
        }

        private void UserEditor_Load(object sender, EventArgs e)
        {
            // Only direct children of the form are visited here; controls inside the group panels
            // are not reached by this loop.
            for (int i = 0; i < this.Controls.Count; i++)
            {
                try
                {
                    this.Controls[i].Font = SystemFonts.DefaultFont;
                }
                catch (System.Exception) { 
                
                }
            }
            // Order matters. Labels come first, then groups, because InitGroupList may select the
            // current user's group. The rights list must exist before LoadUser checks its items or
            // ApplyOwnerPermission removes them.
            isLoading = true;
            LoadInterface();
            InitGroupList();
            LoadRightList();
            // Edit mode shows the stored rights. Add mode instead limits the offered rights to
            // those the logged-in user has.
            if (iUserID != 0)
            {
                LoadUser(iUserID);
            }
            else {
                ApplyOwnerPermission(UserInfo.UserID.ToString());
            }
            // From here on, manual check changes are subject to the rule in listViewEx1_ItemCheck.
            isLoading = false;
        }
        /// <summary>
        /// Reads the Operator row for the given ID and copies its Mark into the edit-mode remark
        /// box. It then removes every right item whose column is false for that user. For example,
        /// if the creator's Plan column is false, the Plan item disappears and AddNewUser writes no
        /// Plan column. If no row is found, the list stays as it is. Exceptions are not caught
        /// here.
        /// </summary>
        private void ApplyOwnerPermission(string UserID)
        {
            
            using (OleDbCommand cmd = new OleDbCommand())
            {
                cmd.Connection = cnn;
                cmd.CommandText = "Select * from Operator Where ID=" + UserID;
                cmd.Connection = cnn;
                using (OleDbDataAdapter ada = new OleDbDataAdapter())
                {
                    ada.SelectCommand = cmd;
                    using (DataTable table = new DataTable())
                    {
                        ada.Fill(table);
                        if (table.Rows.Count > 0)
                        {
                            textBoxX2.Text = table.Rows[0]["Mark"].ToString();
                            // The loop enumerates rtTable rather than the list items, so removing
                            // items inside the loop does not alter the collection being
                            // enumerated.
                            foreach (DictionaryEntry de in rtTable)
                            {//remove all funcitons that current user cannot use.
                                // bool.Parse expects the column text to read True or False.
                                if (!bool.Parse(table.Rows[0][de.Key.ToString()].ToString()))
                                {
                                    // Items carry column names as their Name, so Find locates
                                    // them; the length check skips keys with no matching item.
                                    if (listViewEx1.Items.Find(de.Key.ToString(), false).Length > 0)
                                        listViewEx1.Items.Remove(listViewEx1.Items.Find(de.Key.ToString(), false)[0]);
                                }
                            }   
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Loads the edited user into the form: the name from sName, the remark into textBoxX2,
        /// each right's check state from its column, and the matching group in the combo. Any
        /// exception, including a right key with no list item for Find(...)[0], is shown in a
        /// message box.
        /// </summary>
        private void LoadUser(int UserID)
        {
            textBox1.Text = sName;
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter ada = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            try
            {
                cmd.CommandText = "Select * from Operator Where ID=" + UserID;
                cmd.Connection = cnn;
                ada.SelectCommand = cmd;
                ada.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    textBoxX2.Text = ds.Tables[0].Rows[0]["Mark"].ToString();
                    foreach (DictionaryEntry de in rtTable)
                    {
                        listViewEx1.Items.Find(de.Key.ToString(), false)[0].Checked = bool.Parse(ds.Tables[0].Rows[0][de.Key.ToString()].ToString());
                    }
                }

                // Compares the row's ManageGroupID with each ComboItem.ID. IDs -1 and 0 belong to
                // the two placeholder entries at the top of the combo.
                for (int i = 0; i < cboGroup.Items.Count; i++)
                {
                    ComboItem item = (ComboItem)cboGroup.Items[i];
                    if (int.Parse(ds.Tables[0].Rows[0]["ManageGroupID"].ToString()) == int.Parse(item.ID.ToString()))
                    {
                        cboGroup.SelectedIndex = i;
                        break;
                    }
                }
                // For operator 1, the group cannot be changed and the rights list shows no
                // checkboxes.
                if (iUserID == 1)
                {
                    cboGroup.Enabled = false;
                    listViewEx1.CheckBoxes = false;
                }
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // These calls sit after the catch, which does not rethrow, so they run on both the
            // success and the error path.
            ds.Dispose();
            ada.Dispose();
            cmd.Dispose();
        }
        /// <summary>
        /// Fills rtTable, then selects the right columns from operator 1 and adds one list item per
        /// returned column. Each item is named after its column and shows the description as text
        /// and tooltip. The single column is widened to fit the longest description. On any error
        /// the list is emptied.
        /// </summary>
        private void LoadRightList()
        {
            string RightsList = cStr.GetStr(mName, "RightsList", "");

            // The rights are this fixed 14-name list, and each name must exist as a column in
            // Operator.
            RightsList = "Download,Upload,Init,AddUser,ClearMeter,ExportFile,Plan,CardManage,EditCheckItem,BaseData,SystemSetting,SetRoute,SetTeam,UpdateFinger";
            if (RightsList.Length != 0)
            {
                RtArray = RightsList.Split(',');
            }
            // Descriptions are separated by newlines and listed in the same order as the names.
            string descriptionList = cStr.GetStr(mName, "RightsDescription", "");
            if (descriptionList.Length != 0)
            {
                RtDescription = descriptionList.Split('\n');
            }
            // With 14 names but only the 13 built-in descriptions, this fallback loads 14 English
            // lines so that every name has a description at the same index.
            if (RtArray.Length > RtDescription.Length)
            {
                //default English content
                descriptionList = "Allow the data read from device\nallow to update system data to device\nallow to formatting all data\nallow to add,remove,change inspector\nallow to clear device's patrol date(fingerprint not included)\nallow to export system data through save,output and other\nallow to make,adjust patrol plan\nallow to add,remove,modify check spot,staff ID card and fingerprint information\nallow to change check item under check spot\nallow to set base data\nallow to process system configuration options(Be cautious with distribute this right) \nallow to set,remove,adjust patrol route\nallow to set,remove,adjust patrol team inspector's distribution\nAllow user to download, upload or delete fingerprints";
                RtDescription = descriptionList.Split('\n');
            }
            
            // Hashtable.Add throws on a repeated key, so each name may appear only once in
            // RtArray.
            int i = 0;
            for (i = 0; i < RtArray.Length; i++)
            {
                rtTable.Add(RtArray[i], RtDescription[i]);
            }
            // Produces " [Download] [Upload] ..."; after Trim and replacing spaces with commas it
            // becomes "[Download],[Upload],...". This works because no name contains a space.
            string fields = "";
            for (i = 0; i < RtArray.Length; i++)
            {
                fields += " [" + RtArray[i] + "]";
            }
            fields = fields.Trim().Replace(' ',',');
            // Only the column set of this result is used here, not the row's values.
            fields = "Select " + fields + " From Operator Where ID=1";
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter ada = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            
            try
            {
               
                cmd.CommandText = fields;
                cmd.Connection = cnn;
                ada.SelectCommand = cmd;
                ada.Fill(ds);
                ListViewItem it;
                string MaxString = "";
                // Items are added in the order the columns are returned. Their Names later become
                // column names in the INSERT and UPDATE statements.
                foreach (DataColumn item in ds.Tables[0].Columns)
                {
                    it = new ListViewItem();
                    it.Name = item.ColumnName;
                    if (rtTable.Contains(item.ColumnName))
                    {
                        it.Text = rtTable[item.ColumnName].ToString();
                        it.ToolTipText = it.Text;
                    }
                    listViewEx1.Items.Add(it);
                    if (it.Text.Length > MaxString.Length)
                        MaxString = it.Text;
                }
                Graphics g = listViewEx1.CreateGraphics();
                SizeF size=g.MeasureString(MaxString, listViewEx1.Font);
                // The width is the measured text width of the longest description plus 30 pixels.
                listViewEx1.Columns[0].Width = (int)size.Width + 30;
                g.Dispose();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // With an empty list, the add and update statements include no right columns.
                listViewEx1.Items.Clear();
            }
            ada.Dispose();
            ds.Dispose();
            cmd.Dispose();
        }
        private bool GetPermissionByPermissionName(string name)
        {
            bool b = false;
            return b;
        }
        /// <summary>
        /// Index 0 is a blank entry with ID -1, which ValidButton rejects. Index 1 is "Add New
        /// Group..." with ID 0, which opens ManageGroupEditor. Real groups from ManageGroup follow,
        /// sorted by name. Any user other than 1 gets their own group preselected and the combo
        /// locked.
        /// </summary>
        private void InitGroupList()
        {
          ComboItem it=new ComboItem();
          it.setValue("", -1);
          cboGroup.Items.Add(it);
          it = new ComboItem(cStr.GetStr(mName, "NewGroup", "Add New Group..."), 0);
          cboGroup.Items.Add(it);
            
          OleDbCommand cmd = new OleDbCommand();
          OleDbDataAdapter ada = new OleDbDataAdapter();
          DataSet ds = new DataSet();
          try
          {
              cmd.CommandText = "Select ManageGroupID,ManageGroupName from ManageGroup order by ManageGroupName";
              cmd.Connection = cnn;
              ada.SelectCommand = cmd;
              ada.Fill(ds);
              int index = 0;
              foreach (DataRow dr in ds.Tables[0].Rows)
              {
                  it = new ComboItem(dr[1].ToString(), int.Parse(dr[0].ToString()));
                  cboGroup.Items.Add(it);
                  if (UserInfo.UserID != 1 && dr[0].ToString().Equals(UserInfo.GroupID.ToString()))
                  {
                      // The +2 skips the two placeholder entries, so the third group read (index
                      // 2) lands at combo index 4. Setting SelectedIndex also runs
                      // comboBoxEx1_SelectedIndexChanged.
                      cboGroup.SelectedIndex = index + 2;
                  }
                  index++;
              }
              if (UserInfo.UserID != 1)
              {
                  cboGroup.Enabled = false;
              }
              cmd.Dispose();
              ds.Dispose();
              ada.Dispose();
          }
          catch (System.Exception ex) {
              MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Information);
          }
          finally 
          {
              cmd.Dispose();
              ds.Dispose();
              ada.Dispose();
          }
        }
        /// <summary>
        /// Shows groupPanel1 (password, confirm and remark textBoxX1) in add mode and groupPanel2
        /// (change-password fields and remark textBoxX2) in edit mode. The two panels share one
        /// location. All texts come from cStr, with English defaults.
        /// </summary>
        private void LoadInterface()
        {
            if (iUserID == 0)
            {
                groupPanel1.Visible = true;
                groupPanel2.Visible = false;
                this.Text = cStr.GetStr(mName, "Title1", "Add New User");
            }
            else
            {
                groupPanel2.Visible = true;
                groupPanel1.Visible = false;
                this.Text = cStr.GetStr(mName, "Title2", "Edit User Information");
            }
            labelX1.Text = cStr.GetStr(mName, "UserName", "User Name:");
            labelX2.Text = cStr.GetStr(mName, "Rights", "User Rights");
            labelX3.Text = cStr.GetStr(mName, "Password", "Password:");
            labelX4.Text = cStr.GetStr(mName, "PasswordConfirm", "Confirm Password:");
            labelX7.Text = cStr.GetStr(mName, "Remark", "Remark");
            checkBoxX1.Text = cStr.GetStr(mName, "ChangePassword", "Change Password");
            labelX6.Text = cStr.GetStr(mName, "OriginPassword", "Origin Password:");
            labelX5.Text = cStr.GetStr(mName, "NewPassword", "New Password:");
            labelX8.Text = cStr.GetStr(mName, "PasswordConfirm", "Confirm Password:");
            labelX9.Text = cStr.GetStr(mName, "Remark", "Remark:");
            buttonX1.Text = cStr.GetStr(mName, "OK", "&OK");
            buttonX2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");
            labelX10.Text = cStr.GetStr(mName, "ManageGroup", "Manage Group:");
            
        }

        #region Events
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            this.buttonX1.Enabled = ValidButton();
        }

        /// <summary>
        /// OK is allowed only when a group is selected, its ID is not -1, and the name is not
        /// blank. "Add New Group..." (ID 0) passes this check, so the save methods reject combo
        /// index 1 separately.
        /// </summary>
        private bool ValidButton()
        {
            if (cboGroup.SelectedItem == null)
            {
                return false;
            }
            if (textBox1.Text.Trim().Length == 0)
            {
                return false;
            }
            ComboItem cbi = (ComboItem)cboGroup.SelectedItem;
            if (int.Parse(cbi.ID.ToString()) == -1)
            {
                return false;
            }
            return true;
        }

        private void textBox1_Enter(object sender, EventArgs e)
        {
            textBox1.SelectAll();
        }

        /// <summary>
        /// Releases the rights table and the shared connection, so no query can run after closing.
        /// </summary>
        private void UserEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            rtTable.Clear();
            rtTable = null;
            if (cnn.State == ConnectionState.Open)
            {
                cnn.Close();
            }
            cnn.Dispose();
        }

        /// <summary>
        /// Choosing "Add New Group..." (ID 0) opens ManageGroupEditor modally. On OK the new group
        /// is appended using the editor's iGroupID and sName and then selected, which runs this
        /// handler again with a nonzero ID. On cancel the selection returns to the blank entry at
        /// index 0.
        /// </summary>
        private void comboBoxEx1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cboGroup.SelectedItem == null)
                return;
            // OK is recomputed before the dialog opens. Selecting the new item afterwards runs the
            // handler again and recomputes it.
            buttonX1.Enabled = ValidButton();
            ComboItem cbi = (ComboItem)cboGroup.SelectedItem;
            int groupID = int.Parse(cbi.ID.ToString());
            ManageGroupEditor fr = new ManageGroupEditor();
            
            if (groupID == 0)
            {
                DialogResult dr = fr.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    cbi = new ComboItem();
                    cbi.ID = fr.iGroupID;
                    cbi.Text = fr.sName;
                    cboGroup.Items.Add(cbi);
                    cboGroup.SelectedItem = cbi;
                }
                else
                {
                    cboGroup.SelectedIndex = 0;
                }
            }
            
            fr.Dispose();
        }

        /// <summary>
        /// The form closes with OK only when the save succeeded, so the caller can then read
        /// iUserID and sName.
        /// </summary>
        private void buttonX1_Click(object sender, EventArgs e)
        {
            bool b = false;
            int UID=iUserID;
            switch (UID)
            {
                case 0:
                    b = AddNewUser();
                    break;
                default:
                    b = UpdateUserInfo();
                    break;
            }
            if (b)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
        /// <summary>
        /// Checks the name, the optional password change, that the name is not used by another
        /// operator, and that a real group is chosen. It then updates the row, setting each right
        /// column to 1 or 0. It returns true only when ExecuteNonQuery reports exactly one row
        /// changed.
        /// </summary>
        private bool UpdateUserInfo()
        {
            if (textBox1.Text.Trim().Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoName", "The user name can not be blank"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (checkBoxX1.Checked)
            {
                // textBox5 holds the original password, textBox4 the new one and textBox6 its
                // confirmation.
                if (!CheckOriginPassword(iUserID, textBox5.Text))
                {
                    MessageBox.Show(cStr.GetStr(mName, "OriginPwdError", "Origin Password Error"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                if (!textBox4.Text.Equals(textBox6.Text))
                {
                    MessageBox.Show(cStr.GetStr(mName, "PasswordConfirmError", "Confirm Password Error."), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            string UserName = textBox1.Text.Trim();
            // CheckUser returns -1 after it has already shown a query error; otherwise it returns
            // how many other operators use this name.
            int i = CheckUser(UserName, iUserID);
            if (i == -1)
                return false;
            if (i != 0)
            {
                MessageBox.Show(cStr.ParamStr(cStr.GetStr(mName, "UserExist", "The user name '#1' has been occupied."), new string[] { UserName }), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Indexes 0 and 1 are the blank entry and "Add New Group...".
            if (cboGroup.SelectedItem == null || cboGroup.SelectedIndex == -1 || cboGroup.SelectedIndex == 0 || cboGroup.SelectedIndex==1)
            {
                MessageBox.Show(cStr.GetStr(mName, "NeedGroup", "Please choose a manage group for this user."));
                return false;
            }
            string fields = "";
            for (i = 0; i < listViewEx1.Items.Count; i++)
            {
                fields += " [" + listViewEx1.Items[i].Name + "]=" + (listViewEx1.Items[i].Checked ? 1 : 0) ;
            }
            fields = fields.Trim().Replace(' ', ',');
            
            string cmdStr = "";
            string psw = null;
            // OleDb fills ? markers by position, so the AddWithValue calls below must follow the
            // order Name, Mark, then Pwd when it is present.
            ComboItem cbi = (ComboItem)cboGroup.SelectedItem;
            if (checkBoxX1.Checked)
            {
                RijndaelCrypto rc=new RijndaelCrypto();
                // The password is encrypted twice, the same transform CheckOriginPassword and
                // AddNewUser apply, so stored values compare equal.
                psw = rc.Encrypto(rc.Encrypto(textBox4.Text));
                cmdStr = "Update Operator set [Name]=?, Mark=?, ManageGroupID="
                    + int.Parse(cbi.ID.ToString()) + ", Pwd=?, " +  fields +  " Where ID=" + iUserID;
            }
            else
            {
                cmdStr = "Update Operator set [Name]=?, Mark=?, ManageGroupID="
                    + int.Parse(cbi.ID.ToString()) + ", " + fields + " Where ID=" + iUserID;
            }
            OleDbCommand cmd = new OleDbCommand();
            try
            {
                cmd.CommandText = cmdStr;
                cmd.Connection = cnn;
                cmd.Parameters.AddWithValue("@Name", UserName);
                cmd.Parameters.AddWithValue("@Mark", textBoxX2.Text);
                if (psw != null)
                {
                    cmd.Parameters.AddWithValue("@Pwd", psw);
                }
                i=cmd.ExecuteNonQuery();
                
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
            // Updates sName so the caller sees the name that was saved.
            sName = UserName;
            return (i == 1); 
        }
        /// <summary>
        /// Encrypts the typed password twice and looks for a row with this ID and that stored Pwd.
        /// It returns true only for exactly one match; query errors are shown and give false.
        /// </summary>
        private bool CheckOriginPassword(int UID, string pwd)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter ada = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            RijndaelCrypto rc = new RijndaelCrypto();
            string newPwd = rc.Encrypto(rc.Encrypto(pwd));
            int i = 0;
            try
            {
                cmd.CommandText = "Select * from Operator Where ID=" + UID + " And Pwd=?";
                cmd.Parameters.AddWithValue("@Pwd", newPwd);
                cmd.Connection = cnn;
                ada.SelectCommand = cmd;
                ada.Fill(ds);
                i = ds.Tables[0].Rows.Count;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                i = 0;
            }
            ds.Dispose();
            ada.Dispose();
            cmd.Dispose();
            return (i == 1);
        }
        /// <summary>
        /// Checks the name, that textBox2 and textBox3 match, that a real group is chosen, and that
        /// the name is unused. It then takes the next ID and inserts the row with every right
        /// column. On success it stores the new ID and name for the caller.
        /// </summary>
        private bool AddNewUser()
        {
            if (textBox1.Text.Trim().Length == 0)
            {
                MessageBox.Show(cStr.GetStr(mName, "NoName","The user name can not be blank"), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false; 
            }
            if (textBox2.Text != textBox3.Text)
            {
                MessageBox.Show(cStr.GetStr(mName,"PasswordConfirmError","Confirm Password Error."), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            if (cboGroup.SelectedIndex == -1 || cboGroup.SelectedIndex == 0 || cboGroup.SelectedIndex == 1)
            {
                MessageBox.Show(cStr.GetStr(mName, "NeedGroup", "Please choose a manage group for this user."));
                return false;
            }
            string UserName = textBox1.Text.Trim();
            int i = CheckUser(UserName,0);
            if (i == -1)
                return false;
            if (i != 0)
            {
                MessageBox.Show(cStr.ParamStr(cStr.GetStr(mName,"UserExist","The user name '#1' has been occupied."),new string[]{UserName}), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // -1 means a query error and 0 means the table was empty; both stop the add, so at
            // least one operator row must already exist.
            int ID = GetNewUserID();
            if (ID == -1)
                return false;
            if (ID == 0)
            {
                return false;
            }
            int j = 0;
            string fields = "";
            string fieldValue = "";
            // Builds the column and value lists in the same order. For example, Download checked
            // and Upload unchecked give "[Download],[Upload]" and "1,0".
            for (j = 0; j < listViewEx1.Items.Count; j++)
            {
                fields += " [" + listViewEx1.Items[j].Name + "]";
                fieldValue += " " + (listViewEx1.Items[j].Checked ? 1 : 0);
            }
            fields = fields.Trim().Replace(' ', ',');
            fieldValue = fieldValue.Trim().Replace(' ', ',');
            RijndaelCrypto rc = new RijndaelCrypto();
            ComboItem cbi = (ComboItem)cboGroup.SelectedItem;  
            // The three ? markers stand for Name, PWD and Mark, in the same order as the
            // AddWithValue calls below. ID and group ID are written as numbers.
            string insertCmd = "Insert into Operator (ID,[Name],PWD,Mark,ManageGroupID," + fields + ") values (" + ID.ToString()
                + ",?,?,?," + cbi.ID.ToString() + "," + fieldValue + ")";
            OleDbCommand cmd = new OleDbCommand(insertCmd, cnn);
            cmd.Parameters.AddWithValue("@Name", UserName);
            cmd.Parameters.AddWithValue("@PWD", rc.Encrypto(rc.Encrypto(textBox2.Text)));
            // The remark comes from the add-mode box textBoxX1.
            cmd.Parameters.AddWithValue("@Mark", textBoxX1.Text);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                cmd.Dispose();
                return false;
            }
            iUserID = ID;
            sName = UserName;
            cmd.Dispose();
            return true;
        }
        /// <summary>
        /// Returns the highest ID plus 1, so a maximum ID of 7 gives 8. It returns 0 for an empty
        /// table and -1 after a query error, which is shown first.
        /// </summary>
        private int GetNewUserID()
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter ada = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            int i = 0;
            try
            {
                cmd.CommandText = "Select top 1 ID from Operator Order By ID DESC";
                cmd.Connection = cnn;
                ada.SelectCommand = cmd;
                ada.Fill(ds);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    i = int.Parse(ds.Tables[0].Rows[0][0].ToString()) + 1;
                }
                else
                    i = 0;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                i = -1;
            }
            ds.Dispose();
            ada.Dispose();
            cmd.Dispose();
            return i;
        }
        /// <summary>
        /// Counts operators with exactly this name. A nonzero ID leaves out that operator's own
        /// row, so keeping the same name while editing does not count as a clash. It returns -1
        /// after a query error.
        /// </summary>
        private int CheckUser(string UserName,int ID)
        {
            OleDbCommand cmd = new OleDbCommand();
            OleDbDataAdapter ada = new OleDbDataAdapter();
            DataSet ds = new DataSet();
            if (ID == 0)
            {
                cmd.CommandText = "Select [Name] from Operator Where [Name]=?";
            }
            else
            {
                cmd.CommandText = "Select [Name] from Operator Where [Name]=? And ID<>" + ID;
            }
            cmd.Parameters.AddWithValue("@Name", UserName);
            cmd.Connection = cnn;
            ada.SelectCommand = cmd;
            int i = 0;
            try
            {
                ada.Fill(ds);
                i = ds.Tables[0].Rows.Count;
            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                i = -1;
            }
            ds.Dispose();
            ada.Dispose();
            cmd.Dispose();
            return i;
        }
        private void buttonX2_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// The original, new and confirm password boxes are editable only while Change Password is
        /// checked. UpdateUserInfo checks and writes the password only in that case.
        /// </summary>
        private void checkBoxX1_CheckedChanged(object sender, EventArgs e)
        {
            textBox5.Enabled = checkBoxX1.Checked;
            textBox6.Enabled = checkBoxX1.Checked;
            textBox4.Enabled = checkBoxX1.Checked;
        }

        /// <summary>
        /// Shared Enter handler for all four password boxes. It casts sender to TextBox, so it may
        /// be attached only to TextBox controls.
        /// </summary>
        private void textBox2_Enter(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            txt.SelectAll();
        }
        #endregion

        private void listViewEx1_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// For any logged-in user other than 1, once loading is done, a manual check change is
        /// undone by setting NewValue back to CurrentValue, and the group combo is disabled. During
        /// loading, changes go through unchanged.
        /// </summary>
        private void listViewEx1_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (UserInfo.UserID != 1)
            {
                if (isLoading == false)
                {
                    e.NewValue = e.CurrentValue;
                    cboGroup.Enabled = false;
                }
            }
        }
    }
}
