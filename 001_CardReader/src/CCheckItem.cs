using System;
using System.Linq;
using System.Globalization;
using Comm6091;

namespace CardReader
{
    /// <summary>
    /// checkitem object is defined for sdk to pass data from your own db to it. inner it's using a checkiteminfo defined in Comm6091.dll
    /// </summary>
    public class CCheckItem
    {
        /// <summary>
        /// Backing store for the private range properties below, so they read and write this object
        /// directly.
        /// </summary>
        private CCheckItemInfo citem = new CCheckItemInfo();
        public bool IsNumericItem = false;
        public int ItemID;


        public double CheckValue;

        /// <summary>
        /// Upper limit
        /// </summary> 
        public double MaxValue;
        /// <summary>
        /// Lower limit
        /// </summary>
        public double MinValue;

        /// <summary>
        /// Default 
        /// </summary>
        public double RefrenceValue;


        public int UnitID;

        public int OptionDefault;
        /// <summary>
        /// 0xff appears to mark an option slot as unset, since only OptionDefault has no
        /// initializer.
        /// </summary>
        public int Option1 = 0xff;
        public int Option2 = 0xff;
        public int Option3 = 0xff;
        public int Option4 = 0xff;
        public int Option5 = 0xff;


        /// <summary>
        /// for customized option calculation
        /// </summary>
        private enum VALUETYPE { Ref, Min, Max };
        /// <summary>
        /// These wrap citem so that limits set here land in the Comm6091 object handed to the SDK.
        /// </summary>
        private double dRefrenceValue
        {
            get
            {
                return citem.DefaultValue;
            }
            set
            {
                citem.DefaultValue = value;
            }
        }
        private double dMaxValue
        {
            get
            {
                return citem.MaxValue;
            }
            set
            {
                citem.MaxValue = value;
            }
        }
        private double dMinValue
        {
            get
            {
                return citem.MinValue;
            }
            set
            {
                citem.MinValue = value;
            }
        }

        /// <summary>
        /// Packs a value into an unsigned integer part and four decimal digits, then rebuilds a
        /// double from "integer.fraction" text. Examples: 12.5 gives 12 and 5000, so 12.5; -3.25
        /// gives 4294967293.2500.
        /// </summary>
        private double GenValue(double Value)
        {
            int signal = 1;
            // Large magnitudes are clamped before the uint cast so the integer part fits in 32
            // bits.
            if (Value > 999999999.9999)
            {
                Value = 99999999.9999;
            }
            if (Value < -99999999.9999)
            {
                Value = -99999999.9999;
            }
            if (Value < 0)
            {
                signal = -1;
            }
            else
            {
                signal = 1;
            }
            double fixvalue = Math.Abs(Value);
            uint dcbx = (uint)fixvalue;

            // Takes the fraction as ten-thousandths, so 0.25 becomes 2500; only four decimal
            // places are kept.
            short f100 = (short)(fixvalue * 10000 - Math.Abs((long)dcbx) * 10000);
            uint utype = dcbx;
            if (signal < 0)
            {
                // A negative value with zero integer part cannot be shown by two's complement, so
                // the top bit alone marks the sign. For example, -0.5 gives 2147483648.5.
                if (dcbx == 0)
                {
                    utype |= 0x80000000;
                }
                else
                {
                    // Two's complement of the integer part. For -3, ~3 + 1 gives 4294967293.
                    utype = ~((uint)fixvalue) + 1;
                }
            }

            // Text is parsed with the invariant culture, so the dot is always the decimal
            // separator.
            double actvalue = Double.Parse(utype + "." + f100.ToString("D4"), CultureInfo.InvariantCulture);
            return actvalue;
        }




    }

    
}
