/*
 * Holds process-wide session state in static fields: the logged-in user's ID and group, the
 * permitted route and team ID lists, connection objects and date format strings. The team and
 * route checks read UserID, GroupID, RoutePermit and TeamPermit, so these must be set before the
 * checks are called. Until then UserID is 0 and both lists are empty, so the checks fail unless
 * the argument list is empty. UserID 1 gets true from each check without the lists being read.
 * GroupID 1 gets the Permits value from the route checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace CardReader
{
    public static class UserInfo
    {
        public static string SystemDateFormat = "yyyy-MM-dd";
        public static string DBDateFormat = "yyyy-MM-dd";
        /// <summary>
        /// Built once when the class is initialized, so it reads "yyyy-MM-dd HH:mm:ss". Assigning
        /// DBDateFormat later does not change it.
        /// </summary>
        public static string DBDateTimeFormat = DBDateFormat + " HH:mm:ss";

        #region 新语言设置

        /// <summary>
        /// 转换时间到字符串。
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string GetTimeAsDBFormat(DateTime dt)
        {
            // HH gives a 24-hour clock, so 2 PM is written as 14.
            return dt.ToString(DBDateTimeFormat);
        }

        #endregion

        public static G.DEVICE_TYPE DeviceType = 0;

        public static int ScheduleMode = 0; //logMatchWin排班方式，0 正常排班。1 按ID排序

        #region 权限设置

        public static Rights UserRight = new Rights();

        /// <summary>
        /// The ID is compared as its decimal string, so 42 matches a "42" entry but not "042".
        /// </summary>
        public static bool TeamPermission(long TeamID)
        {
            bool tmpRet = false;
            if (UserInfo.UserID == 1)
            {
                tmpRet = true;
            }
            else
            {
                if (TeamPermit.Contains(TeamID.ToString())) return true;
            }
            return tmpRet;
        }
        public static bool TeamPermission(string TeamID)
        {
            bool tmpRet = false;
            if (UserInfo.UserID == 1)
            {
                return true;
            }
            else
            {
                if (TeamPermit.Contains(TeamID)) return true;
            }
            return tmpRet;
        }

        /// <summary>
        /// Every given ID must be in TeamPermit. An empty argument list returns true for any user.
        /// </summary>
        public static bool TeamPermission(params string[] TeamID)
        {
            bool tmpRet = true;
            if (UserInfo.UserID == 1)
            {
                return true;
            }
            else
            {
                for (int iP = 0; iP < TeamID.Length; iP++)
                {
                    if (!TeamPermit.Contains(TeamID[iP])) return false;
                }
            }
            return tmpRet;
        }

        /// <summary>
        /// Splits on commas without trimming, so "3, 4" looks up " 4" and fails. The split runs
        /// before the UserID test, so a null Routes throws even for user 1. An empty string gives
        /// one empty entry, which passes only if RoutePermit holds "".
        /// </summary>
        public static bool ComfirmRouteRight(string Routes, bool Permits)
        {
            bool tmpRet = true;
            string[] tmpRoute = Routes.Split(new char[] { ',' });
            if (UserInfo.UserID == 1)
            {
                return true;
            }
            else if (UserInfo.GroupID == 1)
            {
                tmpRet = Permits;
            }
            else
            {
                if (!Permits) return false;
                for (int i = 0; i < tmpRoute.Length; i++)
                {
                    if (!UserInfo.RoutePermit.Contains(tmpRoute[i]))
                    {
                        tmpRet = false;
                        break;
                    }
                }
            }
            return tmpRet;
        }

        /// <summary>
        /// Same rule as the comma-string version, with each ID compared as its decimal string. If
        /// no routes are passed, non-administrators get back Permits unchanged.
        /// </summary>
        public static bool ComfirmRouteRight(bool Permits, params long[] Routes)
        {
            bool tmpRet = true;
            if (UserInfo.UserID == 1)
            {
                return true;
            }
            else if (UserInfo.GroupID == 1)
            {
                return Permits;
            }
            else
            {
                if (!Permits) return false;
                for (int i = 0; i < Routes.Length; i++)
                {
                    if (!UserInfo.RoutePermit.Contains(Routes[i].ToString()))
                    {
                        tmpRet = false;
                        break;
                    }
                }
            }
            return tmpRet;
        }

        public static bool ComfirmRouteRight(bool Permits, params string[] Routes)
        {
            bool tmpRet = true;
            if (UserInfo.UserID == 1)
            {
                return true;
            }
            else if (UserInfo.GroupID == 1)
            {
                return Permits;
            }
            else
            {
                if (!Permits) return false;
                for (int i = 0; i < Routes.Length; i++)
                {
                    if (!UserInfo.RoutePermit.Contains(Routes[i]))
                    {
                        tmpRet = false;
                        break;
                    }
                }
            }
            return tmpRet;
        }


        /// <summary>
        /// These start as an empty name, group -1 and user 0, which match no special case in the
        /// checks above.
        /// </summary>
        public static string UserName = "";
        public static int GroupID = -1;
        public static int UserID = 0;
        #endregion

        public static string CnnStr = "";
        public static OleDbConnection oCnn = new OleDbConnection();
        public static List<string> RoutePermit = new List<string>();
        public static List<string> TeamPermit = new List<string>();
        public static SqlConnection sCnn = new SqlConnection();
        public static int CurrentTimeZone = 0;
        public static bool IsAutoMode = false;
        public static int DatabaseType = 0;
    }

    /// <summary>
    /// One flag per action. Every flag starts false, so UserRight grants nothing until it is filled
    /// in.
    /// </summary>
    public class Rights
    {
        public bool Download;
        public bool Upload;
        public bool Plan;
        public bool ClearMeter;
        public bool UpdateFinger;
        public bool AddUser;
        public bool ExportReport;
        public bool SetRoute;
        public bool SetTeam;
        public bool Init;
        public bool EditCheckItem;
        public bool BaseData;
        public bool SysSetting;
    }
}
