/*
 * Builds and parses the byte frames of a serial card-reader protocol, and reads index lists and
 * pictures from a device through a file API. Each public command method packs its arguments into a
 * payload, using the low-byte-first ToArray helpers or the high-byte-first ToArrayR helpers. It
 * passes the payload to GenCmd, which adds the header, length and checksum, escapes the body with
 * Encode, and stores the frame in lastCmd and lastCmdData. Incoming bytes go through GetPackage,
 * which cuts out one frame and unescapes it with Decode, and GenRecord turns a record reply into
 * objects. The VDevice methods pair FileGetInfo with FileRead over a shared info buffer.
 */
using System;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.IO.Ports;
using System.Globalization;

namespace CardReader
{
    //正式版本
    #region Officer Edition

    class XDevice
    {
        /// <summary>
        /// Each value is the command byte that GenCmd writes at offset 5 of every frame.
        /// cmdSetRouteName and cmdSetTitle share 0x36, so they compare equal, and ToString on that
        /// value may return either name.
        /// </summary>
        public enum XCMD
        {
            cmdNone = 0x00,//没有用的命令
            cmdGetDeviceID = 0x21,//获取设备ID
            cmdSetDeviceID = 0x20,//设置设备id
            cmdSetDeviceTimer = 0x24,//设置设备时间
            cmdGetDeviceTimer = 0x25,//获取设备时间
            cmdSetSetting = 0x22,//设置本机设置
            cmdGetSetting = 0x23,//获取机器设置
            cmdGetVersion = 0x26,//获取机器版本号
            cmdSetFontLib = 0x27,//设置字库
            cmdSetResource = 0x28,//设置资源库
            cmdUpdateFirm = 0x29,//更新固件
            cmdGetDeviceType = 0x2A,//获取机器类型
            cmdSetDeviceType = 0x2B,//设置机器类型
            cmdGetRecordCapacity = 0x2C,//获取记录存贮容量
            cmdSetRecordCapacity = 0x2D,//设置记录存贮容量
            cmdGetFirm = 0x2E,//获取固件基本信息
            cmdSetUser = 0x30,//设置机内用户
            cmdGetUser = 0x31,//获取机内用户
            cmdSetException = 0x32,//设置异常操作
            cmdGetException = 0x33,//获取异常操作
            cmdSetSpot = 0x34, //设置巡检点
            cmdGetSpot = 0x35, //获取巡检点
            cmdSetRouteName = 0x36, //设置巡检线路名称
            cmdSetTitle = 0x36,//根据关联项不同 分为 巡检路线抬头设置，巡更抬头设置;10501 Spot:巡检路线抬头设置 10505/10106 Guard 巡更抬头设置 10504 Sign： 名字前缀时间设置
            cmdSetCurrentUser = 0x37,//设置当前值岗用户
            cmdGetCrashRecord = 0x38,//获取异常记录
            cmdClearCrashRecord = 0x39,//清除异常记录
            cmdGetRecordCount = 0x40,//获取打卡记录条数
            cmdGetRecord = 0x41,//获取记录
            cmdClear = 0x42,//清除记录
            cmdGetCrashRecordCount = 0x43,//获取异常记录条数
            cmdFormatInforSec = 0x44,//格式化信息扇区
            cmdSetCheckItem = 0x50,//设置巡检异常项
            cmdSetOPtionItem = 0x51,//设置常规项
            cmdSetUnit = 0x52,//设置单位
            //指纹部份
            cmdClearFingerprint = 0x61, //清空指纹
            cmdGetFingerprintList = 0x62,//获取指纹列表
            cmdGetFingerprintData = 0x63,//获取指纹特征值
            cmdSetFingerprintData = 0x64,//设置指纹特征值
            //其它
            cmdWriteTestRecord = 0xC0,//写测试记录
            cmdGetDeviceInfor = 0xC1,//获取设备信息
            cmdInitialize = 0xC2,//初始化
            cmdSelfCheck = 0xC3,//自检
        }

        /// <summary>
        /// Set by GenCmd for every frame it builds, and set again by most command methods
        /// afterwards, so after any frame-building call it names the command of the returned frame.
        /// </summary>
        public XCMD lastCmd = XCMD.cmdNone;
        /// <summary>
        /// Holds the escaped frame exactly as returned to the caller, with the leading and trailing
        /// 0x7F, not the raw payload.
        /// </summary>
        public byte[] lastCmdData;

        SerialPort commp;
        /// <summary>
        /// These flags are filled once by the constructor; CutDW reads IsGB2312Supported and
        /// IsBig5CodePage for every non-ASCII character.
        /// </summary>
        bool IsBig5Supported = false;
        bool IsGB2312Supported = false;
        bool IsBig5CodePage = false;

        /// <summary>
        /// Probes encoding support once, so CutDW does not have to catch exceptions per character.
        /// Encoding.GetEncoding throws when the named code page is not available in the runtime (on
        /// .NET Core unless a code-pages provider is registered), and the catch then leaves the
        /// flag false.
        /// </summary>
        public XDevice()
        {
            try
            {
                System.Text.Encoding.GetEncoding("BIG5").GetBytes("啊");
                IsBig5Supported = true;
            }
            catch
            {
                IsBig5Supported = false;
            }
            try
            {
                System.Text.Encoding.GetEncoding("GB2312").GetBytes("啊");
                IsGB2312Supported = true;
            }
            catch
            {
                IsGB2312Supported = false;
            }
            try
            {
                // IsBig5CodePage is true only for the three listed LCIDs of the current culture.
                // When GB2312 is also available, CutDW then encodes Chinese text as GB2312 instead
                // of using Encoding.Default.
                if (CultureInfo.CurrentCulture.LCID == 1028 || CultureInfo.CurrentCulture.LCID == 4100 || CultureInfo.CurrentCulture.LCID == 3076)
                {
                    IsBig5CodePage = true;
                }
                else
                {
                    IsBig5CodePage = false;
                }
            }
            catch
            {
                IsBig5CodePage = false;
            }
        }

        /// <summary>
        /// 获取本机可用的COM口
        /// </summary>
        /// <param name="Max">获取的最大COM数</param>
        /// <returns>COM编号，1/2/3/...</returns>
        public List<int> EnumPorts(int Max = 26)
        {
            // One SerialPort object is reused for every probe and disposed at the end. A port
            // counts as available only if it can be opened, so ports that are missing and ports
            // held open by another process are both left out.
            SerialPort p = new SerialPort();
            List<int> liResult = new List<int>();

            // The upper bound is exclusive: with the default of 26 the probe covers COM1 to COM25.
            for (int i = 1; i < Max; i++)
            {
                try
                {
                    try
                    {
                        // PortName cannot be changed while the port is open, so any earlier open
                        // is closed before renaming; a close that throws is ignored.
                        p.Close();
                    }
                    catch { }
                    p.PortName = "COM" + i;

                    p.Open();
                    p.Close();

                    liResult.Add(i);
                }
                catch
                {
                    // A failed Open lands here; closing again makes sure the next iteration can
                    // rename the port.
                    try
                    {
                        p.Close();
                    }
                    catch { }
                }
            }
            p.Dispose();

            return liResult;
        }

        /// <summary>
        /// Adds every byte between the first and the last, so the two 0x7F markers are left out.
        /// GenCmd calls it while the four checksum slots are still zero, so only the header and
        /// payload count, and the uint sum wraps modulo 2^32. Example: device ID 1, command 0x2A
        /// and no payload sum to 0x2B.
        /// </summary>
        uint CountCheckSum(byte[] data)
        {
            uint c = 0;
            for (int i = 1; i < data.Length - 1; i++)
            {
                c += data[i];
            }
            c &= 0xFFFFFFFF;
            return c;

        }

