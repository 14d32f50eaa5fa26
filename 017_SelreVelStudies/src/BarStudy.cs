/*
 * Exposes the four price components of each bar (open, high, low, close) as bar-plotted lines. The
 * lines sit in fixed slots of Lines, and Calculate hands each line the matching series from the
 * cache without computing anything. The colour properties fan out: UpColor paints the high and
 * open lines, and DownColor paints the low and close lines. OpenColor and CloseColor then override
 * a single line. DrawOpen and DrawClose switch a line between Bars and NotDrawn.
 */
#region Using directives

using System.Windows.Media;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.Util;
using System.ComponentModel;
using Color=SelreVel.Windows.Media.ThemeColor;

#endregion

namespace SelreVel.Studies
{
	/// <summary>
	/// <see cref="Study"/>
	/// </summary>
	[DataContract]
	[Primitive(true)]
    [TypeConverter(typeof(LocalizableTypeConverter))]
	public class BarStudy : Study
	{
        public BarStudy()
        {
            // The order of this array fixes slots 0 to 3, which the OPEN, HIGH, LOW and CLOSE
            // indices below rely on. Reordering it would make every accessor return the wrong
            // line.
            Lines.AddRange(new StudyLine[] { 
                new StudyLine(SelreVel.Studies.Properties.Resources.Open, 1, Color.PlotLine1Color, PlotType.Bars),
                new StudyLine(SelreVel.Studies.Properties.Resources.High, 1, Color.PlotLine1Color, PlotType.Bars),
                new StudyLine(SelreVel.Studies.Properties.Resources.Low, 1, Color.PlotLine1Color, PlotType.Bars),
                new StudyLine(SelreVel.Studies.Properties.Resources.Close, 1, Color.PlotLine1Color, PlotType.Bars)});

            // These setters index into Lines, so they must run after the four lines are added.
            // Each one writes two lines.
            UpColor = Color.PlotBarUpColor;
            DownColor = Color.PlotBarDownColor;

            // Close resolves to Lines[3], the last line added above.
            Close.CurrentLabel = SelreVel.Studies.Properties.Resources.Last;
        }

		/// <summary>
		/// These are slot numbers into Lines and must match the order in the constructor.
		/// </summary>
		private static int OPEN = 0;
		private static int HIGH = 1;
		private static int LOW = 2;
		private static int CLOSE = 3;



		/// <summary>
		/// The close line serves as the study's main line.
		/// </summary>
		public override StudyLine Line
		{
			get { return Close; }
		}


		[Browsable(false)]
		[IgnoreDataMember]
		public StudyLine High
		{
			get { return this.Lines[HIGH]; }
		}

		[Browsable(false)]
		[IgnoreDataMember]
		public StudyLine Low
		{
			get { return this.Lines[LOW]; }
		}

		[Browsable(false)]
		[IgnoreDataMember]
		public StudyLine Open
		{
			get { return this.Lines[OPEN]; }
		}

		[Browsable(false)]
		[IgnoreDataMember]
		public StudyLine Close
		{
			get { return this.Lines[CLOSE]; }
		}

        [IgnoreDataMember]
		public bool DrawBar
        {
        	// This is true while any one of the four lines is still plotted as bars. It is false
        	// only when all four have some other plot type.
        	get { return High.IsBars || Low.IsBars || Open.IsBars || Close.IsBars; }
        }

        [IgnoreDataMember]
		public bool DrawOpen
        {
        	get	  { return Open.IsBars; }
        	// False hides the line with NotDrawn. True always sets Bars, whatever plot type the
        	// line had before.
        	set { Open.PlotType = value ? PlotType.Bars : PlotType.NotDrawn; }
        }

        [IgnoreDataMember]
		public bool DrawClose
        {
        	get	  { return Close.IsBars; }
        	set { Close.PlotType = value ? PlotType.Bars : PlotType.NotDrawn; }
        }

        [IgnoreDataMember]
		public SelreVel.Windows.Media.ThemeColor UpColor
        {
			// This reads only the high line. After OpenColor changes the open line, UpColor still
			// reports the high line's colour.
			get { return High.Color; }
			set { High.Color = value;
				  Open.Color =  value; }
        }

        [IgnoreDataMember]
		public SelreVel.Windows.Media.ThemeColor DownColor
        {
			// This reads only the low line, so a later CloseColor change does not show here.
			get { return Low.Color; }
			set { Low.Color = value;
				  Close.Color =  value; }
        }
        
        [IgnoreDataMember]
		public SelreVel.Windows.Media.ThemeColor OpenColor
		{
			get { return Open.Color; }
			set { Open.Color = value; }
		}

        [IgnoreDataMember]
		public SelreVel.Windows.Media.ThemeColor CloseColor
		{
			get { return Close.Color; }
			set { Close.Color = value; }
		}
		
		public override void Calculate(StudyCache cache) {
			// Each line takes the cache series by plain assignment. A null series in the cache
			// leaves that line's data array null.
			High.DataArray = cache.HighSeries;
			Low.DataArray  = cache.LowSeries;
			Open.DataArray = cache.OpenSeries;
			Close.DataArray = cache.CloseSeries;
		}
	}
}
