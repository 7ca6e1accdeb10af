using System;
using System.Collections.Generic;

namespace CardReader
{
    /// <summary>
    /// 记录基类
    /// </summary>
    public class CRecord
    {
        public String CardID;       //检查记录对应的道口ID
        public UInt32 DeviceID;     //PDA的ID
        public String UserCard;     //操作人当前的员工卡ID
        public String ExcepCard;    //出现异常的员工卡
        public DateTime CheckTime;  //检查时间
        public String Description;  //其他情况
        public int Result;          //检查结果
    }

    /// <summary>
    /// 机车司机工上下机检查的记录（1.01.05)
    /// </summary>
    public class CRecord10105 : CRecord
    {
        public bool IsFingerCheck;  //是否指纹验证
        public bool IsAuthorized;   //是否本地授权
        public string OriginID;     //原始员工卡ID
        /// <summary>
        /// The lists start empty, so a new record never has null Exceps or Photos.
        /// </summary>
        public List<CException> Exceps = new List<CException>();
        public List<String> Photos = new List<String>();
    }

    /// <summary>
    /// 非正常检查记录
    /// </summary>
    public class CRecord10501 : CRecord
    {
        public bool IsFingerCheck;  //是否指纹验证
        public bool IsAuthorized;   //是否本地授权
        public List<CCheckItem> ItemValue = new List<CCheckItem>();
        public List<String> Photos = new List<String>();
    }

    #region 检查项目相关
    /// <summary>
    /// 检查项目
    /// </summary>
    public class CSpot
    {
        public String SpotName;     //检查点名称
        public String SpotCard;     //检查点卡
        /// <summary>
        /// Keep the field name as spelled, since code elsewhere refers to it.
        /// </summary>
        public bool NeedComfirm;    //需要启用【接受】【超时】【显示】等控制?
        public UInt64 SpotID;       //检查点ID
    }

    /// <summary>
    /// 机车司机工检查点
    /// </summary>
    public class CSpot10105 : CSpot
    {
        public List<CException> Items = new List<CException>();
    }

    /// <summary>
    /// 非正常检查点
    /// </summary>
    public class CSpot10501 : CSpot
    {
        /// <summary>
        /// TotalItem is set separately from Items. Nothing here keeps it equal to Items.Count. Its
        /// range is 0 to 65535.
        /// </summary>
        public UInt16 TotalItem;    //总检查数
        public List<CCheckItem> Items = new List<CCheckItem>();
    }
    #endregion
}
