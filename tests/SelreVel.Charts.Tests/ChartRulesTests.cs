using System.Collections.Generic;
using SelreVel.Charts;
using SelreVel.Charts.Converters;
using SelreVel.Charts.Models;
using SelreVel.Studies;
using DataSeriesConverter = SelreVel.Charts.Converters.DataSeriesConverter;
using SelreVel.Windows.Media;
using Xunit;

// WPF-free rules the chart jobs rest on: the price-series and moving-average names a study request
// carries (StudyConverter reads them through these converters), the colours the chart gives its
// expressions and candle layers, and the chart-table template the table update reads.
public class ChartRulesTests
{
    [Fact]
    public void SeriesNamesMapBothWaysAndUnknownNamesReadAsClose()
    {
        var names = new Dictionary<string, DataSeries> {
            { "high", DataSeries.High }, { "low", DataSeries.Low }, { "open", DataSeries.Open }, { "close", DataSeries.Close },
            { "midpoint", DataSeries.MidPoint }, { "average", DataSeries.Average }, { "firststudy", DataSeries.FirstStudy } };
        foreach (var n in names)
        {
            Assert.Equal(n.Value, DataSeriesConverter.ToDataSeries(n.Key));
            Assert.Equal(n.Key, DataSeriesConverter.ToString(n.Value));
        }
        Assert.Equal(DataSeries.Close, DataSeriesConverter.ToDataSeries("volume"));
        Assert.Equal("close", DataSeriesConverter.ToString(DataSeries.Volume));
        Assert.Throws<System.ArgumentNullException>(() => DataSeriesConverter.ToDataSeries(null));
    }

    [Fact]
    public void AverageTypeNamesMapBothWaysAndUnknownNamesReadAsSimple()
    {
        var names = new Dictionary<string, MovingAverageType> {
            { "simple", MovingAverageType.Simple }, { "modified", MovingAverageType.Modified },
            { "exponential", MovingAverageType.Exponential }, { "weighted", MovingAverageType.Weighted },
            { "hamweight", MovingAverageType.HamWeight }, { "nolag", MovingAverageType.NoLagExponential },
            { "double", MovingAverageType.DoubleExponential }, { "triple", MovingAverageType.TripleExponential },
            { "adaptive", MovingAverageType.Adaptive }, { "leastsquares", MovingAverageType.LeastSquares },
            { "triangular", MovingAverageType.Triangular }, { "wilder", MovingAverageType.WildersSmoothing } };
        foreach (var n in names)
        {
            Assert.Equal(n.Value, MovingAverageTypeConverter.ToType(n.Key));
            Assert.Equal(n.Key, MovingAverageTypeConverter.ToString(n.Value));
        }
        Assert.Equal(MovingAverageType.Simple, MovingAverageTypeConverter.ToType("Exponential"));
    }

    [Fact]
    public void ExpressionColoursWrapAndCandleLayersTakeTheFirstFreeColour()
    {
        var colors = new StudyColors();
        Assert.Equal(14, colors.Count);
        Assert.Equal(ThemeColor.PriceBar, colors[0]);
        Assert.Equal(ThemeColor.Volume, colors[15]);
        Assert.Equal(ThemeColor.Transparent, colors[-1]);
        colors[16] = ThemeColor.Black;
        Assert.Equal(ThemeColor.Black, colors[2]);

        var candles = new CandleStudyColors();
        Assert.Equal(ThemeColor.Yellow, candles.GetNextColor(new List<ThemeColor> { ThemeColor.Red }, ThemeColor.Blue));
        Assert.Equal(ThemeColor.Blue, candles.GetNextColor(new List<ThemeColor> { ThemeColor.Red, ThemeColor.Yellow, ThemeColor.Lime, ThemeColor.Green }, ThemeColor.Blue));
    }

    [Fact]
    public void TableTemplateKeepsFieldsPerPanelAndStudyWithThePageTypeNumbers()
    {
        var t = new ChartTableTemplate();
        t.AddField("MA", 1, 0, 0, "MA 10");
        t.AddField("Ref", 1, 0, 3, null);
        t.AddField("Scale", 2, 4, 6, null);

        var fields = t.GetFieldList(1, 0);
        Assert.Equal(new[] { "MA", "Ref" }, fields.ConvertAll(f => f.FieldName));
        Assert.Equal(ChartTableFieldTemplate.FieldType.StudyLine, fields[0].Type);
        Assert.Equal("MA 10", fields[0].LineLabel);
        Assert.Equal(ChartTableFieldTemplate.FieldType.RefBarTime, fields[1].Type);
        Assert.Equal(ChartTableFieldTemplate.FieldType.Scale, Assert.Single(t.GetFieldList(2, 4)).Type);
        Assert.Null(t.GetFieldList(1, 4));
        Assert.Null(t.GetFieldList(3, 0));
    }
}
