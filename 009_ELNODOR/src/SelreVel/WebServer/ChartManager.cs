/*
 * Turns the state of a chart into serializable update objects (chart, layer, panel, study group,
 * study, line, symbol, price and table data) for a listening chart client. The three-argument
 * constructor subscribes to layer 0's events, and SendDataUpdate picks which virtual send hook to
 * call. The send hooks have empty bodies here, so a subclass must override them to build and
 * deliver messages. The builders nest top-down: PrepareUpdate calls PrepareLayerUpdate, then
 * PreparePanelUpdate, PrepareStudyUpdate and ConvertToStudyData. A layer's change bar (chgBar) is
 * carried down that chain so that only bars from that index onward are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SelreVel.Charts;
using SelreVel.Charts.DataModels;
using SelreVel.Charts.Models;
using SelreVel.Charts.ViewModels;
using SelreVel.Core;
using SelreVel.Core.API;
using SelreVel.Core.API.Price;
using SelreVel.Quotes;
using SelreVel.Studies;
using SelreVel.Utilities;
using SelreVel.Logging;
using System.Windows.Threading;
using SelreVel.Windows.Media;

using VerticalAlignment = System.Windows.VerticalAlignment;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using Newtonsoft.Json;

namespace SelreVel.WebServer
{
    /// <summary>
    /// Sends notifications of chart updates to a Chart Client
    /// </summary>
    public class ChartManager
    {
        /// <summary>
        /// Takes the place of NaN points in line and table data, and is the default HorizontalVal
        /// of every full line update, so the serialized numbers never hold NaN.
        /// </summary>
        public const double GAP = 1.09e+24;
        /// <summary>
        /// The client that is listening for updates
        /// </summary>
        private ChartClient client;

        /// <summary>
        /// Set only by the three-argument constructor; the two-argument one leaves it null.
        /// </summary>
        private string id;

        /// <summary>
        /// The chart whose layers, panels and studies every Prepare method reads; set once in the
        /// constructor.
        /// </summary>
        private Chart chart;
        
        /// <summary>
        /// Pushes the complete chart model to the client
        /// </summary>
        public virtual void SendUpdate(UpdateFlag flag)
        {
        }

        /// <summary>
        /// Like the other virtual hooks below, this does nothing in this class; a subclass supplies
        /// the behaviour that layer events and SendDataUpdate trigger.
        /// </summary>
        public virtual void SendLayerUpdate(int layer, UpdateFlag flag) 
        {
        }

        public virtual void InstrumentChanged(int layer) 
        {
        }

        public virtual void SendTitleUpdate(EventArgs e, int layer) 
        {
        }

        public virtual void SendAlertMessageBox(EventArgs e, int layer)
        {
        }

        public virtual void OnRTDataResponse(int layer, string symbol, int barType, int barWidth)
        {
        }

        public virtual void OnTSSExtraSymbolRequest(int layerIndex, string extraSymbol, int barType, int barWidth, int barBacks, int barFwd, ChartLayerViewModel.StudyExtraSymbolResponseDelegate studyCallback)
        {
        }
        
        public virtual void PushData()
        {
        }

        public virtual void PushChartStudyData()
        {
        }

        public virtual void SendPanelUpdate(ChartPanelViewModel panel, int layerIndex, int panelIndex)
        {
        }

        public virtual void SendStudyUpdate(ChartPanelViewModel panel, int index)
        {
        }

        public virtual void SendPriceUpdate(ChartExpression expr, int layer, int panel) 
        {
        }

        /// <summary>
        /// Stores the client and chart but hooks no layer events, so a manager built this way only
        /// produces data when its methods are called directly.
        /// </summary>
        public ChartManager(ChartClient client, Chart chart)
        {
            this.client = client;
            this.chart = chart;
        }

        public ChartManager(ChartClient client, string id, Chart chart)
            : this(client,chart)
        {
            // The handlers are bound to layer 0 only; events raised by other layers do not reach
            // this manager unless they are wired elsewhere.
            this.id = id;
            var layer = this.chart.Layer(0);
            // Each handler is bound to a virtual method, so an override in a subclass receives the
            // event without being wired again.
            layer.InstrumentChangedHandler = InstrumentChanged;
            layer.TitleUpdateHandler = SendTitleUpdate;
            // Layer data updates go through SendDataUpdate, which picks the scope of the update
            // before calling a virtual send hook.
            layer.UpdateHandler = SendDataUpdate;
            layer.PanelUpdateHandler = SendPanelUpdate;
            layer.PriceUpdateHandler = SendPriceUpdate;
            layer.SendAlertMessageBoxHandler = SendAlertMessageBox;
            layer.OnRTDataResponse = OnRTDataResponse;
            layer.OnTSSExtraSymbolRequest = OnTSSExtraSymbolRequest;
        }

        /// <summary>
        /// Read-only access to the chart passed at construction, used by GetGroupIndex and the
        /// parent-study lookup below.
        /// </summary>
        public Chart Chart
        {
            get { return this.chart; }
        }

        /// <summary>
        /// Maps a layer's EventType to an update scope and forwards it to one of the virtual send
        /// hooks; it sends nothing by itself.
        /// </summary>
        protected void SendDataUpdate(int layerIndex) 
        {
            // Out-of-range indices, such as -1 or Layers.Count, are dropped silently instead of
            // throwing.
            if (layerIndex >= 0 && layerIndex < this.chart.Layers.Count) 
            {
                var layer = this.chart.Layer(layerIndex);
                if (layer != null) 
                {
                    // EventType 0 asks for a layer update without data, 1 for a chart-wide update
                    // flagged STUDY, and any other value, for example 2, for a plain LAYER update
                    // of that layer.
                    if (layer.EventType == 0) // Layer event
                    {
                        SendLayerUpdate(layerIndex, UpdateFlag.FULLWITHOUTDATA);
                    }
                    else if (layer.EventType == 1) // Full update
                    {
                        SendUpdate(UpdateFlag.STUDY);
                    }
                    else
                    {
                        SendLayerUpdate(layerIndex, UpdateFlag.LAYER);
                    }
                }
            }
        }

        /// <summary>
        /// Builds an update message for the whole chart.
        /// </summary>
        protected ChartData PrepareUpdate(UpdateFlag flag) 
        {
            // Holds one ChartLayerData per chart layer, in layer order, so a client can index
            // Layers by layer index.
            ChartData data = new ChartData();
            data.Type = (int)flag;
            // A merge happens only for FULL or STUDY updates on a chart whose IsMultipleLayerOrNaN
            // is true.
            bool isLayerMerge = (flag == UpdateFlag.FULL || flag == UpdateFlag.STUDY) && (this.chart.IsMultipleLayerOrNaN != false);
            for (int ii = 0; ii < this.chart.Layers.Count; ii++) 
            {
                var layer = this.chart.Layer(ii);

                // Resetting ChgBarNoNaN to 0 makes the layer builder send every bar from the
                // start; this changes the layer's own state, which carries over to later updates.
                if (isLayerMerge) layer.ChgBarNoNaN = 0;

                ChartLayerData layerData = PrepareLayerUpdate(layer, flag);
                data.Layers.Add(layerData);
            }
            data.PrimaryLayerIndex = this.chart.PrimaryLayerIndex;
            return data;
        }

        /// <summary>
        /// Wraps one layer's data with the layer's symbol as ID and the flag as Type, for updates
        /// that cover a single layer.
        /// </summary>
        protected ChartLayerUpdate PrepareLayerUpdate(int layerIndex, UpdateFlag flag)
        {
            ChartLayerUpdate data = new ChartLayerUpdate();
            var layer = this.chart.Layer(layerIndex);
            data.ID = layer.Symbol;
            data.Type = (int)flag;
            data.Layer = PrepareLayerUpdate(layer, flag);
            return data;
        }

        /// <summary>
        /// Chooses between the NaN-free and the plain bar arrays, cuts the time series at the
        /// change bar, and fills in panels, bar window and symbols for one layer.
        /// </summary>
        protected ChartLayerData PrepareLayerUpdate(ChartLayerViewModel layer, UpdateFlag flag)
        {
            bool isChartMultiLayer = true;
            IList<DateTime> timeArray = null;
            
            // With TSE off, the chart's multi-layer state picks the arrays; with TSE on, the
            // NaN-free arrays are always used, so times, ChgBar, CurBar and RefBar all come from
            // the same set.
            if (!layer.EnableTSE)
            {
                isChartMultiLayer = this.chart.IsMultipleLayerOrNaN;
                timeArray = isChartMultiLayer ? layer.TimeArrayNoNaN : layer.TimeArray;
            }
            else {
                isChartMultiLayer = true;
                timeArray = layer.TimeArrayNoNaN;
            }
            
            ChartLayerData data;
            // chgBar is the first bar index sent; for example, with 100 times and chgBar 95, only
            // the last 5 timestamps and the matching study values go out.
            int chgBar = isChartMultiLayer ? layer.ChgBarNoNaN : layer.ChgBar;
            int count = timeArray == null ? 0 : timeArray.Count;

            // A FULL update also sends the time-axis settings and forces chgBar to 0, so the whole
            // series goes out, not just the changed tail.
            if (flag == UpdateFlag.FULL)
            {
                ChartLayerFullUpdate data2 = new ChartLayerFullUpdate();
                TimeAxisDataModel timeAxis = layer.TimeAxis;
                data2.Alignment = timeAxis.Alignment;
                data2.AutoScale = timeAxis.AutoScale;
                data2.BarIndex = timeAxis.BarIndex;
                data2.BarPitch = (int)timeAxis.BarPitch;
                data2.RefTime = timeAxis.RefTime.ToTimestamp();
                chgBar = 0;
                data = data2;
            }
            else
            {
                data = new ChartLayerData();
            }

            // The capacity is only pre-sized when count exceeds chgBar, because a negative
            // capacity would throw; otherwise the list starts empty.
            List<double> times = count > chgBar ? new List<double>(count - chgBar) : new List<double>();
            List<ChartPanelData> panels = new List<ChartPanelData>(layer.Panels.Count);
            data.Panels = panels;
            data.Times = times;
            data.BarWidth = new BarWidth(layer.BarWidth);
            // With TSE the actual bar window is sent, otherwise the configured one, in step with
            // the choice of time array above.
            if (layer.EnableTSE)
            {
                data.BarWindow = new BarWindow(layer.ActualBarWindow);
            }
            else 
            {
                data.BarWindow = new BarWindow(layer.BarWindow);
            }
            data.DataRules = new DataRules(layer.DataRules);
            data.ChgBar = chgBar;            
            data.CurBar = isChartMultiLayer ? layer.CurBarNoNaN : layer.CurBar;
            data.RefBar = isChartMultiLayer ? layer.RefBarNoNaN : layer.RefBar;

            // Splitting with StringSplitOptions.None keeps empty entries, so "A,,B" becomes three
            // symbols, the middle one empty.
            string[] sym = new string[] { "," };
            string[] symbols = layer.Symbols.Split(sym, StringSplitOptions.None);
            data.Symbols = symbols;
            data.LabelIndex = layer.LabelIndex;

            // ID stays unset when the layer has no expressions; otherwise it takes the first
            // expression's symbol.
            if( layer.Expressions.Count > 0 )
            {
                data.ID = layer.Expressions[0].Symbol;                
            }

            // If chgBar is at or past count, no time is added and the list stays empty.
            for (int ii = chgBar; ii < count; ii++) 
            {
                DateTime timeRef = timeArray[ii];
                times.Add(timeRef.ToTimestamp());               
            }

            // The same chgBar is passed to each panel so that study data lines up with the times
            // sent above.
            for( int ii = 0; ii < layer.Panels.Count; ii++ ) 
            {
                ChartPanelViewModel panel = layer.Panels[ii];
                ChartPanelData panelData = PreparePanelUpdate(panel, flag, chgBar, layer.LayerIndex, ii);
                panels.Add(panelData);
            }

            return data;
        }

        /// <summary>
        /// Builds one panel's data: FULL adds height and price axis, STUDY adds a data-ready check,
        /// and every flag adds the study groups and position indices.
        /// </summary>
        protected ChartPanelData PreparePanelUpdate(ChartPanelViewModel panel, UpdateFlag flag, int chgBar, int layerIndex, int panelIndex) 
        {
            ChartPanelData data;
            if( flag == UpdateFlag.FULL ) 
            {
                ChartPanelFullUpdate data2 = 
                    new ChartPanelFullUpdate()
                    {
                        Height = panel.Height,
                        PriceAxis = panel.PriceAxis
                    };
                data = data2;
            }
            else
            {
                data = new ChartPanelData();
                // DataReady is computed only for STUDY updates; for other non-FULL flags it keeps
                // its default value.
                if (flag == UpdateFlag.STUDY) 
                {
                    data.DataReady = VerifyDataReady(panel.StudyGroups); 
                }
            }

            
            List<StudyGroupData> studyGroups = new List<StudyGroupData>();
            data.StudyGroups = studyGroups;
            foreach (StudyGroup group in panel.StudyGroups) 
            {
                studyGroups.Add(PrepareStudyUpdate(group, flag, chgBar, layerIndex));
            }

            // A panel with no study groups sends its master study group instead, so the client
            // always gets at least one group per panel.
            if (studyGroups.Count == 0) 
            {
                studyGroups.Add(PrepareStudyUpdate(panel.MasterStudyGroup, flag, chgBar, layerIndex));
            }
            // The group index comes from the chart using both the layer and panel indices, while
            // StackIndex comes from the panel itself.
            data.GroupIndex = Chart.GetGroupIndex(layerIndex,panelIndex);
            data.StackIndex = panel.StackIndex;
            data.PriceAxisPosition = panel.PriceAxisPosition;
            return data;
        }

        /// <summary>
        /// Returns true only when every study in every group has output to draw; an empty
        /// collection gives true.
        /// </summary>
        private bool VerifyDataReady(StudyGroupCollection studyGroups) 
        {
            bool dataReady = true;
            foreach (StudyGroup group in studyGroups)
            {
                foreach (Study study in group.Studies)
                {
                    // Expert advisors are checked by their text array, all other studies by their
                    // numeric data array.
                    if (study.IsExpertAdvisor)
                    {
                        if (study.Line == null || (study.Line as TextLine).TextArray == null)
                        {
                            dataReady = false;
                        }
                        
                    }
                    else {
                        if (study.Line == null || study.Line.DataArray == null) 
                        {
                            dataReady = false;
                        }
                    }
                    // Returns at the first study without data, without looking at the rest.
                    if (dataReady == false) 
                    {
                        return dataReady;
                    }

                }
            }
            return dataReady;
        }

        /// <summary>
        /// Converts each study in a group, aligns overlay scales with the first study, and copies
        /// line data from chgBar onward, rounded to a precision taken from the scales.
        /// </summary>
        protected StudyGroupData PrepareStudyUpdate(StudyGroup group, UpdateFlag flag, int chgBar, int layerIndex)
        {
            StudyGroupData data = new StudyGroupData();
            List<StudyData> studies = new List<StudyData>();
            data.Studies = studies;
            data.Scale = (int)group.Expression.Scale.Scale;
            data.Symbol = group.Expression.Symbol;
            data.LookupSymbol = group.Expression.LookupSymbol;

            StudyFullUpdate fullUpdate = null;
            // A scale of 0 on the expression falls back to the instrument's own scale, but only
            // when that is positive.
            if (data.Scale == 0 && group.Expression.Instrument != null && group.Expression.Instrument.InstData != null && group.Expression.Instrument.InstData.Scale > 0)
            {
                data.Scale = (int)group.Expression.Instrument.InstData.Scale;
            }

            foreach (Study study in group.Studies) {
                int decimalDigit = 6;
                // ConvertToStudyData always builds a StudyFullUpdate, which makes the casts to
                // StudyFullUpdate below succeed.
                StudyData studyData = ConvertToStudyData(study, StudyCommands.GetID(study.GetType()), flag, layerIndex);
                studies.Add(studyData);

                

                // The first study in the group is the reference; later studies whose Flags equal
                // exactly Overlay take their scale from it.
                if (fullUpdate == null)
                {
                    fullUpdate = studyData as StudyFullUpdate;
                }
                else if (((StudyFullUpdate)studyData).Flags == StudyFlags.Overlay)
                {
                    // If the first study's Flags equal Primitive, the overlay takes the group
                    // scale; otherwise it takes the first study's scale only when that is above 2,
                    // and keeps its own in all other cases.
                    if (fullUpdate.Flags == StudyFlags.Primitive)
                    {
                        ((StudyFullUpdate)studyData).Scale = data.Scale;
                        ((StudyFullUpdate)studyData).MaxDataScale = data.Scale;
                    }
                    else if (fullUpdate.Scale > 2)
                    {
                        ((StudyFullUpdate)studyData).Scale = fullUpdate.Scale;
                        ((StudyFullUpdate)studyData).MaxDataScale = fullUpdate.Scale;
                    }

                }

                // The precision is the larger of the study scale and the group scale; for example,
                // study 2 and group 4 give 4.
                if (studyData is StudyFullUpdate)
                {
                    decimalDigit = Math.Max(((StudyFullUpdate)studyData).Scale, data.Scale);
                }
                // The cap is applied before adding 3, so the result is at most 11; scale 4 becomes
                // 7 and scale 10 becomes 11.
                if (decimalDigit > 8)
                    decimalDigit = 8;
                decimalDigit += 3;
                ((StudyFullUpdate)studyData).MaxDataScale = decimalDigit;
                
                // studyData.Lines[ii] matches study.Lines[ii] because ConvertToStudyData adds one
                // entry per study line, in the same order.
                for (int ii = 0; ii < study.Lines.Count; ii++)
                {
                    StudyLine studyLine = study.Lines[ii];
                    StudyLineData lineData = studyData.Lines[ii];

                    DirectionLine direction = studyLine as DirectionLine;
                    TextLine textLine = studyLine as TextLine;
                    

                    // Direction lines are checked first, then text lines, then plain data arrays,
                    // so a line takes only the first branch that fits.
                    if (direction != null && direction.DirectionArray != null)
                    {
                        // The capacity is clamped at zero, so when chgBar is past the end of the
                        // array the line gets an empty direction list.
                        List<double> directions = new List<double>(Math.Max(0, direction.DirectionArray.Count - chgBar));
                        lineData.Data = directions;
                        for (int jj = chgBar; jj < direction.DirectionArray.Count; jj++)
                        {
                            // Direction values are sent as whole numbers stored in doubles.
                            directions.Add((int)direction.DirectionArray[jj].DirectionValue);
                        }                        
                    }
                    else if (textLine != null && textLine.TextArray != null) 
                    {
                        // When chgBar is past the end of the text array, TextData is left unset
                        // instead of being empty.
                        if (chgBar <= textLine.TextArray.Count) 
                        {
                            List<StudyTextData> text = new List<StudyTextData>(textLine.TextArray.Count - chgBar);
                            lineData.TextData = text;
                            for (int jj = chgBar; jj < textLine.TextArray.Count; jj++)
                            {
                                StudyText textItem = textLine.TextArray[jj];
                                StudyTextData textData = null;
                                // Null text items are added as null so that list positions still
                                // match bar indices.
                                if (textItem != null)
                                {
                                    textData = new StudyTextData();
                                    textData.Text = textItem.Text;
                                    textData.Color = textItem.Color.ToHexColor();
                                    textData.IsUp = textItem.VerticalAlignment == VerticalAlignment.Top;
                                    textData.Price = Math.Round(textItem.Price,decimalDigit);
                                    textData.Sentiment = (SelreVel.Charts.DataModels.SentimentFlag)textItem.Sentiment;
                                    // Top, Bottom and Center map to Up, Down and Center; any other
                                    // alignment leaves Signal at its default.
                                    switch (textItem.VerticalAlignment)
                                    {
                                        case VerticalAlignment.Top:
                                            textData.Signal = SignalFlag.Up;
                                            break;
                                        case VerticalAlignment.Bottom:
                                            textData.Signal = SignalFlag.Down;
                                            break;
                                        case VerticalAlignment.Center:
                                            textData.Signal = SignalFlag.Center;
                                            break;

                                    }
                                }
                                text.Add(textData);
                            }
                        }   
                    }
                    else if (studyLine.DataArray != null && chgBar <= studyLine.DataArray.Count)
                    {
                        List<double> points = new List<double>(studyLine.DataArray.Count - chgBar);
                        lineData.Data = points;
                        for (int jj = chgBar; jj < studyLine.DataArray.Count; jj++)
                        {
                            double value = studyLine.DataArray[jj];
                            // NaN becomes GAP; other values are rounded to decimalDigit places,
                            // for example 5 places for a study and group of scale 2.
                            if (double.IsNaN(value))
                            {
                                value = GAP;
                            }
                            else {
                                value = Math.Round(value,decimalDigit);
                            }
                            points.Add(value);
                        }
                    }   
                    
                }

                
            }
            return data;
        }

        /// <summary>
        /// Uses a FULL update and the chart's primary layer, which is where the parent-study lookup
        /// searches.
        /// </summary>
        public StudyData ConvertToStudyData(Study study, string id)
        {
            return ConvertToStudyData(study, id, UpdateFlag.FULL, Chart.PrimaryLayerIndex);
        }

        /// <summary>
        /// Builds the description of a study: ID, name, flags, inputs, scale, parent position and
        /// one entry per line with its style and field type.
        /// </summary>
        public StudyData ConvertToStudyData(Study study,string id,UpdateFlag flag, int layerIndex)
        {
            // The flag is overwritten with FULL, so every call returns a StudyFullUpdate with
            // StudyLineFullUpdate lines, whatever flag the caller passes.
            flag = UpdateFlag.FULL;
            StudyData data;
            if (flag == UpdateFlag.FULL)
            {
                StudyFullUpdate data2 = new StudyFullUpdate();
                data2.ID = id;
                data2.Name = study.Name;
                // Flags is a bit combination, so a study that is both primitive and overlay
                // carries both bits and equals neither value alone.
                data2.Flags = (study.IsPrimitive ? StudyFlags.Primitive : 0) |
                    (study.IsOverlay ? StudyFlags.Overlay : 0);
                data2.Inputs = study.Parameters;

                // Finds which panel's master study group holds the parent study in the given
                // layer, and at what position.
                if (study.ParentStudy != null)
                {
                    int idPanel = 0;
                    int idStudy = 0;

                    foreach (var panel in Chart.Layers[layerIndex].Panels)
                    {
                        idStudy = panel.MasterStudyGroup.Studies.IndexOf(study.ParentStudy);
                        if (idStudy != -1)
                        {
                            idPanel = Chart.Layers[layerIndex].Panels.IndexOf(panel);
                            break;
                        }
                    }

                    // If no panel holds the parent, idPanel stays 0 and idStudy keeps the last
                    // IndexOf result, -1, or 0 when the layer has no panels.
                    data2.Extra.Add("ParentPanelIndex", idPanel);

                    data2.Extra.Add("ParentStudyIndex", idStudy);
                    
                }
                // TypeFlags combines the expert-advisor and sub-study bits the same way as Flags.
                data2.TypeFlags = (StudyTypeFlags)((study.IsExpertAdvisor ? StudyTypeFlags.ExpertAdvisor :  0) |
                    (study.IsSubStudy ? StudyTypeFlags.SubStudy :  0 ));

                if (study.Parameters != null)
                {
                    data2.ParamValLabel = study.Parameters.ParamValLabel;
                }

                // Scale is 2 unless the study has its own scale; MaxDataScale is set only in that
                // case, and PrepareStudyUpdate later overwrites it.
                data2.Scale = 2;
                if (study.Scale != null)
                {
                    data2.Scale = (int)study.Scale.Scale;
                    data2.MaxDataScale = data2.Scale;
                }


                data = data2;
            }
            else
            {
                data = new StudyData();
            }

            List<StudyLineData> lines = new List<StudyLineData>();
            data.Lines = lines;

            StudyLine activeLine = study.Line;
            int lineIndex = 0;
            // lineIndex counts lines in order, so LineIndex below is the position of the study's
            // active line in Lines.
            foreach (StudyLine line in study.Lines)
            {
                StudyLineData lineData = null;
                

                if (flag == UpdateFlag.FULL)
                {
                    
                    StudyLineFullUpdate fullLineData = new StudyLineFullUpdate();

                    fullLineData.ID = line.Label;

                    fullLineData.PlotType = line.PlotType;

                    fullLineData.LineType = line.LineType;

                    fullLineData.StackIndex = line.StackIndex;

                    // Every line starts with GAP as its horizontal value, and only horizontal
                    // lines replace it with their own level.
                    fullLineData.HorizontalVal = GAP;

                    // The line's runtime type picks the field type; any type not listed here is
                    // sent as SIMPLE.
                    if (line is HorizontalLine)
                    {
                        fullLineData.FieldType = BaseFieldUpdate.FieldType.SIMPLE;
                        fullLineData.HorizontalVal = ((HorizontalLine)line).Value;
                    }
                    else if (line is DirectionLine)
                    {
                        fullLineData.FieldType = BaseFieldUpdate.FieldType.STUDY_DIRECTION;
                    }
                    else if (line is TextLine)
                    {
                        fullLineData.FieldType = BaseFieldUpdate.FieldType.STUDY_TEXT;

                        // Only text lines of expert advisors are marked as expert text data.
                        if (study.IsExpertAdvisor)
                        {
                            fullLineData.TextDataType = TextDataTypeFlag.ExpTextData;
                        }
                    }
                    else if (line is TicLine)
                    {
                        fullLineData.FieldType = BaseFieldUpdate.FieldType.VIEW_TIC;
                    }
                    else
                    {
                        fullLineData.FieldType = BaseFieldUpdate.FieldType.SIMPLE;
                    }

                    // If the active line is not among Lines, LineIndex keeps its default value.
                    if (line == activeLine)
                    {
                        ((StudyFullUpdate)data).LineIndex = lineIndex;

                    }

                    lineData = fullLineData;
                }
                else
                {
                    lineData = new StudyLineData();
                }

                lineData.Label = line.Label;
                lineData.Color = line.Color.ToHexColor();
                lineData.DownColor = null;
                lineData.Width = line.Width;
                
                lineData.IsDrawLineComparePrice = line.IsDrawLineComparePrice;
                lineData.Opacity = line.Opacity;

                // DownColor stays null unless down colours are on, so the client can tell when
                // they are not used.
                if (line.UseDownColor)
                {
                    lineData.DownColor = line.DownColor.ToHexColor();
                    // A light colour whose integer value is -1 is sent as null, not as a hex
                    // string.
                    lineData.LightColor = ((int)line.LightColor == -1) ? (string)null : line.LightColor.ToHexColor();
                    lineData.DownLightColor = ((int)line.DownLightColor == -1) ? (string)null : line.DownLightColor.ToHexColor();
                }

                // Alternate colours are sent as their integer enum values, and only when at least
                // one exists.
                if (line.AltColors != null && line.AltColors.Count > 0)
                {
                    lineData.DisplayColor = new List<int>();

                    foreach (StudyLineModel.AltColorType item in line.AltColors)
                    {
                        lineData.DisplayColor.Add((int)item);
                    }
                }
                
                lines.Add(lineData);
                lineIndex++;

            }

            // For expert advisors with sub-studies, overlays are counted and every other sub-study
            // counts as an indicator; for example, 5 sub-studies with 2 overlays give 2 and 3.
            if (study.IsExpertAdvisor && study.ListSubStudy != null)
            {
                data.CountSubOverlay = (from item in study.ListSubStudy where item.IsOverlay select item).Count();
                data.CountSubIndicator = study.ListSubStudy.Count - data.CountSubOverlay;
            }
            return data;
        }
       
        /// <summary>
        /// Describes a chart expression's symbol for the client, including its load state and the
        /// reason it was not found.
        /// </summary>
        protected SymbolData PrepareSymbolUpdate(ChartExpression expr) 
        {
            SymbolData data =
                new SymbolData()
                {
                    Symbol = expr.Symbol,
                    Desc = expr.Description
                };

            // Expressions that do not use their own colour get the theme's default symbol colour.
            ThemeColor themeColor = expr.UseColor ? expr.Color : ThemeColor.SymbolDefaultColor;
            
            data.Color = themeColor.ToHexColor();
            data.Scale = (int)expr.Scale.Scale;
            data.State = (int)expr.State;
            data.ErrorMessage = expr.NotFoundReason;
            return data;
        }
        
        /// <summary>
        /// Sends the expression's current price with the same colour rule as the symbol update.
        /// </summary>
        protected PriceData PreparePriceUpdate(ChartExpression expr)
        {
            PriceData data =
                new PriceData()
                {
                    Symbol = expr.Symbol,
                    Price = expr.Price.DoubleValue
                };

            ThemeColor themeColor = expr.UseColor ? expr.Color : ThemeColor.SymbolDefaultColor;

            data.Color = themeColor.ToHexColor();

            return data;
        }

        /// <summary>
        /// Builds the table data: bar indices and timestamps from layer 0, plus values for each
        /// study field in the chart template, grouped by symbol.
        /// </summary>
        protected ChartTableData PrepareChartTableUpdate(UpdateFlag flag)
        {
            ChartTableData data = new ChartTableData();
            var layer = chart.Layer(0);
            IList<DateTime> chartTimes = null;
            data.Type = (int)flag;
            data.BarWidth = layer.BarWidth;

            // TSE switches every bar index and the time array to their NaN-free versions, so they
            // stay consistent with each other.
            if (layer.EnableTSE)
            {
                data.RefBar = layer.RefBarNoNaN;
                data.CurBar = layer.CurBarNoNaN;
                data.ChgBar = layer.ChgBarNoNaN;
                chartTimes = layer.TimeArrayNoNaN;
            }
            else {
                data.RefBar = layer.RefBar;
                data.CurBar = layer.CurBar;
                data.ChgBar = layer.ChgBar;
                chartTimes = layer.TimeArray;
            }

            // count is the change bar; table line values are taken from this index onward.
            int count = data.ChgBar;
            
            // TimeSeries gets every timestamp from index 0, not just the changed tail, and only
            // when ChgBar is below the number of times.
            if (chartTimes != null && count < chartTimes.Count)
            {
                List<double> times = new List<double>(chartTimes.Count - count);
                if (data.TimeSeries != null) 
                {
                    data.TimeSeries.Clear();
                    data.TimeSeries = null;
                }
                data.TimeSeries = new List<double>();

                for (int ii = 0; ii < chartTimes.Count; ii++)
                {
                    DateTime timeRef = chartTimes[ii];

                    data.TimeSeries.Add(timeRef.ToTimestamp());

                    if (ii >= count)
                    {
                        times.Add(timeRef.ToTimestamp());
                    }
                }
            }

            // Walks every layer, panel, group and study, so a study with several template fields
            // gives several entries under its group's symbol.
            for( int ii = 0; ii < this.chart.Layers.Count; ii++ )
            {                
                foreach (ChartPanelViewModel panel in this.chart.Layer(ii).Panels)
                {
                    int idPanel = this.chart.Layer(ii).Panels.IndexOf(panel);
                    foreach (StudyGroup group in panel.StudyGroups)
                    {
                        int scale = (int)group.Expression.Scale.Scale;
                        foreach (Study study in group.Studies)
                        {
                            int idStudy = group.Studies.IndexOf(study);
                            // Templates are looked up by panel index and study position within the
                            // group; the layer index is not part of the key.
                            List<ChartTableFieldTemplate> templates = chart.Template.GetFieldList(idPanel, idStudy);
                            if (templates != null)
                            {

                                // Unlike PrepareStudyUpdate, 3 is added before the cap of 8; for
                                // example, scales 2 and 4 give 7, and scale 6 gives 9, capped to
                                // 8.
                                int decimalPlace = 2;
                                if (study.Scale != null)
                                {
                                    decimalPlace = (int)study.Scale.Scale;
                                }
                                decimalPlace = Math.Max(decimalPlace,scale);
                                decimalPlace += 3;
                                if (decimalPlace > 8)
                                    decimalPlace = 8;

                                foreach (ChartTableFieldTemplate template in templates)
                                {
                                    System.Object value = null;

                                    if (template.Type.Equals(ChartTableFieldTemplate.FieldType.StudyLine))
                                    {
                                        foreach (StudyLine line in study.Lines)
                                        {
                                            // Every line whose label matches is processed, so with
                                            // duplicate labels the last match that is not skipped
                                            // sets the value.
                                            if (line.Label == template.LineLabel)
                                            {                                                
                                                List<System.Object> values = null;
                                                TextLine textLine = line as TextLine;
                                                if (textLine != null && textLine.TextArray != null)
                                                {
                                                    // continue moves to the next line of the study,
                                                    // leaving value as it was.
                                                    if (count > textLine.TextArray.Count) 
                                                    {
                                                        continue;
                                                    }
                                                    values = new List<Object>(textLine.TextArray.Count - count);


                                                    for (int jj = count; jj < textLine.TextArray.Count; jj++)
                                                    {
                                                        StudyText textItem = textLine.TextArray[jj];
                                                        StudyTextData textData = null;
                                                        if (textItem != null)
                                                        {
                                                            textData = new StudyTextData();
                                                            textData.Text = textItem.Text;
                                                            textData.Color = textItem.Color.ToHexColor();
                                                            textData.IsUp = textItem.VerticalAlignment == VerticalAlignment.Top;                                
                                                            textData.Price = Math.Round(textItem.Price,decimalPlace);
                                                            textData.Sentiment = (SelreVel.Charts.DataModels.SentimentFlag)textItem.Sentiment;
                                                            switch (textItem.VerticalAlignment)
                                                            {
                                                                case VerticalAlignment.Top:
                                                                    textData.Signal = SignalFlag.Up;
                                                                    break;
                                                                case VerticalAlignment.Bottom:
                                                                    textData.Signal = SignalFlag.Down;
                                                                    break;
                                                                case VerticalAlignment.Center:
                                                                    textData.Signal = SignalFlag.Center;
                                                                    break;

                                                            }
                                                        }
                                                        values.Add(textData);

                                                    }
                                                }
                                                else if (line.DataArray != null) 
                                                {
                                                    // Data lines with no values past the change bar are
                                                    // skipped; text lines are skipped only when the
                                                    // change bar is past the end.
                                                    if (count >= line.DataArray.Count) 
                                                    {
                                                        continue;
                                                    }
                                                    values = new List<Object>(line.DataArray.Count - count);

                                                    for (int jj = count; jj < line.DataArray.Count; jj++)
                                                    {
                                                        double item = line.DataArray[jj];

                                                        // As in the study update, NaN becomes GAP and other
                                                        // values are rounded, here to decimalPlace.
                                                        if (double.IsNaN(item))
                                                        {
                                                            item = GAP;
                                                        }
                                                        else {
                                                            item = Math.Round(item,decimalPlace);

                                                        }
                                                        values.Add(item);
                                                    }
                                                }
                                                value = values;
                                            }
                                        }
                                    }
                                    else if (!flag.Equals(UpdateFlag.FULLWITHOUTDATA))
                                    {
                                        if (template.Type.Equals(ChartTableFieldTemplate.FieldType.TriggerPrice))
                                        {
                                            value = study.TriggerPrice;
                                        }
                                        else if (template.Type.Equals(ChartTableFieldTemplate.FieldType.TriggerTrend))
                                        {
                                            value = study.TriggerTrend;
                                        }
                                        else if (template.Type.Equals(ChartTableFieldTemplate.FieldType.RefBarTime))
                                        {
                                            DateTime refTime = chart.Layer(ii).BarWindow.RefBarTime;
                                            // MinValue and MaxValue mean the time is not set, so
                                            // value stays null and the field is not added.
                                            if (refTime != DateTime.MaxValue && refTime != DateTime.MinValue)
                                                value = refTime.ToTimestamp();
                                        }
                                        else if (template.Type.Equals(ChartTableFieldTemplate.FieldType.TradingDate))
                                        {
                                            DateTime tradingDate = chart.Layer(ii).IntradayTradingDate;
                                            if (tradingDate != DateTime.MaxValue && tradingDate != DateTime.MinValue)
                                                value = tradingDate.ToTimestamp();
                                        }
                                        else if (template.Type.Equals(ChartTableFieldTemplate.FieldType.NextOpenTime))
                                        {
                                            DateTime nextOpeningTime = chart.Layer(ii).IntradayNextOpeningTime;
                                            if (nextOpeningTime != DateTime.MaxValue && nextOpeningTime != DateTime.MinValue)
                                                value = nextOpeningTime.ToTimestamp();
                                        }
                                        else if (template.Type.Equals(ChartTableFieldTemplate.FieldType.Scale))
                                        {
                                            // Scale falls back to 2 when the group has no
                                            // expression scale.
                                            if (group.Expression != null && group.Expression.Scale != null)
                                                value = (int)group.Expression.Scale.Scale;
                                            else
                                                value = 2;
                                        }
                                    }

                                    // A null value adds nothing, so fields without data are
                                    // missing from the symbol's dictionary instead of being sent
                                    // as null.
                                    if (value != null)
                                    {
                                        Dictionary<string, Object> symbolData = null;
                                        // Each expression symbol gets one dictionary, shared by
                                        // all groups and studies with that symbol.
                                        if (!data.SymbolList.TryGetValue(group.Expression.Symbol, out symbolData))
                                        {
                                            symbolData = new Dictionary<string, object>();
                                            data.SymbolList.Add(group.Expression.Symbol, symbolData);
                                        }
                                        // Dictionary.Add throws if the same field name is added
                                        // twice for one symbol, for example when two studies on
                                        // that symbol produce the same field name.
                                        symbolData.Add(template.FieldName, value);

                                    }
                                }
                            }
                        }
                    }
                }
            }
            return data;
        }

        public MTABBarData PrepareBarDayFromMTAB()
        {
            var layer = chart.Layer(0);
            return null;
        }
    }
}
