/*
 * Builds a TSEExtendBar snapshot of a symbol's most recent bar, tagged with the request's symbol
 * and bar width, from either a GetBars response or a DbStudyCache, and keeps it in TseBar. Each
 * SetTSEExtendBar call replaces TseBar with a fresh object, so fields the chosen source lacks keep
 * their defaults rather than values from an earlier call.
 */
namespace SelreVel.SQLiteEntity.Message
{
    using System.Linq;
    using SelreVel.Core.BaseCache.TimeSeries.DataManagers;
    using global::SQLiteEntity;

    public class LastTimeUpdateMessage : TSSRequestMessage
    {
        public TSEExtendBar TseBar;

        public LastTimeUpdateMessage(string requestId)
        {
            this.RequestId = requestId;
        }

        /// <summary>
        /// Returns null until a SetTSEExtendBar overload has run.
        /// </summary>
        public TSEExtendBar GetTSEExtendBar()
        {
            if (this.TseBar == null)
            {
                return null;
            }

            return this.TseBar;
        }

        public void SetTSEExtendBar(GetBarsRequestMessage getBarsReq, GetBarsResponseMessage getBarsResp)
        {
            TSEExtendBar tseExtendBar = new TSEExtendBar();
            tseExtendBar.Symbol = getBarsReq.Symbol;
            tseExtendBar.BarWidthType = getBarsReq.BarType;
            tseExtendBar.BarWidthVal = getBarsReq.BarWidth;
            tseExtendBar.LastTimeUpdate = getBarsResp.LastTimeUpdate;
            // With null or empty Bars only the symbol, width and LastTimeUpdate are filled.
            if (getBarsResp.Bars != null && getBarsResp.Bars.Any())
            {
                // Bars is non-empty here, so the last bar is present.
                TSSBarResponse bar = getBarsResp.Bars.LastOrDefault();
                tseExtendBar.BarDateTime = bar.D;
                if (bar.V != null)
                {
                    tseExtendBar.Volume = (double)bar.V;
                }

                if (bar.A != null)
                {
                    tseExtendBar.ATOVolume = (double)bar.A;
                }

                // Buy and sell volumes are set to 0 when missing, while the other nullable fields
                // are left at their default; a bar with B null and S 1200 gives BuyVolume 0 and
                // SellVolume 1200.
                tseExtendBar.BuyVolume = (bar.B != null) ? (double)bar.B : 0;
                tseExtendBar.SellVolume = (bar.S != null) ? (double)bar.S : 0;
                if (bar.VA != null)
                {
                    tseExtendBar.Value = (double)bar.VA;
                }

                if (bar.BVA != null)
                {
                    tseExtendBar.BuyValue = (double)bar.BVA;
                }

                if (bar.SVA != null)
                {
                    tseExtendBar.SellValue = (double)bar.SVA;
                }

                if (bar.AVA != null)
                {
                    tseExtendBar.ATOValue = (double)bar.AVA;
                }
            }

            this.TseBar = tseExtendBar;
        }

        public void SetTSEExtendBar(GetBarsRequestMessage getBarsReq, DbStudyCache dbStudyCache)
        {
            TSEExtendBar tseExtendBar = new TSEExtendBar();
            tseExtendBar.Symbol = getBarsReq.Symbol;
            tseExtendBar.BarWidthType = getBarsReq.BarType;
            tseExtendBar.BarWidthVal = getBarsReq.BarWidth;
            tseExtendBar.LastTimeUpdate = dbStudyCache.LastTimeUpdate;
            // BarDateTime is taken only when the buy and sell volume series have the same non-zero
            // length, and is the time at that series' last index: with 5 entries in each it is
            // TimeSeries[4].
            if (dbStudyCache.TimeSeries != null && dbStudyCache.BuyVolumeSeries != null &&
                dbStudyCache.SellVolumeSeries != null && dbStudyCache.BuyVolumeSeries.Count > 0 &&
                dbStudyCache.BuyVolumeSeries.Count == dbStudyCache.SellVolumeSeries.Count)
            {
                tseExtendBar.BarDateTime = dbStudyCache.TimeSeries[dbStudyCache.BuyVolumeSeries.Count - 1];
            }

            // Each remaining field takes the last element of its series, or the element type's
            // default when the series is empty; a null series leaves the field unset.
            if (dbStudyCache.VolumeSeries != null)
            {
                tseExtendBar.Volume = dbStudyCache.VolumeSeries.LastOrDefault();
            }

            if (dbStudyCache.ATOVolume != null)
            {
                tseExtendBar.ATOVolume = dbStudyCache.ATOVolume.LastOrDefault();
            }

            if (dbStudyCache.BuyVolumeSeries != null)
            {
                tseExtendBar.BuyVolume = dbStudyCache.BuyVolumeSeries.LastOrDefault();
            }

            if (dbStudyCache.SellVolumeSeries != null)
            {
                tseExtendBar.SellVolume = dbStudyCache.SellVolumeSeries.LastOrDefault();
            }

            if (dbStudyCache.ValueSeries != null)
            {
                tseExtendBar.Value = dbStudyCache.ValueSeries.LastOrDefault();
            }

            if (dbStudyCache.ATOValue != null)
            {
                tseExtendBar.ATOValue = dbStudyCache.ATOValue.LastOrDefault();
            }

            if (dbStudyCache.BuyValueSeries != null)
            {
                tseExtendBar.BuyValue = dbStudyCache.BuyValueSeries.LastOrDefault();
            }

            if (dbStudyCache.SellValueSeries != null)
            {
                tseExtendBar.SellValue = dbStudyCache.SellValueSeries.LastOrDefault();
            }

            this.TseBar = tseExtendBar;
        }
    }
}
