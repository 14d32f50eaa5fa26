/*
 * Marks parabolic SAR crossovers on the price chart. Each calculation runs a private Parabolic
 * study over the same cache, then compares every close with the SAR value at that bar and at the
 * bar before. A close that moves from at-or-below the SAR to above it gets an up arrow at the
 * bar's low. A close that moves from at-or-above to below it gets a down arrow at the high. The
 * result is one StudyText slot per close, null where nothing crosses, stored in the study's single
 * text line. Accelerator and Limit are copied into the Parabolic sub-study whenever Parameters is
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using SelreVel.Core.API.Price;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [Overlay(true)]
    [DataContract]
    public class ParabolicSignal : Study
    {
        /// <summary>
        /// The cast in the setter requires the new value to be a ParabolicSignalParameters. During
        /// construction ListSubStudy is still null, so the copy is skipped and GenerateSubStudy
        /// seeds the sub-study instead.
        /// </summary>
        public override StudyParameters Parameters
        {
            get { return base.Parameters; }
            set
            {
                base.Parameters = value;

                if (ListSubStudy != null && ListSubStudy.Count > 0)
                {
                    ParabolicSignalParameters msp = (ParabolicSignalParameters)value;
                    ParabolicParameters pp = (ParabolicParameters)this.ListSubStudy[0].Parameters;
                    pp.Accelerator = msp.Accelerator;
                    pp.Limit = msp.Limit;
                }
            }
        }

        /// <summary>
        /// Calculate runs this instance, not the entry in ListSubStudy, and passes it the signal
        /// parameters directly; that works because ParabolicSignalParameters derives from
        /// ParabolicParameters.
        /// </summary>
        private Parabolic _pb = new Parabolic();

        public ParabolicSignal()
        {
            // Parameters must be set before GenerateSubStudy, which reads Accelerator and Limit
            // from it.
            Parameters = new ParabolicSignalParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            // This text line sits at Lines[0], the index the TextLine property reads back.
            Lines.Add(new TextLine(Resources.ParabolicSignal_Label));
            GenerateSubStudy();
            this.IsExpertAdvisor = true;
        }

        private void GenerateSubStudy()
        {
            ParabolicSignalParameters msp = (ParabolicSignalParameters)Parameters;

            ParabolicParameters pp = new ParabolicParameters();
            pp.Accelerator = msp.Accelerator;
            pp.Limit = msp.Limit;

            Parabolic pb = new Parabolic();
            pb.Parameters = pp;
            pb.IsSubStudy = true;
            pb.IsSubPanel = false;
            pb.ParentStudy = this;


            // Replaces any earlier list, so the Parabolic is the only sub-study and sits at index
            // 0, where the Parameters setter expects it.
            this.ListSubStudy = new List<Study>();
            this.ListSubStudy.Add(pb);
        }

        [Browsable(false)]
        [IgnoreDataMember]
        [TypeConverter(typeof(StudyScaleConverter))]
        public override AspenScale Scale
        {
            get { return base.Scale; }
            set { base.Scale = value; }
        }

        [Browsable(false)]
        public override bool IsExpertAdvisor
        {
            get { return true; }
        }

        [Browsable(false)]
        public TextLine TextLine
        {
            get { return (TextLine)Lines[0]; }
        }

        /// <summary>
        /// _pb is not a data member, so it can be null after data-contract deserialization, which
        /// skips field initializers; the getter then builds a fresh Parabolic.
        /// </summary>
        private Parabolic Pb
        {
            get
            {
                if (_pb == null)
                {
                    _pb = new Parabolic();
                }
                return _pb;
            }
        }

        public override void Calculate(StudyCache cache)
        {
            ParabolicSignalParameters parms = (ParabolicSignalParameters)Parameters;

            IList<double> Highs = cache.HighSeries;
            IList<double> Lows = cache.LowSeries;
            IList<double> Closes = cache.CloseSeries;

            Pb.Calculate(cache, parms);
            IList<double> ParabolicarrayParabolic = Pb.Line.DataArray;

            // Without SAR values no crossing can be tested, so the text line is cleared rather
            // than left holding results from an earlier calculation.
            if (ParabolicarrayParabolic == null)
            {
                this.TextLine.TextArray = null;
                return;
            }           
            int TotalBars = Closes.Count;
            // The buffer gets exactly one entry per close, keeping text indices aligned with bar
            // indices.
            var Buffer = new List<StudyText>(TotalBars);

            for (int i = 0; i < TotalBars; i++)
            {
                StudyText ParabData = null;
                // Previous-bar values of the SAR and of the close; a NaN in either excludes this
                // bar from both tests.
                double arrowSwitch1 = GetPrevData(ParabolicarrayParabolic, i-1);
                double Temp1        = GetPrevData(Closes, i - 1);

                // Upward cross: previous close at or below previous SAR, current close above
                // current SAR. Example: previous close 10.0 against SAR 10.2, then close 10.5
                // against SAR 10.1, gives an up arrow at this bar's low, or at NaN when the low
                // series is missing or shorter.
                if(((i <= Closes.Count) && (!double.IsNaN(arrowSwitch1)) && (!double.IsNaN(Temp1)) && (!double.IsNaN(Closes[i])) && (!double.IsNaN(ParabolicarrayParabolic[i])) && (Closes[i] > ParabolicarrayParabolic[i]) && (Temp1 <= arrowSwitch1)))
                {
                    ParabData                = new StudyText();
                    ParabData.Text           = parms.UpLabel;
                    ParabData.Price          = ((Lows != null) && (i < Lows.Count)) ? Lows[i] : double.NaN;
                    ParabData.DrawArrow      = true;
                    ParabData.Color          = parms.UpColor;
                    ParabData.VerticalAlignment = VerticalAlignment.Top;
                }
                else if((i <= Closes.Count) && (!double.IsNaN(arrowSwitch1)) && (!double.IsNaN(Temp1)) && (!double.IsNaN(Closes[i])) && (!double.IsNaN(ParabolicarrayParabolic[i])) && (Closes[i] < ParabolicarrayParabolic[i]) && (Temp1 >= arrowSwitch1))
                {
                    ParabData                = new StudyText();
                    ParabData.Text           = parms.DownLabel;
                    ParabData.Price          = ((Highs != null) && (i < Highs.Count)) ? Highs[i] : double.NaN;
                    ParabData.DrawArrow      = true;
                    ParabData.Color          = parms.DownColor;
                    ParabData.VerticalAlignment = VerticalAlignment.Bottom;
                }
                // Bars with no cross add null so that later entries keep their bar index.
                Buffer.Add(ParabData);
            }
            this.TextLine.TextArray = Buffer;
        }      
    }

    /// <summary>
    /// Extends the Parabolic settings with arrow colors and labels; both labels default to the same
    /// text, so direction shows only through color and alignment.
    /// </summary>
    [DataContract]
    public class ParabolicSignalParameters : ParabolicParameters
    {
        private ThemeColor downColor = ThemeColor.Assets;
        private ThemeColor upColor = ThemeColor.Price;
        private string downLabel = "SAR";
        private string upLabel = "SAR";

        /// <summary>
        /// Hidden from the property grid but still serialized.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public override bool GapFill
        {
            get { return base.GapFill; }
            set { base.GapFill = value; }
        }

        [DataMember]
        public ThemeColor DownColor
        {
            get { return downColor; }
            set { downColor = value; }
        }

        [DataMember]
        public ThemeColor UpColor
        {
            get { return upColor; }
            set { upColor = value; }
        }

        /// <summary>
        /// Hex-string view of DownColor. The string and the ThemeColor are both serialized, and
        /// setting either one changes the same field.
        /// </summary>
        [DataMember]
        public string DownColorStr
        {
            get { return DownColor.ToHexColor(); }
            set { DownColor = value.ToThemeColor(); }
        }

        [DataMember]
        public string UpColorStr
        {
            get { return UpColor.ToHexColor(); }
            set { UpColor = value.ToThemeColor(); }
        }

        [DataMember]
        public string DownLabel
        {
            get { return downLabel; }
            set { downLabel = value; }
        }

        [DataMember]
        public string UpLabel
        {
            get { return upLabel; }
            set { upLabel = value; }
        }
    }
}
