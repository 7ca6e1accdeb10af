/*
 * Opens the OLE DB connection on load, reads both lists into DataTables once, and swaps them into
 * the grid as the tree selection changes, keeping that choice in pIndex. Add and Edit open the
 * matching editor dialog with the grid as its parent, so the editors write their changes into the
 * table on screen. The connection stays open for the life of the form and is closed when it
 * closes.
 */
namespace CardReader
{
    using DevComponents.AdvTree;
    using DevComponents.DotNetBar;
    using System;
    using System.Data;
    using System.Data.OleDb;
    using System.Windows.Forms;

    /// <summary>
    /// Base data: spot cards (tree node 0) and exception names (node 1) in one grid. The grid's
    /// DataTable is the one LocusEditor and ExceptionEditor add rows to and rename, so its columns
    /// keep their order (ID, CardID, Name, Comments / InnerID, ExceptionID, ExceptionName) and are
    /// not sortable: the editors find the edited row by the grid's row index. Column 2 is the name
    /// in both, which the search box looks in.
    /// </summary>
    public partial class CardManage : Office2007Form
    {
        private const string mName = "CardManage";
        /// <summary>
        /// 0 while spot cards are shown, 1 while exceptions are shown; only ShowList sets it, and
        /// the Add and Edit buttons choose their editor by it.
        /// </summary>
        private int pIndex;
        /// <summary>
        /// One connection opened in Load and shared by every Query call; FormClosing closes and
        /// disposes it.
        /// </summary>
        private OleDbConnection cnn = new OleDbConnection();
        private DataTable Spots;
        private DataTable Exceptions;

        public CardManage()
        {
            this.InitializeComponent();
        }

        private void CardManage_Load(object sender, EventArgs e)
        {
            // The tree and texts are built before connecting, so the form shows its labels even
            // when the connection fails.
            this.LoadInterface();
            CConnection connection = new CConnection(Application.StartupPath);
            try
            {
                this.cnn.ConnectionString = connection.getConnection();
                this.cnn.Open();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Returning here leaves Spots and Exceptions unset and the grid unbound.
                return;
            }
            // Removed cards and rows with ID 0 or 1 are left out of the spot list.
            this.Spots = this.Query("Select ID, CardID, Name, Comments From Cards Where Removed=0 And ID>1 Order By ID");
            this.Exceptions = this.Query("Select InnerID, ExceptionID, ExceptionName From ExceptionTable Order By InnerID");
            this.ShowList(0);
        }

