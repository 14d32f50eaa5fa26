/*
 * Tracks which chart and layer a request belongs to and whether it succeeded. Clone copies
 * ChartID, LayerIndex and Success but not Request, and Dispose drops the request and chart id.
 */
using System;

using SelreVel.Logging;

namespace SQLiteEntity
{
    public class WatcherDbInfo : IDisposable
    {
        public string ChartID;
        public int LayerIndex;
        public TSSRequestMessage Request;
        public bool Success;

        public WatcherDbInfo()
        {
            Request = null;
            Success = false;
        }

        public void Dispose()
        {
            Request = null;
            ChartID = null;
        }

        public void Clone(WatcherDbInfo original)
        {
            ChartID = original.ChartID;
            LayerIndex = original.LayerIndex;
            Success = original.Success;
        }
    }
}
