/*
 * Extends the period parameters with the %R levels that trigger signals and the colors of the buy
 * and sell marks. Each color is serialized twice: once as a ThemeColor and once as a hex string
 * whose setter converts through the ThemeColor property.
 */
using SelreVel.Core.API;
using SelreVel.Utilities;
using SelreVel.Windows;
using SelreVel.Windows.Media;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    public class WilliamsPercentRSignalParameters : PeriodParameters
    {
        #region override
        /// <summary>
        /// GapFill is still serialized but is hidden from the property grid.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public override bool GapFill
        {
            get { return base.GapFill; }
            set { base.GapFill = value; }
        }

        #endregion

        #region fields
        private ThemeColor downColor = ThemeColor.Price_Down;
        /// <summary>
        /// UpColor colors the buy marks and DownColor the sell marks in
        /// WilliamsPercentRSignal.Calculate.
        /// </summary>
        private ThemeColor upColor = ThemeColor.Primary_Accent;

        /// <summary>
        /// Levels are on the %R scale, which runs from -100 to 0. No setter checks the range or
        /// that overbought stays above oversold.
        /// </summary>
        private int _overboughtLevel = -20; //과매수기준
        private int _overSoldLevel = -80; //과매도기준
        #endregion


        #region properties
        [DataMember]
        public int OverboughtLevel
        {
            get { return this._overboughtLevel; }
            set { this._overboughtLevel = value; }
        }

        [DataMember]
        public int OverSoldLevel
        {
            get { return this._overSoldLevel; }
            set { this._overSoldLevel = value; }
        }

        [DataMember]
        public ThemeColor DownColor
        {
            get { return this.downColor; }
            set { this.downColor = value; }
        }
        [DataMember]
        public ThemeColor UpColor
        {
            get { return this.upColor; }
            set { this.upColor = value; }
        }
        [DataMember]
        public String DownColorStr
        {
            get { return this.DownColor.ToHexColor(); }
            set { DownColor = value.ToThemeColor(); }
        }
        [DataMember]
        public String UpColorStr
        {
            get { return this.UpColor.ToHexColor(); }
            set { UpColor = value.ToThemeColor(); }
        }

        #endregion
    }

}
