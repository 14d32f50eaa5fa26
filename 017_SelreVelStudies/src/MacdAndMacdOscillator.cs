/*
 * Plots MACD, its signal line and their difference as a two-color histogram in one panel, with a
 * dashed zero line. Calculate hands the parameters to an inner Macd study, copies its two lines,
 * subtracts the signal from the MACD to fill the histogram, and then tags each histogram bar up or
 * down by its sign. The MacdOscLine, MacdLine and SignalLine accessors index into the Lines order
 * set by the constructor.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Utilities;
using SelreVel.ComponentModel;
using SelreVel.Windows.Media;
using SelreVel.Studies.Properties;


namespace SelreVel.Studies
{
    [DataContract]
    public class MacdAndMacdOscillator : Study
    {
        #region Constructor and Initializers
        public MacdAndMacdOscillator()
        {
            Parameters = new MacdParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            // The histogram line object is borrowed from _macdOsc and becomes Lines[0]. Its data
            // is filled by the subtraction in Calculate.
            _macdOsc.Line.PlotType = PlotType.Histogram;
            Lines.Add(_macdOsc.Line);
            Lines.Add(_macd.MacdLine);
            Lines.Add(_macd.SignalLine);
            Lines.Add(new HorizontalLine(Resources.Zero, 0, ThemeColor.Gray, DashStyles.Dash));
            // Lines[0] is the histogram. Positive bars use aqua and negative bars use the down
            // color.
            Lines[0].UseDownColor = true;
            Lines[0].Color = ThemeColor.Aqua;
            Lines[0].DownColor = ThemeColor.BrightBlue;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Field initializers run before the constructor body, so both inner studies already exist
        /// when the constructor reads their lines.
        /// </summary>
        private Macd _macd = new Macd();
        private MacdOscillator _macdOsc = new MacdOscillator();

        [Browsable(false)]
        public StudyLine MacdOscLine
        {
            get
            {
                return this.Lines[0];
            }
        }
        [Browsable(false)]
        public StudyLine MacdLine
        {
            get
            {
                return this.Lines[1];
            }
        }
        [Browsable(false)]
        public StudyLine SignalLine
        {
            get
            {
                return this.Lines[2];
            }
        }

        #endregion

        #region Overridden (public) methods
        public override void Calculate(StudyCache cache)
        {
            if (_macd == null)
            {
                _macd = new Macd();
            }


            // The inner Macd shares this study's parameter object rather than a copy.
            _macd.Parameters = Parameters;
            _macd.Calculate(cache);

            // Lines[1] and Lines[2] are the line objects of the original inner Macd. Copying the
            // arrays keeps them current even if _macd was recreated above.
            MacdLine.DataArray = _macd.MacdLine.DataArray;
            SignalLine.DataArray = _macd.SignalLine.DataArray;

            // If the MACD or Signal arrays are null we just not continue.
            if((MacdOscLine.DataArray = Function.Subtract(_macd.MacdLine.DataArray, _macd.SignalLine.DataArray)) == null)
            {
                return;
            }

            // Ensures the alternate-color list has at least one entry before the loop fills it.
            if (MacdOscLine.AltColors == null || MacdOscLine.AltColors.Count == 0)
            {
                MacdOscLine.AddAltColor(StudyLineModel.AltColorType.COLOR_UP);
            }
            for (int i = 0; i < MacdOscLine.DataArray.Count; i++)
            {
                StudyLineModel.AltColorType c = StudyLineModel.AltColorType.COLOR_UP;

                // A zero value counts as up. For example, data [0.5, -0.2, 0] gives UP, DOWN, UP.
                if (MacdOscLine.DataArray[i] < 0)
                {
                    c = StudyLineModel.AltColorType.COLOR_DOWN;
                }

                // Existing entries are overwritten in place and new ones appended. Entries beyond
                // the current data length from an earlier, longer run are left as they were.
                if (i < MacdOscLine.AltColors.Count)
                {
                    MacdOscLine.AltColors[i] = c;
                }
                else
                {
                    MacdOscLine.AddAltColor(c);
                }
            }
        }
        #endregion
    }
}