        /// <summary>
        /// 对数据中的特殊字符进行转换处理
        /// </summary>
        /// <param name="data">待转义的数据</param>
        /// <returns>处理好的数据</returns>
        byte[] Encode(byte[] data)
        {
            // Rebuilds the frame byte by byte. The first and last input bytes are replaced by
            // fresh 0x7F markers, and each byte between is copied, with 0x7E sent as 7E 5D and
            // 0x7F as 7E 5E. After this, 0x7F appears only at the ends, and Decode can reverse the
            // escapes. Example: 7F 01 7F 02 7F becomes 7F 01 7E 5E 02 7F.
            List<byte> result = new List<byte>();
            result.Add(0x7F);
            for (int i = 1; i < data.Length - 1; i++)
            {
                if (data[i] == 0x7E)
                {
                    result.Add(0x7E);
                    result.Add(0x5D);
                }
                else if (data[i] == 0x7F)
                {
                    result.Add(0x7E);
                    result.Add(0x5E);
                }
                else
                {
                    result.Add(data[i]);
                }
            }
            result.Add(0x7F);

            return result.ToArray();
        }

        /// <summary>
        /// 生成一个命令
        /// </summary>
        /// <param name="cmd">命令代码</param>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="data">附带数据</param>
        /// <returns></returns>
        byte[] GenCmd(XCMD cmd, uint DeviceID, params byte[][] data)
        {
            // Joins the parts in argument order into one payload and passes its length on. Every
            // part must be non-null, and the total is carried as a short, so it must stay at or
            // below 32767. Example: parts of 2 and 4 bytes give a 6-byte payload with the second
            // part at offset 2.
            byte[] result;
            int i = 0;
            for (int j = 0; j < data.Length; j++)
            {
                i += data[j].Length;
            }
            result = new byte[i];
            i = 0;
            for (int j = 0; j < data.Length; j++)
            {
                data[j].CopyTo(result, i);
                i += data[j].Length;
            }
            return GenCmd(cmd, DeviceID, (short)result.Length, result);
        }

        /// <summary>
        /// 生成一个命令
        /// </summary>
        /// <param name="cmd">命令代码</param>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="DataLength">附带数据的长度</param>
        /// <param name="data">附带数据</param>
        /// <returns></returns>
        byte[] GenCmd(XCMD cmd, uint DeviceID, short DataLength, byte[] data)
        {
            //格式如下
            //__7F__：开头
            //____:CodeLength
            //____:deviceid
            //__：CMD
            //______:DataLength
            //__DataStart-----DataEND：
            //________:CheckSum
            //__7F__：结尾

            int len = 1 + 4 + 1 + 2 + (int)DataLength + 4 + 1;
            // Frame size before escaping: marker, 4-byte device ID, command byte, 2-byte length,
            // payload, 4-byte checksum and marker, which is 13 bytes plus the payload.
            byte[] result = new byte[len];
            // Both markers are placed first, so CountCheckSum, which skips the first and last
            // byte, sees only the fields between them.
            result[0] = 0x7F;
            result[len - 1] = 0x7F;
            byte cc = 0;
            //_________
            byte[] arr;
            // i is pre-incremented at each write, so writing starts at index 1: device ID in 1 to
            // 4, command in 5, length in 6 and 7, payload from 8.
            int i = 0;
            cc = (byte)cmd;
            // The device ID goes high byte first, e.g. 0x00000001 as 00 00 00 01.
            arr = this.ToNetArray(DeviceID);
            result[i += 1] = arr[0];
            result[i += 1] = arr[1];
            result[i += 1] = arr[2];
            result[i += 1] = arr[3];
            result[i += 1] = (byte)cc;
            // The length is also high byte first: a 36-byte payload is written as 00 24.
            arr = this.ToArrayR(DataLength);
            result[i += 1] = arr[0];
            result[i += 1] = arr[1];

            // data is read only when DataLength is above zero, so a null payload works only with
            // length 0. Payload bytes past data.Length are not written and i stays put, so a
            // shorter payload moves the checksum forward and leaves zeros before the end marker.
            // Bytes beyond DataLength are dropped.
            for (int j = 0; j < DataLength; j++)
            {
                if (j < data.Length)
                {
                    result[i += 1] = data[j];
                }
            }

            //checksum
            arr = this.ToNetArray(this.CountCheckSum(result));
            for (int j = 0; j < arr.Length; j++)
            {
                result[i += 1] = arr[j];
            }

            //前后加7f，中间7f用7e5e表示 7e用7e5d替换
            result = this.Encode(result);

            // Recorded after escaping, so lastCmdData matches the bytes the caller receives and
            // would resend.
            this.lastCmd = cmd;
            this.lastCmdData = result;

            return result;

        }

        /// <summary>
        /// 生成一个命令
        /// </summary>
        /// <param name="cmd">命令代码</param>
        /// <param name="DeviceID">设备ID</param>
        /// <returns></returns>
        byte[] GenCmd(XCMD cmd, uint DeviceID)
        {
            //格式如下
            //__7F__：开头
            //____:CodeLength
            //____:deviceid
            //__：CMD
            //______:DataLength
            //__DataStart-----DataEND：
            //________:CheckSum
            //__7F__：结尾

            return GenCmd(cmd, DeviceID, 0, null);

        }

