/*
 * A request with only the base fields; APIUrl and APIMethod stay unset.
 */
namespace SQLiteEntity
{
    public class TSSClearChartCacheRequestMessage : TSSRequestMessage
    {
        public TSSClearChartCacheRequestMessage()
        {
        }
    }
}
