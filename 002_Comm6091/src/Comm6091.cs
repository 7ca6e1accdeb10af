/*
 * Builds the byte frames of a serial device protocol and takes received frames apart again, and
 * reads picture listings and files through a VDevice object. Each command method packs its
 * arguments into a payload and hands it to GenCmd. GenCmd adds the device ID, the command byte,
 * the length and a 32-bit additive checksum between 0x7F delimiters, escapes any 0x7E or 0x7F
 * inside, records the frame in lastCmd/lastCmdData and returns it. Received bytes go through
 * GetPackage, which cuts out one delimited frame and undoes the escaping. The file readers build
 * paths such as 0:/<card>/index.lst, call FileGetInfo and then FileRead on the VDevice, and split
 * the ASCII text on newlines.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
namespace Comm6091
{
    class XDevice
    {
        #region 00 VDevice
        /// <summary>
        /// Each value becomes the single command byte of a frame through the (byte) cast in GenCmd,
        /// so all values must stay at or below 0xFF.
        /// </summary>
        public enum XCMD
        {
            cmdNone = 0x00,

            cmdGetDeviceID = 0x21,
            cmdSetDeviceID = 0x20,
            cmdSetDeviceTimer = 0x24,
            cmdGetDeviceTimer = 0x25,
            cmdSetSetting = 0x22,
            cmdGetSetting = 0x23,
            cmdGetVersion = 0x26,

            cmdSetFontLib = 0x27,
            cmdSetResource = 0x28,
            cmdUpdateFirm = 0x29,
            cmdGetDeviceType = 0x2A,
            cmdSetDeviceType = 0x2B,
            //规格信息
            cmdGetRecordCapacity = 0x2C,
            cmdSetRecordCapacity = 0x2D,
            cmdGetFirm = 0x2E,

            cmdSetUser = 0x30,
            cmdGetUser = 0x31,

            cmdSetException = 0x32,
            cmdGetException = 0x33,

            cmdSetSpot = 0x34,
            cmdGetSpot = 0x35,

            cmdSetRouteName = 0x36,
            /// <summary>
            /// Shares 0x36 with cmdSetRouteName, so frames built with either name are byte-for-byte
            /// identical, and a received 0x36 cannot be mapped back to just one of them.
            /// </summary>
            cmdSetTitle = 0x36,
            //10206,10306
            cmdSetCurrentUser = 0x37,
            //旧版本crash
            cmdGetCrashRecord = 0x38,
            cmdClearCrashRecord = 0x39,

            //记录功能
            cmdGetRecordCount = 0x40,
            cmdGetRecord = 0x41,
            cmdClear = 0x42,
            cmdGetCrashRecordCount = 0x43,
            //10206,10306
            cmdFormatInforSec = 0x44,

            //编辑功能
            cmdSetCheckItem = 0x50,
            cmdSetOPtionItem = 0x51,
            cmdSetUnit = 0x52,

            //指纹功能
            cmdClearFingerprint = 0x61,
            cmdGetFingerprintList = 0x62,
            cmdGetFingerprintData = 0x63,
            cmdSetFingerprintData = 0x64,

            cmdWriteTestRecord = 0xC0,
            cmdGetDeviceInfor = 0xC1,
            cmdInitialize = 0xC2,
            cmdSelfCheck = 0xC3
        }


        /// <summary>
        /// GenCmd overwrites both fields on every frame it builds, so they always describe the most
        /// recently built frame, and lastCmdData holds the escaped bytes with their delimiters.
        /// </summary>
        public XCMD lastCmd;
        public byte[] lastCmdData;
        private SerialPort commp;
        /// <summary>
        /// Probes COM1 up to COM(Max-1), 25 names with the default Max of 26, by opening and
        /// closing each one. Only names that opened are returned, so a port that is absent or can't
        /// be opened at that moment is left out.
        /// </summary>
        public List<int> EnumPorts(int Max=26)
        {
            SerialPort sp = new SerialPort();
            List<int> plist = new List<int>();
            for (int port = 1; port < Max; port++)
            {
                try
                {
                    try
                    {
                        // The one SerialPort object is reused for every name, and it is closed
                        // first because SerialPort refuses a new PortName while it is open.
                        sp.Close();
                    }
                    catch { }
                    sp.PortName = "COM" + port;
                    sp.Open();
                    sp.Close();
                    // Reached only when Open succeeded; any exception skips the add and falls to
                    // the close in the outer catch.
                    plist.Add(port);
                }
                catch { try { sp.Close(); } catch { } }
            }
            sp.Dispose();
            return plist;
        }
        /// <summary>
        /// The range 1..Length-2 leaves out both 0x7F delimiters. GenCmd calls this before writing
        /// the checksum bytes, so those four bytes are still zero and add nothing.
        /// </summary>
        private UInt32 CountCheckSum(byte[] data)
        {
            uint sum = 0;
            for (int i = 1; i < data.Length - 1; i++)
            {
                // Bytes are summed as unsigned 32-bit values, so the sum wraps modulo 2^32 and the
                // result is simply the low 32 bits of the byte total.
                sum += (uint)data[i];
            }
            sum &= 0xffffffff;
            return sum;
        }
        /// <summary>
        /// Rewrites the frame body for transmission: 0x7E becomes 7E 5D and 0x7F becomes 7E 5E, so
        /// 0x7F appears only as the two delimiters. Both ends are written as 0x7F here whatever
        /// data[0] and data[Length-1] held, and the output grows by one byte per escaped byte.
        /// </summary>
        private byte[] Encode(byte[] data)
        {
            List<byte> encData = new List<byte>();
            encData.Add(0x7f);
            for (int i = 1; i < data.Length - 1; i++)
            {
                if (data[i] == 0x7E)
                {
                    encData.Add(0x7E);
                    encData.Add(0x5D);
                }
                else if (data[i] == 0x7F)
                {
                    encData.Add(0x7E);
                    encData.Add(0x5E);
                }
                else
                {
                    encData.Add(data[i]);
                }
            }
            encData.Add(0x7F);
            return encData.ToArray();
        }
        /// <summary>
        /// Concatenates the pieces in argument order into one payload, for example index, name,
        /// card, ID type and fingers in SetUser, then calls the length-based overload with the
        /// total length.
        /// </summary>
        private byte[] GenCmd(XCMD cmd, uint DeviceID, params byte[][] data)
        {
            int dataLen = 0;
            for (int i = 0; i < data.Length; i++)
            {
                dataLen += data[i].Length;
            }
            byte[] dt = new byte[dataLen];
            dataLen = 0;
            for (int i = 0; i < data.Length; i++)
            {
                data[i].CopyTo(dt, dataLen);
                dataLen += data[i].Length;
            }
            // The length travels as a 16-bit field, so the payload must stay within short range
            // for this cast to keep its value.
            return GenCmd(cmd, DeviceID, (short)dt.Length, dt);
        }
        /// <summary>
        /// Frame layout before escaping: 0x7F, device ID (4 bytes, big-endian), command (1),
        /// payload length (2, big-endian), payload, checksum (4, big-endian), 0x7F. DataLength
        /// bytes are taken from data, which may be null only when DataLength is 0 because only then
        /// is the copy loop skipped.
        /// </summary>
        private byte[] GenCmd(XCMD cmd, uint DeviceID, short DataLength, byte[] data)
        {
            int blen;
            // 9 counts the start byte, the 4 ID bytes, the command byte, the 2 length bytes and
            // the end byte, and 4 is the checksum, so an empty payload gives 13 bytes.
            blen = 9 + DataLength + 4;
            byte[] buff = new byte[blen];
            buff[0] = 0x7f;
            buff[blen - 1] = 0x7f;
            byte tCmd = 0x00;
            byte[] tVal;
            int bindex = 0;
            //指令
            tCmd = (byte)cmd;
            tVal = ToNetArray(DeviceID);
            buff[++bindex] = tVal[0];
            buff[++bindex] = tVal[1];
            buff[++bindex] = tVal[2];
            buff[++bindex] = tVal[3];
            buff[++bindex] = tCmd;
            //数据长度
            tVal = ToArrayR(DataLength);
            buff[++bindex] = tVal[0];
            buff[++bindex] = tVal[1];
            //数据
            for (int i = 0; i < DataLength; i++)
            {
                if (i < data.Length)
                {
                    buff[++bindex] = data[i];
                }
                else
                {
                    break;
                }
            }
            //校验值
            tVal = ToNetArray(CountCheckSum(buff));
            for (int i = 0; i < tVal.Length; i++)
            {
                buff[++bindex] = tVal[i];
            }
            // This is the escaped frame, which can be longer than blen if the ID, length, payload
            // or checksum contain 0x7E or 0x7F.
            buff = Encode(buff);
            lastCmd = cmd;
            lastCmdData = buff;
            return buff;
        }
        /// <summary>
        /// Used by all the query commands that carry no payload: the length field is 00 00 and the
        /// frame is 13 bytes before escaping.
        /// </summary>
        private byte[] GenCmd(XCMD cmd, uint DeviceID)
        {
            return GenCmd(cmd, DeviceID, 0, null);
        }
        //获取设备ID
        public byte[] GetDeviceID()
        {
            // The ID field is fixed at 0xffffffff instead of a caller's ID. Worked frame: 7F FF FF
            // FF FF 21 00 00, then the checksum 00 00 04 1D (4×0xFF + 0x21 = 0x41D), then 7F, with
            // nothing needing escaping.
            byte[] buff = GenCmd(XCMD.cmdGetDeviceID, 0xffffffff, 0, null);
            lastCmd = XCMD.cmdGetDeviceID;
            lastCmdData = buff;
            return buff;
        }
        //获取设备型号
        public byte[] GetDeviceType(uint DeviceID)
        {
            byte[] buff = GenCmd(XCMD.cmdGetDeviceType, DeviceID);
            lastCmd = XCMD.cmdGetDeviceType;
            lastCmdData = buff;
            return buff;
        }
        //清除数据
        public byte[] ClearData(uint DeviceID)
        {
            byte[] buff = GenCmd(XCMD.cmdClear, DeviceID);
            lastCmd = XCMD.cmdClear;
            lastCmdData = buff;
            return buff;
        }
        /// <summary>
        /// Reverses Encode: 7E 5D becomes 0x7E, 7E 5E becomes 0x7F, and every other byte is copied.
        /// The loop stops one short of the end so that data[i + 1] stays in range.
        /// </summary>
        private byte[] Decode(byte[] data)
        {
            List<byte> l = new List<byte>();
            for (int i = 0; i < data.Length - 1; i++)
            {
                if (data[i] == 0x7E && data[i + 1] == 0x5D)
                {
                    l.Add(0x7E);
                    i++;
                }
                else if (data[i] == 0x7E && data[i + 1] == 0x5E)
                {
                    l.Add(0x7F);
                    i++;
                }
                else
                {
                    l.Add(data[i]);
                }
            }
            // The final byte, normally the closing 0x7F, is appended as it is. An empty input
            // yields an empty array.
            if (data.Length > 0)
            {
                l.Add(data[data.Length - 1]);
            }
            return l.ToArray();
        }
        //返回收到的包分隔符数量
        public int GetPackage(byte[] data, out  byte[] dt)
        {
            int FFCount = 0;
            List<byte> l = new List<byte>();
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] == 0x7f)
                {
                    FFCount++;
                }
                // While FFCount is still 0 the bytes are dropped, which discards leading noise.
                // The break at the second delimiter leaves any following frame unread.
                if (FFCount == 1)
                {
                    l.Add(data[i]);
                }
                else if (FFCount == 2)
                {
                    l.Add(data[i]);
                    break;
                }
            }
            dt = Decode(l.ToArray());
            return FFCount;
        }
        private void WritePort(byte[] data)
        {
        }
        //设置机号
        public byte[] SetDeviceID(uint DeviceID, uint NewDeviceID)
        {
            byte[] buff;
            buff = ToArrayR((UInt32)NewDeviceID);
            buff = GenCmd(XCMD.cmdSetDeviceID, DeviceID, 4, buff);
            lastCmdData = buff;
            lastCmd = XCMD.cmdSetDeviceID;
            return buff;

        }
        //取得固件版本
        public byte[] GetVersion(uint DeviceID)
        {
            byte[] buff = GenCmd(XCMD.cmdGetVersion, DeviceID);
            lastCmd = XCMD.cmdGetVersion;
            lastCmdData = buff;
            return buff;
        }
        //设定时间
        public byte[] SetTimer(uint DeviceID, DateTime datetime)
        {
            byte[] param = new byte[9];
            int year = datetime.Year, month = datetime.Month, day = datetime.Day, minute = datetime.Minute, hour = datetime.Hour, second = datetime.Second;
            string _year = year.ToString();
            byte b_year1 = Byte.Parse(_year.Substring(0, 1)),
                b_year2 = Byte.Parse(_year.Substring(1, 1)),
                b_year3 = Byte.Parse(_year.Substring(2, 1)),
                b_year4 = Byte.Parse(_year.Substring(3, 1));
            param = new byte[] { b_year1, b_year2, b_year3, b_year4, (byte)month, (byte)day, (byte)hour, (byte)minute, (byte)second };
            param = GenCmd(XCMD.cmdSetDeviceTimer, DeviceID, (short)param.Length, param);
            lastCmd = XCMD.cmdSetDeviceTimer;
            lastCmdData = param;
            return param;
        }
        //获取时间
        public byte[] GetTimer(uint DeviceID)
        {
            byte[] buff = GenCmd(XCMD.cmdGetDeviceTimer, DeviceID);
            lastCmd = XCMD.cmdGetDeviceTimer;
            lastCmdData = buff;
            return buff;
        }
        //设置标题 index=0
        public byte[] SetTitle(uint DeviceID, string Title)
        {
            byte[] bname = CutDW(Title, 62);
            byte[] bindex = ToArrayR((Int16)0);
            byte[] b = new byte[66];
            bindex.CopyTo(b, 0);
            bname.CopyTo(b, 2);
            return GenCmd((XCMD)XCMD.cmdSetTitle, DeviceID, b);
        }
        //设置标题
        public byte[] SetTitle(uint DeviceID, int Index, string Title)
        {
            byte[] bname = CutDW(Title, 62);
            byte[] bindex = ToArrayR((Int16)Index);
            byte[] b = new byte[66];
            bindex.CopyTo(b, 0);
            bname.CopyTo(b, 2);
            return GenCmd((XCMD)XCMD.cmdSetTitle, DeviceID, b);
        }
        //设置字库
        public byte[] SetFontLib(uint DeviceID, byte[] Data)
        {
            if (Data.Length > 0x200)
            {
                throw new Exception("Data out of range");
            }
            short len = (short)Data.Length;
            if (len % 2 != 0) len++;
            byte[] bdata = new byte[len];
            int i;
            for (i = 0; i < Data.Length; i++)
            {
                bdata[i] = Data[i];
            }
            byte[] crccode = GenCmd(XCMD.cmdSetFontLib, DeviceID, len, bdata);
            lastCmd = XCMD.cmdSetFontLib;
            lastCmdData = crccode;
            return crccode;
        }
        //设置自定义资源
        public byte[] SetResource(uint DeviceID, byte[] data)
        {
            if (data.Length > 0x200)
            {
                throw new Exception("Data out of range");
            }
            short len = (short)data.Length;
            if (len % 2 != 0) len++;
            byte[] bdata = new byte[len];
            int i;
            for (i = 0; i < data.Length; i++)
            {
                bdata[i] = data[i];
            }
            byte[] crccode = GenCmd(XCMD.cmdSetResource, DeviceID, len, bdata);
            lastCmd = XCMD.cmdSetResource;
            lastCmdData = crccode;
            return crccode;
        }
        //固件升级
        private void UpdateFirm(uint DeviceID, byte[] data)
        {
        }
        //预更新
        private void PreUpdateFirm(uint DeviceID)
        {
        }
        //设置地点
        public byte[] SetSpot(uint DeviceID, ushort Index, Z65FSpot spot)
        {
            byte[] tmp = ToArrayR((Int16)Index);
            byte[] dt = new byte[28];
            byte[] t = new byte[4];
            Array.Copy(tmp, dt, 2);
            dt[3] = (byte)spot.NeedCertificate;
            // A nonzero iCardID takes precedence. Otherwise CardID is parsed as hexadecimal, so a
            // string that isn't hex makes Convert throw.
            if (spot.iCardID > 0)
            {
                t = ToArray(spot.iCardID);
            }
            else
            {
                t = ToArray(Convert.ToUInt32(spot.CardID, 16));
            }
            byte[] sname = CutDW(spot.SpotName, 19);
            byte[] sname1 = new byte[20];
            Array.Copy(sname, sname1, sname.Length);
            Array.Copy(t, 0, dt, 4, 4);
            Array.Copy(sname, 0, dt, 8, sname.Length);
            byte[] c = GenCmd(XCMD.cmdSetSpot, DeviceID, 28, dt);
            lastCmd = XCMD.cmdSetSpot;
            lastCmdData = c;
            return c;
        }
        //cmd 10105
        public byte[] SetSpot(uint DeviceID, ushort Index, CSpot10105 spot)
        {
            byte[] bindex = ToArrayR((Int16)Index);
            byte[] bcard = ToArray(Convert.ToUInt32(spot.SpotCard, 16));
            byte[] bneedconfirm = ToArray((Int16)(spot.NeedComfirm ? 1 : 0));
            byte[] bname = CutDW(spot.SpotName, 19);
            byte[] bname19 = new byte[20];
            bname.CopyTo(bname19, 0);
            //异常码数组集合
            byte[] btoll = new byte[30];
            byte[] b;
            // Exactly 15 slots are always written: entries beyond 15 in spot.Items are ignored,
            // and slots past the end of the list are filled with FF FF.
            for (int i = 0; i < 15; i++)
            {
                if (i < spot.Items.Count)
                {
                    b = ToArray((Int16)spot.Items[i].ExceptionID);
                    btoll[i << 1] = b[0];
                    btoll[(i << 1) + 1] = b[1];
                }
                else
                {
                    b = ToArray((ushort)0xffff);
                    btoll[i << 1] = 0xff;
                    btoll[(i << 1) + 1] = 0xff;
                }
            }
            #region 组包
            int len = bindex.Length + bneedconfirm.Length + bcard.Length + bname19.Length + btoll.Length;
            byte[] d = new byte[len];
            len = 0;
            bindex.CopyTo(d, len);
            len += bindex.Length;
            bneedconfirm.CopyTo(d, len);
            len += bneedconfirm.Length;
            bcard.CopyTo(d, len);
            len += bcard.Length;
            bname19.CopyTo(d, len);
            len += bname19.Length;
            btoll.CopyTo(d, len);
            #endregion
            // No explicit bookkeeping is needed here because GenCmd itself sets lastCmd and
            // lastCmdData.
            byte[] c = GenCmd(XCMD.cmdSetSpot, DeviceID, (short)d.Length, d);
            return c;
        }
        //设置用户
        public byte[] SetUser(uint DeviceID, ushort Index, Z65FUser user)
        {
            byte[] dt = new byte[30];
            byte[] tmp = ToArrayR((Int16)Index);
            byte[] t;
            if (user.iCardID > 0)
            {
                t = ToArray(user.iCardID);
            }
            else
            {
                t = ToArray(Convert.ToUInt32(user.CardID, 16));
            }
            byte[] uname = CutDW(user.UserName, 15);
            //用户名
            Array.Copy(tmp, dt, 2);
            Array.Copy(uname, 0, dt, 2, uname.Length);
            //卡号
            Array.Copy(t, 0, dt, 18, 4);
            //id_type
            byte[] tt = ToArray((Int16)user.IdType);
            Array.Copy(tt, 0, dt, 22, 2);

            byte[] f1 = ToArray((Int16)user.Finger1);
            byte[] f2 = ToArray((Int16)user.Finger2);
            byte[] f3 = ToArray((Int16)user.Finger3);
            //特征值
            Array.Copy(f1, 0, dt, 24, 2);
            Array.Copy(f2, 0, dt, 26, 2);
            Array.Copy(f3, 0, dt, 28, 2);

            t = GenCmd(XCMD.cmdSetUser, DeviceID, (short)dt.Length, dt);
            lastCmd = XCMD.cmdSetUser;
            lastCmdData = t;
            return t;
        }
        //cmd 10101
        public byte[] SetUser(uint DeviceID, ushort Index, CFingerUsers user)
        {
            byte[] bindex = ToArrayR((Int16)Index);
            byte[] bname = CutDW(user.Name, 15);
            byte[] bname16 = new byte[16];
            bname.CopyTo(bname16, 0);
            byte[] bcard = ToArray(Convert.ToUInt32(user.CardID, 16));
            byte[] bidtype = ToArray((Int16)2);//固定值
            byte[] bfingers = new byte[6];
            byte[] b;
            // Only the first three FingerID entries are sent, and missing ones become FF FF.
            for (int i = 0; i < 3; i++)
            {
                if (user.FingerID.Count > i)
                {
                    b = ToArray((Int16)user.FingerID[i]);
                    bfingers[i << 1] = b[0];
                    bfingers[(i << 1) + 1] = b[1];
                }
                else
                {
                    bfingers[i << 1] = 0xff;
                    bfingers[(i << 1) + 1] = 0xff;
                }
            }
            return GenCmd(XCMD.cmdSetUser, DeviceID, bindex, bname16, bcard, bidtype, bfingers);
        }
        //设置当前用户
        public byte[] SetCurrentUser(uint DeviceID, ushort Index)
        {
            byte[] tmp = ToArrayR((Int16)Index);
            return GenCmd(XCMD.cmdSetCurrentUser, DeviceID, tmp);
        }
        //设置考核项
        public byte[] SetCheckItem(uint DeviceID, ushort Index, string ExceptionName)
        {
            byte[] param = new byte[36];
            byte[] k = ToArrayR((Int16)1);
            byte[] t = ToArrayR((Int16)Index);
            byte[] name = CutDW(ExceptionName, 30);
            byte[] name1 = new byte[32];
            name.CopyTo(name1, 0);
            Array.Copy(t, 0, param, 0, 2);
            Array.Copy(k, 0, param, 2, 2);
            Array.Copy(name1, 0, param, 4, name1.Length);
            param = GenCmd(XCMD.cmdSetCheckItem, DeviceID, 36, param);
            lastCmd = XCMD.cmdSetCheckItem;
            lastCmdData = param;
            return param;
        }
        //取记录数量
        public byte[] GetRecordCount(uint DeviceID)
        {
            byte[] d = GenCmd(XCMD.cmdGetRecordCount, DeviceID);
            lastCmd = XCMD.cmdGetRecordCount;
            lastCmdData = d;
            return d;
        }
        //取数据包
        public byte[] GetRecord(uint DeviceID, int PackageIndex)
        {
            byte[] d = ToArrayR((Int32)PackageIndex);
            d = GenCmd(XCMD.cmdGetRecord, DeviceID, 4, d);
            lastCmd = XCMD.cmdGetRecord;
            lastCmdData = d;
            return d;
        }
        //取得一个记录的附属头像文件数量
        public byte[] GetRelatedPictureCount(uint DeviceID, string CardID)
        {
            byte[] dt = null;
            return dt;
        }
        //取得一个记录的附属头像文件数量
        public int GetRelatedFileCount(VDevice device, string CardID)
        {
            int count = 0;
            string fileName = "0:/" + CardID.ToUpper() + "/index.lst\n";
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(fileName);
            byte[] ginfo = new byte[0x7de];
            int size = 0;//文件大小
            bool bRet = device.FileGetInfo(fn, ginfo, out  size);
            if (size < 0)
            {
                count = (int)device.GetErrorNum();
                count = count | 0x080000;
                return count;
            }
            byte[] data = new byte[size];
            short ProcessedBytes = 0;
            // FileRead is given the same info buffer that FileGetInfo was called with, so the two
            // calls must happen in this order.
            device.FileRead(ginfo, data, size, out  ProcessedBytes, 5000);
            string filelist = System.Text.Encoding.ASCII.GetString(data);
            // Newlines become spaces and the ends are trimmed before splitting. A file holding
            // A\nB\n therefore counts 2, and an empty file counts 0 through the Length check
            // because Split would still return one empty piece.
            filelist = filelist.Replace('\n', ' ').Trim();
            string[] filenames = filelist.Split(' ');
            if (filelist.Length == 0)
            {
                count = 0;
            }
            else
            {
                count = filenames.Length;
            }
            return count;
        }
        //取得一个记录的附属头像文件列表
        public List<string> GetRelatedFiles(VDevice device, string CardID)
        {
            List<string> returnValue = new List<string>();
            string filelist = "";
            string fileName = "0:/" + CardID.ToUpper() + "/index.lst\n";
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(fileName);
            byte[] fileInfo = new byte[0x7de];
    
            int size = 0;//文件大小
            bool bRet = device.FileGetInfo(fn, fileInfo, out  size);
            if (size < 0)
            {
                size = (int)device.GetErrorNum();
                size = size | 0x080000;
                returnValue.Add(size.ToString());
                return returnValue;
            }
            if (size == 0)
            {
                return returnValue;
            }
            byte[] data = new byte[size];
            short ProcessedBytes = 0;
            device.FileRead(fileInfo, data, size, out  ProcessedBytes, 5000);
            filelist = System.Text.Encoding.ASCII.GetString(data);
            filelist = filelist.Replace('\n', ' ').Trim();
            returnValue = new List<string>();
            string[] filenames = filelist.Split(' ');
            for (int i = 0; i < filenames.Length; i++)
            {
                returnValue.Add(filenames[i]);
            }
            return returnValue;
        }
        //取得与一条记录关联的头像文件
        public byte[] GetRelatedFile(VDevice device, string CardID, string FileName)
        {
            // This path ends with a NUL character, whereas the index.lst paths in
            // GetRelatedFileCount and GetRelatedFiles end with a newline.
            string fileName = "0:/" + CardID.ToUpper() + "/" + FileName.ToUpper() + ".bmp\0";
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(fileName);
            //文件信息
            byte[] ginfo = new byte[14];
            //文件大小
            int size = 0;
            //取得文件信息
            device.FileGetInfo(fn, ginfo, out  size);
            if (size <= 0)
            {
                size = (int)device.GetErrorNum();
                size = size | 0x0800000;
                return null;
            }
            //获取头像文件
            byte[] data = new byte[size];
            short ProcessedBytes;
            device.FileRead(ginfo, data, size, out  ProcessedBytes, 5000);
            if (size < 0)
            {
                size = (int)device.GetErrorNum();
                size = size | 0x0800000;
                return null;
            }
            return data;
        }
        //得到指定的文件信息
        public byte[] GetFile(VDevice device, string Path)
        {
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(Path);
            byte[] ginfo = new byte[0x800];
            int size = 0;//文件大小
            device.FileGetInfo(fn, ginfo, out  size);
            if (size < 0)
            {
                size = (int)device.GetErrorNum();
                size = size | 0x080000;
                return null;
            }
            byte[] data = new byte[size];
            short ProcessedBytes = 0;
            device.FileRead(ginfo, data, size, out  ProcessedBytes, 5000);
            if (size < 0)
            {
                size = (int)device.GetErrorNum();
                return null;
            }
            return data;
        }
        //得到所有的头像文件列表
        public List<string> GetAllRelatedFileNames(VDevice device)
        {
            List<string> fileNames = new List<string>();
            byte[] data = this.GetFile(device, "0:/Index.lst");
            string Lst = data != null ? System.Text.Encoding.ASCII.GetString(data) : "";
            if (data != null && data.Length > 0)
            {
                string[] folders = Lst.Split('\n');
                for (int i = 0; i < folders.Length; i++)
                {
                    if (folders[i].Length > 0 && !folders[i].StartsWith("Err:"))
                    {
                        data = GetFile(device, "0:/" + folders[i] + "/Index.lst");
                        Lst = data != null ? System.Text.Encoding.ASCII.GetString(data) : "";
                        if (data != null && data.Length > 0)
                        {
                            string[] files = Lst.Split('\n');
                            for (int j = 0; j < files.Length; j++)
                            {
                                // Only file lines longer than five characters are kept, which also
                                // drops blank lines and the empty piece after a trailing newline.
                                if (files[j].Length > 5 && !files[j].StartsWith("Err:"))
                                {
                                    fileNames.Add(files[j]);
                                }
                            }
                        }
                    }
                }
            }
            return fileNames;
        }
        //删除目标图文件夹 12
        public bool DeletePictureFile(VDevice device, string FileName)
        {
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(FileName);
            return device.FileDelete(fn);
        }
        //清空目标文件夹 04
        public bool ClearPictures(VDevice device)
        {
            string FileName = "delete all";
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(FileName);
            return device.FileDelete(fn);
        }
        //非法人员 06,出错时返回Err:加错误号
        public List<string> GetUnrelatedFiles(VDevice device)
        {
            List<string> returnValue = new List<string>();
            string filename = "0:/linknull/index.lst\0";
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(filename);
            byte[] ginfo = new byte[14];
            int size = 0;//文件大小
            short ProcessedBytes = 0;
            device.FileGetInfo(fn, ginfo, out  size);
            if (size <= 0)
            {
                size = (int)device.GetErrorNum();
                returnValue.Add("Err:" + size);
                return returnValue;
            }
            byte[] data = new byte[size];
            device.FileRead(ginfo, data, size, out  ProcessedBytes, 5000);
            if (ProcessedBytes < 0)
            {
                size = (int)device.GetErrorNum();
                returnValue.Add("Err:" + size);
                return returnValue;
            }
            string filelist = System.Text.Encoding.ASCII.GetString(data).Replace('\n', ' ').Trim();
            string[] filenames = filelist.Split(' ');
            returnValue = new List<string>();
            for (int i = 0; i < filenames.Length; i++)
            {
                returnValue.Add(filenames[i]);
            }
            return returnValue;
        }
        //得到非法人员头像文件数量
        public int GetUnrelatedFileCount(VDevice device)
        {
            int count = 0;
            string filename = "0:/linknull/index.lst\0";
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(filename);
            byte[] ginfo = new byte[0x7de];
            int size = 0;//文件大小
            short ProcessedBytes;
            bool bRet = device.FileGetInfo(fn, ginfo, out  size);
            if (size <= 0)
            {
                count = (int)device.GetErrorNum();
                count = count | 0x080000;
                return count;
            }
            byte[] data = new byte[size];
            bRet = device.FileRead(ginfo, data, size, out  ProcessedBytes, 5000);
            if (!bRet)
            {
                count = (int)device.GetErrorNum();
            }
            string filelist = System.Text.Encoding.ASCII.GetString(data).Replace("\n", " ").Trim();
            string[] filenames = filelist.Split(' ');
            if (filelist.Length == 0)
            {
                return 0;
            }
            return filenames.Length;
        }
        //得到非法人员头像文件
        public byte[] GetUnrelatedFile(VDevice device, string FileName)
        {
            string fileName = "0:/linknull/" + FileName.ToUpper() + ".bmp\0";
            byte[] fn = System.Text.Encoding.ASCII.GetBytes(fileName);
            byte[] ginfo = new byte[14];
            int size = 0;
            device.FileGetInfo(fn, ginfo, out  size);
            if (size <= 0)
            {
                size = (int)device.GetErrorNum();
                size = size | 0x0800000;
                return null;
            }
            byte[] data = new byte[size];
            short ProcessedBytes;
            device.FileRead(ginfo, data, size, out  ProcessedBytes, 5000);
            if (ProcessedBytes < 0)
            {
                size = (int)device.GetErrorNum();
                size = size | 0x0800000;
                return null;
            }
            return data;
        }
        //清除指纹 97
        public byte[] ClearFingerprint(uint DeviceID)
        {
            //由于是删除全部长度为0
            byte[] t = new byte[0];
            t = GenCmd(XCMD.cmdClearFingerprint, DeviceID);
            lastCmd = XCMD.cmdClearFingerprint;
            lastCmdData = t;
            return t;
        }
        //取指纹列表 98
        public byte[] GetFingerprintList(uint DeviceID)
        {
            return GenCmd(XCMD.cmdGetFingerprintList, DeviceID);
        }
        //取指纹数据 99
        public byte[] GetFingerprintData(uint DeviceID, ushort FingerPosition)
        {
            byte[] bf = ToArrayR(FingerPosition);
            return GenCmd(XCMD.cmdGetFingerprintData, DeviceID, bf);
        }
        //保存指纹数据 100
        public byte[] SetFingerprintdData(uint DeviceID, ushort FingerPosition, byte[] data)
        {
            byte[] bf = ToArrayR(FingerPosition);
            return GenCmd(XCMD.cmdSetFingerprintData, DeviceID,bf,data);
        }
        //生成记录
        public List<CRecord10501> GenRecord(byte[] data)
        {
            List<CRecord10501> records = new List<CRecord10501>();

            return records;
        }
        /// <summary>
        /// Copies str into a zero-padded buffer of exactly Lenght bytes. A char above 0x80 is
        /// encoded with the system ANSI code page and takes the bytes it gives. It is dropped if they
        /// no longer fit, and the later single-byte chars may still fill the space left. Other
        /// chars are cast to one byte. A null str throws.
        /// </summary>
        public byte[] CutDW(string str, int Lenght)
        {
            byte[] tmp = new byte[Lenght];
            byte[] b = new byte[2];
            int j = 0;
           int i = System.Text.Encoding.Default.GetByteCount(str);
            // The character count is capped at Lenght as well. Because every kept character takes
            // at least one byte, the byte limit checked below is what really decides the cut.
            for (int k = 0; k < str.Length && k < Lenght; k++)
            {
                if (str[k] > 0x80)
                {
                    b = System.Text.Encoding.Default.GetBytes(new char[] { str[k] });
                    // Example with Lenght 4 and the text A, B, a two-byte character, C: A and B
                    // fill j to 2, the wide character fits exactly (j = 4), and C is dropped
                    // because j < Lenght no longer holds.
                    if (j + b.Length <= Lenght)
                    {
                        for (int m = 0; m < b.Length; m++) tmp[j++] = b[m];
                    }
                }
                else if (j < Lenght)
                {
                    tmp[j++] = (byte)str[k];
                }
            }
            return tmp;
        }
        /// <summary>
        /// Little-endian: 0x1234 becomes 34 12. Negative values keep their two's-complement low 16
        /// bits.
        /// </summary>
        private byte[] ToArray(Int16 value)
        {
            byte[] bOut = new byte[2];
            bOut[0] = (byte)(value & 0xff);
            bOut[1] = (byte)(value >> 8);
            return bOut;
        }
        private byte[] ToArray(ushort value)
        {
            byte[] bOut = new byte[2];
            bOut[0] = (byte)(value & 0xff);
            bOut[1] = (byte)(value >> 8);
            return bOut;
        }
        /// <summary>
        /// Little-endian 32-bit: 0x12345678 becomes 78 56 34 12. This form is used for card
        /// numbers.
        /// </summary>
        private byte[] ToArray(UInt32 value)
        {
            byte[] bOut = new byte[4];
            bOut[3] = (byte)(value >> 24);
            bOut[2] = (byte)((value >> 16) & 0xff);
            bOut[1] = (byte)((value >> 8) & 0xff);
            bOut[0] = (byte)(value & 0xff);
            return bOut;
        }
        private byte[] ToArray(int value)
        {
            byte[] bOut = new byte[4];
            bOut[3] = (byte)(value >> 24);
            bOut[2] = (byte)((value >> 16) & 0xff);
            bOut[1] = (byte)((value >> 8) & 0xff);
            bOut[0] = (byte)(value & 0xff);
            return bOut;
        }

        /// <summary>
        /// Big-endian counterpart of ToArray: 0x1234 becomes 12 34. This form is used for indices
        /// and the frame length field.
        /// </summary>
        private byte[] ToArrayR(Int16 value)
        {
            byte[] bOut = new byte[2];
            bOut[0] = (byte)(value >> 8);
            bOut[1] = (byte)(value & 0xff);
            return bOut;
        }
        private byte[] ToArrayR(ushort value)
        {
            byte[] bOut = new byte[2];
            bOut[0] = (byte)(value >> 8);
            bOut[1] = (byte)(value & 0xff);
            return bOut;
        }
        private byte[] ToArrayR(UInt32 value)
        {
            byte[] bOut = new byte[4];
            bOut[0] = (byte)(value >> 24);
            bOut[1] = (byte)((value >> 16) & 0xff);
            bOut[2] = (byte)((value >> 8) & 0xff);
            bOut[3] = (byte)(value & 0xff);
            return bOut;
        }
        private byte[] ToArrayR(int value)
        {
            byte[] bOut = new byte[4];
            bOut[0] = (byte)(value >> 24);
            bOut[1] = (byte)((value >> 16) & 0xff);
            bOut[2] = (byte)((value >> 8) & 0xff);
            bOut[3] = (byte)(value & 0xff);
            return bOut;
        }
        /// <summary>
        /// Gives the same big-endian bytes as ToArrayR(UInt32), and is used for the device ID and
        /// the checksum in the frame header and trailer.
        /// </summary>
        private byte[] ToNetArray(UInt32 value)
        {
            byte[] bOut = new byte[4];
            bOut[0] = (byte)(value >> 24);
            bOut[1] = (byte)((value >> 16) & 0xff);
            bOut[2] = (byte)((value >> 8) & 0xff);
            bOut[3] = (byte)(value & 0xff);
            return bOut;
        }
        /// <summary>
        /// Unlike CutDW, this cuts the encoded bytes at MaxLength without regard to character
        /// boundaries, and then zero-pads the rest.
        /// </summary>
        private byte[] ToArrayR(string Value, int MaxLength)
        {
            byte[] buff = System.Text.Encoding.Default.GetBytes(Value);
            byte[] tmp = new byte[MaxLength];
            Array.Copy(buff, 0, tmp, 0, buff.Length > MaxLength ? MaxLength : buff.Length);
            return tmp;
        }
        #endregion
    }
    /// <summary>
    /// Input for SetSpot's 28-byte layout. Only the low byte of NeedCertificate is sent.
    /// </summary>
    public class Z65FSpot
    {
        /// <summary>
        /// 是否需要认证,1需要
        /// </summary>
        public ushort NeedCertificate = 0x0000;
        /// <summary>
        /// When this is nonzero, SetSpot sends it and ignores CardID, which is otherwise parsed as
        /// a hex string.
        /// </summary>
        public uint iCardID;
        public string CardID;
        public string SpotName;
    }
    /// <summary>
    /// Input for SetUser's 30-byte layout. The card number follows the same rule as in Z65FSpot:
    /// iCardID if nonzero, otherwise CardID parsed as hex.
    /// </summary>
    public class Z65FUser
    {
        public string UserName;
        public uint iCardID;
        public string CardID;
        /// <summary>
        /// The three finger values are written little-endian at payload offsets 24, 26 and 28.
        /// </summary>
        public ushort Finger1;
        public ushort Finger2;
        public ushort Finger3;
        public ushort IdType;
    }
}
