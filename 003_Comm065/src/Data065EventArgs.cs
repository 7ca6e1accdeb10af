using System;
using System.Collections.Generic;

namespace Comm065
{
    /// <summary>
    /// One check-in record. Text fields are null until set, and CheckTime defaults to
    /// DateTime.MinValue.
    /// </summary>
    public class Record65
    {
        /// <summary>
        /// 考点编码
        /// </summary>
        public string SpotCard;
        /// <summary>
        /// 考官编码
        /// </summary>
        public string InspectorCard;
        /// <summary>
        /// 异常代码
        /// </summary>
        public string ExceptionID;
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime CheckTime;
        /// <summary>
        /// 索引号
        /// </summary>
        public int Index = 0;
    }

    /// <summary>
    /// Inspector entry sent to or listed from the device. Both fields start as null.
    /// </summary>
    public class InspectorItem65
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID;
    }
    /// <summary>
    /// Exam-site entry. SpotCard is the card number that Record65.SpotCard refers to by name.
    /// </summary>
    public class SpotItem65
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 卡号
        /// </summary>
        public string SpotCard;
    }
    /// <summary>
    /// Exception code entry. Only its name is held, and it starts as null.
    /// </summary>
    public class ExceptionItem65
    {
        /// <summary>
        /// 异常名称
        /// </summary>
        public string ExceptionName;
    }

    /// <summary>
    /// 综合机设备ID读取事件
    /// </summary>
    public class GetDeviceID65EventArgs : EventArgs
    {
        /// <summary>
        /// Values are fixed at construction and only exposed through getters, so handlers cannot
        /// change them.
        /// </summary>
        private int _DeviceID = 0;
        private int _Result = 0;
        /// <summary>
        /// 综合机设备ID读取事件
        /// </summary>
        /// <param name="Result">操作结果：0-正常；1-超时；2-数据错误</param>
        /// <param name="ID">设备ID</param>
        public GetDeviceID65EventArgs(int Result, int ID)
        {
            _DeviceID = ID;
            _Result = Result;
        }
        /// <summary>
        /// 设备ID
        /// </summary>
        public int DeviceID
        {
            get { return _DeviceID; }
        }
        /// <summary>
        /// 操作结果：0-正常；1-超时；2-数据错误
        /// </summary>
        public int Result
        {
            get { return _Result; }
        }

    }

    /// <summary>
    /// 记录总数读取事件
    /// </summary>
    public class GetRecordCount65EventArgs : EventArgs
    {
        private int _Result = 0;
        private int _Count = 0;
        /// <summary>
        /// 记录总数读取事件
        /// </summary>
        /// <param name="Result">操作结果：0-正常；1-超时；2-数据错误</param>
        /// <param name="Count">记录总数</param>
        public GetRecordCount65EventArgs(int Result, int Count)
        {
            _Result = Result;
            _Count = Count;
        }
        /// <summary>
        /// 操作结果：0-正常；1-超时；2-数据错误
        /// </summary>
        public int Result
        {
            get { return _Result; }
        }

        /// <summary>
        /// 记录总数
        /// </summary>
        public int Count
        {
            get { return _Count; }
        }

    }

    /// <summary>
    /// 清空数据操作完成事件
    /// </summary>
    public class CleanData65EventArgs : EventArgs
    {
        private int _Result = 0;

        /// <summary>
        /// Result keeps the meaning of the codes listed on the Result property.
        /// </summary>
        public CleanData65EventArgs(int Result)
        {
            _Result = Result;
        }
        /// <summary>
        /// 操作结果：0-正常；1-超时；2-数据错误
        /// </summary>
        public int Result
        {
            get { return _Result; }
        }


    }

    /// <summary>
    /// 设置时间完成事件
    /// </summary>
    public class SetTimer65EventArgs : EventArgs
    {
        private int _Result = 0;

        public SetTimer65EventArgs(int Result)
        {
            _Result = Result;
        }

        /// <summary>
        /// 操作结果：0-正常；1-超时；2-数据错误
        /// </summary>
        public int Result
        {
            get { return _Result; }
        }


    }

    /// <summary>
    /// 数据读取完成事件
    /// </summary>
    public class GetData65EventArgs : EventArgs
    {
        private int _Result = 0;
        private List<Record65> _Records = new List<Record65>();
        /// <summary>
        /// 数据读取完成事件
        /// </summary>
        /// <param name="Result">操作结果：0-正常；1-超时；2-数据错误</param>
        /// <param name="records">记录列表</param>
        public GetData65EventArgs(int Result, List<Record65> records)
        {
            _Result = Result;
            // The passed list replaces the empty default, so passing null makes Records null. The
            // list is stored by reference, so later changes by the caller show through Records.
            _Records = records;
        }

        /// <summary>
        /// 记录列表
        /// </summary>
        public List<Record65> Records
        {
            get { return _Records; }
        }

        /// <summary>
        /// 操作结果：0-正常；1-超时；2-数据错误
        /// </summary>
        public int Result
        {
            get { return _Result; }
        }


    }

    /// <summary>
    /// 增加考点事件
    /// </summary>
    public class AppendSpotEventArgs : EventArgs
    {
        /// <summary>
        /// Unlike the other argument classes, this is a public settable field. Both the raiser and
        /// any handler can change it, and it reads 0 until assigned.
        /// </summary>
        public int Result = 0;
    }

    /// <summary>
    /// 增加考官事件
    /// </summary>
    public class AppendInspectorEventArgs : EventArgs
    {
        public int Result = 0;
    }

    /// <summary>
    /// 增加异常事件
    /// </summary>
    public class AppendExceptionEventArgs : EventArgs
    {
        public int Result = 0;
    }

    /// <summary>
    /// 读取考点事件
    /// </summary>
    public class ListSpotEventArgs : EventArgs
    {
        /// <summary>
        /// Null unless the raiser fills it. Handlers should check it before use, especially when
        /// Result is not 0.
        /// </summary>
        public SpotItem65 Spot;
        public int Result = 0;
    }

    /// <summary>
    /// 读取考官事件
    /// </summary>
    public class ListInspectorEventArgs : EventArgs
    {
        /// <summary>
        /// Null unless assigned, the same as Spot in ListSpotEventArgs.
        /// </summary>
        public InspectorItem65 Inspector;
        public int Result = 0;
    }

    /// <summary>
    /// 读取异常代码
    /// </summary>
    public class ListExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// This field shares its name with System.Exception, so inside this namespace the type name
        /// may need qualifying when both are used.
        /// </summary>
        public ExceptionItem65 Exception;
        public int Result = 0;
    }

    public class SetCurrentUser : EventArgs
    {
        /// <summary>
        /// Default 0. Nothing in the control assigns it before raising.
        /// </summary>
        public int Result = 0;
    }
}
