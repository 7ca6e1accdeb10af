using System.Collections.Generic;

namespace CardReader
{
    /// <summary>
    /// Users class is defined for your reference.
    /// </summary>
    public class CUsers
    {
        public string CardID;
        public string Name;
        public long UserID;
      
    }  


    /// <summary>
    /// User with the finger slots enrolled on one device; FingerID is never null, so it can be
    /// added to directly.
    /// </summary>
    public class CFingerUsers : CUsers
    {
        public List<int> FingerID = new List<int>();
        public ulong DeviceID;
    }
}
