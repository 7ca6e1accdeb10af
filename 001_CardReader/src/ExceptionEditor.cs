/*
 * Dialog that adds a new exception name to ExceptionTable or renames an existing one, then copies
 * the change into the DataTable behind a caller's grid. The caller sets ExceptionID ("0" means
 * add, any other value is the InnerID to edit) and parentGrid before showing the dialog. Load sets
 * the captions through cStr.GetStr and opens the form's own connection, which every later query
 * uses. The OK click checks the text, looks for a duplicate name, and runs an INSERT or UPDATE on
 * that connection.
 */
using System;
using System.Data;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using System.Data.SqlClient;

namespace CardReader
{
    public partial class ExceptionEditor : Office2007Form
    {
        /// <summary>
        /// Section name under which this dialog's captions and messages are looked up in the
        /// language file.
        /// </summary>
        String mName = "Exceptions";
        /// <summary>
        /// Must be set before the dialog loads: "0" selects add mode, and any other value is
        /// compared with InnerID when editing.
        /// </summary>
        public String ExceptionID = "0";
        /// <summary>
        /// Opened in the Load handler and shared by every command in the OK click; it has no
        /// connection string before that.
        /// </summary>
        SqlConnection cnn = new SqlConnection();
        /// <summary>
        /// Optional; when it is set and its DataSource is a DataTable, saved changes are copied
        /// into that table so the grid shows them without a reload.
        /// </summary>
        public DataGridViewX parentGrid;
        public ExceptionEditor()
        {
            InitializeComponent();
        }

        private void LoadInterface()
        {
            // Runs from Load, so ExceptionID must already be set for the title to match the mode.
            if (ExceptionID.Equals("0"))
                this.Text = cStr.GetStr(mName, "AddException", "Add Exception");
            else
                this.Text = cStr.GetStr(mName, "EditException", "Edit Exception");

            label1.Text = cStr.GetStr(mName, "ExceptionName", "Exception Name") + ":";
            button1.Text = cStr.GetStr(mName, "OK", "&OK");
            button2.Text = cStr.GetStr(mName, "Cancel", "&Cancel");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // GetTrueLength counts characters above U+00FF as two, so 28 allows 28 Latin
            // characters or 14 wide ones; for example, 10 wide characters count 20 and pass.
            if (cStr.GetTrueLength(textBox1.Text) > 28)
            {
                MessageBox.Show(this, cStr.GetStr("ItemEditor", "NameTooLong", "Exception name is too long, its max length limited to 14 characters or 7 words"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // A whitespace-only name is rejected, but a name that passes is saved as typed,
            // without trimming.
            if (textBox1.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, cStr.GetStr(mName, "NoName", "Please input exception name"), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (ExceptionID.Equals("0"))
            {
                //add new one
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = cnn;
                    // The command and its @ExceptionName parameter are reused for the INSERT
                    // below, so the name that was checked is the one stored.
                    cmd.CommandText = "SELECT * FROM ExceptionTable WHERE ExceptionName=@ExceptionName";
                    cmd.Parameters.AddWithValue("@ExceptionName", textBox1.Text);
                    // The reader closes at the end of this block, before GetNewStringID and the
                    // INSERT run other commands on the same connection.
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            MessageBox.Show(string.Format(cStr.GetStr(mName, "NameExists", "Exception name '{0}' already existed, please input new one"), textBox1.Text), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            textBox1.Focus();
                            return;
                        }
                    }

                    // The next id is the largest InnerID plus one, so 41 gives "42"; it is stored
                    // as both the numeric InnerID and the text ExceptionID.
                    string NewID = cStr.GetNewStringID(cnn, "ExceptionTable", "InnerID");
                    cmd.CommandText = "INSERT INTO ExceptionTable (InnerID, ExceptionID, ExceptionName) VALUES (@InnerID, @ExceptionID, @ExceptionName)";
                    cmd.Parameters.AddWithValue("@InnerID", long.Parse(NewID));
                    cmd.Parameters.AddWithValue("@ExceptionID", NewID);
                    try
                    {
                        cmd.ExecuteNonQuery();
                        if (parentGrid != null)
                        {
                            DataTable dt = parentGrid.DataSource as DataTable;
                            if (dt != null)
                            {
                                // Values are added by position, so the grid's table must have
                                // InnerID, ExceptionID and ExceptionName as its first three
                                // columns.
                                dt.Rows.Add(long.Parse(NewID), NewID, textBox1.Text);
                            }
                        }

                        // Only the first successful add asks whether to continue. Answering Yes
                        // keeps the dialog open, and later adds skip the question and only clear
                        // the box.
                        if (!answered)
                        {
                            if (MessageBox.Show(cStr.GetStr(mName, "AskForMore", "Exception has been added, do you want to add more?"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
                            {
                                DialogResult = DialogResult.OK;
                                Close();
                                return;

                            }
                        }

                        answered = true;
                        textBox1.Text = "";
                        textBox1.Focus();

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            else
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = cnn;
                    // The InnerID<>@InnerID condition lets the edited row keep its own current
                    // name while still rejecting a name that another row uses.
                    cmd.CommandText = "SELECT * FROM ExceptionTable WHERE ExceptionName=@ExceptionName AND InnerID<>@InnerID";
                    cmd.Parameters.AddWithValue("@ExceptionName", textBox1.Text);
                    cmd.Parameters.AddWithValue("@InnerID", ExceptionID);
                    using (SqlDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            MessageBox.Show(string.Format(cStr.GetStr(mName, "NameExists", "Exception name '{0}' already existed, please input new one"), textBox1.Text), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            textBox1.Focus();
                            return;
                        }
                    }
                    try
                    {
                        // The @ExceptionName and @InnerID parameters from the duplicate check are
                        // reused unchanged by the UPDATE.
                        cmd.CommandText = "UPDATE ExceptionTable SET ExceptionName=@ExceptionName WHERE InnerID=@InnerID";

                        cmd.ExecuteNonQuery();
                        if (parentGrid != null)
                        {
                            DataTable dt = parentGrid.DataSource as DataTable;
                            if (dt != null)
                            {
                                // Rows are matched on the text of InnerID, the same form
                                // ExceptionID holds, and only the first match is changed.
                                for (int i = 0; i < dt.Rows.Count; i++)
                                    if (dt.Rows[i]["InnerID"].ToString().Equals(ExceptionID))
                                    {
                                        dt.Rows[i]["ExceptionName"] = textBox1.Text;
                                        break;
                                    }
                                DialogResult = DialogResult.OK;
                                Close();
                                return;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
            }
        }

        /// <summary>
        /// Records that the continue prompt has been answered once, so later adds in the same
        /// dialog do not ask again.
        /// </summary>
        private bool answered = false;

        private void ExceptionEditor_Load(object sender, EventArgs e)
        {
            LoadInterface();

            // If opening the connection fails the error is shown and the dialog closes.
            CConnection myConn = new CConnection(Application.StartupPath);
            try
            {
                cnn.ConnectionString = myConn.GetSqlConnection();
                cnn.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
                // Close is queued with BeginInvoke so that it runs after this Load handler
                // returns, not while the form is still loading.
                BeginInvoke(new MethodInvoker(Close));
                return;
            }
        }

        private void textBox1_Enter(object sender, EventArgs e)
        {
            // With all text selected on entry, typing replaces the current name instead of adding
            // to it.
            textBox1.SelectAll();
        }
    }
}
