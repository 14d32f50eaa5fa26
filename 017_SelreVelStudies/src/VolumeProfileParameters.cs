/*
 * Holds the volume profile study's display settings. Colors are kept internally as ThemeColor
 * values but exposed as hex strings that convert on every get and set, so the serialized members
 * are plain text. No setter checks its input.
 */
using SelreVel.Core;
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using SelreVel.Utilities;
using SelreVel.Windows;
using SelreVel.Windows.Media;

using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Runtime.Serialization;

using Color = System.Windows.Media.Color;

namespace SelreVel.Studies
{
	public class VolumeProfileParameters : StudyParameters
	{
		/// <summary>
		/// Defaults to the zone count defined by VolumeProfile, and GetParamValueLabel shows this
		/// value as the study's label.
		/// </summary>
		private int numberOfBar = VolumeProfile.ZONE_DEFAULT;
		private bool alignRight = true;
		private ThemeColor upColor = (ThemeColor)Price.UP_COLOR;
		private ThemeColor downColor = (ThemeColor)Price.DOWN_COLOR;
		private ThemeColor flatColor = (ThemeColor)Price.FLAT_COLOR;
		private ThemeColor singleVolColor = "#d1fffb".ToThemeColor();
		private bool pocLine = true;
		/// <summary>
		/// The POC line starts out in the same color as down bars.
		/// </summary>
		private ThemeColor pocColor = (ThemeColor)Price.DOWN_COLOR;
		/// <summary>
		/// Opacity starts at a quarter and is stored as given, with no range check.
		/// </summary>
		private double opacity = 0.25;

		[DataMember]
		public int NumberOfBar
		{
			get { return this.numberOfBar; }
			set { this.numberOfBar = value; }
		}

		[DataMember]
		public bool AlignRight
		{
			get { return this.alignRight; }
			set { this.alignRight = value; }
		}

		[DataMember]
		public string UpColor
		{
			get
			{
				return this.upColor.ToHexColor();
			}
			set
			{
				this.upColor = value.ToThemeColor();
			}
		}

		[DataMember]
		public string DownColor
		{
			get
			{
				return this.downColor.ToHexColor();
			}
			set
			{
				this.downColor = value.ToThemeColor();
			}
		}

		[DataMember]
		public string FlatColor
		{
			get
			{
				return this.flatColor.ToHexColor();
			}
			set
			{
				this.flatColor = value.ToThemeColor();
			}
		}

		[DataMember]
		public string SingleVolColor
		{
			get
			{
				return this.singleVolColor.ToHexColor();
			}
			set
			{
				this.singleVolColor = value.ToThemeColor();
			}
		}

		[DataMember]
		public bool POCLine
		{
			get { return this.pocLine; }
			set { this.pocLine = value; }
		}

		[DataMember]
		public string POCColor
		{
			get
			{
				return this.pocColor.ToHexColor();
			}
			set
			{
				this.pocColor = value.ToThemeColor();
			}
		}

		[DataMember]
		public double Opacity
		{
			get { return this.opacity; }
			set { this.opacity = value; }
		}

		/// <summary>
		/// Only the bar count appears in the label; colors and flags do not.
		/// </summary>
		public override string GetParamValueLabel()
		{
			return numberOfBar.ToString();
		}
	}
}
