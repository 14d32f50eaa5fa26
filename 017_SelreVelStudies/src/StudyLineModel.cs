/*
 * Holds the display settings of one study line: label, up and down colors with light variants,
 * width, dash pattern, plot and line type, opacity and stack position. Most setters raise a change
 * notification only when the value actually changes. The dash pattern is kept in two forms. One is
 * a WPF DashStyle used for drawing. The other is the plain Dashes array and DashOffset, which are
 * what gets serialized. The DashStyle getter rebuilds the style from those two fields whenever it
 * is null, and the setters keep both forms in step. A current label can override the serialized
 * Label for display.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.ApplicationModel;
using SelreVel.ComponentModel;
using SelreVel.Windows.Media;
using System.ComponentModel;

namespace SelreVel.Studies
{
	[DataContract]
	[TypeConverter(typeof(LocalizableExpandableObjectConverter))]
	public class StudyLineModel : Model
	{
		#region AltColorType enum

		public enum AltColorType
		{
			/// <summary>
			/// Entries appended to AltColors through AddAltColor.
			/// </summary>
			COLOR_UP, COLOR_DOWN, COLOR_LIGHT_UP, COLOR_LIGHT_DOWN,
		}

		#endregion

		#region Fields

		private string label = string.Empty;
		private string currentLabel;
		private ThemeColor color = ThemeColor.COLOR_PLOT15;
		private ThemeColor downColor = ThemeColor.COLOR_PLOT4;
		private ThemeColor lightColor = ThemeColor.COLOR_NONE;
		private ThemeColor downLightColor = ThemeColor.COLOR_NONE;
		private double width = 1;
		private bool isDrawLineComparePrice;

		private DashStyle dashStyle = DashStyles.Solid;
		private double[] dashes;
		private double dashOffset;
		private PlotType plotType = PlotType.Line;
		private LineType lineType;
		private double opacity = 1.0;
		private int stackIndex = -1;

		private List<AltColorType> altColors;

		#endregion Fields

		#region Constructors

		public StudyLineModel()
		{
		}

		#endregion Constructors

		/// <summary>
		/// MemberwiseClone is shallow, so the copy shares the altColors list, the dashes array and
		/// the DashStyle object with the original; only the two label strings are copied
		/// separately.
		/// </summary>
		public StudyLineModel Copy()
		{
			StudyLineModel t = (StudyLineModel)this.MemberwiseClone();
			if (label != null) t.label = string.Copy(label);
			if (currentLabel != null) t.currentLabel = string.Copy(currentLabel);
			return t;
		}

		#region Properties

		[DataMember]
		public string Label
		{
			get { return label; }
			set
			{
				// Null assignments are ignored, so Label keeps its previous text.
				if (value != null)
				{
					label = value;
					RaisePropertyChanged("Label");
				}
			}
		}

		public List<AltColorType> AltColors
		{
			get { return this.altColors; }
			set
			{
				this.altColors = value;
			}
		}

		public void AddAltColor(AltColorType value)
		{
			// The list is created lazily on the first add; until then AltColors is null.
			if (this.altColors == null)
			{
				this.altColors = new List<AltColorType>();
			}
			this.altColors.Add(value);
		}

		[IgnoreDataMember]
		public string CurrentLabel
		{
			// With no override stored, the plain label is returned.
			get { return currentLabel == null ? label : currentLabel; }
			set
			{
				if (currentLabel != value)
				{
					// An empty value, or one equal to Label, clears the override instead of
					// storing it. Example: with Label "Avg", setting "Avg" stores null, and
					// reading CurrentLabel still returns "Avg".
					if (!string.IsNullOrEmpty(value) && !label.Equals(value))
					{
						currentLabel = value;
					}
					else
					{
						currentLabel = null;
					}
					RaisePropertyChanged("CurrentLabel");
				}
			}
		}

		/// <summary>
		/// Serializes only the override, which is null when there is none. Order = 1 places it
		/// after the unordered members, so Label is already restored when the setter compares
		/// against it.
		/// </summary>
		[Browsable(false)]
		[DataMember(Order = 1)]
		public string DataLabel
		{
			get
			{
				return currentLabel;
			}
			set
			{
				CurrentLabel = value;
			}
		}

		[DataMember]
		public ThemeColor Color
		{
			get { return color; }
			set
			{
				if (color != value)
				{
					color = value;
					RaisePropertyChanged("Color");
				}
			}
		}

		[DataMember]
		public ThemeColor DownColor
		{
			get { return downColor; }
			set
			{
				if (downColor != value)
				{
					downColor = value;
					RaisePropertyChanged("DownColor");
				}
			}
		}

		[DataMember]
		public ThemeColor LightColor
		{
			get { return lightColor; }
			set
			{
				if (lightColor != value)
				{
					lightColor = value;
					RaisePropertyChanged("LightColor");
				}
			}
		}

		[DataMember]
		public ThemeColor DownLightColor
		{
			get { return downLightColor; }
			set
			{
				if (downLightColor != value)
				{
					downLightColor = value;
					RaisePropertyChanged("DownLightColor");
				}
			}
		}

		[IgnoreDataMember]
		[TypeConverter(typeof(DashStyleConverter))]
		public DashStyle DashStyle
		{
			get
			{
				// DataContract deserialization skips field initializers, which leaves dashStyle
				// null; in that case the style is rebuilt here from the serialized offset and
				// dashes.
				if (dashStyle == null)
				{
					dashStyle = new DashStyle();
					dashStyle.Offset = dashOffset;
					SetDashes();
				}
				return dashStyle;
			}
			set
			{
				if (dashStyle != value && value != null)
				{
					dashStyle = value;
					// Copies the new style's dashes and offset into the serialized fields so that
					// saving preserves the pattern.
					this.dashes = new double[dashStyle.Dashes.Count];
					dashStyle.Dashes.CopyTo(this.dashes, 0);
					this.dashOffset = dashStyle.Offset;
					RaisePropertyChanged("DashStyle");
				}
			}
		}

		private void SetDashes()
		{
			if (dashStyle != null && dashes != null)
			{
				// Frozen Freezables, such as the shared DashStyles instances, cannot be modified,
				// so a clone is made before the dashes are replaced.
				if (dashStyle.IsFrozen) dashStyle = dashStyle.Clone();
				dashStyle.Dashes = new DoubleCollection(dashes);
				RaisePropertyChanged("DashStyle");
			}
		}

		[DataMember]
		public double[] Dashes
		{
			get { return dashes; }
			set
			{
				dashes = value;
				SetDashes();
			}
		}

		[DataMember]
		public double DashOffset
		{
			get { return dashOffset; }
			set
			{
				dashOffset = value;
				// The offset field is always stored, but the style is touched and a notification
				// raised only when the style exists and its offset differs.
				if (dashStyle != null && dashStyle.Offset != value)
				{
					if (dashStyle.IsFrozen) dashStyle = dashStyle.Clone();
					dashStyle.Offset = value;
					RaisePropertyChanged("DashStyle");
				}
			}
		}

		[DataMember]
		public virtual PlotType PlotType
		{
			get { return plotType; }
			set
			{
				if (plotType != value)
				{
					plotType = value;
					RaisePropertyChanged("PlotType");
				}
			}
		}

		[DataMember]
		public virtual LineType LineType
		{
			get { return lineType; }
			set
			{
				if (lineType != value)
				{
					lineType = value;
					RaisePropertyChanged("LineType");
				}
			}
		}

		[DataMember]
		public double Width
		{
			get { return width; }
			set
			{
				if (width != value)
				{
					width = value;
					RaisePropertyChanged("Width");
				}
			}
		}

		/// <summary>
		/// Not serialized and raises no notification; it starts at -1.
		/// </summary>
		public int StackIndex
		{
			get { return stackIndex; }
			set { stackIndex = value; }
		}

		[DataMember]
		public double Opacity
		{
			get { return opacity; }
			set
			{
				if (opacity != value)
				{
					opacity = value;
					RaisePropertyChanged("Opacity");
				}
			}
		}

		[DataMember]
		public bool IsDrawLineComparePrice
		{
			get
			{
				return this.isDrawLineComparePrice;
			}
			set
			{
				if (this.isDrawLineComparePrice != value)
				{
					this.isDrawLineComparePrice = value;
				}
			}
		}
		#endregion

		#region Helpers

		public bool IsDots { get { return plotType == Studies.PlotType.Dots; } }
		public bool IsHistogram { get { return plotType == Studies.PlotType.Histogram; } }
		public bool IsLine { get { return plotType == Studies.PlotType.Line; } }
		/// <summary>
		/// Returns true only when PlotType is NotDrawn.
		/// </summary>
		public bool IsVisible { get { return plotType == Studies.PlotType.NotDrawn; } }

		#endregion Helpers
	}
}
