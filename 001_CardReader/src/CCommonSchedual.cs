using System;
using System.Collections.Generic;

namespace CardReader
{
    /// <summary>
    /// One schedule of PlanCollections with its days, working spans and inspector rotation.
    /// PlanType: 0 every day, 1 weekdays (0 Sunday .. 6) in Days, 2 month days in Days,
    /// 3 once every Days[0] days. EndDate is set by the analysis.
    /// </summary>
    public class CCommonSchedual
    {
        public decimal RouteID;
        public DateTime ExecutionDate;
        public DateTime EndDate;
        public int PlanType;
        public int MinDelay;
        public int MaxDelay;
        public List<int> Days = new List<int>();
        public List<CWorkSpan> Times = new List<CWorkSpan>();
        public List<CInspector> Inspectors = new List<CInspector>();
    }

    /// <summary>
    /// One place of the rotation: the user, his card and the fingerprint IDs he signs in with.
    /// </summary>
    public class CInspector
    {
        public decimal InspectorID;
        public string InspectorCard = "";
        public List<string> FingerUsers = new List<string>();
    }

    /// <summary>
    /// A working span; only the time of day counts.
    /// </summary>
    public class CWorkSpan
    {
        public DateTime FromTime;
        public DateTime ToTime;
    }

    /// <summary>
    /// A spot of the route with its check items (RouteCheckItemID in ItemID).
    /// </summary>
    public class CCommonSpotInfo
    {
        public decimal SpotID;
        public string SpotCard = "";
        public int Orders;
        public List<COriginItem> Items = new List<COriginItem>();
    }

    /// <summary>
    /// One scan of Origin with its OriginData values. Inspector is the card or fingerprint ID
    /// the reader stored, InspID the user found for it.
    /// </summary>
    public class COriginData
    {
        public decimal OriginID;
        public decimal RouteID;
        public decimal SpotID;
        public string CardID = "";
        public DateTime CheckTime;
        public string Inspector = "";
        public decimal InspID;
        public int DeviceID;
        public bool isAgent;
        public List<COriginItem> Items = new List<COriginItem>();
    }

    /// <summary>
    /// A check value: for the F readers the RouteCheckItemID, value and RouteUnitID; for the
    /// 65F readers ItemID holds the exception number.
    /// </summary>
    public class COriginItem
    {
        public decimal ItemID;
        public double CheckData;
        public decimal UnitID;
    }
}
