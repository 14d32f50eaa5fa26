/*
 * A study line held at one constant level, always one unit wide and plotted as a line. The level
 * lives in a lazily created model and is serialized through Value. LineType and PlotType are
 * overridden only to hide them from the property grid and from serialization.
 */
using System.Windows.Media;
using System.Runtime.Serialization;
using System.ComponentModel;
using SelreVel.Studies;
using Color=SelreVel.Windows.Media.ThemeColor;

namespace SelreVel.Studies {
	/// <summary>
	/// Draws a horizontal line on a chart.
	/// </summary>
	[DataContract]
	public class HorizontalLine : StudyLine {
		private HorizontalLineModel model;

		public HorizontalLine(string name, double value, Color color, DashStyle dashStyle) :
			base(name, 1, color, PlotType.Line, dashStyle) {
			// Assigning through Model creates the model before the value is stored.
			Model.Value = value;
		}

		/// <summary>
		/// The model field is not a data member, and data-contract deserialization skips
		/// constructors. Creating the model on first access therefore keeps Value usable on
		/// deserialized lines.
		/// </summary>
		public HorizontalLineModel Model {
			get {
				if (model == null) {
					model = new HorizontalLineModel();
				}
				return model;
			}
		}


		[DataMember]
		public double Value {
			get {
				return Model.Value;
			}
			set {
				Model.Value = value;
			}
		}


		[Browsable(false)]
		[IgnoreDataMember]
		public override LineType LineType {
			get {
				return base.LineType;
			}
			set {
				base.LineType = value;
			}
		}

		[Browsable(false)]
		[IgnoreDataMember]
		public override PlotType PlotType {
			get {
				return base.PlotType;
			}
			set {
				base.PlotType = value;
			}
		}
	}
}
