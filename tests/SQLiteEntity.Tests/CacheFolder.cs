using System;
using System.Collections.Generic;
using System.IO;
using SQLiteEntity;

namespace SQLiteEntity.Tests
{
    /// <summary> A temporary application data folder for the bar cache, and daily bars to put in it </summary>
    public sealed class CacheFolder : IDisposable
    {
        public readonly string AppData = Path.Combine(Path.GetTempPath(), "sqliteentity-" + Guid.NewGuid().ToString("N"));
        public string DbFolder { get { return Path.Combine(AppData, "AspenDBSQLitePCL"); } }

        public CacheFolder()
        {
            SQLiteManager.SetApplicationDataPath(AppData);
        }

        /// <summary> A daily request for the symbol, with RefDate now as the chart sends it </summary>
        public static GetBarsRequestMessage DailyRequest(string symbol, int numBack)
        {
            return new GetBarsRequestMessage { Symbol = symbol, ChartId = "C1", BarType = 4, BarWidth = 1, NumBack = numBack, ActualNumBack = numBack };
        }

        /// <summary> count daily bars ending today (UTC); bar i closes at 100 + i </summary>
        public static List<TSSBarResponse> DailyBars(int count)
        {
            var bars = new List<TSSBarResponse>();
            for (int i = 0; i < count; i++)
                bars.Add(new TSSBarResponse { D = DateTime.UtcNow.Date.AddDays(i - count + 1), O = 99 + i, H = 101 + i, L = 98 + i, C = 100 + i, V = 1000 + i, B = 600, S = 400 });
            return bars;
        }

        public void Dispose()
        {
            if (Directory.Exists(AppData)) Directory.Delete(AppData, true);
        }
    }
}