        private void CardManage_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.cnn.State == ConnectionState.Open)
            {
                this.cnn.Close();
            }
            // Dispose runs whether or not the connection was ever opened.
            this.cnn.Dispose();
        }

        private void LoadInterface()
        {
            this.Text = cStr.GetStr(mName, "Title", "Spot Cards and Exceptions");
            this.advTree1.Nodes.Clear();
            Node node = new Node();
            node.Text = cStr.GetStr(mName, "Spots", "Spot Cards");
            this.advTree1.Nodes.Add(node);
            node = new Node();
            node.Text = cStr.GetStr(mName, "Exceptions", "Exceptions");
            this.advTree1.Nodes.Add(node);
            // Node 0 is selected to match the ShowList(0) call at the end of Load.
            this.advTree1.SelectedNode = this.advTree1.Nodes[0];
            this.buttonItem1.Text = cStr.GetStr(mName, "Add", "Add");
            this.buttonItem2.Text = cStr.GetStr(mName, "Edit", "Edit");
            this.label1.Text = cStr.GetStr(mName, "FindName", "Name:");
            this.buttonX1.Text = cStr.GetStr(mName, "Find", "&Find");
        }

        private DataTable Query(string sql)
        {
            DataTable table = new DataTable();
            try
            {
                OleDbCommand command = new OleDbCommand(sql, this.cnn);
                OleDbDataAdapter adapter = new OleDbDataAdapter();
                adapter.SelectCommand = command;
                adapter.Fill(table);
                adapter.Dispose();
                command.Dispose();
            }
            catch (Exception exception)
            {
                // A failed query is only reported; the caller still gets a table, empty, so the
                // form goes on loading with an empty list.
                MessageBox.Show(exception.Message);
            }
            return table;
        }

        private void ShowList(int index)
        {
            this.pIndex = index;
            this.dataGridViewX1.DataSource = (index == 0) ? this.Spots : this.Exceptions;
            foreach (DataGridViewColumn column in this.dataGridViewX1.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
                // With spots, columns 1 and up (card, name, comments) are shown and ID is hidden;
                // with exceptions, only column 2, the name, is shown, hiding InnerID and
                // ExceptionID.
                column.Visible = column.Index >= ((index == 0) ? 1 : 2);
            }
            if (index == 0)
            {
                this.dataGridViewX1.Columns[1].HeaderText = cStr.GetStr(mName, "SpotCard", "Spot Card");
                this.dataGridViewX1.Columns[2].HeaderText = cStr.GetStr(mName, "CheckSpot", "Check Spot");
                this.dataGridViewX1.Columns[3].HeaderText = cStr.GetStr(mName, "Comments", "Comments");
            }
            else
            {
                // Column 2 is the only visible exception column, so it is the only header set.
                this.dataGridViewX1.Columns[2].HeaderText = cStr.GetStr(mName, "ExceptionName", "Exception Name");
            }
        }

        private void advTree1_NodeClick(object sender, TreeNodeMouseEventArgs e)
        {
            // The tree has two top-level nodes, so node index 0 or 1 is passed straight on as the
            // list index.
            this.ShowList(e.Node.Index);
        }

        private void buttonItem1_Click(object sender, EventArgs e)
        {
            if (this.pIndex == 0)
            {
                LocusEditor editor = new LocusEditor();
                // ID 0 marks a new card for the editor; the exception branch passes "0" the same
                // way.
                editor.pLocusID = 0;
                editor.pParent = this.dataGridViewX1;
                editor.ShowDialog();
            }
            else
            {
                new ExceptionEditor { ExceptionID = "0", parentGrid = this.dataGridViewX1 }.ShowDialog();
            }
        }

        private void buttonItem2_Click(object sender, EventArgs e)
        {
            // With MultiSelect off, at most one row is selected, so SelectedRows[0] is the row to
            // edit; with none selected nothing happens.
            if (this.dataGridViewX1.SelectedRows.Count <= 0)
            {
                return;
            }
            DataGridViewRow row = this.dataGridViewX1.SelectedRows[0];
            if (this.pIndex == 0)
            {
                LocusEditor editor = new LocusEditor();
                // The hidden ID in column 0 is parsed as an int, and the three visible columns
                // fill the editor's text boxes.
                editor.pLocusID = int.Parse(row.Cells[0].Value.ToString());
                editor.pParent = this.dataGridViewX1;
                editor.textBoxX2.Text = row.Cells[1].Value.ToString();
                editor.textBoxX1.Text = row.Cells[2].Value.ToString();
                editor.textBoxX3.Text = row.Cells[3].Value.ToString();
                editor.ShowDialog();
            }
            else
            {
                // The hidden InnerID in column 0 goes to the editor as a string, and the name in
                // column 2 fills its text box.
                ExceptionEditor editor = new ExceptionEditor { ExceptionID = row.Cells[0].Value.ToString(), parentGrid = this.dataGridViewX1 };
                editor.textBox1.Text = row.Cells[2].Value.ToString();
                editor.ShowDialog();
            }
        }

        private void dataGridViewX1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // RowIndex is -1 for the header row, so double-clicking a header does not open the
            // editor.
            if (e.RowIndex >= 0)
            {
                this.buttonItem2_Click(sender, e);
            }
        }

        private void buttonX1_Click(object sender, EventArgs e)
        {
            // Searches column 2, the name, of whichever table is bound now.
            Program.FindText(this.dataGridViewX1, 2, this.textBoxX1.Text);
        }

        private void textBoxX1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\r')
            {
                // Enter runs the same search as the Find button; the handler does not read its
                // arguments, so null is passed.
                this.buttonX1_Click(this, null);
            }
        }
    }
}
