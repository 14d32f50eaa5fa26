/*
 * Extends the period parameters with the overbought and oversold thresholds and the marker colors
 * used by the money flow index signal study. The thresholds feed two places: the sub-study's limit
 * lines and the crossing tests in Calculate. Each color is also exposed as a hex string. Setting
 * the string writes through the ThemeColor property, so the two forms stay in step. GapFill is
 * re-declared only to hide it from the property browser.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Core.API.TSC;
using SelreVel.Windows.Media;
using SelreVel.ComponentModel;
using SelreVel.Utilities;


namespace SelreVel.Studies
{
    [DataContract]
    public class MoneyFlowIndexSignalParameters : PeriodParameters
    {
        /// <summary>
        /// The defaults are 80 and 20. The setters store any integer as given, including an
        /// oversold level above the overbought level.
        /// </summary>
        private int _overboughtLevel = 80;
        private int _overSoldLevel = 20;
        private ThemeColor downColor = ThemeColor.Orange;
        private ThemeColor upColor = ThemeColor.Teal;

        #region Properties
        /// <summary>
        /// Hidden from the property grid. Reads and writes pass straight to the base value.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public override Boolean GapFill
        {
            get
            {
                return base.GapFill;
            }
            set
            {
                base.GapFill = value;
            }
        }

        [DataMember]
        public Int32 OverboughtLevel
        {
            get
            {
                return _overboughtLevel;
            }
            set
            {
                _overboughtLevel = value;
            }
        }

        [DataMember]
        public Int32 OversoldLevel
        {
            get
            {
                return _overSoldLevel;
            }
            set
            {
                _overSoldLevel = value;
            }
        }

        [DataMember]
        public ThemeColor DownColor
        {
            get
            {
                return downColor;
            }
            set
            {
                downColor = value;
            }
        }

        [DataMember]
        public ThemeColor UpColor
        {
            get
            {
                return upColor;
            }
            set
            {
                upColor = value;
            }
        }

        [DataMember]
        public String DownColorStr
        {
            get
            {
                // Computed from DownColor on each read, so it has no separate storage.
                return DownColor.ToHexColor();
            }
            set
            {
                // Converts the string and stores it through DownColor. Any handling of a null or
                // malformed string is left to ToThemeColor.
                DownColor = value.ToThemeColor();
            }
        }

        [DataMember]
        public String UpColorStr
        {
            get
            {
                return UpColor.ToHexColor();
            }
            set
            {
                // Works like DownColorStr, storing through UpColor.
                UpColor = value.ToThemeColor();
            }
        }
        #endregion
    }
}
