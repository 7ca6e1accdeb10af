/*
 * Holds one spot's card IDs, name and certificate flag as plain public fields, with no logic.
 */
using System;

namespace CardReader
{
    public class Z65FSpot
    {
        /// <summary>
        /// 是否需要身份证才能打
        /// </summary>
        public ushort NeedCertificate;
        public uint iCardID;
        public String CardID;
        public String SpotName;
    }
}
