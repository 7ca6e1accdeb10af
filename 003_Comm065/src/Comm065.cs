/*
 * Drives a device over a serial port. Each public request method builds a framed command and
 * writes it, then a WinForms timer polls for the reply and reports it through one of the events.
 * Send stores the pending command in mCmd and clears the reply buffer, so only one request can be
 * outstanding, and a new call drops whatever the previous one was waiting for. Frames are
 * delimited by 7F with 7E escapes, carry a two-byte address taken from DeviceID, and end with a
 * 16-bit byte sum. timer1_Tick collects bytes, extracts a frame with GetPackage, checks it and
 * dispatches on mCmd, passing Result 0, 1 for a timeout or 2 for a bad frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Comm065
{
    public partial class Comm065 : UserControl
    {
        /// <summary>
        /// 0065考勤机读取控件
        /// </summary>
        public Comm065()
        {
            // Creates serialPort1 and timer1 and hooks timer1_Tick, so it must run before any
            // property or request method touches the port or the timer.
            InitializeComponent();
        }

        #region 命令
        /// <summary>
        /// Each value is written as the single command byte that follows the two address bytes in a
        /// frame, and mCmd keeps it to choose how the reply is decoded.
        /// </summary>
        public enum CMD65
        {
            cmdGetDeviceID = 0x20,
            cmdSetDeviceID = 0x21,
            cmdSetTimer = 0x22,
            cmdGetData = 0x23,
            cmdGetRecordCount = 0x25,
            cmdAppendSpotItem = 0x33,
            cmdAppendInspectorItem = 0x34,
            cmdAppendExceptionItem = 0x35,
        } 
        #endregion
        #region 设备ID读取
        //定义委托
        public delegate void GetDeviceID65EventHandler(object sender, GetDeviceID65EventArgs e);
        //定义事件
        public event GetDeviceID65EventHandler OnGetDeviceID65;
        //事件响应
        protected virtual void virOnGetDeviceID65(GetDeviceID65EventArgs e)
        {
            // Raising is skipped when nobody has subscribed. The callers here run inside
            // timer1_Tick, a System.Windows.Forms.Timer handler, so subscribers run on the UI
            // thread.
            if (OnGetDeviceID65 != null)
            {
                OnGetDeviceID65(this, e);
            }
        }
        #endregion

        #region 记录总数
        //定义委托
        public delegate void GetRecordCount65EventHandler(object sender, GetRecordCount65EventArgs e);
        //定义事件
        public event GetRecordCount65EventHandler OnGetRecordCount65;
        //事件响应
        protected virtual void virOnGetRecordCount65(GetRecordCount65EventArgs e)
        {
            if (OnGetRecordCount65 != null)
            {
                OnGetRecordCount65(this, e);
            }
        } 
        #endregion

        #region 数据读取
        //定义委托
        public delegate void GetData65EventHandler(object sender, GetData65EventArgs e);
        //定义事件
        public event GetData65EventHandler OnGetData65;
        //事件响应
        protected virtual void virOnGetData65(GetData65EventArgs e)
        {
            if (OnGetData65 != null)
            {
                OnGetData65(this, e);
            }
        } 
        #endregion

        #region 时间设置
        //定义委托
        public delegate void SetTimer65EventHandler(object sender, SetTimer65EventArgs e);
        //定义事件
        public event SetTimer65EventHandler OnSetTimer65;
        //事件响应
        protected virtual void virOnSetTimer65(SetTimer65EventArgs e)
        {
            if (OnSetTimer65 != null)
            {
                OnSetTimer65(this, e);
            }
        } 
        #endregion

        #region 清空数据
        //定义委托
        public delegate void CleanData65EventHandler(object sender, CleanData65EventArgs e);
        //定义事件
        public event CleanData65EventHandler OnCleanData65;
        //事件响应
        protected virtual void virOnCleanData65(CleanData65EventArgs e)
        {
            if (OnCleanData65 != null)
            {
                OnCleanData65(this,e);
            }
        } 
        #endregion

        #region 增加考点
        //定义委托
        public delegate void AppendSpotItem65EventHandler(object sender, AppendSpotEventArgs e);
        //定义事件
        public event AppendSpotItem65EventHandler OnAppendSpotItem65;
        //事件响应
        protected virtual void virOnAppendSpotItem65(AppendSpotEventArgs e)
        {
            if (OnAppendSpotItem65 != null)
            {
                OnAppendSpotItem65(this, e);
            }
        } 
        #endregion

        #region 增加考官
        //定义委托
        public delegate void AppendInspectorItem65EventHandler(object sender, AppendInspectorEventArgs e);
        //定义事件
        public event AppendInspectorItem65EventHandler OnAppendInspectorItem65;
        //事件响应
        protected virtual void virOnAppendInspectorItem65(AppendInspectorEventArgs e)
        {
            if (OnAppendInspectorItem65 != null)
            {
                OnAppendInspectorItem65(this, e);
            }
        } 
        #endregion

        #region 增加异常考试代码
        //定义委托
        public delegate void AppendExceptionItem65EventHandler(object sender, AppendExceptionEventArgs e);
        //定义事件
        public event AppendExceptionItem65EventHandler OnAppendExceptionItem65;
        //事件响应
        protected virtual void virOnAppendExceptionItem65(AppendExceptionEventArgs e)
        {
            if (OnAppendExceptionItem65 != null)
            {
                OnAppendExceptionItem65(this, e);
            }
        } 
        #endregion

        #region 显示考点
        //定义委托
        public delegate void ListSpotItems65EventHandler(object sender, ListSpotEventArgs e);
        //定义事件
        public event ListSpotItems65EventHandler OnListSpotItems65;
        //事件响应
        protected virtual void virOnListSpotItems65(ListSpotEventArgs e)
        {
            if (OnListSpotItems65 != null)
            {
                OnListSpotItems65(this, e);
            }
        } 
        #endregion

        #region 显示考官
        //定义委托
        public delegate void ListInspectorItems65EventHandler(object sender, ListInspectorEventArgs e);
        //定义事件
        public event ListInspectorItems65EventHandler OnListInspectorItems65;
        //事件响应
        protected virtual void virOnListInspectorItems65(ListInspectorEventArgs e)
        {
            if (OnListInspectorItems65 != null)
            {
                OnListInspectorItems65(this, e);
            }
        } 
        #endregion

        #region 显示异常代码
        //定义委托
        public delegate void ListExceptionItems65EventHandler(object sender, ListExceptionEventArgs e);
        //定义事件
        public event ListExceptionItems65EventHandler OnListExceptionItems65;
        //事件响应
        protected virtual void virOnListExceptionItems65(ListExceptionEventArgs e)
        {
            if (OnListExceptionItems65 != null)
            {
                OnListExceptionItems65(this, e);
            }
        } 
        #endregion

        #region 设置当前用户
        //定义委托
        public delegate void SetCurrentUser65EventHandler(object sender, SetCurrentUser e);
        //定义事件
        public event SetCurrentUser65EventHandler OnSetCurrentUser65;
        //事件响应
        protected virtual void virOnSetCurrentUser65(SetCurrentUser e)
        {
            if (OnSetCurrentUser65 != null)
            {
                OnSetCurrentUser65(this, e);
            }
        } 
        #endregion

        #region 公共变量
        /// <summary>
        /// 设备ID
        /// </summary>
        private int mDeviceID = 0;

        /// <summary>
        /// 设备ID
        /// </summary>
        public int DeviceID
        {
            get
            {
                // Starts at 0 and is changed only by a reply to cmdGetDeviceID with Result 0.
                // ConcatData also uses it as the address of every outgoing frame, so commands sent
                // before the ID is read go to address 00 00.
                return mDeviceID;
            }
        } 

        /// <summary>
        /// 串口名称
        /// </summary>
        public string PortName
        {
            get { return serialPort1.PortName; }
            // Send opens the port on first use and leaves it open, and SerialPort refuses a new
            // name while open, so set this before the first request.
            set { serialPort1.PortName = value; }
        }
        #endregion

        #region 方法
        /// <summary>
        /// 读取设备ID
        /// </summary>
        public void GetDeviceID()
        {
            // With no data, the body before the checksum is the address, 20, 00 00.
            Send(CMD65.cmdGetDeviceID, new byte[0]);
        }
        /// <summary>
        /// 获取记录总数
        /// </summary>
        public void GetRecordCount()
        {
            Send(CMD65.cmdGetRecordCount, new byte[0]);
        }
        /// <summary>
        /// 设置时间
        /// </summary>
        public void SetTimer(DateTime time)
        {
            // Laid out as 004 answers its 0x22: the year as four single digits, then month, day,
            // hour, minute and second.
            Send(CMD65.cmdSetTimer, new byte[] { (byte)(time.Year / 1000), (byte)(time.Year / 100 % 10), (byte)(time.Year / 10 % 10), (byte)(time.Year % 10), (byte)time.Month, (byte)time.Day, (byte)time.Hour, (byte)time.Minute, (byte)time.Second });
        }
        /// <summary>
        /// 读取记录
        /// </summary>
        public void GetData(int Index)
        {
            mSpot = false;
            mIndex = Index;
            // mSpot false routes the parsed records to OnGetData65. mIndex becomes the Index of
            // the first record, and Index itself is sent as four bytes high first, e.g. 300 gives
            // 00 00 01 2C.
            Send(CMD65.cmdGetData, ToByteArray(Index));
        }

        /// <summary>
        /// 提取考点
        /// </summary>
        public void GetSpot(int Index)
        {
            // No command reads the spot list, so the spot is taken from record Index.
            mSpot = true;
            mIndex = Index;
            Send(CMD65.cmdGetData, ToByteArray(Index));
        }

        /// <summary>
        /// State of the one request in flight, shared by Send and timer1_Tick: the command whose
        /// reply is awaited, whether a data reply feeds the spot event, the first record number,
        /// the count of empty ticks, and the bytes gathered so far.
        /// </summary>
        private CMD65 mCmd;
        private bool mSpot;
        private int mIndex;
        private int mWait;
        private List<byte> mReply = new List<byte>();

        /// <summary>
        /// 发送命令
        /// </summary>
        private void Send(CMD65 cmd, byte[] data)
        {
            mCmd = cmd;
            // Clearing the buffer and the wait count here makes every request start a fresh reply
            // and a fresh timeout.
            mReply.Clear();
            mWait = 0;
            if (!serialPort1.IsOpen)
                serialPort1.Open();
            // Drops bytes already waiting, so a late answer to an earlier request is not mistaken
            // for this one's reply.
            serialPort1.DiscardInBuffer();
            byte[] frame = GenCmd(cmd, data);
            serialPort1.Write(frame, 0, frame.Length);
            // The timer is started only after the frame is written and is stopped in timer1_Tick
            // once a frame is parsed or the wait runs out.
            timer1.Start();
        }

        /// <summary>
        /// 等待应答
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Reads only what has arrived and appends it, so a reply split across several ticks is
            // reassembled in mReply.
            int n = serialPort1.BytesToRead;
            if (n > 0)
            {
                byte[] b = new byte[n];
                serialPort1.Read(b, 0, n);
                mReply.AddRange(b);
                mWait = 0;
            }
            // Rescans the whole buffer on every tick and yields null until a closing 7F has
            // arrived.
            byte[] d = GetPackage(mReply);
            // timer1 ticks every 100 ms; ten ticks with nothing new are a timeout.
            if (d == null && ++mWait <= 10)
                return;
            timer1.Stop();
            // The reply is laid out as 002's event args read 6091 replies: 7F, address, result,
            // length, payload, 16-bit sum, 7F.
            int Result = d == null ? 1 : 0;
            // A frame is 9 bytes plus payload, so len is the payload length. For example, an
            // 11-byte frame has len 2, which the length field must also say.
            int len = d == null ? 0 : d.Length - 9;
            // len < 0 is tested first so that frames shorter than 9 bytes never reach the reads of
            // d[3] through d[len + 7]. The sum covers address, result, length and payload, that is
            // d[1] for len + 5 bytes.
            if (d != null && (len < 0 || d[3] != 0 || ((d[4] << 8) | d[5]) != len || CheckSum(d.Skip(1).Take(len + 5).ToArray()) != (short)((d[len + 6] << 8) | d[len + 7])))
                Result = 2;
            switch (mCmd)
            {
                case CMD65.cmdGetDeviceID:
                    // As in 004's frames, the device's ID is the frame address.
                    if (Result == 0)
                        mDeviceID = (d[1] << 8) | d[2];
                    // On a failed reply the event still carries the previous mDeviceID, which is 0
                    // if none was ever read.
                    virOnGetDeviceID65(new GetDeviceID65EventArgs(Result, mDeviceID));
                    break;
                case CMD65.cmdGetRecordCount:
                    int Count = 0;
                    // The payload is read high byte first, so 00 00 01 2C gives 300. On Result 1
                    // or 2 the loop never runs and Count stays 0.
                    for (int i = 6; Result == 0 && i < len + 6; i++)
                        Count = (Count << 8) | d[i];
                    virOnGetRecordCount65(new GetRecordCount65EventArgs(Result, Count));
                    break;
                // Only the outcome is reported; any payload of the reply is not read.
                case CMD65.cmdSetTimer:
                    virOnSetTimer65(new SetTimer65EventArgs(Result));
                    break;
                case CMD65.cmdGetData:
                    // On a timeout d is null and len is 0, and Result is already 1, so GetRecords
                    // returns an empty list without touching d.
                    List<Record65> records = GetRecords(d, len, ref Result);
                    if (!mSpot)
                    {
                        virOnGetData65(new GetData65EventArgs(Result, records));
                        break;
                    }
                    // The spot event gets only the card of the first record, and Name stays null.
                    // With no records, Spot is left null, and Result tells why.
                    ListSpotEventArgs args = new ListSpotEventArgs();
                    args.Result = Result;
                    if (records.Count > 0)
                    {
                        args.Spot = new SpotItem65();
                        args.Spot.SpotCard = records[0].SpotCard;
                    }
                    virOnListSpotItems65(args);
                    break;
            }
        }

        /// <summary>
        /// 解析记录
        /// </summary>
        private List<Record65> GetRecords(byte[] d, int len, ref int Result)
        {
            // Records in 6091's 174-byte layout (002's CPatrolData): inspector card at 6, spot
            // card at 14, time at 18. That layout has no exception code.
            List<Record65> records = new List<Record65>();
            // The payload must be a whole number of records, so for example 348 bytes gives two
            // records and 350 gives Result 2.
            if (Result == 0 && len % 174 != 0)
                Result = 2;
            try
            {
                // i is the start of a record inside the frame, the payload starting at d[6]. Each
                // card is four bytes shown as hex digits, e.g. 12 34 AB CD gives "1234ABCD".
                for (int i = 6; Result == 0 && i < len + 6; i += 174)
                {
                    Record65 r = new Record65();
                    r.InspectorCard = BitConverter.ToString(d, i + 6, 4).Replace("-", "");
                    r.SpotCard = BitConverter.ToString(d, i + 14, 4).Replace("-", "");
                    // The year is stored as an offset from 2000. A byte that makes no valid date,
                    // such as month 0, throws here.
                    r.CheckTime = new DateTime(2000 + d[i + 18], d[i + 19], d[i + 20], d[i + 21], d[i + 22], d[i + 23]);
                    // Records are numbered on from the Index passed to GetData or GetSpot: the
                    // first gets that value, the next one more.
                    r.Index = mIndex + records.Count;
                    records.Add(r);
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // A bad record voids the whole reply: the event gets Result 2 and an empty list,
                // never a partial one.
                Result = 2;
                records.Clear();
            }
            return records;
        }

        /// <summary>
        /// 提取数据包
        /// </summary>
        private byte[] GetPackage(List<byte> data)
        {
            // The first whole 7F..7F frame, unescaped; null until its closing 7F has arrived.
            int start = data.IndexOf(0x7f);
            // Bytes before the first 7F are ignored. With a single 7F so far the frame is
            // incomplete and null is returned.
            int end = start < 0 ? -1 : data.IndexOf(0x7f, start + 1);
            if (end < 0)
                return null;
            List<byte> rt = new List<byte>();
            rt.Add(0x7f);
            for (int i = start + 1; i < end; i++)
            {
                // Reverses the escaping in GenCmd: 7E 5E becomes 7F and 7E 5D becomes 7E. A 7E
                // followed by anything else is kept as it is.
                if (data[i] == 0x7e && i + 1 < end && (data[i + 1] == 0x5e || data[i + 1] == 0x5d))
                    rt.Add(data[++i] == 0x5e ? (byte)0x7f : (byte)0x7e);
                else
                    rt.Add(data[i]);
            }
            rt.Add(0x7f);
            return rt.ToArray();
        }

        /// <summary>
        /// 生成消息
        /// </summary>
        private byte[] GenCmd(CMD65 cmd, byte[] data)
        {
            byte[] temp = null;
            byte[] body = ConcatData(cmd, data);
            // The checksum covers the unescaped body and is appended high byte first. For body 01
            // 02 23 00 00 the sum is 0x0026, giving 01 02 23 00 00 00 26.
            body = body.Concat(ToByteArray(CheckSum(body))).ToArray();
            // Framed by 7F; a 7F or 7E inside goes out as 7E 5E or 7E 5D, as 004's GetPackage
            // reads it.
            List<byte> frame = new List<byte>();
            // Only the body is escaped, never the two delimiters. So a body byte 7F goes out as 7E
            // 5E, and the example above is sent as 7F 01 02 23 00 00 00 26 7F.
            frame.Add(0x7f);
            foreach (byte b in body)
            {
                if (b == 0x7f || b == 0x7e)
                {
                    frame.Add(0x7e);
                    frame.Add(b == 0x7f ? (byte)0x5e : (byte)0x5d);
                }
                else
                    frame.Add(b);
            }
            frame.Add(0x7f);
            temp = frame.ToArray();
            return temp;
        }

        /// <summary>
        /// 连结数据
        /// </summary>
        private byte[] ConcatData(CMD65 cmd, byte[] data)
        {
            // The address is the low 16 bits of DeviceID, high byte first.
            byte[] address = ToByteArray((ushort)DeviceID);
            byte[] command = ToByteArray((byte)(cmd));
            // The data length follows as two bytes, high byte first, then the data, so for ID
            // 0x0102, cmdGetData and no data the result is 01 02 23 00 00.
            byte[] temp = new byte[address.Length + command.Length + 2 + data.Length];
            address.CopyTo(temp, 0);
            Array.Copy(command, 0, temp, address.Length, command.Length);
            ToByteArray((ushort)data.Length).CopyTo(temp, address.Length + command.Length);
            data.CopyTo(temp, address.Length + command.Length + 2);
            return temp;
        }
        /// <summary>
        /// 校验
        /// </summary>
        private Int16 CheckSum(Byte[] data)
        {

            // Adds the bytes into a 16-bit value that wraps on overflow, so the receiver must sum
            // the same bytes the same way to match.
            Int16 sum = 0;
            for (int i = 0; i < data.Length; i++)
                sum = (short)(sum + data[i]);
            return sum;
        }

        /// <summary>
        /// Unlike the private overload, this builds no frame: it returns the bytes of data in the
        /// system default encoding followed by the command as a two-byte short.
        /// </summary>
        public byte[] GenCmd(CMD65 cmd, string data)
        {
            byte[] temp;
            byte[] s = Encoding.Default.GetBytes(data);
            temp = s; 
            // BitConverter writes in the machine's byte order, unlike the ToByteArray overloads,
            // which always put the high byte first.
            byte[] a = BitConverter.GetBytes((short)(byte)cmd);
            temp = temp.Concat(a).ToArray();
            return temp;
        }

        /// <summary>
        /// 将字符串转为字节数组
        /// </summary>
        private byte[] ToByteArray(string value)
        {
            // The bytes depend on the system's default encoding, so the same text can encode
            // differently on machines with other settings.
            byte[] values = Encoding.Default.GetBytes(value);

            return values;
        }

        /// <summary>
        /// 将无符号短整形转为字节数组
        /// </summary>
        private byte[] ToByteArray(ushort value)
        {
            byte[] values = new byte[2];
            // High byte first, e.g. 0x0102 gives 01 02. Frame addresses and length fields use this
            // order.
            values[0] = (byte)((value >> 8) & 0xff);
            values[1] = (byte)(value & 0xff);
            return values;
        }

        /// <summary>
        /// 将短整形转为字节数组
        /// </summary>
        private byte[] ToByteArray(Int16 value)
        {
            byte[] values = new byte[2];

            // Same order as the unsigned overload. Shifting a negative value keeps its bits, so a
            // checksum of -1 gives FF FF.
            values[0] = (byte)((value >> 8) & 0xff);
            values[1] = (byte)(value & 0xff);

            return values;
        }

        /// <summary>
        /// 将整形转为字节数组
        /// </summary>
        private byte[] ToByteArray(int value)
        {
            byte[] values = new byte[4];

            // Big-endian four bytes. This is the overload chosen for record indexes in GetData and
            // GetSpot.
            values[0] = (byte)((value >> 24) & 0xff);
            values[1] = (byte)((value >> 16) & 0xff);
            values[2] = (byte)((value >> 8) & 0xff);
            values[3] = (byte)(value & 0xff);

            return values;
        }


        /// <summary>
        /// 将字符转码为字节数组
        /// </summary>
        private byte[] ToByteArray(byte value)
        {
            byte[] values = new byte[1];

            // Wraps the command byte so ConcatData can copy every field as an array.
            values[0] = value;

            return values;
        }

        #endregion
    }
}
