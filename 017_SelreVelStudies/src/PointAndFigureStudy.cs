using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using SelreVel.Core.API.TSC;
using SelreVel.Studies.Properties;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [DataContract]
    [Primitive(true)]
    public class PointAndFigureStudy : Study
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PointAndFigureStudy"/> class.
        /// </summary>
        public PointAndFigureStudy()
        {
            PointAndFigureParameters pn = new PointAndFigureParameters();
            // The study defaults to a 3-box reversal using high and low prices.
            pn.Reversal = 3;
            pn.Method = BarWidthVal.PointAndFigureMethod.STANDARD;
            Parameters = pn;
            Lines.AddRange(new[]
                               {
                                   new StudyLine(Resources.High, 1, ThemeColor.Up, PlotType.PointAndFigure),
                                   new StudyLine(Resources.Low, 1, ThemeColor.Down, PlotType.PointAndFigure),
                                   new DirectionLine(Resources.Direction, 1, ThemeColor.StudyLine5, PlotType.PointAndFigure)
                               });
        }

        #region Overrides

        #region Properties

        /// <summary>
        /// Gets the bar pitch.
        /// </summary>
        /// <value>The bar pitch.</value>
        public override int BarPitch
        {
            // Point-and-figure columns are drawn at a fixed pitch of 6 rather than the chart's bar
            // spacing.
            get { return 6; }
        }

        /// <summary>
        /// Gets the line.
        /// </summary>
        /// <value>The line.</value>
        public override StudyLine Line
        {
            // The base Line resolves to the Low line.
            get { return Low; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Calculates the specified cache.
        /// </summary>
        /// <param name="cache">The cache.</param>
        public override void Calculate(StudyCache cache)
        {
            // The columns are taken as already computed in the cache; this study only binds the
            // series to its lines.
            High.DataArray = cache.HighSeries;
            Low.DataArray = cache.LowSeries;
            Direction.DirectionArray = cache.DirectionSeries;
        }

        #endregion Methods

        #endregion Overrides

        #region Properties

        /// <summary>
        /// Gets the high.
        /// </summary>
        /// <value>The high.</value>
        [Browsable(false)]
        public StudyLine High
        {
            // Indexes rely on the order set in the constructor: High, Low, then Direction.
            get { return Lines[0]; }
        }

        /// <summary>
        /// Gets the low.
        /// </summary>
        /// <value>The low.</value>
        [Browsable(false)]
        public StudyLine Low
        {
            get { return Lines[1]; }
        }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        /// <value>The direction.</value>
        [Browsable(false)]
        public DirectionLine Direction
        {
            get { return (DirectionLine)Lines[2]; }
        }

        #region Ignored Properties

        /// <summary>
        /// Gets or sets the color of the up.
        /// </summary>
        /// <value>The color of the up.</value>
        [IgnoreDataMember]
        public ThemeColor UpColor
        {
            // Up and down colors are only views of the High and Low line colors; the lines store
            // them.
            get
            {
                return High.Color;
            }
            set
            {
                High.Color = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the down.
        /// </summary>
        /// <value>The color of the down.</value>
        [IgnoreDataMember]
        public ThemeColor DownColor
        {
            get
            {
                return Low.Color;
            }
            set
            {
                Low.Color = value;
            }
        }
        #endregion

        #endregion Properties

        #region Non-Public
        #endregion Non-Public
    }

    [DataContract]
    public class PointAndFigureParameters : StudyParameters
    {
        #region Public

        #region Properties

        /// <summary>
        /// Gets or sets the size of the box.
        /// </summary>
        /// <value>The size of the box.</value>
        [DataMember]
        public decimal BoxSize
        {
            get
            {
                return boxSize;
            }
            set
            {
                // Zero or negative box sizes are silently ignored, keeping the previous size.
                if (value > decimal.Zero)
                    boxSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the method.
        /// </summary>
        /// <value>The method.</value>
        [DataMember]
        public BarWidthVal.PointAndFigureMethod Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
            }
        }

        /// <summary>
        /// Gets or sets the reversal.
        /// </summary>
        /// <value>The reversal.</value>
        [DataMember]
        public int Reversal
        {
            get
            {
                return reversal;
            }
            set
            {
                // A reversal below 1 is ignored, keeping the previous value.
                if (value > 0)
                    reversal = value;
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the param value label.
        /// </summary>
        /// <returns></returns>
        public override string GetParamValueLabel()
        {
            return "";
        }

        #endregion Methods

        #endregion Public

        #region Non-Public

        #region Methods
        #endregion Methods

        #region Members

        private decimal boxSize = BarWidthVal.DefaultBoxSize;
        private BarWidthVal.PointAndFigureMethod method = BarWidthVal.DefaultPFMethod;
        private int reversal = BarWidthVal.DefaultReversal;

        #endregion Members

        #endregion Non-Public
    }
}
