using System;
using System.Collections.Generic;

namespace WebPatrolServer
{
    /// <summary>
    /// One patrol record decoded from the 174-byte payload of a 0x23 frame (Listen.GenPatrolData).
    /// </summary>
    public class CPatrolData
    {
        public string m_SpotCard = "";
        public string m_PersonCard = "";
        public DateTime m_PatrolTime;
        /// <summary>0 when decoded, -1 data error, -2 unusable time (then m_Description tells it).</summary>
        public int m_Result;
        public string m_Description = "";
        /// <summary>0, or 2 when the record was made by an agent; stored as isAgent.</summary>
        public int m_Agent;
        public bool m_isFingerCheck;
        public List<CItemData> m_ItemData = new List<CItemData>();
    }
}
