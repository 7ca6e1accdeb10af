using System.Linq;
using Comm6091;

namespace CardReader
{
    /// <summary>
    /// finger print storage class
    /// </summary>
    public class CFingerprint
    {
        /// <summary>
        /// finger type, it can be a integer from 0~9
        /// </summary>
        public int FingerID;

        /// <summary>
        /// data of the finger print
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// Which device it is from
        /// </summary>
        public ulong DeviceID;

        /// <summary>
        /// Which user's
        /// </summary>
        public long UserID;
    }  
    
}
