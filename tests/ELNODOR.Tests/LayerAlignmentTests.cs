using System;
using System.Collections.Generic;
using System.Linq;
using ELNODOR.ChartAdapter;
using SelreVel.Studies;
using Xunit;

namespace ELNODOR.Tests
{
    /// <summary>
    /// The NaN alignment of layers in AMStudyCalcEngine: the first real bar over all layers, and
    /// bars added, inserted and pruned in every series at once.
    /// </summary>
    public class LayerAlignmentTests
    {
        class Engine : AMStudyCalcEngine
        {
            public Engine() : base(null, null, null) { }
            public int FirstTick(params StudyCache[] caches) { return GetCacheFirstTickFromAllLayers(caches.ToList()); }
            public void Insert(StudyCache c, int index, DateTime t) { InsertOrAddData(c, index, t); }
            public void Add(StudyCache c, DateTime t) { AddData(c, t); }
            public void Prune(StudyCache c, int index) { PruneNaN(c, index); }
        }

        static readonly DateTime T0 = new DateTime(2024, 1, 1);

        static StudyCache Cache(params double[] close)
        {
            var cache = new StudyCacheDynamic();
            Func<List<double>> copy = () => new List<double>(close);
            cache.CloneAllSeries(close.Select((c, i) => T0.AddDays(i)).ToList(), copy(), copy(), copy(), copy(), copy(), copy(), copy(),
                copy(), copy(), copy(), copy(), copy(), copy(), DateTime.MinValue);
            return cache;
        }

        static IEnumerable<IList<double>> Series(StudyCache c)
        {
            return new[] { c.HighSeries, c.LowSeries, c.OpenSeries, c.CloseSeries, c.BuyVolumeSeries, c.SellVolumeSeries, c.VolumeSeries,
                c.ATOVolumeSeries, c.OpenInterestSeries, c.BuyValueSeries, c.SellValueSeries, c.ValueSeries, c.ATOValueSeries };
        }

        [Fact]
        public void FirstRealBarIsTheEarliestOverAllLayers()
        {
            var engine = new Engine();
            Assert.Equal(1, engine.FirstTick(Cache(double.NaN, double.NaN, 5, 6), Cache(double.NaN, 3, 4, 5)));
            Assert.Equal(0, engine.FirstTick(Cache(double.NaN, 2), Cache(1, 2)));
            Assert.Equal(-1, engine.FirstTick(Cache(double.NaN, double.NaN), Cache(double.NaN)));
            Assert.Equal(-1, engine.FirstTick(Cache(1, 2), Cache()));
        }

        [Fact]
        public void BarsAreAddedInsertedAndPrunedInEverySeries()
        {
            var engine = new Engine();
            var cache = Cache(1, 2, 3);

            engine.Insert(cache, 1, T0.AddHours(12));
            Assert.Equal(new[] { T0, T0.AddHours(12), T0.AddDays(1), T0.AddDays(2) }, cache.TimeSeries);
            Assert.All(Series(cache), s => Assert.Equal(new[] { 1, double.NaN, 2, 3 }, s));

            engine.Add(cache, T0.AddDays(3));
            Assert.Equal(T0.AddDays(3), cache.TimeSeries.Last());
            Assert.All(Series(cache), s => Assert.Equal(new[] { 1, double.NaN, 2, 3, double.NaN }, s));

            engine.Prune(cache, 1);
            Assert.Equal(new[] { T0, T0.AddDays(1), T0.AddDays(2), T0.AddDays(3) }, cache.TimeSeries);
            Assert.All(Series(cache), s => Assert.Equal(new[] { 1, 2, 3, double.NaN }, s));

            // Past the end of a shorter series, an insert pads it with NaN up to the index.
            cache.VolumeSeries.RemoveAt(3);
            cache.VolumeSeries.RemoveAt(2);
            engine.Insert(cache, 3, T0.AddDays(2.5));
            Assert.Equal(new[] { 1, 2, double.NaN, double.NaN }, cache.VolumeSeries);
            Assert.Equal(new[] { 1, 2, 3, double.NaN, double.NaN }, cache.CloseSeries);
        }
    }
}
