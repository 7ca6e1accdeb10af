/*
 * Looks up unit data over a caller-supplied OLE DB connection: a unit's ID by its name, the
 * highest unit ID, and the highest route-unit ID within one route. Each method builds its own
 * command on the shared connection and reads at most one row. It returns the found value, a
 * fallback (-1 for an unknown name, 0 for an empty result), or the error code from an
 * OleDbException. The class never opens or closes the connection.
 */
using System;
using System.Data.OleDb;
using System.Windows.Forms;
using CardReader;

namespace CardReader
{
    /// <summary>
    /// 管理单位对应的表的类
    /// </summary>
    class CUnits
    {
        /// <summary>
        /// Supplied by the caller; every command in this class runs on it.
        /// </summary>
        OleDbConnection m_Cnn;                      //Ole数据库连接

        public CUnits(OleDbConnection cnn)
        {
            m_Cnn = cnn;
        }

        /// <summary>
        /// 获得单位名对应的单位ID
        /// </summary>
        /// <returns>如果成功返回单位的具体ID，没有则返回-1，数据库错误返回错误码</returns>
        public int GetUnitTableID(string UnitName, bool GenNew)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = m_Cnn;
            // Stays -1 when the name has no row, whatever GenNew is.
            int Result = -1;
            try
            {
                cmd.CommandText = "Select UnitID From UnitTable Where UnitName=?";
                // OLE DB binds ? placeholders by position, not by name; a null name is sent as an
                // empty string.
                cmd.Parameters.AddWithValue("@UnitName", UnitName ?? string.Empty);
                OleDbDataReader rd = (OleDbDataReader)cmd.ExecuteReader();
                if (rd.Read() == true)
                {
                    // Goes through text so any numeric column type converts; a stored 7 becomes
                    // "7", then 7.
                    Result = Convert.ToInt32(rd[0].ToString());
                    rd.Close();
                    rd.Dispose();
                }
                else if (GenNew == true)
                {
                    rd.Close();
                    rd.Dispose();

                    cmd.CommandText = "Insert Into UnitTable (UnitID, UnitName) Values (";
                }
                else
                {
                    rd.Close();
                    rd.Dispose();
                }
            }
            catch (OleDbException Ex)
            {
                // Only OleDbException is caught, so other exceptions reach the caller.
                Result = Ex.ErrorCode;
            }
            return Result;
        }
        /// <summary>
        /// 获得最大的单位ID
        /// </summary>
        public int GetMaxUnitID()
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = m_Cnn;
            int Result = -1;
            try
            {
                // Sorting descending and taking the first row yields the largest ID; an empty
                // table gives 0.
                cmd.CommandText = "Select Top 1 UnitID From UnitTable Order By UnitID DESC";
                OleDbDataReader rd = (OleDbDataReader)cmd.ExecuteReader();
                if (rd.Read() == true)
                {
                    Result = Convert.ToInt32(rd[0].ToString());
                }
                else
                {
                    Result = 0;
                }
                rd.Close();
                rd.Dispose();
            }
            catch (OleDbException Ex)
            {
                Result = Ex.ErrorCode;
            }
            cmd.Dispose();
            return Result;
        }

        /// <summary>
        /// 获得线路中最大的单位ID
        /// </summary>
        public int GetMaxRouteUnitID(int RouteID)
        {
            OleDbCommand cmd = new OleDbCommand();
            cmd.Connection = m_Cnn;
            int Result = -1;
            try
            {
                // RouteID is an int, so 3 becomes the literal "Where RouteID=3".
                cmd.CommandText = "Select Top 1 RouteUnitID From RouteUnit Where RouteID=" + RouteID + " Order By RouteUnitID DESC";
                OleDbDataReader rd = (OleDbDataReader)cmd.ExecuteReader();
                if (rd.Read() == true)
                {
                    Result = Convert.ToInt32(rd[0].ToString());
                }
                else
                {
                    Result = 0;
                }
                rd.Close();
                rd.Dispose();
            }
            catch (OleDbException Ex)
            {
                Result = Ex.ErrorCode;
            }
            cmd.Dispose();
            return Result;
        }
    }
}
