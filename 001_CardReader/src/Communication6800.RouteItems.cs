/*
 * Loads the option items and units assigned to one route from the database into two grids. Column
 * headers come from a string lookup, with built-in English headers used when the lookup gives
 * fewer than two. Clicking the tab reloads check items, option items and units for the current
 * route ID. The form's Dispose override releases the components container.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace CardReader
{
    public partial class Communication6800 : Form
    {
        private void LoadOptionItemsInRoute(ulong RouteID)
        {
            SqlCommand m = new SqlCommand();
            SqlDataAdapter m_Adapter = new SqlDataAdapter();
            DataTable m_Table = new DataTable();
            try
            {
                // Joins each route item to its logic name so the grid shows a readable name beside
                // each item ID, sorted by that ID; the route ID is concatenated straight into the
                // query text.
                m.CommandText = "SELECT RouteLogicItems.RouteLogicItemID, LogicTable.LogicName "
               + "FROM RouteLogicItems INNER JOIN LogicTable ON RouteLogicItems.LogicID = LogicTable.LogicID "
               + "Where RouteID=" + RouteID + " Order By RouteLogicItemID";
                m.Connection = cnn;
                m_Adapter.SelectCommand = m;
                m_Adapter.Fill(m_Table);
                dataGridViewX10.DataSource = m_Table;

                // The header text is one string with names separated by newlines, so
                // "Index\nOption Name" splits into the headers for columns 0 and 1.
                String[] HeadBuf = cStr.GetStr(mName, "LogicListHead", "").Split('\n');
                // An empty or single-line result gives fewer than two entries, so the defaults
                // replace it and the two indexings below stay in range.
                if (HeadBuf.Length < 2)
                {
                    String DefaultHeaders = "Index\nOption Name";
                    HeadBuf = DefaultHeaders.Split('\n');
                }
                dataGridViewX10.Columns[0].HeaderText = HeadBuf[0];
                dataGridViewX10.Columns[1].HeaderText = HeadBuf[1];
            }
            catch (Exception ex)
            {
                // Any failure in the query, binding or header setup is shown in a message box and
                // not rethrown, so the disposal below still runs.
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            m.Dispose();
            m_Table.Dispose();
            m_Adapter.Dispose();
        }
        private void LoadUnitTable(ulong RouteID)
        {
            SqlCommand cmd = new SqlCommand();
            DataTable m_Table = new DataTable();
            SqlDataAdapter m_Adapter = new SqlDataAdapter();

            try
            {
                cmd.CommandText = "SELECT RouteUnit.RouteUnitID, UnitTable.UnitName "
                                + "FROM RouteUnit INNER JOIN UnitTable ON RouteUnit.UnitID = UnitTable.UnitID "
                                + "Where RouteID=" + RouteID + " Order By RouteUnitID";
                cmd.Connection = cnn;
                m_Adapter.SelectCommand = cmd;
                m_Adapter.Fill(m_Table);

                dataGridViewX11.DataSource = m_Table;

                // Uses the same newline-separated header scheme as the option list, under its own
                // lookup key.
                String[] HeadBuf = cStr.GetStr(mName, "UnitListHead", "").Split('\n');
                if (HeadBuf.Length < 2)
                {
                    String DefaultHeaders = "Index\nUnit Name";
                    HeadBuf = DefaultHeaders.Split('\n');
                }
                dataGridViewX11.Columns[0].HeaderText = HeadBuf[0];
                dataGridViewX11.Columns[1].HeaderText = HeadBuf[1];
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            m_Table.Dispose();
            m_Adapter.Dispose();
            cmd.Dispose();
        }
        
        /// <summary>
        /// Selecting this tab reloads all three route lists from _RouteID, so each grid reflects
        /// the database at the moment of the click.
        /// </summary>
        private void tabItem9_Click(object sender, EventArgs e)
        {
            LoadCheckItemsInRoute(_RouteID);
            LoadOptionItemsInRoute(_RouteID);
            LoadUnitTable(_RouteID);
        }
        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // The components container is released only on an explicit dispose, not when disposing
            // is false.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion        
    }
}
