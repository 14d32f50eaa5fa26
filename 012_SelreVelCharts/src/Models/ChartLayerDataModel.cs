/*
 * A serializable layer description: its panels, bar width, bar window, data rules, symbol text and
 * time axis, stored through DataContract attributes.
 */
using System.Runtime.Serialization;
using SelreVel.Core.API.TSC;

namespace SelreVel.Charts.Models
{
    [DataContract]
    public class ChartLayerDataModel
    {

        /// <summary>
        /// Deserialization assigns this through the setter. A stored null is kept as null, because
        /// there is no lazy fallback as in ChartPanelDataModel.
        /// </summary>
        private ChartPanelDataModelCollection panels = new ChartPanelDataModelCollection();
        [DataMember]
        public ChartPanelDataModelCollection Panels
        {
            set { panels = value; }
            get { return panels; }
        }

        [DataMember]
        public BarWidthVal BarWidth { get; set; }

        [DataMember]
        public BarWindowState BarWindow { get; set; }

        [DataMember]
        public DataRules DataRules { get; set; }

        [DataMember]
        public string Symbols { get; set; }

        [DataMember]
        public TimeAxisDataModel TimeAxis { get; set; }
    }
}
