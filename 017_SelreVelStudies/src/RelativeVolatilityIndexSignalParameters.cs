using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Windows.Media;
using SelreVel.Utilities;

namespace SelreVel.Studies
{
    /// <summary>
    /// Represents the parameters that are used by the relative volatility index signal Study
    /// </summary>
    [DataContract]
    public class RelativeVolatilityIndexSignalParameters: RelativeVolatilityIndexParameters
    {
        #region - Ownership Properties
        /// <summary>
        /// Gets or sets a value indicating whether to gap fill.
        /// </summary>
        /// <value><c>true</c> if [gap fill]; otherwise, <c>false</c>.</value>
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

        
        #region - Serialization Properties
        /// <summary>
        /// The Color properties and the hex-string properties share these fields, so either
        /// serialized form restores the same color.
        /// </summary>
        private ThemeColor downColor = ThemeColor.ColorCategory22;
        private ThemeColor upColor = ThemeColor.ColorCategory10;
        private string downLabel = "RVI";
        private string upLabel = "RVI";
        /// <summary>
        /// Both levels default to 50, so they start on the same line; the setters keep them summing
        /// to 100.
        /// </summary>
        private double bullishLevel = 50;
        private double bearishLevel = 50;
        /// <summary>
        /// Gets or Set DownColor.
        /// </summary>
        /// <returns>The line color.</returns>
        [DataMember]
        public ThemeColor DownColor
        {
            get
            {
                return this.downColor;
            }
            set
            {
                this.downColor = value;
            }
        }

        /// <summary>
        /// Gets or Set UpColor.
        /// </summary>
        /// <returns>The line color.</returns>
        [DataMember]
        public ThemeColor UpColor
        {
            get
            {
                return this.upColor;
            }
            set
            {
                this.upColor = value;
            }
        }

        /// <summary>
        /// Gets or Set DownSigColor.
        /// </summary>
        /// <returns>The line color.</returns>
        [DataMember]
        public string DownColorStr
        {
            get
            {

                // Hex form of DownColor; setting it replaces DownColor.
                return this.DownColor.ToHexColor();
            }
            set
            {
                this.DownColor = value.ToThemeColor();
            }
        }

        /// <summary>
        /// Gets or Set UpColor.
        /// </summary>
        /// <returns>The line color.</returns>
        [DataMember]
        public string UpColorStr
        {
            get
            {
                return this.UpColor.ToHexColor();
            }
            set
            {
                this.UpColor = value.ToThemeColor();
            }
        }

        /// <summary>
        /// Gets or Set the Down signal text label..
        /// </summary>
        [DataMember]
        public string DownLabel
        {
            get
            {
                return this.downLabel;
            }
            set
            {
                this.downLabel = value;
            }
        }

        /// <summary>
        /// Gets or Set the Up signal text label.
        /// </summary>
        [DataMember]
        public string UpLabel
        {
            get
            {
                return this.upLabel;
            }
            set
            {
                this.upLabel = value;
            }
        }

        /// <summary>
        /// Gets or sets the RVI bullish level
        /// </summary>
        /// <value>The bullish level.</value>
        [DataMember]
        public double BullishLevel
        {
            get
            {
                return bullishLevel;
            }
            set
            {
                // Values outside 0 to 100 are ignored. Setting one level sets the other to 100
                // minus it, so bullish 70 gives bearish 30. When both are assigned, the one set
                // last decides the pair.
                if (value >= 0 && value <= 100)
                {
                    bullishLevel = value;
                    bearishLevel = 100 - bullishLevel;
                }
            }
        }

        /// <summary>
        /// Gets or sets the RVI bearish level
        /// </summary>
        /// <value>The bearish level.</value>
        [DataMember]
        public double BearishLevel
        {
            get
            {
                return bearishLevel;
            }
            set
            {
                // Mirrors BullishLevel: bearish 20 gives bullish 80, and out-of-range values are
                // ignored.
                if (value >= 0 && value <= 100)
                {
                    bearishLevel = value;
                    bullishLevel = 100 - bearishLevel;
                }
            }
        } 
        #endregion
        
        #endregion - Serialization Properties
    }
}
