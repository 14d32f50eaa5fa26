using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
	/// <summary>
	/// Parameter class for the <see cref="BuySellVolume"/> class.
	/// </summary>
	[DataContract]
	public class BuySellVolumeParameters : StudyParameters
	{
		private bool showPercentage;

		/// <summary>
		/// Get or set the showPercentage value.
		/// </summary>
		[DataMember]
		public bool ShowPercentage
		{
			get { return this.showPercentage; }
			set { this.showPercentage = value; }
		}

		/// <summary>No params to show</summary>
		public override string GetParamValueLabel()
		{
			return "";
		}
	}

	/// <summary>
	/// Buy / Sell / ATO volume
	/// </summary>
	[DataContract]
	public class BuySellVolume : Study
	{
		/// <summary>
		/// Construct a new Buy/Sell/ATO Volume study
		/// </summary>
		public BuySellVolume()
		{
			// Parameters are assigned before the lines so the settings exist as soon as the study
			// is built, including when it is restored from a saved chart.
			this.Parameters = new BuySellVolumeParameters();

			//
			//	Set Study Defaults
			//
			this.DefaultScale = AspenScale.AspenScaleInteger;

			//
			//	BuySell Volume Lines as Stacked Lines
			//
			this.Lines.AddRange(new StudyLine[]
			{
				new StudyLine(Studies.Properties.Resources.Volume, 1, ThemeColor.Gray, PlotType.Stack),
				new StudyLine(Studies.Properties.Resources.BuyVolume, 1, ThemeColor.Green, PlotType.Stack, 0),
				new StudyLine(Studies.Properties.Resources.SellVolume, 1, ThemeColor.Red, PlotType.Stack, 1),
				new StudyLine(Studies.Properties.Resources.ATOVolume, 1, ThemeColor.Cyan, PlotType.Stack, 2)
			});
		}

		/// <summary>
		/// Volume calculation routine.
		/// </summary>
		/// <param name="cache">The DataCache instance with the data to calculate.</param>
		public override void Calculate(StudyCache cache)
		{
			//
			//	Get a reference to data series
			//
			IList<double> vol = cache.GetDataSeries(this, DataSeries.Volume);
			// Each series is read straight from the cache rather than derived here, so buy plus
			// sell plus at-open volume is not forced to match total volume.
			IList<double> buyVol = cache.GetDataSeries(this, DataSeries.BuyVolume);
			IList<double> sellVol = cache.GetDataSeries(this, DataSeries.SellVolume);
			IList<double> atoVol = cache.GetDataSeries(this, DataSeries.ATOVolume);

			//
			//	Plot to the corresponding charts
			//
			VolLine.DataArray = vol;
			// The line order set in the constructor must match the indexes used by the line
			// properties; adding or moving a line shifts every one of them.
			BuyLine.DataArray = buyVol;
			SellLine.DataArray = sellVol;
			ATOLine.DataArray = atoVol;
		}

		/// <summary>Buy / Sell / ATO Volume</summary>
		[Browsable(false)]
		public StudyLine VolLine
		{
			// Index 0 is the gray total volume line, the only stacked line created without a
			// stacking index.
			get { return Lines[0]; }
		}

		/// <summary>Buy / Sell / ATO Volume</summary>
		[Browsable(false)]
		public StudyLine BuyLine
		{
			get { return Lines[1]; }
		}

		/// <summary>Buy / Sell / ATO Volume</summary>
		[Browsable(false)]
		public StudyLine SellLine
		{
			get { return Lines[2]; }
		}

		/// <summary>Buy / Sell / ATO Volume</summary>
		[Browsable(false)]
		public StudyLine ATOLine
		{
			get { return Lines[3]; }
		}
	}
}
