/*
 * Extends the linear regression parameters with the colors and label texts the regression signal
 * study uses for its up and down markers. Each color is exposed twice, as a ThemeColor and as a
 * hex string, and both forms are DataMember properties. The string setters write through the
 * ThemeColor properties, so the two forms always describe the same color. GapFill is re-declared
 * only to hide it from the property browser.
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
    public class LinearRegressionSignalParameters : LinearRegressionParameters
    {
        private ThemeColor downColor = ThemeColor.Orange;
        private ThemeColor upColor = ThemeColor.Teal;
        /// <summary>
        /// Both labels default to the same text. Up and down markers then differ only in color and
        /// placement until a label is changed.
        /// </summary>
        private String downLabel = "LR";
        private String upLabel = "LR";
        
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
                // The string form is computed from DownColor each time it is read, so it has no
                // separate storage.
                return DownColor.ToHexColor();
            }
            set
            {
                // Assigning the string replaces DownColor with the converted value. Any handling
                // of a null or malformed string is left to ToThemeColor.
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
                // Works like DownColorStr: the string is converted and stored through UpColor.
                UpColor = value.ToThemeColor();
            }
        }

        [DataMember]
        public String DownLabel
        {
            get
            {
                return downLabel;
            }
            set
            {
                downLabel = value;
            }
        }

        [DataMember]
        public String UpLabel
        {
            get
            {
                return upLabel;
            }
            set
            {
                upLabel = value;
            }
        }
    }
}
