/*
 * Mutable data holder for one patrol plan, with all values as public fields: time window strings,
 * a date range, day and inspector ID lists, a route ID string and several flags.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using S = System;
using Systemds = System.Data.SqlClient;
using DevComponents.DotNetBar.Controls;


namespace CardReader
{
    internal class PatrolPlan
    {
        public string FromTime = "";
        public string ToTime = "";
        public int PatrolDateType = 0;
        public int InspectorType = 0;
        public bool NextDay = false;
        public bool NextDay1 = false;
        public bool NewPlan = false;
        public int PlanID = 0;

        public string GrpName = "";

        public System.DateTime FromDate ;
        public System.DateTime ToDate;
        /// <summary>
        /// Set to the current local time when the plan object is created.
        /// </summary>
        public System.DateTime BeginPlanDate = System.DateTime.Now;
        public List<int> DayList = new List<int>();
        public List<int> Inspectors = new List<int>();
        public String RouteID = "0";
    }
}
