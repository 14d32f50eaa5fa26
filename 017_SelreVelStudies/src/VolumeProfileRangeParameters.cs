/*
 * Adds range settings to the volume profile parameters. StartDate and EndDate are held as doubles
 * that start at double.MinValue. There is also a histogram width of 50 and a box colour and
 * opacity. The constructor overrides the inherited AlignRight and Opacity defaults, and the label
 * shows NumberOfBar.
 */
using SelreVel.Utilities;
using SelreVel.Windows.Media;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    public class VolumeProfileRangeParameters : VolumeProfileParameters
    {
        private double startDate = double.MinValue;
        private double endDate = double.MinValue;
        private int histogramWidth = 50;

        private ThemeColor histogramBoxColor = ThemeColor.InstrumentDefaultDarkest;
        private double histogramBoxOpacity = 0.05;

        public VolumeProfileRangeParameters()
        {
            AlignRight = false;
            Opacity = 0.25;
        }

        [DataMember]
        public double StartDate { get { return startDate; } set { startDate = value; } }

        [DataMember]
        public double EndDate { get { return endDate; } set { endDate = value; } }

        [DataMember]
        public int HistogramWidth { get { return histogramWidth; } set { histogramWidth = value; } }

        /// <summary>
        /// Serialized as a hex string and turned back into a ThemeColor on set; the field itself is
        /// not a data member.
        /// </summary>
        [DataMember]
        public string HistogramBoxColor { get { return histogramBoxColor.ToHexColor(); } set { histogramBoxColor = value.ToThemeColor(); } }

        [DataMember]
        public double HistogramBoxOpacity { get { return histogramBoxOpacity; } set { histogramBoxOpacity = value; } }

        public override string GetParamValueLabel()
        {
            return NumberOfBar.ToString();
        }
    }
}
