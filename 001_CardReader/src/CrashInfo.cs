/*
 * Holds a device ID and a crash time stored twice, as long and DateTime, which nothing here keeps
 * in sync.
 */
using System;

namespace CardReader
{
    public class CrashInfo
    {
        public long DeviceID;
        public long CrashTimeInt;
        public DateTime CrashTime;
    }
}
