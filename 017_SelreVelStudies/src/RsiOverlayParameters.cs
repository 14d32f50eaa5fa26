/*
 * Holds the settings of an RSI overlay on top of the base RSI parameters: up and down colors, each
 * also exposed as a hex string that reads and writes the same color, and the overbought and
 * oversold levels. Both level getters restore the 70/30 pair when both stored levels are zero.
 * GapFill is re-declared only to hide it from the property grid while keeping it in the data
 * contract.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.ComponentModel;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [DataContract]
    public class RsiOverlayParameters : RelativeStrengthIndexParameters
    {
        private ThemeColor downColor = ThemeColor.DownColor;
        private ThemeColor upColor = ThemeColor.UpColor;
        private double overboughtLevel = 70, oversoldLevel = 30; // Current Wilder Default Values

        [Browsable(false)]
        [DataMember]
        public override bool GapFill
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

        /// <summary>
        /// Hex text form of DownColor. Setting it parses the text through ToThemeColor and replaces
        /// DownColor, so the two properties always describe one stored value. UpColorStr works the
        /// same way for UpColor.
        /// </summary>
        [DataMember]
        public string DownColorStr
        {
            get
            {
                return DownColor.ToHexColor();
            }
            set
            {
                DownColor = value.ToThemeColor();
            }
        }

        [DataMember]
        public string UpColorStr
        {
            get
            {
                return UpColor.ToHexColor();
            }
            set
            {
                UpColor = value.ToThemeColor();
            }
        }


        [DataMember]
        public double OverboughtLevel
        {
            // A zero for both levels is treated as unset. DataContractSerializer skips field
            // initializers, so a payload without the levels leaves both at 0, and this getter
            // restores 70 and 30. A single zero is kept as it is, e.g. overbought 0 with oversold
            // 20.
            get
            {
                if (overboughtLevel == 0 && oversoldLevel == 0)
                {
                    overboughtLevel = 70;
                    oversoldLevel = 30;
                }
                return overboughtLevel;
            }
            set
            {
                overboughtLevel = value;
            }
        }

        [DataMember]
        public double OversoldLevel
        {
            get
            {
                if (overboughtLevel == 0 && oversoldLevel == 0)
                {
                    overboughtLevel = 70;
                    oversoldLevel = 30;
                }

                return oversoldLevel;
            }
            set
            {
                oversoldLevel = value;
            }
        }
    }
}
