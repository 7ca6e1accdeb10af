/*
 * Lets the user add a new item row to ItemTable, or edit an existing one, through an OLE DB
 * connection that the constructor opens and FormClosing closes. A gItemID of 0 means add mode; any
 * other value means edit mode, and Load fills the fields from pItemName, pItemType and pComments.
 * Clicking OK, or pressing Enter in the name box, runs the same save path. That path validates the
 * name and rejects duplicates through FindRepeat. In add mode it also picks an ID through
 * GetNewItemID. It then inserts or updates the row and reloads the parent list. The
 * DispatchDataToChildRoute setting decides how new IDs are chosen: either the lowest free slot,
 * limited to 0–249, or the current highest ID plus one.
 */
namespace CardReader
{
    using DevComponents.DotNetBar;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.OleDb;
    using System.Drawing;
    using System.Resources;
    using System.Windows.Forms;
    using DevComponents.DotNetBar.Controls;
    public class ItemEditor : Office2007Form
    {
        private ButtonX buttonX5;
        private ButtonX buttonX6;
        private ComboBoxEx comboBoxEx1;
        private IContainer components;
        /// <summary>
        /// Every query in the dialog shares this connection. If opening it fails in the
        /// constructor, only a message is shown, and later commands throw inside their own try
        /// blocks.
        /// </summary>
        private OleDbConnection cnn = new OleDbConnection();
        private const string mName = "ItemEditor";
        private Label label1;
        private Label label2;
        private Label label7;
        private Label label8;
        /// <summary>
        /// Once this is true, each later successful save clears the name box and reloads the parent
        /// list, without prompting and without closing.
        /// </summary>
        public bool AskForMore;
        /// <summary>
        /// 0 selects add mode; any other value is the ItemID of the row being edited.
        /// </summary>
        public int gItemID;
        public string pComments = "";
        public string pItemName = "";
        /// <summary>
        /// Index into the two-entry type combo, and also the value stored in the ItemType column.
        /// </summary>
        public int pItemType;
        /// <summary>
        /// Cast to ItemManage after every save, so any other form type here throws
        /// InvalidCastException.
        /// </summary>
        public Form pParent;
        private TextBox textBox1;
        private TextBox textBox2;
        /// <summary>
        /// When true, new IDs fill the lowest gap starting at 0 and are capped at 249; when false,
        /// they are the highest ID plus one.
        /// </summary>
        private bool DispatchToChild;
        public ItemEditor()
        {
            this.InitializeComponent();
            CConnection connection = new CConnection(System.Windows.Forms.Application.StartupPath);
            string NodeValue = cStr.GetSet(Application.StartupPath + "\\Settings.xml", "Settings", "DispatchDataToChildRoute", "0");
            // Any setting value other than the exact string "0" turns gap-filling on.
            this.DispatchToChild = !NodeValue.Equals("0");
            try
            {
                this.cnn.ConnectionString = connection.getConnection();
                this.cnn.Open();
            }
            catch (Exception exception)
            {
                System.Windows.Forms.MessageBox.Show(exception.Message);
            }
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
        }

