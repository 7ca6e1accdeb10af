/*
 * Holds one check item's name, unit and five option texts with their database and route IDs, plus
 * a type and max, min and default values; CopyTo writes all of them into another item.
 */
namespace CardReader
{
    class CheckItem
    {
        #region CheckItem

        public string ItemName=" ";
        public int ItemNameDBID = 0;
        public int ItemNameIDInRoute = 0;
        public string UnitName=" ";
        public int UnitDBID = 0;
        public int UnitIDinRoute = 0;
        public int Type = 0;
        public double Max = 0;
        public double Min = 0;
        public double Def = 0;
        /// <summary>
        /// These three option arrays are parallel and fixed at five slots, and CopyTo assumes that
        /// size for both items.
        /// </summary>
        public string[] OptionList = new string[5];
        public int[] OptionDBID = new int[5];
        public int[] OptionIDinRoute = new int[5];

        public void CopyTo(CheckItem checkItem)
        {
            checkItem.ItemName = this.ItemName;
            checkItem.ItemNameDBID = this.ItemNameDBID;
            checkItem.ItemNameIDInRoute = this.ItemNameIDInRoute;
            checkItem.Type = this.Type;
            checkItem.Max = this.Max;
            checkItem.Min = this.Min;
            checkItem.Def = this.Def;
            checkItem.UnitName = this.UnitName;
            checkItem.UnitDBID = this.UnitDBID;
            checkItem.UnitIDinRoute = this.UnitIDinRoute;
            // Copies element by element into the target's own arrays, so the two items never share
            // an array; a null target throws.
            for (int i = 0; i < 5; ++i)
            {
                checkItem.OptionDBID[i] = this.OptionDBID[i];
                checkItem.OptionList[i] = this.OptionList[i];
                checkItem.OptionIDinRoute[i] = this.OptionIDinRoute[i];
            }
        }
        #endregion
    }
}
