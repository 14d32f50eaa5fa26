using System.Collections.Generic;
using SelreVel.TrendLines.Models;
using SelreVel.TrendLines.ViewModels;
using Xunit;

// The conversions to and from TrendObjectData (TrendViewModel.ConvertToTrendData/ConvertToTrendObject)
// load TrendArcSegment, whose SweepDirection field is a PresentationCore type, and turn colours
// through the WPF theme palette: Mono cannot run them. These tests take the WPF-free rules the wire
// form rests on: the drawing type IDs and the chart's list of drawings.
public class TrendWireFormTests
{
    [Fact]
    public void DrawingIdsMapBothWays()
    {
        var models = new Dictionary<int, System.Type> {
            { 0, typeof(TrendLine) }, { 1, typeof(SpeedLines) }, { 2, typeof(Pitchfork) }, { 3, typeof(ChannelLines) },
            { 5, typeof(ProjectionLines) }, { 6, typeof(TrendArcs) }, { 7, typeof(TrendFan) }, { 8, typeof(TimeZoneLines) },
            { 11, typeof(TrendFiboFalsebreak) }, { 12, typeof(TrendFiboChannel) }, { 13, typeof(TrendFiboPitchfork) },
            { 14, typeof(TrendRuler) }, { 15, typeof(AutoTrendLines) } };
        foreach (var m in models)
        {
            Assert.Equal(m.Value, TrendModelType.GetType(m.Key));
            Assert.Equal(m.Key, TrendModelType.GetID(m.Value));
        }
        // FIBONACCI has an ID but no drawing; unknown IDs and types read back as nothing.
        Assert.Null(TrendModelType.GetType(TrendModelType.FIBONACCI));
        Assert.Null(TrendModelType.GetType(99));
        Assert.Equal(-1, TrendModelType.GetID(typeof(string)));
    }

    [Fact]
    public void OnlyAutoLinesSurviveAnExpressionChange()
    {
        var vm = new TrendViewModel();
        vm.AddItem(new TrendLine());
        vm.AddItem(new AutoTrendLines());
        vm.AddItem(new Pitchfork());
        vm.AddItem(new TrendFiboChannel());
        vm.RemoveItem(7);
        Assert.Equal(4, vm.Items.Count);

        vm.RemoveAllOnExpressionChanged();
        Assert.IsType<AutoTrendLines>(Assert.Single(vm.Items).TrendObject);
    }

    [Fact]
    public void SegmentTextReadsTheResourceString()
    {
        Assert.Equal("Segment", new TrendLineSegment().ToString());
        Assert.Equal("Segment A", new TrendLineSegment { Label = "A" }.ToString());
    }
}