        private void buttonX5_Click(object sender, EventArgs e)
        {
            // 0 after a successful write, -1 if the write threw; this decides whether the dialog
            // stays open, prompts, or closes.
            int num = 0;
            using (System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand())
            {
                command.Connection = this.cnn;
                int num2 = 0;
                // A name made only of spaces counts as empty.
                if (this.textBox1.Text.Trim().Length <= 0)
                {
                    System.Windows.Forms.MessageBox.Show(cStr.GetStr("ItemEditor", "NoName", "Please input the item name"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else if (System.Text.Encoding.GetEncoding("GB2312").GetByteCount(this.textBox1.Text) > 28)
                {
                    // The limit counts GB2312 bytes of the untrimmed text, so 28 single-byte
                    // characters or 14 double-byte characters fit. For example, 15 Chinese
                    // characters measure 30 bytes and end up here.
                    System.Windows.Forms.MessageBox.Show(cStr.GetStr("ItemEditor", "NameTooLong", "The item name contains too many characters, It's max length is 28 letters or 14 words"), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    try
                    {
                        // FindRepeat returns 2 for a duplicate, 1 if the lookup failed (its
                        // message is already shown) and 0 if the name is free. Passing gItemID
                        // lets edit mode ignore the row's own name.
                        num2 = this.FindRepeat(this.gItemID, this.textBox1.Text.Trim());
                        if (num2 > 1)
                        {
                            System.Windows.Forms.MessageBox.Show(string.Format(cStr.GetStr("ItemEditor", "ItemNameRepeat", "The item name {0} is exists, please input a new item name"), this.textBox1.Text.Trim()), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                        else
                        {
                            // A result of 1 means the duplicate check itself failed, so nothing is
                            // written.
                            if (num2 != 1)
                            {
                                int newItemID;
                                if (this.gItemID == 0)
                                {
                                    // BaseIndex 0 asks for the lowest free slot and BaseIndex 1
                                    // asks for highest plus one.
                                    newItemID = this.GetNewItemID(DispatchToChild ? 0 : 1);
                                    if (!DispatchToChild)
                                    {
                                        // A result of -1 means the lookup failed and has already
                                        // been reported.
                                        if (newItemID <= 0)
                                        {
                                            return;
                                        }
                                    }
                                    else if (newItemID < 0 || newItemID > 249)
                                    {
                                        // Valid gap IDs run from 0 to 249, which allows 250 items.
                                        System.Windows.Forms.MessageBox.Show(cStr.GetStr("ItemEditor", "OutofID", "The item count is up to 250, it's full"));

                                        return;
                                    }
                                    // OLE DB binds ? placeholders by position and ignores the
                                    // parameter names, so the AddWithValue calls must follow the
                                    // column order.
                                    command.CommandText = "Insert Into ItemTable (ItemID, ItemName, ItemType, Comments) Values (?, ?, ?, ?)";
                                    command.Parameters.AddWithValue("@ItemID", newItemID);
                                    command.Parameters.AddWithValue("@ItemName", this.textBox1.Text);
                                    command.Parameters.AddWithValue("@ItemType", this.comboBoxEx1.SelectedIndex);
                                    command.Parameters.AddWithValue("@Comments", this.textBox2.Text);
                                }
                                else
                                {
                                    // ItemID is added last because its ? comes last in the WHERE
                                    // clause; moving it earlier would shift every value into the
                                    // wrong column.
                                    command.CommandText = "Update ItemTable Set ItemName=?, ItemType=?, Comments=? Where ItemID=?";
                                    command.Parameters.AddWithValue("@ItemName", this.textBox1.Text.Trim());
                                    command.Parameters.AddWithValue("@ItemType", this.comboBoxEx1.SelectedIndex);
                                    command.Parameters.AddWithValue("@Comments", this.textBox2.Text);
                                    command.Parameters.AddWithValue("@ItemID", this.gItemID);
                                }
                                command.ExecuteNonQuery();
                                num = 0;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        // Only exceptions from the insert or update land here, because FindRepeat
                        // and GetNewItemID catch their own.
                        System.Windows.Forms.MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        num = -1;
                    }
                    command.Dispose();
                    if (num == 0)
                    {
                        // On the first successful save, add mode asks whether to continue. Yes
                        // sets AskForMore, reloads the parent list, clears the name and keeps the
                        // dialog open; No closes with OK. Edit mode reloads the list and closes
                        // with OK.
                        if (!this.AskForMore)
                        {
                            if (this.gItemID == 0)
                            {
                                if (System.Windows.Forms.MessageBox.Show(cStr.GetStr("ItemEditor", "AddedOK", "The new check item has been added into system\nDo you want to add more check items?"), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                                {
                                    this.AskForMore = true;
                                    ((ItemManage)this.pParent).LoadItems();
                                    this.textBox1.Text = "";
                                    return;
                                }
                                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                                base.Close();
                            }
                            else
                            {
                                ((ItemManage)this.pParent).LoadItems();
                                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                                base.Close();
                            }
                            return;
                        }

                        // From the second add onward, the dialog keeps the type and comments, and
                        // clears only the name for the next entry.
                        this.textBox1.Text = "";
                        ((ItemManage)this.pParent).LoadItems();
                        return;
                    }

                    ((ItemManage)this.pParent).LoadItems();
                    // Reached only after a failed write: the parent list has just been reloaded,
                    // and the dialog closes without setting DialogResult to OK.
                    base.Close();
                }
                command.Dispose();
            }
        }

        /// <summary>
        /// The result depends only on whether the query returns at least one row, so the number of
        /// matching rows does not matter.
        /// </summary>
        private int FindRepeat(int ItemID, string ItemName)
        {
            System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand();
            command.Connection = this.cnn;
            int num = 0;
            try
            {
                // In edit mode the dialog's own ID is excluded, so saving a row under its
                // unchanged name is not treated as a repeat.
                if (ItemID == 0)
                {
                    command.CommandText = "Select ItemID from ItemTable Where ItemName=?";
                    command.Parameters.AddWithValue("@ItemName", ItemName);
                }
                else
                {
                    command.CommandText = "Select ItemID From ItemTable Where ItemName=? And ItemID!=?";
                    command.Parameters.AddWithValue("@ItemName", ItemName);
                    command.Parameters.AddWithValue("@ItemID", ItemID);
                }
                System.Data.OleDb.OleDbDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    num = 2; //有重复
                }
                else
                {
                    num = 0; //无重复
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception exception)
            {
                System.Windows.Forms.MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                num = 1; 
            }
            command.Dispose();
            return num;
        }

        private int GetNewItemID(int BaseIndex = 1)
        {
            System.Data.OleDb.OleDbCommand command = new System.Data.OleDb.OleDbCommand();
            command.Connection = this.cnn;
            int num = 0;
            try
            {
                // With the table sorted descending, the first row is the highest ID, and adding
                // BaseIndex gives the next one; for example, a highest ID of 7 yields 8.
                if (BaseIndex == 1)
                {
                    command.CommandText = "Select Top 1 ItemID From ItemTable Order By ItemID DESC";
                }
                else
                {
                    // Candidates are each ID minus one and each ID plus one that is not already
                    // taken, kept only if not negative; the smallest wins. For IDs {0,1,3}, the
                    // candidates are 2 and 4, so 2 is chosen. For IDs {2,3}, the result is 1, not
                    // 0, because only neighbours of existing IDs are considered.
                    command.CommandText = "SELECT TOP 1 nid FROM (SELECT ItemID - 1 AS nid FROM ItemTable WHERE ((ItemID - 1) NOT IN (SELECT ItemID FROM ItemTable AS ItemTable_3)) UNION SELECT ItemID + 1 AS nid FROM ItemTable AS ItemTable_2 WHERE ((ItemID + 1) NOT IN (SELECT ItemID FROM ItemTable AS ItemTable_1))) AS A WHERE (nid >= 0) ORDER BY nid";
                }
                System.Data.OleDb.OleDbDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    num = System.Convert.ToInt32(reader[0].ToString()) + BaseIndex;
                }
                else
                {
                    // An empty table returns no row, so the first ID is BaseIndex: 0 in gap mode
                    // and 1 otherwise.
                    num = BaseIndex;
                }
                reader.Close();
                reader.Dispose();
            }
            catch (Exception exception)
            {
                System.Windows.Forms.MessageBox.Show(exception.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // -1 marks a failure that has already been reported; the caller rejects values
                // below 0 in gap mode and values of 0 or less otherwise.
                num = -1;
            }
            command.Dispose();
            return num;
        }


        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.buttonX5 = new DevComponents.DotNetBar.ButtonX();
            this.buttonX6 = new DevComponents.DotNetBar.ButtonX();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxEx1 = new DevComponents.DotNetBar.Controls.ComboBoxEx();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "Item Name:";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(94, 10);
            this.textBox1.MaxLength = 28;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(149, 21);
            this.textBox1.TabIndex = 1;
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(19, 79);
            this.textBox2.MaxLength = 200;
            this.textBox2.Multiline = true;
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(224, 52);
            this.textBox2.TabIndex = 5;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 64);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(59, 12);
            this.label7.TabIndex = 4;
            this.label7.Text = "Comments:";
            // 
            // label8
            // 
            this.label8.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label8.Location = new System.Drawing.Point(10, 134);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(230, 2);
            this.label8.TabIndex = 9;
            // 
            // buttonX5
            // 
            this.buttonX5.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX5.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
            this.buttonX5.Location = new System.Drawing.Point(87, 143);
            this.buttonX5.Name = "buttonX5";
            this.buttonX5.Size = new System.Drawing.Size(75, 23);
            this.buttonX5.TabIndex = 10;
            this.buttonX5.Text = "&OK";
            this.buttonX5.Click += new System.EventHandler(this.buttonX5_Click);
            // 
            // buttonX6
            // 
            this.buttonX6.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonX6.ColorTable = DevComponents.DotNetBar.eButtonColor.Office2007WithBackground;
            this.buttonX6.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonX6.Location = new System.Drawing.Point(168, 143);
            this.buttonX6.Name = "buttonX6";
            this.buttonX6.Size = new System.Drawing.Size(75, 23);
            this.buttonX6.TabIndex = 11;
            this.buttonX6.Text = "&Cancel";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "Item Type:";
            // 
            // comboBoxEx1
            // 
            this.comboBoxEx1.DisplayMember = "Text";
            this.comboBoxEx1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxEx1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEx1.FormattingEnabled = true;
            this.comboBoxEx1.ItemHeight = 15;
            this.comboBoxEx1.Location = new System.Drawing.Point(94, 37);
            this.comboBoxEx1.Name = "comboBoxEx1";
            this.comboBoxEx1.Size = new System.Drawing.Size(149, 21);
            this.comboBoxEx1.TabIndex = 3;
            // 
            // ItemEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(254, 176);
            this.Controls.Add(this.comboBoxEx1);
            this.Controls.Add(this.buttonX6);
            this.Controls.Add(this.buttonX5);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ItemEditor";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ItemEditor";
            this.Load += new System.EventHandler(this.ItemEditor_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ItemEditor_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void ItemEditor_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The connection is closed and disposed here, so this dialog instance cannot save
            // again once closing starts.
            if (this.cnn.State == ConnectionState.Open)
            {
                this.cnn.Close();
            }
            this.cnn.Dispose();
        }

        private void ItemEditor_Load(object sender, EventArgs e)
        {
            this.LoadInterface();
            // Every top-level control gets the system default font, and any control that refuses
            // it is skipped silently.
            for (int i = 0; i < base.Controls.Count; i++)
            {
                try
                {
                    base.Controls[i].Font = SystemFonts.DefaultFont;
                }
                catch (Exception)
                {
                }
            }
            // This must run after LoadInterface has filled the combo. A pItemType other than 0 or
            // 1 would make SelectedIndex throw ArgumentOutOfRangeException.
            if (this.gItemID != 0)
            {
                this.comboBoxEx1.SelectedIndex = this.pItemType;
                this.textBox1.Text = this.pItemName;
                this.textBox2.Text = this.pComments;
            }
        }

        /// <summary>
        /// Sets the title by mode, then localizes the labels and buttons. It also fills the combo
        /// with exactly two type names and selects the first one.
        /// </summary>
        private void LoadInterface()
        {
            if (this.gItemID == 0)
            {
                this.Text = cStr.GetStr("ItemEditor", "Title1", "Add New Item");
            }
            else
            {
                this.Text = cStr.GetStr("ItemEditor", "Title2", "Edit Item Information");
            }
            this.label1.Text = cStr.GetStr("ItemEditor", "ItemName", "Item Name:");
            this.label2.Text = cStr.GetStr("ItemEditor", "ValueType", "Value Type:");
            this.label7.Text = cStr.GetStr("ItemEditor", "Comments", "Comments:");
            this.buttonX5.Text = cStr.GetStr("ItemEditor", "OK", "&OK");
            this.buttonX6.Text = cStr.GetStr("ItemEditor", "Cancel", "&Cancel");
            // The localized list is split on newlines. If it has fewer than two entries, the
            // built-in pair is used instead, and any entries after the second are ignored.
            string[] strArray = cStr.GetStr("Global", "ItemType", "Numeric\nOption").Split(new char[] { '\n' });
            if (strArray.Length < 2)
            {
                strArray = "Numeric\nOption".Split(new char[] { '\n' });
            }
            this.comboBoxEx1.Items.Add(strArray[0]);
            this.comboBoxEx1.Items.Add(strArray[1]);
            this.comboBoxEx1.SelectedIndex = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Enter takes the same path as clicking OK; the null EventArgs is fine because the
                // handler never reads it.
                this.buttonX5_Click(this, null);
            }
        }
    }
}
