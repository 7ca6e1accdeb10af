/*
 * Holds one member's identity, team and up to three fingerprint slots as plain public fields with
 * no behavior.
 */
namespace CardReader
{
    public class MemberWithFingerInfo
    {
        public bool bCheck;
        public long MemberID;
        public string MemberName;
        public string Comments;
        public string CardID;
        public long TeamID;
        public string TeamName;
        /// <summary>
        /// Each of the three finger IDs starts at -1, while the finger list and device IDs start at
        /// zero.
        /// </summary>
        public int FingerID1 = -1;
        public string FingerHexID1;
        public int FingerListID1;
        public int DeviceID1;
        public int FingerID2 = -1;
        public string FingerHexID2;
        public int FingerListID2;
        public int DeviceID2;
        public int FingerID3 = -1;
        public int FingerListID3;
        public string FingerHexID3;
        public int DeviceID3;
        public bool IsChanged;//指纹是否有更新
    }
}
