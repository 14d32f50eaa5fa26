/*
 * A serializable list of panel data models for a chart layer.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace SelreVel.Charts.Models
{
    [CollectionDataContract]
    public class ChartPanelDataModelCollection : Collection<ChartPanelDataModel>
    {
     
    }
}
