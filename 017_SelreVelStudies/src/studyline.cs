using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using SelreVel.Windows.Media;
using SelreVel.ComponentModel;
using SelreVel.Collections.ObjectModel;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    /// <summary>
    /// StudyLine represents a study line and the associated <see cref="StudyLineModel"/>.
    /// </summary>
    [DataContract]
    [TypeConverter(typeof(LocalizableExpandableObjectConverter))] 
    public class StudyLine : DisplayItem
    {
        /// <summary>
        /// All display settings live in this model; the property wrappers below read and write it,
        /// and only the model is serialized.
        /// </summary>
        private StudyLineModel model;
        /// <summary>
        /// Calculation output only; it is not serialized and is not copied into a new list by Clone
        /// or Copy.
        /// </summary>
        private IList<Double> data;
        private bool useDownColor;

        /// <summary>
        /// Creates an empty model, so Label stays unset and ToString returns only the resource
        /// word.
        /// </summary>
        public StudyLine()
        {
            model = new StudyLineModel();
        }

        /// <summary>
        /// Chains to the full constructor with a solid dash and a stack index of -1.
        /// </summary>
        public StudyLine(string label, double width, ThemeColor color, PlotType plotType)
            : this(label, width, color, plotType, LineType.Normal, DashStyles.Solid, -1)
        {

        }

        public StudyLine(string label, double width, ThemeColor color, PlotType plotType, LineType lineType)
            : this(label, width, color, plotType, lineType, DashStyles.Solid, -1)
        {

        }

        public StudyLine(string label, double width, ThemeColor color, PlotType plotType, DashStyle dashStyle)
            : this(label, width, color, plotType, LineType.Normal, dashStyle, -1)
        {

        }

        public StudyLine(string label, double width, ThemeColor color, PlotType plotType, int stackIndex)
            : this(label, width, color, plotType, LineType.Normal, DashStyles.Solid, stackIndex)
        {

        }

        /// <summary>
        /// The label is required; the other values are stored in the model as given, without range
        /// checks.
        /// </summary>
        public StudyLine(string label, double width, ThemeColor color, PlotType plotType, LineType lineType, DashStyle dashStyle, int stackIndex = -1)
        {
            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            model = new StudyLineModel();
            model.Label = label;
            model.Color = color;
            model.DashStyle = dashStyle;
            model.PlotType = plotType;
            model.LineType = lineType;
            model.Width = width;
            model.StackIndex = stackIndex;            
        }

        /// <summary>
        /// Wraps the given model directly, so later changes through this line also change the
        /// caller's model.
        /// </summary>
        public StudyLine(StudyLineModel dataModel)
        {
            model = dataModel;
        }
        
        /// <summary>
        /// A line with label "RSI" gives "RSI " followed by the localized word for line.
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(model.Label))
            {
                return model.Label + " " + Properties.Resources.Line;
            }

            return Properties.Resources.Line;
        }

        /// <summary>
        /// Shallow copy: the clone shares the model and the data list, so a setting changed on one
        /// shows on both.
        /// </summary>
        public virtual StudyLine Clone()
        {
            return (StudyLine)MemberwiseClone();
        }

        /// <summary>
        /// Gives the copy its own model so its display settings can change on their own; the data
        /// list is still shared.
        /// </summary>
        public virtual StudyLine Copy()
        {
            StudyLine l = (StudyLine)MemberwiseClone();
            l.model = model.Copy();

            return l;
        }

        /// <summary>
        /// Gets or sets whether the down color is used for this study line.
        /// </summary>        
        public bool UseDownColor
        {
            get { return useDownColor; }
            set { useDownColor = value; }
        }

        #region Data Members

        [DataMember]
        [Browsable(false)]
        public StudyLineModel DataModel
        {
            get { return model; }
            set { model = value; }
        }

        /// <summary>
        /// Gets or sets the calculation array for the study line.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public IList<Double> DataArray
        {
            get { return data; }
            set
            {
                // Empties the old list before replacing it, so every holder of that list,
                // including clones, sees it empty.
                if (data != null)
                {
                    data.Clear();
                }

                data = value;
            }
        }

        /// <summary>
        /// Gets or sets the label of the study line.
        /// </summary>
        [IgnoreDataMember]
        public String Label
        {
            get { return model.Label; }
            set { model.Label = value; }
        }

        /// <summary>
        /// Gets or sets the current label within the study line.
        /// </summary>
        [IgnoreDataMember]
        public String CurrentLabel
        {
            get { return model.CurrentLabel; }
            set { model.CurrentLabel = value; }
        }

        /// <summary>
        /// Gets or sets the parameter string.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public String ParmString { get; set; }

        /// <summary>
        /// Gets or sets the  <see cref="ThemeColor"/> of the study line.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public ThemeColor Color
        {
            // When the display color is in use it wins over the stored color; the setter still
            // writes only the model.
            get
            {
                if (!UseDisplayColor)
                {
                    return model.Color;
                }

                return DisplayColor;
            }
            set { model.Color = value; }
        }

        /// <summary>
        /// Gets or sets the down <see cref="ThemeColor"/> of the study line.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public ThemeColor DownColor
        {
            get { return model.DownColor; }
            set { model.DownColor = value; }
        }

        /// <summary>
        /// Gets or sets the light <see cref="ThemeColor"/> of the study line.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public ThemeColor LightColor
        {
            get { return model.LightColor; }
            set { model.LightColor = value; }
        }

        /// <summary>
        /// Gets or sets the light down <see cref="ThemeColor"/> of the study line.
        /// </summary>
        [IgnoreDataMember]
        [Browsable(false)]
        public ThemeColor DownLightColor
        {
            get { return model.DownLightColor; }
            set { model.DownLightColor = value; }
        }

        /// <summary>
        /// Gets or sets the line <see cref="ThemeColor"/> of the study line.
        /// </summary>
        [IgnoreDataMember]
        public ThemeColor LineColor
        {
            // Unlike Color, this always reads the stored model color and ignores the display
            // color.
            get { return model.Color; }
            set { model.Color = value; }
        }

        /// <summary>
        /// List of the (index number, ThemeColor) custom coloring. 
        /// </summary>
        [IgnoreDataMember]
        public List<StudyLineModel.AltColorType> AltColors
        {
            get { return model.AltColors; }
            set { model.AltColors = value; }
        }

        /// <summary>
        /// Adds a custom color for a specific point.
        /// </summary>
        public void AddAltColor(StudyLineModel.AltColorType value)
        {
            model.AddAltColor(value);
        }

        /// <summary>
        /// Gets or sets the <see cref="DashStyle"/> of the study line.
        /// </summary>
        [IgnoreDataMember]
        [TypeConverter(typeof(DashStyleConverter))]
        public DashStyle DashStyle
        {
            get { return model.DashStyle; }
            set { model.DashStyle = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="PlotType"/> of the study line.
        /// </summary>
        [IgnoreDataMember]
        public virtual PlotType PlotType
        {
            get { return model.PlotType; }
            set { model.PlotType = value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="LineType"/> of the study line.
        /// </summary>
        [IgnoreDataMember]
        public virtual LineType LineType
        {
            get { return model.LineType; }
            set { model.LineType = value; }
        }

        /// <summary>
        /// Gets or sets the width of the study line.
        /// </summary>
        [IgnoreDataMember]
        public Double Width
        {
            get { return model.Width; }
            set { model.Width = value; }
        }

        /// <summary>
        /// Gets or sets the stack index of the study line.
        /// </summary>
        [IgnoreDataMember]
        public Int32 StackIndex
        {
            get { return model.StackIndex; }
            set { model.StackIndex = value; }
        }

        /// <summary>
        /// Gets or sets the opacity of the study line.
        /// </summary>
        [IgnoreDataMember]
        public Double Opacity
        {
            get { return model.Opacity; }
            set { model.Opacity = value; }
        }

        /// <summary>
        /// Gets or sets whether to draw the line comparison price for the study line.
        /// </summary>
        [IgnoreDataMember]
        public Boolean IsDrawLineComparePrice
        {
            get { return model.IsDrawLineComparePrice; }
            set { model.IsDrawLineComparePrice = value; }
        }

        #endregion Data Members

        #region Base Members

        /// <summary>
        /// Gets a value indicating whether this instance is bars.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is bars; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsBars
        {
            get
            {
                return model.PlotType == PlotType.Bars;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is candlesticks.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is candlesticks; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsCandlesticks
        {
            get { return model.PlotType == PlotType.Candlesticks; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is cloud line.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is cloud line; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsCloudLine
        {
            get { return model.PlotType == PlotType.CloudLine; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dots.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is dots; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsDots
        {
            get { return model.PlotType == PlotType.Dots; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is histogram.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is histogram; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsHistogram
        {
            get { return model.PlotType == PlotType.Histogram; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is line.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is line; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsLine
        {
            get { return model.PlotType == PlotType.Line; }
        }

        /// <summary>
        /// Gets a value indicating whether the plot type of this instance is not drawn.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the plot type is <see cref="PlotType.NotDrawn"/>; otherwise, <c>false</c>.
        /// </value>
        public Boolean IsVisible
        {
            get { return model.PlotType == PlotType.NotDrawn; }
        }

        #endregion Base Members
    }
}
