using System;
using System.Data.OleDb;
using System.Windows.Forms;

namespace CardReader
{
    public partial class Routes : Form
    {
        /// <summary>
        /// Writes the advTree2 overlay editors back into PreNode, as advTree2_AfterNodeSelect does
        /// when a row is left: the times only when the window is longer than zero, and Tag "2"
        /// marks the spot as edited either way. PreNode is released, since the editors are hidden
        /// next.
        /// </summary>
        private void SaveEditor()
        {
            DateTime t1 = new DateTime(2000, 1, 1, dt1.Value.Hour, dt1.Value.Minute, dt1.Value.Second);
            DateTime t2 = new DateTime(2000, 1, 1, dt2.Value.Hour, dt2.Value.Minute, dt2.Value.Second);
            if (cx.Checked)
            {
                t2 = t2.AddDays(1);
            }
            if (t2.Subtract(t1).TotalSeconds > 0)
            {
                PreNode.Cells[2].Text = dt1.Value.ToLongTimeString();
                PreNode.Cells[3].Text = dt2.Value.ToLongTimeString();
                PreNode.Cells[4].Checked = cx.Checked;
                PreNode.Cells[5].Text = cb.Text;
            }
            PreNode.Tag = "2";
            Edit = false;
            PreNode = null;
        }

        /// <summary>
        /// Fills the unit editor of listViewEx2 with every unit; the item's ID is UnitTable.UnitID.
        /// </summary>
        private void LoadUnit()
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = cnn;
            comboBoxEx6.Items.Clear();
            try
            {
                cmd.CommandText = "Select UnitID, UnitName From UnitTable Order By UnitID";
                OleDbDataReader dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    comboBoxEx6.Items.Add(new CUnitItem(dr["UnitName"].ToString(), dr["UnitID"].ToString()));
                }
                dr.Close();
                dr.Dispose();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            cmd.Dispose();
        }
    }
}
