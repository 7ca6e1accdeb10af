namespace WebPatrolServer
{
    public class CDatabase
    {
        /// <summary>SqlClient connection string, set by the main window from Data\Connection.cdt.</summary>
        public static string CnnStr = "";
    }
}
