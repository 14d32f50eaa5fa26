/*
 * Chart state saved through data contracts: an ordered collection of layer models, the index of
 * the active layer, and flags named for synchronizing studies, symbols, bar pitch, bar width and
 * the price and time scales, plus a transparent-layers flag.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using SelreVel.Controls;

namespace SelreVel.Charts.Models
{
    [DataContract]
    public class ChartDataModel : ControlDataModel
    {
        /// <summary>
        /// Starts as an empty collection so a new model always has a Layers list; the setter can
        /// replace it with any collection, null included.
        /// </summary>
        private ChartLayerDataModelCollection layers = new ChartLayerDataModelCollection();

        [DataMember]
        public ChartLayerDataModelCollection Layers
        {
            get { return this.layers; }
            set { this.layers = value; }
        }

        /// <summary>
        /// Index into Layers; nothing here checks it against the collection's count.
        /// </summary>
        [DataMember]
        public int ActiveLayer
        {
            get;
            set;
        }

        [DataMember]
        public bool AreStudiesSynchronized
        {
            get;
            set;
        }

        [DataMember]
        public bool AreSymbolsSynchronized
        {
            get;
            set;
        }

        [DataMember]
        public bool IsBarPitchSynchronized
        {
            get;
            set;
        }

        [DataMember]
        public bool IsBarWidthSynchronized
        {
            get;
            set;
        }

        [DataMember]
        public bool IsPriceScaleSynchronized
        {
            get;
            set;
        }

        [DataMember]
        public bool IsTimeScaleSynchronized
        {
            get;
            set;
        }

        [DataMember]
        public Boolean TransparentLayers
        {
            get;
            set;
        }
    }

    /// <summary>
    /// CollectionDataContract makes the serializer write the layers as a plain list of items
    /// instead of an object with members.
    /// </summary>
    [CollectionDataContract]
    public class ChartLayerDataModelCollection : Collection<ChartLayerDataModel>
    {
    }
}
