/*
 * Holds the data types that carry device settings, decoded patrol records and operation results
 * for a device communication library, most of them EventArgs classes that wrap an integer Result
 * where 0 means success. Several constructors parse a received frame that keeps a big-endian
 * payload length in bytes 4 and 5 and the payload from byte 6 on. Frames that are too short set
 * Result to -1 only when it was 0, so a device error code is kept. CCheckItemInfo encodes numeric
 * limits in a fixed-point form: a 32-bit whole part plus a 16-bit fraction in ten-thousandths,
 * with 0x80000000 marking a negative zero whole part. CPatrolData decodes numeric item values from
 * that same form.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace Comm6091
{
    /// <summary>
    /// 设置工厂/设备信息事件
    /// </summary>
    public class CPlantInfo
    {
        public UInt16 NeedForFinger = 0;
        /// <summary>
        /// 工厂代号
        /// </summary>
        public string CardID;
        /// <summary>
        /// 工厂名称
        /// </summary>
        public string PlantName;
        /// <summary>
        /// 设备代号列表
        /// </summary>
        public List<UInt16> DeviceList = new List<UInt16>();
        public CPlantInfo()
        { 
            // The field initializer has already made a list, so a new instance starts with an
            // empty DeviceList and never a null one.
            DeviceList = new List<UInt16>();
        }
    }
    /// <summary>
    /// Items has 15 slots, all null until filled, which is also the number of 10-byte item blocks
    /// in a CPatrolData record; TotalItem is set separately, and nothing here ties it to how many
    /// slots are filled.
    /// </summary>
    public class CSpotInfo
    {
        /// <summary>
        /// 是否开启指纹识别
        /// </summary>
        public UInt16 isFingerCheck = 0;
        /// <summary>
        /// 站名
        /// </summary>
        public string SpotName = "";
        /// <summary>
        /// 项目列表
        /// </summary>
        public CCheckItemInfo[] Items = new CCheckItemInfo[15];
        public UInt16 TotalItem = 0;
        public string CardNumber = "";
        public CSpotInfo()
        { }
    }
    /// <summary>
    /// Describes one check item: the default, minimum and maximum limits are split across bLimit
    /// (whole parts) and bOrder (fractions), and the same bOrder bytes also hold the option
    /// indexes.
    /// </summary>
    public class CCheckItemInfo
    {
        /// <summary>
        /// These three values match the slot indexes that DefaultValue (0), MinValue (1) and
        /// MaxValue (2) pass to GenValue and GetValue.
        /// </summary>
        private const int _MaxValue = 2;//最大取值范围
        private const int _MinValue = 1;//最小取值范围
        private const int _DefValue = 0;//缺省取值
        /// <summary>
        /// Scale of the stored fraction: one unit is 0.0001, so the .5 in 3.5 is stored as 5000.
        /// </summary>
        private const double _Digital=10000.0D;
        /// <summary>
        /// 逻辑类型
        /// </summary>
        public UInt16 isLogicType = 0;
        /// <summary>
        /// Bytes 2n and 2n+1 hold the big-endian fraction of limit n (0 default, 1 min, 2 max).
        /// Bytes 0 to 4 are also OptionIndex1 to OptionIndex5 and are written by OptionCount, so
        /// setting options and setting limits overwrite each other; setting MinValue, for example,
        /// rewrites bytes 2 and 3, which are OptionIndex3 and OptionIndex4.
        /// </summary>
        public byte[] bOrder=new byte[6];//字符序号，与单位
        /// <summary>
        /// Whole part of each limit by slot; a negative whole part is held in two's complement, and
        /// 0x80000000 alone marks a zero whole part with a negative sign.
        /// </summary>
        public UInt32[] bLimit=new UInt32[3];//各种取值范围
        /// <summary>
        /// Starts at 5, but no 0xff terminator is written into bOrder until OptionCount is set.
        /// </summary>
        private int m_Count = 5;//选项个数
        /// <summary>
        /// 缺省取值
        /// </summary>
        public double DefaultValue
        {
            // Slot 0: whole part in bLimit[0], fraction in bOrder[0] and bOrder[1].
            get { return GetValue((int)0); }
            set { GenValue((int)0, value); }
        }
        /// <summary>
        /// 最小取值
        /// </summary>
        public double MinValue
        {
            // Slot 1: whole part in bLimit[1], fraction in bOrder[2] and bOrder[3].
            get { return GetValue((int)1); }
            set { GenValue((int)1, value); }
        }
        /// <summary>
        /// 最大取值
        /// </summary>
        public double MaxValue
        {
            // Slot 2: whole part in bLimit[2], fraction in bOrder[4] and bOrder[5].
            get { return GetValue((int)2); }
            set { GenValue((int)2, value); }
        }
        /// <summary>
        /// Encodes Value into limit slot ValueType (0 to 2). It splits the magnitude into a whole
        /// part and a truncated fraction in ten-thousandths, then puts the sign only on the whole
        /// part; GetValue reverses this.
        /// </summary>
        private void GenValue(int ValueType,double Value)
        {
            int sign = 1;
            // Clamping keeps the magnitude small enough for the UInt32 cast below; negatives below
            // -99999999.9999 become that bound.
            if (Value > 999999999.9999D) Value = 99999999.9999D;
            if (Value < -99999999.9999D) Value = -99999999.9999D;
            if (Value < 0.0D)
                sign = -1;
            else
                sign = 1;
            // Both parts come from the absolute value, so the fraction is always a non-negative
            // magnitude: 3.5 gives b = 3 and c = 35000 - 30000 = 5000.
            double a = Math.Abs(Value);
            UInt32 b=(UInt32)a;
            Int16 c=(Int16)(a*_Digital-Math.Abs(b)*_Digital);
            // The unsigned whole part is stored first; the negative branch then rewrites it.
            bLimit[ValueType] = b;
            if (sign < 0)
            {
                // The two's complement of 0 is still 0 and would lose the sign, so the high bit is
                // set instead: -0.25 stores 0x80000000 with fraction 2500.
                if(b==0)
                    bLimit[ValueType] |= 0x80000000;
                else
                    bLimit[ValueType] = ~((UInt32)a) + (UInt32)1;
            }
            // High byte first: a fraction of 5000 (0x1388) becomes bOrder bytes 0x13 then 0x88.
            bOrder[ValueType << 1] = (byte)(c>>8);
            bOrder[(ValueType << 1)+1] = (byte)(c &0xff);
        }
        /// <summary>
        /// Rebuilds a limit as whole part plus fraction divided by 10000. The whole part is read
        /// as a signed 32-bit value, and 0x80000000 stands for a negative zero whole part, so the
        /// fraction is subtracted for negatives. Example: 0xFFFFFFFD plus 5000 reads back as -3.5.
        /// </summary>
        private double GetValue(int ValueType) {
            double a = unchecked((int)bLimit[ValueType]);
            double b = (double)(((ushort)bOrder[ValueType << 1] << 8) + (ushort)bOrder[(ValueType << 1) + 1]);
            // 0x80000000 would otherwise read as Int32.MinValue, so it is replaced by -0.0.
            // Because -0.0 compares equal to 0.0, the a < 0 test alone misses that case, and the
            // next line also checks the marker: 0x80000000 with 2500 gives -0.25.
            if (bLimit[ValueType] == 0x80000000) a = -0.0D;
            if (a < 0.0D || bLimit[ValueType] == 0x80000000) b = -b;
            a += b/_Digital;
            return a;
        }
        /// <summary>
        /// 选项序号1
        /// </summary>
        public byte OptionIndex1 { get { return bOrder[0]; } set{ bOrder[0]=value;}}
        /// <summary>
        /// 选项序号2
        /// </summary>
        public byte OptionIndex2 { get { return bOrder[1]; } set { bOrder[1] = value; } }
        /// <summary>
        /// 选项序号3
        /// </summary>
        public byte OptionIndex3 { get { return bOrder[2]; } set { bOrder[2] = value; } }
        /// <summary>
        /// 选项序号4
        /// </summary>
        public byte OptionIndex4 { get { return bOrder[3]; } set { bOrder[3] = value; } }
        /// <summary>
        /// 选项序号5
        /// </summary>
        public byte OptionIndex5 { get { return bOrder[4]; } set { bOrder[4] = value; } }
        /// <summary>
        /// 选项个数
        /// </summary>
        public int OptionCount { get { return m_Count; }
            set { 
                // Counts above 5 are ignored and change nothing. A negative count sets m_Count and
                // then throws IndexOutOfRangeException at the bOrder write.
                if(value > 5 ) return;
                m_Count = value;
                // Writes an 0xff terminator right after the last used option index and zeroes the
                // slots after it up to index 4. With a count of 3, bytes 0 to 2 are kept,
                // bOrder[3] becomes 0xff and bOrder[4] becomes 0. A count of 5 writes the
                // terminator into bOrder[5], the low fraction byte of MaxValue.
                bOrder[value] = 0xff;
                for (int i = value + 1; i < 5; i++) bOrder[i] = 0;
            } 
        }
        /// <summary>
        /// 项目单位序号
        /// </summary>
        public byte UnitIndex = 0;
        /// <summary>
        /// 项目名称序号
        /// </summary>
        public byte ItemNameIndex = 0;
        /// <summary>
        /// 缺省逻辑选项
        /// </summary>
        public byte LogicDefaultValue = 0;

    }
    /// <summary>
    /// 写入指纹参数后引发的事件
    /// </summary>
    public class WriteFingermarkInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Stays -1 unless code that raises the event assigns it, since this public field is the
        /// only place the result is held.
        /// </summary>
        public Int32 m_Result = -1;
        public WriteFingermarkInfoEventArgs()
        { }
    }
    public class DataReceivedEventArgs:EventArgs
    {
        private byte[] dt;
        public DataReceivedEventArgs(Byte[] dat) {
            // Keeps a reference to the caller's array, so later changes to that array show through
            // Data.
            dt = dat;
        }
        public byte[] Data { get { return dt; } }
    }
    /// <summary>
    /// 读入指纹参数后引发的事件
    /// </summary>
    public class ReadFingermarkInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null unless the frame constructor is used.
        /// </summary>
        private Byte[] Data;
        private Int32 m_Result = -1;
        public ReadFingermarkInfoEventArgs()
        { }
        public ReadFingermarkInfoEventArgs(Int32 result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 用返回数据实例化
        /// </summary>
        /// <param name="dat"></param>
        public ReadFingermarkInfoEventArgs(byte[] dat)
        {
            // Result comes from byte 3 and the payload length from bytes 4 and 5, big-endian. The
            // payload is copied from byte 6, so the frame must hold at least 6 + length bytes or
            // Array.Copy throws; for example, length bytes 0x01 0x00 copy 256 bytes.
            m_Result = dat[3];
            Data = new byte[((UInt16)dat[4] << 8) | ((UInt16)dat[5])];
            Array.Copy(dat, 6, Data, 0, ((UInt16)dat[4] << 8) | ((UInt16)dat[5]));
        }
        public Int32 Result { get { return m_Result; } }
        public Byte[] FingerData { get { return Data; } }
    }
    /// <summary>
    /// 检查指纹库是否正常事件
    /// </summary>
    public class GetFingermarkLibStateEventArgs : EventArgs
    {
        private Int32 m_Result;
        /// <summary>
        /// Null until SetFingerData runs, so FingerIndexList is null on an instance that was never
        /// filled.
        /// </summary>
        private Int32[] m_fList;
        public GetFingermarkLibStateEventArgs() { }
        public GetFingermarkLibStateEventArgs(Byte result)
        {
            m_Result = result;
        }
        public Int32 Result { get { return m_Result; } }
        /// <summary>
        /// 设置指纹库信息数据
        /// </summary>
        /// <param name="FingerData">接收到的数据信息</param>
        internal void SetFingerData(byte[] FingerData)
        {
            Int32 len = 0;
            System.Collections.ArrayList s = new System.Collections.ArrayList();
            byte t = 1;
            // Data of 10 bytes or fewer skips the parse and yields an empty index list rather than
            // null.
            if (FingerData.Length > 10)
            {
                // Bytes 6 and 7 give the number of bitmap bytes, which start at byte 8; the data
                // must reach byte 8 + len - 1.
                len = (((UInt16)FingerData[6]) << 8) | ((UInt16)FingerData[7]);
                byte tem = 0;
                for (int i = 0; i < len; i++)
                {
                    tem = FingerData[8 + i];
                    // Each bitmap byte is scanned from its most significant bit down, with t
                    // shifted right once per step.
                    t = 0x80;
                    // This test governs only the inner loop, so zero bytes add nothing and are
                    // skipped quickly.
                    if (tem > 0) 
                    for (int j = 0; j < 8; j++)
                    {
                        if ((t & tem) == t) //t&temp==true
                        {
                            // The MSB of byte i maps to index i*8+7 and the LSB to i*8. For
                            // example, 0x81 in byte 0 gives 7 and 0, and 0x40 in byte 1 gives 14.
                            s.Add((i+1)*8-j-1);
                        }
                        t = (byte)(t >> 1);
                    }
                }
            }
            // Indexes are found high to low inside each byte, so sorting makes the whole list
            // ascending: [0, 7, 14] for the example above.
            s.Sort();
            m_fList = (Int32[])s.ToArray(typeof(System.Int32));
        }
        /// <summary>
        /// 获取指纹索引列表
        /// </summary>
        public Int32[] FingerIndexList { get { return m_fList; } }
    }
    /// <summary>
    /// 设备上电引发的事件
    /// </summary>
    public class OpenMeterEventArgs : EventArgs
    {
        bool m_Result;
        int m_Code;
        string m_Msg = "";
        public OpenMeterEventArgs(bool result, int code, string message)
        {
            m_Result = result;
            m_Msg = message;
            m_Code = code;
        }
        public bool Result { get { return m_Result; } }
        public int ErrorCode { get { return m_Code; } }
        public string ErrorMessage { get { return m_Msg; } }
    }
    /// <summary>
    /// 写入字库后引发的事件
    /// </summary>
    public class WriteFontEventArgs : EventArgs
    {
        int m_Result;
        public WriteFontEventArgs()
        {
            m_Result = 0;
        }
        public WriteFontEventArgs(int Result)
        {
            m_Result = Result;
        }
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 设置GPRS参数后引发事件
    /// </summary>
    public class SetGPRSEventArgs : EventArgs
    {
        int m_Result;
        public SetGPRSEventArgs()
        {
            m_Result = 0;
        }
        public SetGPRSEventArgs(int Result)
        {
            m_Result = Result;
        }
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 写入资源文件的事件
    /// </summary>
    public class WriteResourceEventArgs : EventArgs
    {
        int m_Result;
        public WriteResourceEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 返回信息，0为成功，-1为失败
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 写入DeviceID后引发的事件
    /// </summary>
    public class SetDeviceIDEventArgs : EventArgs
    {
        int m_Result;
        public SetDeviceIDEventArgs(int result)
        {
            m_Result = result;
        }
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 写入4300设备代号后引起的事件
    /// </summary>
    public class SetTerminalIDEventArgs : EventArgs
    {
        int m_Result;
        public SetTerminalIDEventArgs(int result)
        {
            m_Result = result;
        }
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 读取DeviceID事件
    /// </summary>
    public class GetDeviceIDEventargs : EventArgs
    {
        int m_Result;
        UInt64 m_DeviceID;
        public GetDeviceIDEventargs(int result, UInt64 DeviceID)
        {
            m_Result = result;
            m_DeviceID = DeviceID;
        }
        public int Result { get { return m_Result; } }
        public UInt64 DeviceID { get { return m_DeviceID; } }
    }
    /// <summary>
    /// 读取4300设备代号事件
    /// </summary>
    public class GetTerminalIDEventArgs : EventArgs
    {
        int m_Result;
        UInt64 m_DeviceID;
        public GetTerminalIDEventArgs(int result, UInt64 DeviceID)
        {
            m_Result = result;
            m_DeviceID = DeviceID;
        }
        public int Result { get { return m_Result; } }
        public UInt64 DeviceID { get { return m_DeviceID; } }
    }
    /// <summary>
    /// 读取记录条数后引发的事件
    /// </summary>
    public class GetRecordCountEventArgs : EventArgs
    {
        int m_Result;
        int m_RecordCount;
        public GetRecordCountEventArgs(int result)
        {
            m_Result = result;
        }
        public int Result { get { return m_Result; } }
        /// <summary>
        /// Stays 0 unless code in this assembly sets it after construction.
        /// </summary>
        public int RecordCount { get { return m_RecordCount; } internal set { m_RecordCount = value; } }
    }
    /// <summary>
    /// 读取4300记录条数事件
    /// </summary>
    public class GetTerminalRecordCountEventArgs : EventArgs
    {
        int m_Result;
        int m_RecordCount;
        public GetTerminalRecordCountEventArgs(int result)
        {
            m_Result = result;
        }
        public int Result { get { return m_Result; } }
        /// <summary>
        /// Stays 0 unless code in this assembly sets it after construction.
        /// </summary>
        public int RecordCount { get { return m_RecordCount; } internal set { m_RecordCount = value; } }
    }
    /// <summary>
    /// 设置设备时钟后引发的事件
    /// </summary>
    public class SetDeviceTimerEventArgs : EventArgs
    {
        int m_Result = 0;
        /// <summary>
        /// 设置时间结果，0 为成功设置，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
        public SetDeviceTimerEventArgs(int result)
        {
            m_Result = result;
        }
    }
    /// <summary>
    /// 设置4300设备后引发的事件
    /// </summary>
    public class SetTerminalTimerEventArgs : EventArgs
    {
        int m_Result = 0;
        /// <summary>
        /// 设置时间结果，0 为成功设置，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
        /// <summary>
        /// 设置4300结果
        /// </summary>
        /// <param name="result">0为成功</param>
        public SetTerminalTimerEventArgs(int result)
        {
            m_Result = result;
        }
    }
    /// <summary>
    /// 读取版本信息事件
    /// </summary>
    public class GetVersionEventArgs : EventArgs
    {
        private int m_Major, m_Minor, m_Type, m_Result;
        public GetVersionEventArgs(int result, int Major, int Minor, int Type)
        {
            m_Major = Major;
            m_Minor = Minor;
            m_Type = Type;
            m_Result = result;
        }
        /// <summary>
        /// 主版本号
        /// </summary>
        public int MajorVer { get { return m_Major; } }
        /// <summary>
        /// 副版本号
        /// </summary>
        public int MinorVer { get { return m_Minor; } }
        /// <summary>
        /// 设备类型
        /// </summary>
        public int DeviceType { get { return m_Type; } }
        /// <summary>
        /// 返回结果，0代表成功，非0代表出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 读取4300版本信息事件
    /// </summary>
    public class GetTerminalVersionEventArgs : EventArgs
    {
        private int m_Major, m_Minor, m_Type, m_Result;
        public GetTerminalVersionEventArgs(int result, int Major, int Minor, int Type)
        {
            m_Major = Major;
            m_Minor = Minor;
            m_Type = Type;
            m_Result = result;
        }
        /// <summary>
        /// 主版本号
        /// </summary>
        public int MajorVer { get { return m_Major; } }
        /// <summary>
        /// 副版本号
        /// </summary>
        public int MinorVer { get { return m_Minor; } }
        /// <summary>
        /// 设备类型
        /// </summary>
        public int DeviceType { get { return m_Type; } }
        /// <summary>
        /// 返回结果，0代表成功，非0代表出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 设置站点信息事件
    /// </summary>
    public class SetSpotInfoEventArgs : EventArgs
    {
        private int m_Result;
        public SetSpotInfoEventArgs(int result)
        {
            m_Result = result;
        }
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 设置标题后引发事件
    /// </summary>
    public class SetTitleEventArgs : EventArgs
    {
        private int m_Result;
        public SetTitleEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 0为成功，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 设置条目信息后引发的事件
    /// </summary>
    public class SetCheckItemTableEventArgs : EventArgs
    {
        private int m_Result;
        public SetCheckItemTableEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 0为成功，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 设置选项信息后引发的事件
    /// </summary>
    public class SetOptionTableEventArgs : EventArgs
    {
        private int m_Result;
        public SetOptionTableEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 0为成功，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 设置单位信息后引发的事件
    /// </summary>
    public class SetUnitTableEventArgs : EventArgs
    {
        private int m_Result;
        public SetUnitTableEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 0为成功，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 写入人员信息后引发的事件
    /// </summary>
    public class SetUserInfoEventArgs : EventArgs
    {
        private int m_Result;
        public SetUserInfoEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        ///0为成功，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 清空巡检数据事件
    /// </summary>
    public class ClearDataEventArgs : EventArgs
    {
        private int m_Result;
        public ClearDataEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 0为成功，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 清除4300采集数据事件
    /// </summary>
    public class ClearTerminalDataEventArgs : EventArgs
    {
        private int m_Result;
        public ClearTerminalDataEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 0为成功，非0为出错
        /// </summary>
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 读取人员信息后引发的事件
    /// </summary>
    public class GetUserInfoEventArgs : EventArgs
    {
        private int m_Result;
        /// <summary>
        /// This zeroed 1024-byte buffer is what ReceiveData returns when the frame fails the checks
        /// below.
        /// </summary>
        byte[] dat=new byte[1024];
        public GetUserInfoEventArgs(int result, byte[] data)
        {
            m_Result = result;
            if (data.Length > 7)
            {
                // Big-endian payload length from bytes 4 and 5.
                int len = (data[4]<<8)+data[5];
                // The frame must hold the 6 header bytes, the payload and at least one more byte:
                // a length of 10 needs 17 or more bytes.
                if (data.Length < len+7)
                {
                    // Only a success code is turned into -1; a non-zero code from the device is
                    // kept.
                    if(m_Result==0)
                        m_Result = -1;
                }
                else
                {
                    dat = new byte[len];
                    Array.Copy(data, 6, dat, 0, len);
                }
            }
            else
            {
                if (m_Result == 0)
                    m_Result = -1;
            }
        }
        public int Result { get { return m_Result; } }
        public byte[] ReceiveData { get { return dat; } }
    }
    /// <summary>
    /// 读取站点信息后引发的事件
    /// </summary>
    public class GetSpotInfoEventArgs:EventArgs
    {
        private int m_Result;
        /// <summary>
        /// Starts as an empty CSpotInfo, so SpotInfo is not null unless it is later set to null.
        /// </summary>
        private CSpotInfo m_SpotInfo = new CSpotInfo();
        public GetSpotInfoEventArgs(int result)
        {
            m_Result = result;
        }
        public int Result { get { return m_Result; } }
        public CSpotInfo SpotInfo { get { return m_SpotInfo; } internal set { m_SpotInfo = value; } }
    }
    /// <summary>
    /// 读取记录后引发的事件
    /// </summary>
    public class GetRecordEventArgs : EventArgs
    {
        private int m_Result;
        /// <summary>
        /// Null when the frame fails its checks or the result-only constructor is used, so callers
        /// should check before use.
        /// </summary>
        private CPatrolData m_PatrolData;
        private byte[] dat = new byte[1024];
        public GetRecordEventArgs(int result, byte[] data)
        {
            m_Result = result;
            if (data.Length > 7)
            {
                // Same frame checks as GetUserInfoEventArgs: length in bytes 4 and 5, and the
                // frame must hold 6 + length + 1 bytes.
                int len = (data[4] << 8) + data[5];
                if (data.Length < len + 7)
                {
                    if (m_Result == 0)
                        m_Result = -1;
                }
                else
                {
                    dat = new byte[len];
                    Array.Copy(data, 6, dat, 0, len);
                    // CPatrolData needs at least 174 payload bytes; a shorter payload still
                    // produces an object, with its own Result of -1.
                    m_PatrolData = new CPatrolData(dat);
                }
            }
            else
            {
                if (m_Result == 0)
                    m_Result = -1;
            }
        }
        public GetRecordEventArgs(int result)
        {
            m_Result = result;
        }
        public int Result { get { return m_Result; } }
        public byte[] ReceiveData { get { return dat; } }
        public CPatrolData PatrolData { get { return m_PatrolData; } }
    }
    /// <summary>
    /// Applies the same frame checks as GetRecordEventArgs but hands the payload to CPatrolDataEx.
    /// </summary>
    public class GetRecordExEventArgs : EventArgs
    {
        private int m_Result;
        private CPatrolDataEx m_PatrolData;
        private byte[] dat = new byte[1024];
        public GetRecordExEventArgs(int result, byte[] data)
        {
            m_Result = result;
            if (data.Length > 7)
            {
                int len = (data[4] << 8) + data[5];
                if (data.Length < len + 7)
                {
                    if (m_Result == 0)
                        m_Result = -1;
                }
                else
                {
                    dat = new byte[len];
                    Array.Copy(data, 6, dat, 0, len);
                    m_PatrolData = new CPatrolDataEx(dat);
                }
            }
            else
            {
                if (m_Result == 0)
                    m_Result = -1;
            }
        }
        public GetRecordExEventArgs(int result)
        {
            m_Result = result;
        }
        public int Result { get { return m_Result; } }
        public byte[] ReceiveData { get { return dat; } }
        public CPatrolDataEx PatrolData { get { return m_PatrolData; } }
    }
    /// <summary>
    /// 写入当前人员所引发的事件
    /// </summary>
    public class SetCurrentUserEventArgs : EventArgs
    {
        private int m_Result;
        public SetCurrentUserEventArgs() { }
        /// <summary>
        /// The parameterless constructor leaves Result at 0.
        /// </summary>
        public SetCurrentUserEventArgs(int result) { m_Result = result; }
        public int Result { get { return m_Result; } }
    }
    /// <summary>
    /// 读取接收数据超时时间引发的事件
    /// </summary>
    public class TimeOutEventArgs : EventArgs
    {
        /// <summary>
        /// 超时时间 单位为毫秒
        /// </summary>
        public int TimeOut { get { return m_TimeOut; } internal set { m_TimeOut = value; } }
        /// <summary>
        /// Defaults to 3000 ms; only code in this assembly can change it through the internal
        /// setter.
        /// </summary>
        Int32 m_TimeOut = 3000;
        public TimeOutEventArgs() { }
    }
    /// <summary>
    /// 清除指纹信息后引发的事件
    /// </summary>
    public class ClearFingerPrintEventArgs : EventArgs
    {
        Int32 m_Result = -1;
        public ClearFingerPrintEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 返回结果，0为成功，非0为出错
        /// </summary>
        public Int32 Result { get { return m_Result; } }
    }
    /// <summary>
    /// 写入工厂代号信息后引发的事件
    /// </summary>
    public class WritePlantInfoEventArgs : EventArgs
    {
        Int32 m_Result = -1;
        public WritePlantInfoEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 返回结果，0为成功，非0为出错
        /// </summary>
        public Int32 Result { get { return m_Result; } }
    }
    /// <summary>
    /// 设置站点参数事件
    /// </summary>
    public class WriteMachineInfoEventArgs : EventArgs
    {
        Int32 m_Result = -1;
        public WriteMachineInfoEventArgs(int result)
        {
            m_Result = result;
        }
        /// <summary>
        /// 返回结果，0为成功，非0为出错
        /// </summary>
        public Int32 Result { get { return m_Result; } }
    }
    public class CPatrolManInfo
    {
        public Int16 style = 0;
        /// <summary>
        /// 巡检人员姓名
        /// </summary>
        private string m_Name = "";
        /// <summary>
        /// 巡检人员IC卡
        /// </summary>
        private string m_CardName="";
        /// <summary>
        /// 指纹号列表
        /// </summary>
        private UInt16 FingerIndex1 = 65535, FingerIndex2 = 65535, FingerIndex3 = 65535;
        public CPatrolManInfo()
        { }
        public CPatrolManInfo(string PersonName,string PersonCardID)
        {
            m_Name = PersonName;
            m_CardName = PersonCardID;
        }
        public string PatrolManName { get { return m_Name; } set { m_Name = value; } }
        public string CardID { get { return m_CardName; } set { m_CardName = value; } }
        /// <summary>
        /// 65535 marks an unused fingerprint slot. A count of 3 or more keeps all three, 2 clears
        /// the third, 1 keeps only the first, and 0 clears all; a negative count is handled like 1,
        /// because only the Count == 0 branch clears the first slot.
        /// </summary>
        public void SetFingerCheck(int Count, UInt16 Finger1, UInt16 Finger2, UInt16 Finger3)
        {
            FingerIndex1 = Finger1;
            FingerIndex2 = Finger2;
            FingerIndex3 = Finger3;
            if (Count < 3) FingerIndex3 = 65535;
            if (Count < 2)
            {
                FingerIndex2 = 65535;
                FingerIndex3 = 65535;
            }
            if (Count == 0)
            {
                FingerIndex1 = 65535;
                FingerIndex2 = 65535;
                FingerIndex3 = 65535;
            }
        }
        /// <summary>
        /// Valid indexes are 1 to 3. Any other index returns 0, which is distinct from the 65535
        /// marker for an empty slot.
        /// </summary>
        public UInt16 GetFingerCheck(int Index)
        {
            UInt16 Result=0;
            switch (Index)
            {
                case 1: Result = FingerIndex1; break;
                case 2: Result = FingerIndex2; break;
                case 3: Result = FingerIndex3; break;
            }
            return Result;
        }
    }
    /// <summary>
    /// 单条记录信息
    /// </summary>
    public class CPatrolData
    {
        private bool m_isFingerCheck;
        private UInt32 m_PersonCard;
        private UInt32 m_SpotCard;
        private DateTime m_PatrolTime;
        private int m_Result = 0;
        private int m_Agent = 0;
        private string m_Description = "";
        /// <summary>
        /// Fifteen slots, one per 10-byte item block; if the constructor returns early they all
        /// stay null.
        /// </summary>
        private CItemData[] m_ItemData = new CItemData[15];
        private List<CItemData> itemData = new List<CItemData>();
        /// <summary>
        /// Decodes a 174-byte record. Bytes 0 and 1 are a flag word, 2 and 3 a fingerprint ID, 6 to
        /// 9 a person card, 14 to 17 the spot card, 18 to 23 the date and time, and 24 to 173
        /// fifteen item blocks. FixMode only changes how the item array is built.
        /// </summary>
        public CPatrolData(byte[] Data,int FixMode=0 )
        {
            int i = 0;
            // A null or short buffer sets Result to -1 and stops, leaving the time at its default
            // and the items null.
            if ((Data == null) || (Data.Length < 174)) { m_Result = -1; m_Description = "Data contains error"; return; }
            i = (Data[0] << 8) + Data[1];
            if (i != 0)
            {
                m_isFingerCheck = true;
                // Masking keeps bit 1 in place, so isAgent is 0 or 2 rather than 0 or 1.
                m_Agent = i & 0x0002;
            }
            else
            {
                m_isFingerCheck = false;
            }
            // Big-endian 32-bit value: 0x12 0x34 0x56 0x78 gives 0x12345678. The int shift can go
            // negative, but the uint cast keeps the bit pattern.
            m_SpotCard = (uint)((((Data[14] << 8) + Data[15]) << 16) + (((Data[16]) << 8) + Data[17]));
            // A fingerprint record keeps a 16-bit ID in bytes 2 and 3; a card record keeps a
            // 32-bit card number in bytes 6 to 9.
            if (m_isFingerCheck)
                m_PersonCard = (ushort)((Data[2] << 8) + Data[3]);
            else
                m_PersonCard = (uint)((((Data[6] << 8) + (Data[7])) << 16) + ((Data[8] << 8) + Data[9]));
            int Year = 0, Month = 0, Day = 0, Hour = 0, Min = 0, Sec = 0;
            int MO = 0, DO = 0, HO = 0, MIO = 0, SO = 0;
            int YOR = 0;
            // The year byte is an offset from 2000, so 25 gives 2025.
            Year = (ushort)Data[18];
            Year += 2000;
            YOR = Year;
            MO = (ushort)Data[19];
            // Bytes are never negative, so only the upper bound matters. Out-of-range months and
            // days become 1 and out-of-range time fields become 0, but a month or day of 0 passes
            // through unchanged.
            if ((MO < 0) || (MO > 12)) Month = 1; else Month = MO;
            DO = (ushort)Data[20];
            if ((DO < 0) || (DO > 31)) Day = 1; else Day = DO;
            HO = (ushort)Data[21];
            if ((HO < 0) || (HO > 23)) Hour = 0; else Hour = HO;
            MIO = (ushort)Data[22];
            if ((MIO < 0) || (MIO > 59)) Min = 0; else Min = MIO;
            SO = (ushort)Data[23];
            if ((SO < 0) || (SO > 59)) Sec = 0; else Sec = SO;
            try
            {
                // The constructor throws for month 0, day 0 or a day past the month's end (such as
                // 30 February), which leads to the catch below.
                DateTime dt = new DateTime(Year, Month, Day, Hour, Min, Sec);
                m_PatrolTime = dt;
            }
            catch (Exception)
            {
                // Falls back to the current time and sets Result to -2. The message reports the
                // raw values from before correction, so a month byte of 13 shows as 13, not 1.
                m_PatrolTime = DateTime.Now;
                m_Description = "Patrol time is error, the origin date is:" + YOR.ToString() + "-" + MO.ToString() + "-" + DO.ToString() + " " + HO.ToString() + ":" + MIO.ToString() + ":" + SO.ToString();
                m_Result = -2;
            }
            // Item blocks start at offset 24 and are 10 bytes each; (174 - 24) / 10 = 15 blocks,
            // matching the 15 slots.
            int j = 24;
            int k = 0;
            double dd;
            int i2;
            if (FixMode == 0)
            {
                for (; j < 174; j += 10)
                {
                    m_ItemData[k] = new CItemData();
                    i = (Data[j] << 8) + Data[j + 1];
                    bool isLogic=false;
                    // Any non-zero value in the first two bytes of a block marks a logic item.
                    if (i > 0) isLogic = true; else isLogic = false;
                    m_ItemData[k].isLogicItem = isLogic;
                    i = (Data[j + 2] << 8) + Data[j + 3];
                    m_ItemData[k].ItemNameIndex = (ushort)i;
                    if (isLogic)
                    {
                        // A logic item's value is the single byte at offset 4; bytes 5 to 9 of the
                        // block are not read.
                        m_ItemData[k].Value = (float)Data[j + 4];
                    }
                    else
                    {
                        // Signed 32-bit whole part from block bytes 4 to 7, in the same form
                        // CCheckItemInfo.GenValue writes.
                        i = (Data[j + 4] << 24) + (Data[j + 5] << 16) + (Data[j + 6] << 8) + Data[j + 7];
                        dd = (Data[j + 8] << 8) + (Data[j + 9]);
                        int l = dd.ToString().Length;
                        // Every branch picks 10000, so the fraction is always read in
                        // ten-thousandths whatever its digit count: 5000 gives 0.5 and 25 gives
                        // 0.0025.
                        switch (l)
                        {
                            case 0: i2 = 10000; break;
                            case 1: i2 = 10000; break;
                            case 2: i2 = 10000; break;
                            case 3: i2 = 10000; break;
                            case 4: i2 = 10000; break;
                            default: i2 = 10000; break;
                        }
                        dd /= i2;
                        // Reverses the sign encoding: 0xFFFFFFF9 (-7) with fraction 2500 gives -7
                        // - 0.25 = -7.25, and Int32.MinValue marks a zero whole part, so 2500
                        // gives -0.25.
                        if (i >= 0)
                            dd += i;
                        else
                            if (i == Int32.MinValue)
                                dd = -dd;
                            else
                                dd = i - dd;
                        m_ItemData[k].Value = dd;
                    }
                    k++;
                }
            }
            else
            {
                // Decodes the blocks the same way but through a list; the resulting array still
                // has 15 entries.
                List<CItemData> LS = new List<CItemData>();
                for (; j < 174; j += 10)
                {
                    CItemData ItemData = new CItemData();
                    i = (Data[j] << 8) + Data[j + 1];
                    bool isLogic = false;
                    if (i > 0) isLogic = true; else isLogic = false;
                    ItemData.isLogicItem = isLogic;
                    i = (Data[j + 2] << 8) + Data[j + 3];
                    ItemData.ItemNameIndex = (ushort)i;
                    if (isLogic)
                    {
                        ItemData.Value = (float)Data[j + 4];
                    }
                    else
                    {
                        i = (Data[j + 4] << 24) + (Data[j + 5] << 16) + (Data[j + 6] << 8) + Data[j + 7];
                        dd = (Data[j + 8] << 8) + (Data[j + 9]);
                        int l = dd.ToString().Length;
                        switch (l)
                        {
                            case 0: i2 = 10000; break;
                            case 1: i2 = 10000; break;
                            case 2: i2 = 10000; break;
                            case 3: i2 = 10000; break;
                            case 4: i2 = 10000; break;
                            default: i2 = 10000; break;
                        }
                        dd /= i2;
                        if (i >= 0)
                            dd += i;
                        else
                            if (i == Int32.MinValue)
                                dd = -dd;
                            else
                                dd = i - dd;
                        ItemData.Value = dd;
                    }
                    LS.Add(ItemData);
                    k++;
                }
                m_ItemData = LS.ToArray();
            }
        }
        public int isAgent { get { return m_Agent; } }
        /// <summary>
        /// 获取读取状态
        /// </summary>
        public int Result { get { return m_Result; } }
        /// <summary>
        /// 判断是否指纹记录
        /// </summary>
        public bool isFingerCheck { get { return m_isFingerCheck; } }
        /// <summary>
        /// 获取巡检人员IC卡或指纹代号
        /// </summary>
        public UInt32 PersonCard { get { return m_PersonCard; } }
        /// <summary>
        /// 获取站IC卡代号
        /// </summary>
        public UInt32 SpotCard { get { return m_SpotCard; } }
        /// <summary>
        /// 获取巡检时间
        /// </summary>
        public DateTime PatrolTime { get { return m_PatrolTime; } }
        /// <summary>
        /// 解析信息
        /// </summary>
        public string Description { get { return m_Description; } }
        /// <summary>
        /// 获取项目信息
        /// </summary>
        public CItemData[] ItemData { get { return m_ItemData; } }
        /// <summary>
        /// 字节转化为字符
        /// </summary>
        /// <param name="bt"></param>
        /// <returns></returns>
        private string ByteToHex(byte bt)
        {
            // Two lowercase hex digits, padded with a leading zero: 0x0A gives "0a".
            string s = Convert.ToString(bt, 16);
            if (s.Length == 1) s = "0" + s;
            return s;
        }
    }
    /// <summary>
    /// inspec4300记录项目
    /// </summary>
    public class CTerminalDataItem
    {
        /// <summary>
        /// Filled by GetTerminalDataEventArgs from one 10-byte record: probe ID, card ID as hex
        /// text, and check time.
        /// </summary>
        public Int32 ProbeID;
        public string CardID;
        public DateTime CheckTime;
    }
    public class GetTerminalDataEventArgs : EventArgs
    {
        public List<CTerminalDataItem> Items = new List<CTerminalDataItem>();
        private int m_Result;
        /// <summary>
        /// A raw copy of the received frame, from byte 0 through DataLen + 9 bytes.
        /// </summary>
        public byte[] debugData;
        public GetTerminalDataEventArgs(int result,byte[] Data)
        { }
        public GetTerminalDataEventArgs(byte[] Data )
        {
            // Result comes from byte 3 and the payload length from bytes 4 and 5, big-endian;
            // records start at byte 6.
            m_Result = Data[3];
            int ItemLen = 10;
            int DataLen = (Data[4] << 8) | Data[5];
            // Any leftover bytes that do not fill a whole record are ignored: a DataLen of 25
            // gives 2 records.
            int Count = DataLen / ItemLen;
            int StartIndex = 6;
            debugData = new byte[DataLen+9];
            // Data must hold at least DataLen + 9 bytes, or Array.Copy throws before any record is
            // parsed.
            Array.Copy(Data, 0, debugData, 0, DataLen + 9);
            long sec=0;
            CTerminalDataItem item;
            byte[] cardID=new byte[4];
            // A non-zero result or a record count of 0 leaves Items empty.
            if (m_Result == 0 && Count > 0)
            {
                for (int i = 0; i < Count; i++)
                {
                    item = new CTerminalDataItem();
                    // Each record holds a big-endian 16-bit probe ID, then a 4-byte card ID at
                    // offset 2, then a 4-byte seconds count at offset 6.
                    item.ProbeID = Data[StartIndex + i * ItemLen] << 8 | Data[StartIndex + i * ItemLen + 1];
                    Array.Copy(Data, StartIndex + i * ItemLen + 2, cardID, 0, 4);
                    // BitConverter gives uppercase pairs joined by dashes, and removing the dashes
                    // leaves plain hex: 0x12 0xAB 0x00 0x05 gives "12AB0005".
                    item.CardID = BitConverter.ToString(cardID).Replace("-","");
                    sec = Data[StartIndex + i * ItemLen + 6] << 24 | Data[StartIndex + i * ItemLen + 7] << 16 | Data[StartIndex + i * ItemLen + 8] << 8 | Data[StartIndex + i * ItemLen + 9];
                    // The 32-bit big-endian value counts seconds from 2000-01-01 00:00:00, so
                    // 86400 gives 2000-01-02 00:00:00.
                    item.CheckTime = new DateTime(2000,1,1,0,0,0).AddSeconds(sec); 
                    Items.Add(item);
                }
            }
        }
    }

}
