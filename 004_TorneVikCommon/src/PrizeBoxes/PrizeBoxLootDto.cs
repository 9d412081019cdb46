using ProtoBuf;
using System;

namespace TorneVik.Common.PrizeBoxes
{

    /// <summary>
    /// Possible drop from a box type: the commodity, its quantity range and its odds.
    /// </summary>
    [ProtoContract]
    public class PrizeBoxLootDto
    {
        [ProtoMember(1)]
        public string CommodityKey { get; set; }

        /// <summary>
        /// The value is stored only in masked form. The property converts on every get and set, and
        /// the wire carries the int.
        /// </summary>
        private double _min;

        [ProtoMember(2)]
        public int Min
        {
            get
            {
                return ObfuscatorUtility.UnobfuscateValue(_min);
            }
            set
            {
                _min = ObfuscatorUtility.ObfuscateValue(value);
            }
        }

        private double _max;

        [ProtoMember(3)]
        public int Max
        {
            get
            {
                return ObfuscatorUtility.UnobfuscateValue(_max);
            }
            set
            {
                _max = ObfuscatorUtility.ObfuscateValue(value);
            }
        }

        [ProtoMember(4)]
        public string OverlayPath { get; set; }



        private double _chance;

        /// <summary>
        /// Kept to two decimal places by truncation. A chance of 12.345 is stored as 1234 and read
        /// back as 12.34. Values whose product with 100 exceeds the int range throw
        /// OverflowException.
        /// </summary>
        [ProtoMember(5)]
        public decimal Chance
        {
            get
            {
                return Convert.ToDecimal(ObfuscatorUtility.UnobfuscateValue(_chance) / 100m);
            }
            set
            {
                _chance = ObfuscatorUtility.ObfuscateValue((int)(value * 100));
            }
        }
    }
}
