/*
 * A serializable panel description: its studies, trend lines, price axis, height and display
 * flags. The collection getters rebuild a missing collection on read, and the two flags backed by
 * nullable fields read as true when nothing was stored.
 */
using System.Runtime.Serialization;
using SelreVel.Studies;
using SelreVel.TrendLines.Models;

namespace SelreVel.Charts.Models
{
    [DataContract]
    public class ChartPanelDataModel
    {
        private StudyDataModelCollection studies = new StudyDataModelCollection();
        [DataMember]
        public StudyDataModelCollection Studies
        {
            // DataContract deserialization skips field initializers, so the field can be null
            // after loading. The getter then creates an empty collection, and the first read never
            // returns null.
            get
            {
                if (studies == null)
                    studies = new StudyDataModelCollection();
                return studies;
            }
            set { studies = value; }
        }

        TrendObjectCollection trendLines = new TrendObjectCollection();
                [DataMember]
        public TrendObjectCollection TrendLines
        {
            get
            {
                if (trendLines == null)
                    trendLines = new TrendObjectCollection();
                return trendLines;
            }
            set { trendLines = value; }
        }
                
        /// <summary>
        /// Stays null unless a price axis is assigned or loaded; the getter supplies no default.
        /// </summary>
        private PriceAxisDataModel priceAxis = null;

        [DataMember]
        public PriceAxisDataModel PriceAxis
        {
            get { return priceAxis; }
            set { priceAxis = value; }
        }
        
        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public bool HideGridLines { get; set; }


        private bool? priceSnap;
        [DataMember]
        public bool PriceSnap
        {
            // An unset or unloaded value reads as true. Once a value is assigned, that value is
            // returned as is.
            get { return priceSnap == null ? true : (bool)priceSnap; }
            set { priceSnap = value; }
        }

        private bool? showCurrentPrice;
        [DataMember]
        public bool ShowCurrentPrice
        {
            get { return showCurrentPrice == null ? true : (bool)showCurrentPrice; }
            set { showCurrentPrice = value; }
        }

        [DataMember]
        public bool ShowStudyValues { get; set; }

        [DataMember]
        public bool ShowTrendValues { get; set; }
    }
}