        /// <summary>
        /// 获取设备的ID号
        /// </summary>
        /// <returns>发送指令的数据</returns>
        public byte[] GetDeviceID()
        {
            //生成命令
            byte[] result = this.GenCmd(XCMD.cmdGetDeviceID, 0xFFFFFFFF, 0, null);

            // No ID is taken, so the frame carries the fixed value 0xFFFFFFFF in the device-ID
            // field. Its checksum is 4 times 0xFF plus 0x21, which is 0x41D, sent as 00 00 04 1D.
            this.lastCmd = XCMD.cmdGetDeviceID;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 获取指定ID的设备的类型
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <returns>发送指令的数据</returns>
        public byte[] GetDeviceType(uint DeviceID)
        {
            //生成命令
            byte[] result = this.GenCmd(XCMD.cmdGetDeviceType, DeviceID);

            this.lastCmd = XCMD.cmdGetDeviceType;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 获取异常记录的次数
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <returns></returns>
        public byte[] GetCrashLogCount(uint DeviceID)
        {
            byte[] result = this.GenCmd(XCMD.cmdGetCrashRecordCount, DeviceID);

            this.lastCmd = XCMD.cmdGetCrashRecordCount;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 获取设备的异常记录
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">异常记录的编号，手册上要求为0x01开始逐个递增，但实际测试该机的数据是0x00开始的，本方法将按手册上要求执行，因此需要调用者自行处理加1问题</param>
        /// <returns></returns>
        public byte[] GetCrashLog(uint DeviceID, uint Index)
        {
            // The index goes out as a 4-byte payload, high byte first, so index 1 is sent as 00 00
            // 00 01; no adjustment is applied here.
            byte[] arrRecord = ToArrayR(Index);

            byte[] result = this.GenCmd(XCMD.cmdGetCrashRecord, DeviceID, arrRecord);

            this.lastCmd = XCMD.cmdGetCrashRecord;
            this.lastCmdData = result;
            return result;
        }

        /// <summary>
        /// 清楚设备中的数据
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <returns></returns>
        public byte[] ClearData(uint DeviceID)
        {
            byte[] result = this.GenCmd(XCMD.cmdClear, DeviceID);

            this.lastCmd = XCMD.cmdClear;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 对数据中的特殊字符反转义
        /// </summary>
        /// <param name="data">财政义待处理的数据</param>
        /// <returns>已经反转义的数据</returns>
        byte[] Decode(byte[] data)
        {
            // Expects a frame whose last byte is the closing 0x7F, as GetPackage supplies. The
            // loop stops one byte short of the end so each 0x7E can look at the byte after it, and
            // the final byte is appended unchanged afterwards. Example: 7F 01 7E 5E 7F decodes to
            // 7F 01 7F 7F.
            List<byte> result = new List<byte>();
            for (int i = 0; i < data.Length - 1; i++)
            {
                // Only the two escape pairs made by Encode are reversed; a 0x7E followed by any
                // other byte is copied as it is.
                if (data[i] == 0x7E && data[i + 1] == 0x5D)
                {
                    result.Add(0x7E);
                    i++;
                }
                else if (data[i] == 0x7E && data[i + 1] == 0x5E)
                {
                    result.Add(0x7F);
                    i++;
                }
                else
                {
                    result.Add(data[i]);
                }
            }
            // An empty input gives an empty result instead of indexing past the end.
            if (data.Length > 0) result.Add(data[data.Length - 1]);

            return result.ToArray();
        }

        /// <summary>
        /// 获取一个包
        /// </summary>
        /// <param name="data">待解析的包</param>
        /// <param name="dt">解析完的包</param>
        /// <returns>7F出现的次数(用于判断包是否读完)</returns>
        public int GetPackage(byte[] data, out byte[] dt)
        {
            // i counts the 0x7F bytes seen. Bytes before the first marker are discarded, and
            // collection runs from the first marker through the second, then stops. The return
            // value is 0 when there is no start marker, 1 when the start was seen but not the end,
            // and 2 when dt holds a whole frame. Example: 00 7F 01 7F 55 returns 2 with dt = 7F 01
            // 7F.
            int i = 0;
            List<byte> d = new List<byte>();
            for (int ii = 0; ii < data.Length; ii++)
            {
                if (data[ii] == 0x7F)
                {
                    i++;
                }

                if (i == 1)
                {
                    d.Add(data[ii]);
                }
                else if (i == 2)
                {
                    d.Add(data[ii]);
                    break;
                }
            }
            // dt is decoded even when the frame is incomplete, so with a return of 1 it holds a
            // partial frame; only a return of 2 means a whole frame.
            dt = this.Decode(d.ToArray());

            return i;
        }

        /// <summary>
        /// 向串口写数据
        /// </summary>
        /// <param name="data">待写的数据</param>
        private void WritePort(byte[] data)
        {

        }

        /// <summary>
        /// 设置设备ID
        /// </summary>
        /// <param name="DeviceID">旧设备号</param>
        /// <param name="NewDeviceID">新设备号</param>
        /// <returns></returns>
        public byte[] SetDeviceID(uint DeviceID, uint NewDeviceID)
        {
            // The new ID is a 4-byte payload, high byte first, while the frame is addressed to the
            // old ID; e.g. a NewDeviceID of 0x0102 is sent as 00 00 01 02.
            byte[] data = this.ToArrayR((uint)NewDeviceID);

            data = this.GenCmd(XCMD.cmdSetDeviceID, DeviceID, 4, data);
            this.lastCmdData = data;
            this.lastCmd = XCMD.cmdSetDeviceID;
            return data;
        }

        /// <summary>
        /// 获取固件版本信息
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <returns></returns>
        public byte[] GetVersion(uint DeviceID)
        {
            byte[] result = this.GenCmd(XCMD.cmdGetVersion, DeviceID);

            this.lastCmd = XCMD.cmdGetVersion;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 设置设备当前时间
        /// </summary>
        /// <param name="DeviceID"></param>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public byte[] SetTimer(uint DeviceID, DateTime datetime)
        {
            byte[] data = new byte[9];
            int n1 = datetime.Year;
            int n2 = datetime.Month;
            int n3 = datetime.Day;
            int n4 = datetime.Minute;
            int n5 = datetime.Hour;
            int n6 = datetime.Second;

            // Each decimal digit of the year becomes its own byte holding 0 to 9. This needs a
            // four-digit year; a year below 1000 makes Substring throw.
            string str = n1.ToString();
            byte d1 = byte.Parse(str.Substring(0, 1));
            byte d2 = byte.Parse(str.Substring(1, 1));
            byte d3 = byte.Parse(str.Substring(2, 1));
            byte d4 = byte.Parse(str.Substring(3, 1));

            // Wire order is the year digits, then month, day, hour, minute and second, one byte
            // each. n5 is the hour and n4 the minute, so hour 14 and minute 7 go out as 0E 07.
            data = new byte[] { d1, d2, d3, d4, (byte)n2, (byte)n3, (byte)n5, (byte)n4, (byte)n6 };

            data = GenCmd(XCMD.cmdSetDeviceTimer, DeviceID, (short)data.Length, data);

            this.lastCmd = XCMD.cmdSetDeviceTimer;
            this.lastCmdData = data;

            return data;
        }

        /// <summary>
        /// 获取设备当前时间
        /// </summary>
        /// <param name="DeviceID"></param>
        /// <returns></returns>
        public byte[] GetTimer(uint DeviceID)
        {
            byte[] data = this.GenCmd(XCMD.cmdGetDeviceTimer, DeviceID);

            this.lastCmd = XCMD.cmdGetDeviceTimer;
            this.lastCmdData = data;

            return data;
        }

        /// <summary>
        /// 设置巡更标题或巡检线路，在STZ65F中应该写默认巡更内容
        /// </summary>
        /// <param name="DeviceID">设备编号</param>
        /// <param name="Title">标题10字以内英文或5字以内中文</param>
        /// <returns>发送内容</returns>
        public byte[] SetTitle(uint DeviceID, string Title)
        {
            // The payload is 66 bytes: a 2-byte index, high byte first and always 0 in this
            // overload, then up to 62 bytes of text from CutDW, then zero bytes at 64 and 65.
            // lastCmd is left as GenCmd set it, cmdSetRouteName, which compares equal to
            // cmdSetTitle.
            byte[] pCheckItem = this.CutDW(Title, 62);
            byte[] arrRoute = this.ToArrayR((short)0);
            byte[] data = new byte[66];

            arrRoute.CopyTo(data, 0);
            pCheckItem.CopyTo(data, 2);

            data = this.GenCmd(XCMD.cmdSetRouteName, DeviceID, data);

            return data;
        }

        /// <summary>
        /// 设置巡更标题或巡检线路，STZ65F没有自定义巡检线路功能
        /// </summary>
        /// <param name="DeviceID">设备编号</param>
        /// <param name="Index">巡更线路编号(历史原因)，默认为0</param>
        /// <param name="Title">标题10字以内英文或5字以内中文</param>
        /// <returns>发送内容</returns>
        public byte[] SetTitle(uint DeviceID, int Index, string Title)
        {
            byte[] pCheckItem = this.CutDW(Title, 62);
            // Index is cast to short and sent high byte first, so only its low 16 bits are kept;
            // e.g. 1 is sent as 00 01.
            byte[] arrRoute = this.ToArrayR((short)Index);
            byte[] data = new byte[66];

            arrRoute.CopyTo(data, 0);
            pCheckItem.CopyTo(data, 2);

            data = this.GenCmd(XCMD.cmdSetRouteName, DeviceID, data);

            return data;
        }

        /// <summary>
        /// 设置字库，每次执行一次只能向机器传输512字节的资源(字库和资源库同一个命令)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Data">字库数据</param>
        /// <returns>发送指令的字节</returns>
        public byte[] SetFontLib(uint DeviceID, byte[] Data)
        {
            // More than 512 bytes is rejected before any frame is built; a null array throws at
            // the Length check.
            if (Data.Length > 512)
            {
                throw (new Exception("Data out of range"));
            }
            short length = (short)Data.Length;
            // An odd length is padded to an even size with one zero byte, e.g. 511 bytes of data
            // go out as a 512-byte payload ending in 00.
            if (length % 2 != 0) length++;
            byte[] arr = new byte[length];
            int i;
            for (i = 0; i < Data.Length; i++)
            {
                arr[i] = Data[i];
            }

            byte[] result = this.GenCmd(XCMD.cmdSetFontLib, DeviceID, length, arr);

            this.lastCmd = XCMD.cmdSetFontLib;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 设置资源库信息，每次只能包含512字节内容(字库和资源库同一个命令)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="data">资源库数据</param>
        /// <returns>发送指令的字节</returns>
        public byte[] SetResource(uint DeviceID, byte[] data)
        {
            // Same size check and even-length padding as SetFontLib; only the command byte
            // differs.
            if (data.Length > 512)
            {
                throw (new Exception("Data out of range"));
            }
            short length = (short)data.Length;
            if (length % 2 != 0) length++;
            byte[] arr = new byte[length];
            int i;
            for (i = 0; i < data.Length; i++)
            {
                arr[i] = data[i];
            }

            byte[] result = this.GenCmd(XCMD.cmdSetResource, DeviceID, length, arr);

            this.lastCmd = XCMD.cmdSetResource;
            this.lastCmdData = result;

            return result;
        }

        void UpdateFirm(uint DeviceID, byte[] data)
        {

        }

        void PreUpdateFirm(uint DeviceID)
        {

        }

        /// <summary>
        /// 设置巡更点(10501/特征：Key为卡3字节，巡检点为平板打卡时进行年月日时分秒获取，其它设备端默认读取本机时间)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <param name="spot">设备参数</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetSpot(uint DeviceID, ushort Index, Z65FSpot spot)
        {
            // Layout of the 28-byte payload: the index, high byte first, at 0 and 1; byte 2 zero;
            // NeedCertificate at 3; the card number, low byte first, at 4 to 7; at most 19 name
            // bytes from 8; byte 27 stays zero.
            byte[] Id = this.ToArrayR((short)Index);
            byte[] data = new byte[28];
            byte[] CardID = new byte[4];
            Array.Copy(Id, data, 2);
            data[3] = (byte)(spot.NeedCertificate);

            // A positive iCardID is used directly. Otherwise the CardID string is parsed as
            // hexadecimal, which throws FormatException for non-hex text and OverflowException
            // above FFFFFFFF. Example: 00A1B2C3 is sent as C3 B2 A1 00.
            if (spot.iCardID > 0)
            {
                CardID = ToArray(spot.iCardID);
            }
            else
            {
                CardID = ToArray(Convert.ToUInt32(spot.CardID, 16));
            }

            byte[] tag = this.CutDW(spot.SpotName, 19);
            byte[] tag2 = new byte[20];
            Array.Copy(tag, tag2, tag.Length);

            Array.Copy(CardID, 0, data, 4, 4);
            Array.Copy(tag, 0, data, 8, tag.Length);

            byte[] result = this.GenCmd(XCMD.cmdSetSpot, DeviceID, 28, data);

            this.lastCmd = XCMD.cmdSetSpot;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 设置巡更点(10501/特征：Key为卡3字节，带有设备需要打卡的项目，串口模式不支持此指令，仅通讯盒或蓝牙模式)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <param name="spot">设备参数</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetSpot(uint DeviceID, ushort Index, CSpot10501 spot)
        {
            // Payload order is the index (2 bytes, high first), the confirm flag (2 bytes, low
            // first), TotalItem (low first), the card number (4 bytes, low first), the name (20
            // bytes, the last always zero) and 480 bytes of item slots.
            byte[] data;
            byte[] part1 = ToArrayR((short)Index);
            byte[] part2 = ToArray(Convert.ToUInt32(spot.SpotCard, 16));
            byte[] part3 = ToArray((short)(spot.NeedComfirm ? 1 : 0));
            byte[] part4 = ToArray(spot.TotalItem);
            byte[] part5 = CutDW(spot.SpotName, 19);
            byte[] part51 = new byte[20];
            part5.CopyTo(part51, 0);

            // There is room for exactly 20 items of 24 bytes each. Items after the 20th are
            // ignored, and unused slots stay all zero.
            byte[] part6 = new byte[480];
            byte[] t = new byte[24];
            byte[] tt;
            int ii;
            uint uret;
            for (int i = 0; i < 20; i++)
            {
                if (i < spot.Items.Count)
                {
                    t = new byte[24];
                    // Byte 0 gives the item kind, 0 for numeric and 1 for an option list. Byte 1
                    // stays zero, and UnitID and ItemID take bytes 2-3 and 4-5, low byte first.
                    t[0] = (byte)(spot.Items[i].IsNumericItem ? 0 : 1);
                    tt = ToArray(spot.Items[i].UnitID);
                    t[2] = tt[0]; t[3] = tt[1];//类型

                    tt = ToArray(spot.Items[i].ItemID);
                    t[4] = tt[0]; t[5] = tt[1];

                    if (spot.Items[i].IsNumericItem)
                    {
                        // Numeric fractions are stored as ten-thousandths in two bytes: the
                        // absolute value times 10000, minus the absolute whole part times 10000,
                        // truncated. Example: -3.25 gives 32500 - 30000 = 2500, written C4 09 at
                        // bytes 6 and 7. Min and max follow at 8-9 and 10-11.
                        ii = (int)(Math.Abs(spot.Items[i].RefrenceValue * 10000) - (long)Math.Abs(spot.Items[i].RefrenceValue) * 10000);
                        tt = ToArray(ii);
                        t[6] = tt[0]; t[7] = tt[1];//小数数量

                        ii = (int)(Math.Abs(spot.Items[i].MinValue * 10000) - (long)Math.Abs(spot.Items[i].MinValue) * 10000);
                        tt = ToArray(ii);
                        t[8] = tt[0]; t[9] = tt[1];//小数数量

                        ii = (int)(Math.Abs(spot.Items[i].MaxValue * 10000) - (long)Math.Abs(spot.Items[i].MaxValue) * 10000);
                        tt = ToArray(ii);
                        t[10] = tt[0]; t[11] = tt[1];//小数数量
                    }
                    else
                    {
                        // Option items put their five option bytes at 6 to 10 and 0xFF at 11,
                        // where numeric items keep their fractions.
                        t[6] = (byte)(spot.Items[i].Option1);
                        t[7] = (byte)(spot.Items[i].Option2);
                        t[8] = (byte)(spot.Items[i].Option3);
                        t[9] = (byte)(spot.Items[i].Option4);
                        t[10] = (byte)(spot.Items[i].Option5);
                        t[11] = 0xFF;
                    }

                    if (spot.Items[i].IsNumericItem)
                    {
                        // Whole parts take 4 bytes each, low byte first, with bit 31 as the sign.
                        // Example: -3.25 gives 3 | 0x80000000, written 03 00 00 80 at bytes 12 to
                        // 15; min and max follow at 16 and 20. GenRecord reads record values back
                        // in this same form.
                        uret = (uint)Math.Abs(spot.Items[i].RefrenceValue);
                        if (spot.Items[i].RefrenceValue < 0)//正负
                        {
                            uret |= 0x80000000;
                        }
                        tt = ToArray(uret);
                        t[12] = tt[0]; t[13] = tt[1]; t[14] = tt[2]; t[15] = tt[3];

                        uret = (uint)Math.Abs(spot.Items[i].MinValue);
                        if (spot.Items[i].MinValue < 0)//正负
                        {
                            uret |= 0x80000000;
                        }
                        tt = ToArray(uret);
                        t[16] = tt[0]; t[17] = tt[1]; t[18] = tt[2]; t[19] = tt[3];

                        uret = (uint)Math.Abs(spot.Items[i].MaxValue);
                        if (spot.Items[i].MaxValue < 0)//正负
                        {
                            uret |= 0x80000000;
                        }
                        tt = ToArray(uret);
                        t[20] = tt[0]; t[21] = tt[1]; t[22] = tt[2]; t[23] = tt[3];
                    }
                    else
                    {
                        // Option items keep only their default option, at byte 12; bytes 13 to 23
                        // stay zero.
                        t[12] = (byte)(spot.Items[i].OptionDefault);
                    }
                    t.CopyTo(part6, i * 24);
                }
            }

            // The payload length is the sum of the parts, so it depends on the size of the byte
            // array ToArray gives for TotalItem.
            int l = part1.Length + part3.Length + part4.Length + part2.Length + part51.Length + part6.Length;
            byte[] cmdData = new byte[l];
            l = 0;

            part1.CopyTo(cmdData, l);
            l += part1.Length;
            part3.CopyTo(cmdData, l);
            l += part3.Length;
            part4.CopyTo(cmdData, l);
            l += part4.Length;
            part2.CopyTo(cmdData, l);
            l += part2.Length;
            part51.CopyTo(cmdData, l);
            l += part51.Length;
            part6.CopyTo(cmdData, l);

            GenCmd(XCMD.cmdSetSpot, DeviceID, part1, part3, part4, part2, part51, part6);
            // The returned frame is built from the joined array with its explicit length, and
            // GenCmd records it in lastCmd and lastCmdData.
            data = GenCmd(XCMD.cmdSetSpot, DeviceID, (short)cmdData.Length, cmdData);

            return data;
        }

        /// <summary>
        /// 设置巡更点(10105/特征：Key部分为两字节，巡检点为年月日时分秒，巡检点带有点名项的巡检线路)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <param name="spot">设备参数</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetSpot(uint DeviceID, ushort Index, CSpot10105 spot)
        {
            // The payload is 58 bytes: the index (2, high first), the confirm flag (2, low first),
            // the card number (4, low first), the name (20, last zero) and 15 exception IDs of 2
            // bytes each.
            byte[] data;
            byte[] part1 = ToArrayR((short)Index);
            byte[] part2 = ToArray(Convert.ToUInt32(spot.SpotCard, 16));
            byte[] part3 = ToArray((short)(spot.NeedComfirm ? 1 : 0));
            byte[] part5 = CutDW(spot.SpotName, 19);
            byte[] part51 = new byte[20];
            part5.CopyTo(part51, 0);

            byte[] part6 = new byte[30];
            byte[] t;
            // There are exactly 15 slots. IDs beyond the 15th are dropped and missing ones are
            // filled with FF FF, so a spot with two items sends two IDs and thirteen FF FF pairs.
            for (int i = 0; i < 15; i++)
            {
                if (i < spot.Items.Count)
                {
                    t = ToArray((short)(spot.Items[i].ExceptionID));
                    // i << 1 is the byte offset of slot i, that is 2 times i.
                    part6[i << 1] = t[0];
                    part6[(i << 1) + 1] = t[1];
                }
                else
                {
                    t = ToArray((ushort)(0xFFFF));
                    part6[i << 1] = 0xFF;
                    part6[(i << 1) + 1] = 0xFF;
                }
            }

            int l = part1.Length + part3.Length + part2.Length + part51.Length + part6.Length;
            byte[] cmdData = new byte[l];
            l = 0;

            part1.CopyTo(cmdData, l);
            l += part1.Length;
            part3.CopyTo(cmdData, l);
            l += part3.Length;
            part2.CopyTo(cmdData, l);
            l += part2.Length;
            part51.CopyTo(cmdData, l);
            l += part51.Length;
            part6.CopyTo(cmdData, l);

            data = GenCmd(XCMD.cmdSetSpot, DeviceID, (short)cmdData.Length, cmdData);

            return data;
        }

        /// <summary>
        /// 设置机内用户(一共支持500个用户 ID为0-499)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <param name="user">打卡设备参数</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetUser(uint DeviceID, ushort Index, Z65FUser user)
        {
            // The payload is 30 bytes: the index, high first, at 0-1; the name from 2 up to 16,
            // with byte 17 zero; the card, low first, at 18-21; IdType at 22-23; three finger IDs
            // at 24-29, each low byte first.
            byte[] data = new byte[30];
            byte[] Id = this.ToArrayR((short)Index);
            byte[] CardID;
            // The card number is chosen as in SetSpot: a positive iCardID first, else the CardID
            // text parsed as hexadecimal.
            if (user.iCardID > 0)
            {
                CardID = ToArray(user.iCardID);
            }
            else
            {
                CardID = ToArray(Convert.ToUInt32(user.CardID, 16));
            }

            byte[] tag = this.CutDW(user.UserName, 15);
            Array.Copy(Id, data, 2);

            Array.Copy(tag, 0, data, 2, tag.Length);
            Array.Copy(CardID, 0, data, 18, 4);

            byte[] d0 = ToArray((short)(int)user.IdType);
            Array.Copy(d0, 0, data, 22, 2);
            byte[] d1 = ToArray((short)(int)user.Finger1);
            byte[] d2 = ToArray((short)(int)user.Finger2);
            byte[] d3 = ToArray((short)(int)user.Finger3);
            Array.Copy(d1, 0, data, 24, 2);
            Array.Copy(d2, 0, data, 26, 2);
            Array.Copy(d3, 0, data, 28, 2);
            data = GenCmd(XCMD.cmdSetUser, DeviceID, (short)data.Length, data);

            this.lastCmd = XCMD.cmdSetUser;
            this.lastCmdData = data;

            return data;
        }

        /// <summary>
        /// 设置机内操作人员(10501 In NT10105 仅支持十进制CardId)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <param name="user">打卡设备参数</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetUser(uint DeviceID, ushort Index, CFingerUsers user)
        {
            // Builds the same 30-byte layout as the other SetUser overload, but from parts. The
            // name is padded to 16 bytes, the ID type is fixed at 2 (sent as 02 00), and up to
            // three finger IDs follow.
            byte[] part1 = ToArrayR((short)Index);
            byte[] part2 = CutDW(user.Name, 15);
            byte[] part2_ = new byte[16];
            part2.CopyTo(part2_, 0);
            byte[] part3 = ToArray(Convert.ToUInt32(user.CardID, 16));
            byte[] part4 = ToArray((short)2);
            byte[] partFinger = new byte[3 * 2];
            byte[] b;
            // Missing finger slots are sent as FF FF, and finger IDs after the third are ignored.
            // Example: a single finger ID 5 gives 05 00 FF FF FF FF.
            for (int i = 0; i < 3; i++)
            {
                if (user.FingerID.Count > i)
                {
                    b = ToArray((short)user.FingerID[i]);
                    partFinger[i << 1] = b[0];
                    partFinger[(i << 1) + 1] = b[1];
                }
                else
                {
                    partFinger[i << 1] = 0xFF;
                    partFinger[(i << 1) + 1] = 0xFF;
                }
            }

            // The last-command fields here come only from GenCmd, which has already recorded this
            // frame.
            byte[] cmdData = GenCmd(XCMD.cmdSetUser, DeviceID, part1, part2_, part3, part4, partFinger);
            return cmdData;
        }

        /// <summary>
        /// 设置机内当前值班人员(10105/10501)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetCurrentUser(uint DeviceID, ushort Index)
        {
            // The index is 2 bytes, high first, e.g. 3 is sent as 00 03.
            byte[] user = this.ToArrayR(Index);

            return this.GenCmd(XCMD.cmdSetCurrentUser, DeviceID, user);
        }

        /// <summary>
        /// 设置异常操作项(10105/10501)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <param name="ExceptionName">巡检异常操作项内容(10501 In NT10105)</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetCheckItem(uint DeviceID, ushort Index, string ExceptionName)
        {
            // The payload is 36 bytes: the index, high first, at 0-1; a count of 1 at 2-3 (00 01);
            // then a 32-byte text field holding up to 30 bytes from CutDW and at least two zeros.
            byte[] pCheckItem = new byte[36];
            byte[] sum = this.ToArrayR((short)1);
            byte[] id = this.ToArrayR(Index);
            byte[] data = this.CutDW(ExceptionName, 30);
            byte[] tag = new byte[32];
            data.CopyTo(tag, 0);
            Array.Copy(id, 0, pCheckItem, 0, 2);
            Array.Copy(sum, 0, pCheckItem, 2, 2);
            Array.Copy(tag, 0, pCheckItem, 4, tag.Length);
            pCheckItem = this.GenCmd(XCMD.cmdSetCheckItem, DeviceID, 36, pCheckItem);

            this.lastCmd = XCMD.cmdSetCheckItem;
            this.lastCmdData = pCheckItem;

            return pCheckItem;

        }

        /// <summary>
        /// 设置常规操作项(10105/10501)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <param name="OptionName">巡检异常操作项内容(10501 In NT10105)</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetOptionItem(uint DeviceID, ushort Index, string OptionName)
        {
            // Same 36-byte layout as SetCheckItem, sent under cmdSetOPtionItem.
            byte[] pCheckItem = new byte[36];
            byte[] sum = this.ToArrayR((short)1);
            byte[] id = this.ToArrayR(Index);
            byte[] data = this.CutDW(OptionName, 30);
            byte[] tag = new byte[32];
            data.CopyTo(tag, 0);
            Array.Copy(id, 0, pCheckItem, 0, 2);
            Array.Copy(sum, 0, pCheckItem, 2, 2);
            Array.Copy(tag, 0, pCheckItem, 4, tag.Length);
            pCheckItem = this.GenCmd(XCMD.cmdSetOPtionItem, DeviceID, 36, pCheckItem);

            this.lastCmd = XCMD.cmdSetOPtionItem;
            this.lastCmdData = pCheckItem;

            return pCheckItem;

        }

        /// <summary>
        /// 设置单位(10501 In NT10105)
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="Index">设备编号</param>
        /// <param name="UnitName">单位名称</param>
        /// <returns>发送指令的内容</returns>
        public byte[] SetUnit(uint DeviceID, ushort Index, string UnitName)
        {
            // Same 36-byte layout again, sent under cmdSetUnit.
            byte[] pCheckItem = new byte[36];
            byte[] sum = this.ToArrayR((short)1);
            byte[] id = this.ToArrayR(Index);
            byte[] data = this.CutDW(UnitName, 30);
            byte[] tag = new byte[32];
            data.CopyTo(tag, 0);
            Array.Copy(id, 0, pCheckItem, 0, 2);
            Array.Copy(sum, 0, pCheckItem, 2, 2);
            Array.Copy(tag, 0, pCheckItem, 4, tag.Length);
            pCheckItem = this.GenCmd(XCMD.cmdSetUnit, DeviceID, 36, pCheckItem);

            this.lastCmd = XCMD.cmdSetUnit;
            this.lastCmdData = pCheckItem;

            return pCheckItem;
        }

        /// <summary>
        /// 获取打卡记录
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <returns>总条数(注：包的个数为 总条数/46，不到46条的剩余部分也算一个包</returns>
        public byte[] GetRecordCount(uint DeviceID)
        {
            byte[] result = this.GenCmd(XCMD.cmdGetRecordCount, DeviceID);

            this.lastCmd = XCMD.cmdGetRecordCount;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 获取打卡记录
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="PackageIndex">记录包的序号，某些低于STZ65F的设备从0开始，STZ65F及各类巡更棒则是从1开始           
        /// </param>
        /// <returns>记录内容，所有记录以256字节出现，仅46条记录有效，剩余部分用0x00填充，Z65F或低档型号可以直接将该包转为CRecord_10501返回；10105直接返回，不用转了<see cref="CRecord10501"/>/<see cref="CRecord10105"/></returns>   
        public byte[] GetRecord(uint DeviceID, int PackageIndex)
        {
            // The package index goes out as 4 bytes, high first, e.g. 1 as 00 00 00 01.
            byte[] data = ToArrayR(PackageIndex);
            data = GenCmd(XCMD.cmdGetRecord, DeviceID, 4, data);

            this.lastCmd = XCMD.cmdGetRecord;
            this.lastCmdData = data;

            return data;
        }

        /// <summary>
        /// 获取巡更点关联的图片数量
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="CardID">卡号</param>
        /// <returns></returns>
        public byte[] GetRelatedPictureCount(uint DeviceID, string CardID)
        {
            byte[] result = null;

            return result;
        }

        /// <summary>
        /// 获取巡更点关联的图片数量(巡更棒)
        /// </summary>
        /// <param name="device"></param>
        /// <param name="CardID"></param>
        /// <returns></returns>
        public int GetRelatedFileCount(VDevice device, string CardID)
        {
            // FileGetInfo fills info1 and reports the file length in uret. The same info1 buffer
            // is then passed to FileRead, so the two calls share one buffer and run in this order.
            int result = 0;

            // The path is drive 0, the upper-cased card folder and index.lst, ended by a newline;
            // e.g. card ab12 gives 0:/AB12/index.lst followed by a newline.
            string f1 = "0:/" + CardID.ToUpper() + "/index.lst" + "\n";
            byte[] b1 = System.Text.Encoding.ASCII.GetBytes(f1);
            byte[] info1 = new byte[2014];
            var uret = 0;

            device.FileGetInfo(b1, info1, out uret);
            // A negative length means failure. The device error number is returned with bit 19
            // (0x80000) set, so it can be told apart from small counts; e.g. error 5 becomes
            // 0x80005.
            if (uret < 0)
            {
                result = (int)device.GetErrorNum();
                result |= 0x80000;
                return result;
            }

            byte[] data = new byte[uret];
            int actualuret;
            device.FileRead(info1, data, uret, out actualuret, 5000);

            //处理列表，目前实测并没有加0x0A（回车），查SDK是有的
            String fs = System.Text.Encoding.ASCII.GetString(data);
            // Newlines become spaces and the ends are trimmed, so the count is the number of
            // space-separated names, e.g. two names on two lines give 2. An empty list gives 0,
            // not the 1 that Split returns for an empty string.
            fs = fs.Replace('\n', ' ').Trim();

            string[] fsLines = fs.Split(' ');
            if (fs.Length == 0) result = 0;
            else result = fsLines.Length;

            return result;
        }

        /// <summary>
        /// 获取巡更点关联的图片数量(巡更棒)
        /// </summary>
        /// <param name="device"></param>
        /// <param name="CardID"></param>
        /// <returns></returns>
        public List<string> GetRelatedFiles(VDevice device, string CardID)
        {
            // Reads the same index.lst as GetRelatedFileCount. On failure the list holds one
            // entry, the flagged error number (error | 0x80000) in decimal; a zero length gives an
            // empty list.
            List<string> result = new List<string>();
            string RelatedFiles = "";

            string f1 = "0:/" + CardID.ToUpper() + "/index.lst" + '\n';
            byte[] b1 = System.Text.Encoding.ASCII.GetBytes(f1);
            byte[] info1 = new byte[2014];
            int uret = 0;

            device.FileGetInfo(b1, info1, out uret);
            if (uret < 0)
            {
                uret = (int)device.GetErrorNum();
                uret |= 0x80000;
                result.Add(uret.ToString());
                return result;
            }
            else if (uret == 0)
            {
                return result;
            }

            byte[] data = new byte[uret];
            int actualuret;
            device.FileRead(info1, data, uret, out actualuret, 5000);

            RelatedFiles = System.Text.Encoding.ASCII.GetString(data);

            RelatedFiles = RelatedFiles.Replace('\n', ' ').Trim();
            // Each space-separated name becomes one entry, so a file listing two names on separate
            // lines gives two entries.
            result = RelatedFiles.Split(' ').ToList();
            return result;
        }

        /// <summary>
        /// 获取巡更点关联的图片数量(巡更棒)
        /// </summary>
        /// <param name="device"></param>
        /// <param name="CardID"></param>
        /// <returns></returns>
        public byte[] GetRelatedFile(VDevice device, string CardID, string FileName)
        {
            // Builds 0:/CARD/NAME.bmp with the card and name upper-cased and the extension in
            // lower case. The path ends with a NUL byte, where index.lst paths end with a newline.
            string f1 = "0:/" + CardID.ToUpper() + "/" + FileName.ToUpper() + ".bmp" + '\0';
            byte[] b1 = System.Text.Encoding.ASCII.GetBytes(f1);
            byte[] info1 = new byte[14];
            int length = 0;

            device.FileGetInfo(b1, info1, out length);
            // A zero or negative length returns null.
            if (length <= 0)
            {
                length = (int)device.GetErrorNum();
                length |= 0x800000;
                return null;
            }

            byte[] data = new byte[length];
            int actualuret = 0;
            bool ok = device.FileRead(info1, data, length, out actualuret, 5000);

            // A failed read, or one that delivers fewer bytes than the reported length, also gives
            // null, so a non-null result holds the full reported length.
            if (!ok || actualuret < length)
            {
                length = (int)device.GetErrorNum();
                length |= 0x800000;
                return null;
            }

            return data;
        }

        /// <summary>
        /// 下载文件内容(巡更棒)
        /// </summary>
        public byte[] GetFile(VDevice device, string Path)
        {
            // The path is sent exactly as given, with no terminator appended, and info1 is 2048
            // bytes here.
            byte[] b1 = System.Text.Encoding.ASCII.GetBytes(Path);
            byte[] info1 = new byte[2048];
            int length = 0, actualuret = 0;

            device.FileGetInfo(b1, info1, out length);
            // Only a negative length counts as a failure here; a zero length reads into an empty
            // array and returns it if FileRead succeeds.
            if (length < 0)
            {
                length = (int)device.GetErrorNum();
                length |= 0x80000;
                return null;
            }

            byte[] data = new byte[length];
            bool ok = device.FileRead(info1, data, length, out actualuret, 5000);
            if (!ok || actualuret < length)
            {
                length = (int)device.GetErrorNum();
                return null;
            }

            return data;

        }

        /// <summary>
        /// 读取设备上所有与有效的标签图片的文件名(巡更棒)
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public List<string> GetAllRelatedFileNames(VDevice device)
        {
            // Walks two levels. The root 0:/Index.lst lists folder names, one per line, and each
            // folder's own Index.lst lists file entries; entries from all folders are gathered
            // into one list.
            List<string> result = new List<string>();

            byte[] data = GetFile(device, "0:/Index.lst");
            string group = data != null ? System.Text.Encoding.ASCII.GetString(data) : "";
            if (data != null && data.Length > 0)
            {
                // Lines are split on LF (10) only, so a CR before it stays part of the name.
                string[] d = group.Split((char)10);
                for (var i = 0; i < d.Length; i++)
                {
                    // Empty lines and lines starting with Err: are skipped, and a folder whose
                    // list cannot be read adds nothing.
                    if (d[i].Length > 0 && !d[i].StartsWith("Err:"))
                    {
                        data = GetFile(device, "0:/" + d[i] + "/Index.lst");
                        group = data != null ? System.Text.Encoding.ASCII.GetString(data) : "";
                        if (data != null && data.Length > 0)
                        {
                            string[] d1 = group.Split((char)10);
                            for (var j = 0; j < d1.Length; j++)
                            {
                                // Only entries longer than five characters that do not start with
                                // Err: are kept.
                                if (d1[j].Length > 5 && !d1[j].StartsWith("Err:"))
                                {
                                    result.Add(d1[j]);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 删除标签关联的图片(巡更棒)
        /// </summary>
        /// <param name="device"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public bool DeletePictureFile(VDevice device, string FileName)
        {
            // The name is passed to FileDelete as ASCII with no terminator added, and the method
            // returns whatever FileDelete reports.
            byte[] b1 = System.Text.Encoding.ASCII.GetBytes(FileName);
            return device.FileDelete(b1);
        }

        /// <summary>
        /// 清空所有图片(巡更棒)
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public bool ClearPictures(VDevice device)
        {
            // Passes the text delete all to FileDelete, in the place where DeletePictureFile
            // passes a file name.
            string f0 = "delete all";
            byte[] b0 = System.Text.Encoding.ASCII.GetBytes(f0);
            return device.FileDelete(b0);
        }

        /// <summary>
        /// 获取未绑定的文件名
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public List<string> GetUnrelatedFiles(VDevice device)
        {
            // Reads 0:/linknull/index.lst. Errors come back as one entry made of Err: and the
            // error number, the same prefix GetAllRelatedFileNames skips. Unlike GetRelatedFiles,
            // a zero length is reported as an error here.
            List<string> result = new List<string>();
            string FileNames = "";

            string f1 = "0:/linknull/index.lst" + '\0';
            byte[] b1 = System.Text.Encoding.ASCII.GetBytes(f1);
            byte[] info1 = new byte[14];
            int length = 0, actualuret = 0;

            device.FileGetInfo(b1, info1, out length);
            if (length <= 0)
            {
                length = (int)device.GetErrorNum();
                result.Add("Err:" + length);
                return result;
            }

            byte[] data = new byte[length];
            device.FileRead(info1, data, length, out actualuret, 5000);
            // Only a negative byte count is treated as a failed read.
            if (actualuret < 0)
            {
                length = (int)device.GetErrorNum();
                result.Add("Err:" + length);
                return result;
            }

            FileNames = System.Text.Encoding.ASCII.GetString(data).Replace('\n', ' ').Trim();
            result = FileNames.Split(' ').ToList();
            return result;
        }

        /// <summary>
        /// 获取未绑定的文件个数
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public int GetUnrelatedFileCount(VDevice device)
        {
            // Reads the same index.lst as GetUnrelatedFiles and counts it like
            // GetRelatedFileCount. A zero or negative length returns the error number with 0x80000
            // set; otherwise the result is the number of space-separated names.
            int result = 0;

            string f1 = "0:/linknull/index.lst" + '\0';
            byte[] b1 = System.Text.Encoding.ASCII.GetBytes(f1);
            byte[] info1 = new byte[2014];

            int actualuret, length = 0;


            bool b = device.FileGetInfo(b1, info1, out length);
            if (length <= 0)
            {
                result = (int)device.GetErrorNum();
                result |= 0x80000;
                return result;
            }

            byte[] data = new byte[length];
            b = device.FileRead(info1, data, length, out actualuret, 5000);
            if (!b) result = (int)device.GetErrorNum();

            string fs = System.Text.Encoding.ASCII.GetString(data).Replace("\n", " ").Trim();
            string[] fsLines = fs.Split(' ');
            if (fs.Length == 0) return 0;
            return fsLines.Length;
        }

        /// <summary>
        /// 获取未绑定的文件(巡更棒)
        /// </summary>
        /// <param name="device"></param>
        /// <param name="FileName"></param>
        public byte[] GetUnrelatedFile(VDevice device, string FileName)
        {
            // Works like GetRelatedFile but in the linknull folder: the path is
            // 0:/linknull/NAME.bmp, ended by a NUL byte.
            string f1 = "0:/linknull/" + FileName.ToUpper() + ".bmp" + '\0';
            byte[] b1 = System.Text.Encoding.ASCII.GetBytes(f1);
            byte[] info1 = new byte[14];
            int actualuret;
            int length = 0;

            device.FileGetInfo(b1, info1, out length);
            if (length <= 0)
            {
                length = (int)device.GetErrorNum();
                length |= 0x800000;
                return null;
            }

            byte[] data = new byte[(int)length];
            device.FileRead(info1, data, length, out actualuret, 5000);
            // Only a negative count gives null; a short read still returns the full-size array.
            if (actualuret < 0)
            {
                length = (int)device.GetErrorNum();
                length |= 0x800000;
                return null;
            }

            return data;
        }

        /// <summary>
        /// 清除打卡设备内的所有指纹
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <returns></returns>
        public byte[] ClearFingerprint(uint DeviceID)
        {
            byte[] result = new byte[0];
            result = this.GenCmd(XCMD.cmdClearFingerprint, DeviceID);

            this.lastCmd = XCMD.cmdClearFingerprint;
            this.lastCmdData = result;

            return result;
        }

        /// <summary>
        /// 获取打卡设备内的所有指纹的列表
        /// </summary>
        /// <param name="DeviceID"></param>
        /// <returns></returns>
        public byte[] GetFingerprintList(uint DeviceID)
        {
            return this.GenCmd(XCMD.cmdGetFingerprintList, DeviceID);
        }

        /// <summary>
        /// 获取指纹特征
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="FingerPosition">指纹位置ID</param>
        /// <returns>指纹数据，解析该数据可用<see cref="CFingerUsers.Fingerprint"/>解析可适用STZ65F及NT10105上的指纹</returns>
        public byte[] GetFingerprintData(uint DeviceID, ushort FingerPosition)
        {
            // The finger position goes out as 2 bytes, high first, e.g. 1 as 00 01.
            byte[] id = this.ToArrayR(FingerPosition);
            return this.GenCmd(XCMD.cmdGetFingerprintData, DeviceID, id);
        }

        /// <summary>
        /// 设置指纹特征
        /// </summary>
        /// <param name="DeviceID">设备ID</param>
        /// <param name="FingerPosition">指纹ID，找个参数0时不操作指纹特征序列0，系列0设计由上层协议及设备内部自行决定</param>
        /// <param name="data">指纹特征值，在STZ65F中每个指纹特征为260字节Hex格式，可用<see cref="CFingerUsers.Fingerprint2StrBase64"/>处理后再使用<see cref="CFingerUsers.Parse(byte[])"/>后获得</param>
        /// <returns>指纹特征的字节</returns>
        public byte[] SetFingerprintdData(uint DeviceID, ushort FingerPosition, byte[] data)
        {
            // The payload is the 2-byte position followed by the feature bytes unchanged. data
            // must not be null, and the combined length must fit in a short.
            byte[] id = this.ToArrayR(FingerPosition);
            return this.GenCmd(XCMD.cmdSetFingerprintData, DeviceID, id, data);
        }

        /// <summary>
        /// The records of a GetRecord reply: count BE at data[8], then a record: 24 bytes (number of item values LE,
        /// user card LE, spot card LE, seconds since 2000-01-01 LE, 5 exception IDs), then 8 bytes an item value:
        /// item ID LE, whole part LE (top bit set: negative), ten-thousandths LE, as SetSpot(CSpot10501) sends them.
        /// </summary>
        public List<CRecord10501> GenRecord(byte[] data)
        {
            List<CRecord10501> result = new List<CRecord10501>();
            // Offsets are into a decoded frame that still starts with its 0x7F marker, as
            // GetPackage returns it. Bytes 1-7 hold the ID, command and length, so the record
            // count is the first two payload bytes, high first, and records start at 10. Frames
            // shorter than 10 bytes give no records.
            int count = data.Length < 10 ? 0 : data[8] << 8 | data[9];
            // Stops after count records or when fewer than 24 bytes remain. Each step skips the 24
            // header bytes plus 8 per item value, with n taken from the record just read.
            for (int at = 10, n; result.Count < count && data.Length >= at + 24; at += 24 + 8 * n)
            {
                // BitConverter reads in the machine's byte order, so these low-byte-first fields
                // come out right on little-endian hosts. A time field of 90 gives 00:01:30 on the
                // base day, and record bytes 14 to 23 are not read.
                CRecord10501 r = new CRecord10501
                {
                    UserCard = BitConverter.ToUInt32(data, at + 2).ToString("X8"),
                    CardID = BitConverter.ToUInt32(data, at + 6).ToString("X8"),
                    CheckTime = new DateTime(2000, 1, 1).AddSeconds(BitConverter.ToUInt32(data, at + 10))
                };
                n = BitConverter.ToUInt16(data, at);
                // Stops early if the frame ends before all n values are read; a value cut short is
                // left out.
                for (int v = at + 24; v < at + 24 + 8 * n && data.Length >= v + 8; v += 8)
                {
                    // Bit 31 of the whole part is the sign and the next two bytes are
                    // ten-thousandths. Example: whole 0x80000003 with fraction 2500 gives -(3 +
                    // 0.25) = -3.25, the form SetSpot writes.
                    uint whole = BitConverter.ToUInt32(data, v + 2);
                    r.ItemValue.Add(new CCheckItem { ItemID = BitConverter.ToUInt16(data, v),
                        CheckValue = ((whole & 0x7FFFFFFF) + BitConverter.ToUInt16(data, v + 6) / 10000.0) * (whole >> 31 == 0 ? 1 : -1) });
                }
                result.Add(r);
            }
            return result;
        }

        #region 共用部份

        //C#中的所有字符都是unicode字符，每个unichar占两个字节，并且是以unicode编码格式存放的，
        //采用System.Text.Encoding.GetBytes()的方式得到的字节数组是转化成目标字符编码之后的值
        //而不是其unicode编码相应的字节数组，因此输出结果是一个包含多字节字符（占两个字节）的字节流，
        //即字节流长度比字符串长度要多，然后将该字节流写到只支持单字节的GM12864 LCD上显示，
        //因操作系统编码为GB2312，因此该字符串中的每个汉字将用GB2312对应的双字节表示，因此在只支持
        //单字节的LCD中显示汉字时会出现错误(每个各汉字后出现一个空位)。

        public byte[] CutDW(string str, int Lenght)
        {
            // Returns exactly Lenght bytes, zero-filled past the text. Characters up to 128 take
            // one byte each; others are encoded with GB2312 when both flags allow it, else with
            // Encoding.Default. A two-byte character is written only when both bytes fit, so no
            // character is split. Example: AB中 with length 3 gives 41 42 00. A null string throws
            // in GetByteCount.
            byte[] arr = new byte[Lenght];
            byte[] temp = new byte[2];
            int i, j = 0, cc = System.Text.Encoding.Default.GetByteCount(str);
            // At most Lenght characters are visited, and the j < Lenght test keeps each one-byte
            // write in range. When the array fills exactly, no zero byte is left, so callers size
            // their fields one larger, e.g. 19 bytes into a 20-byte name field.
            for (i = 0; (i < str.Length) && (i < Lenght) && (j < Lenght); i++)
            {
                if (str[i] > 128)
                {
                    char[] dd1 = { str[i] };
                    if (IsBig5CodePage && IsGB2312Supported)
                    {
                        temp = System.Text.Encoding.GetEncoding("GB2312").GetBytes(dd1);
                    }
                    else
                    {
                        temp = System.Text.Encoding.Default.GetBytes(dd1);
                    }

                    // When the encoder returns more than two bytes, as UTF-8 does for CJK text,
                    // only the first two are copied; a one-byte result is copied if one slot is
                    // left.
                    if (temp.Length > 1)
                    {
                        if (j + 2 <= Lenght)
                        {
                            arr[j++] = temp[0];
                            arr[j++] = temp[1];
                        }
                    }
                    else
                    {
                        if ((j + 1) <= Lenght)
                        {
                            arr[j++] = temp[0];
                        }
                    }
                }
                else
                {
                    // The cast keeps the low byte of the character, which for these characters is
                    // the character's own code.
                    arr[j++] = (byte)(str[i]);
                }

            }
            return arr;

        }

        /// <summary>
        /// The ToArray overloads write the low byte first, e.g. (short)0x1234 as 34 12 and -2 as FE
        /// FF; the ToArrayR overloads below write the high byte first, 12 34.
        /// </summary>
        byte[] ToArray(short value)
        {
            byte[] result = new byte[2];
            result[0] = (byte)(value & 0xFF);
            result[1] = (byte)(value >> 8);
            return result;
        }

        byte[] ToArray(ushort value)
        {
            byte[] result = new byte[2];
            result[0] = (byte)(value & 0xFF);
            result[1] = (byte)(value >> 8);
            return result;
        }

        /// <summary>
        /// The four-byte forms keep the same order, e.g. 0x01020304 is written as 04 03 02 01.
        /// </summary>
        byte[] ToArray(uint value)
        {
            byte[] result = new byte[4];
            result[3] = (byte)(value >> 24);
            result[2] = (byte)((value >> 16) & 0xFF);
            result[1] = (byte)((value >> 8) & 0xFF);
            result[0] = (byte)((value) & 0xFF);
            return result;
        }

        byte[] ToArray(int value)
        {
            byte[] result = new byte[4];
            result[3] = (byte)(value >> 24);
            result[2] = (byte)((value >> 16) & 0xFF);
            result[1] = (byte)((value >> 8) & 0xFF);
            result[0] = (byte)(value & 0xFF);
            return result;
        }

        /// <summary>
        /// High byte first. The shift on a negative short is arithmetic and the byte cast keeps the
        /// low 8 bits, so -2 becomes FF FE.
        /// </summary>
        byte[] ToArrayR(short value)
        {
            return new byte[] { (byte)(value >> 8), (byte)(value & 0xFF) };
        }

        byte[] ToArrayR(ushort value)
        {
            return new byte[] { (byte)(value >> 8), (byte)(value & 0xFF) };
        }

        byte[] ToArrayR(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)((value >> 16) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF) };
        }

        byte[] ToArrayR(int value)
        {
            return new byte[] { (byte)(value >> 24), (byte)((value >> 16) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF) };
        }

        /// <summary>
        /// Same byte order as ToArrayR(uint); GenCmd uses it for the device ID and the checksum.
        /// </summary>
        byte[] ToNetArray(uint value)
        {
            return new byte[] { (byte)(value >> 24), (byte)((value >> 16) & 0xFF), (byte)((value >> 8) & 0xFF), (byte)(value & 0xFF) };
        }

        /// <summary>
        /// Encodes with Encoding.Default and copies at most MaxLength bytes into a zero-filled
        /// array, so a multi-byte character can be cut off at the end.
        /// </summary>
        byte[] ToArrayR(string Value, int MaxLength)
        {
            byte[] arrTmp = System.Text.Encoding.Default.GetBytes(Value);
            byte[] result = new byte[MaxLength];
            Array.Copy(arrTmp, 0, result, 0, (arrTmp.Length > MaxLength ? MaxLength : arrTmp.Length));
            return result;
        }
        #endregion
    }
    #endregion

}
