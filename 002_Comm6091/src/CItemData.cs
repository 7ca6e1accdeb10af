using System;

namespace Comm6091
{
    /// <summary>
    /// One check-item value of a patrol record: a 10-byte item block (see CPatrolData).
    /// </summary>
    public class CItemData
    {
        public bool isLogicItem;
        public int ItemNameIndex;
        public double Value;
    }
    /// <summary>
    /// A patrol record read with the extended command: the same 174-byte layout, items gathered as a list.
    /// </summary>
    public class CPatrolDataEx : CPatrolData
    {
        public CPatrolDataEx(byte[] Data) : base(Data, 1) { }
    }
    /// <summary>
    /// The F1 reader component that a form hosts (Communication2).
    /// </summary>
    public class ZYF1Comm : System.ComponentModel.Component
    {
    }
}
