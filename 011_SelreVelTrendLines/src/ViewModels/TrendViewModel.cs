/*
 * Keeps an ordered list of trend object wrappers and converts between models and the flat
 * TrendObjectData form. Incoming data goes through ConvertToTrendObject, which builds the model
 * from its type ID and fills its segments. Outgoing data goes through ConvertToTrendData, which
 * writes one TrendLineData per segment. The indexes used by RemoveItem and UpdateItem are
 * positions in Items.
 */
using System;
using System.Collections.Generic;
using SelreVel.TrendLines.DataModels;
using SelreVel.TrendLines.Models;
using SelreVel.Windows.Media;
using SelreVel.Utilities;
using System.Windows;

namespace SelreVel.TrendLines.ViewModels
{
    public class TrendViewModel
    {
        List<TrendObjectViewModel> trendObjects = new List<TrendObjectViewModel>();

        public IList<TrendObjectViewModel> Items
        {
            get { return trendObjects; }
        }

        /// <summary>
        /// Models that are not TrendObjects are dropped without notice.
        /// </summary>
        public void AddItem(TrendModel model)
        {
            if (model is TrendObject)
            {
                TrendObject to = (TrendObject)model;
                trendObjects.Add(new TrendObjectViewModel(to));
            }
        }

        /// <summary>
        /// Null data, or data with an unknown or unsuitable type, yields null and adds nothing.
        /// </summary>
        public void AddItem(TrendObjectData data)
        {
            TrendObject to = ConvertToTrendObject(data);
            if(to != null)
                AddItem(to);
        }

        /// <summary>
        /// Builds a new snapshot on each call, in Items order; ID is left null.
        /// </summary>
        public TrendData GetTrendData()
        {
            TrendData data = new TrendData();
            foreach (var to in trendObjects)
            {
                data.Objects.Add(ConvertToTrendData(to.TrendObject));
            }
            return data;
        }

        public void RemoveItem(int index)
        {
            // Out-of-range indexes, including negatives, are ignored rather than thrown.
            if (index >= 0 && index < trendObjects.Count)
                trendObjects.RemoveAt(index);
        }

        public void RemoveAll()
        {
            trendObjects.Clear();
        }

        public void RemoveAllOnExpressionChanged()
        {
            // Walks backwards so RemoveAt never shifts an entry not yet checked; only
            // AutoTrendLines instances and their subclasses survive.
            for (int i = trendObjects.Count - 1; i >= 0; i--)
            {
                if (trendObjects[i].TrendObject as AutoTrendLines == null)
                {
                    this.trendObjects.RemoveAt(i);
                }
            }
        }

        public void UpdateItem(int index, TrendObjectData data)
        {
            // The wrapper stays in place and only its model is swapped, so position and wrapper
            // identity are kept; a bad index or unconvertible data leaves it unchanged.
            if (index >= 0 && index < trendObjects.Count)
            {
                TrendObject newModel = ConvertToTrendObject(data);
                if (newModel != null)
                {
                    trendObjects[index].TrendObject = newModel;
                }
            }
        }

        public static TrendObjectData ConvertToTrendData(TrendObject model)
        {
            TrendObjectData data = new TrendObjectData();
            data.Type = TrendModelType.GetID(model.GetType());
            data.Name = model.Name;
            // Empty or null model properties become null here; a non-empty dictionary is handed
            // over by reference, not copied.
            data.Properties = null;
            if (model.Properties != null && model.Properties.Count > 0)
            {
                data.Properties = model.Properties;
            }
            foreach (var tls in model.Segments)
            {
                TrendLineData tld = new TrendLineData();
                tld.Type = TrendLineType.GetID(tls.GetType());
                tld.Color = tls.Color.ToHexColor();
                // The cast truncates; for example, a thickness of 1.9 is stored as 1.
                tld.Width = (int)tls.LineThickness;
                // Extension flags become 1 or 0 per end, with index 0 for the start point and
                // index 1 for the end point.
                tld.Ext[0] = tls.IsExtendedStartPoint ? 1 : 0;
                tld.Ext[1] = tls.IsExtendedEndPoint ? 1 : 0;
                tld.Price[0] = tls.StartPoint.Price;
                tld.Price[1] = tls.EndPoint.Price;
                tld.Time[0] = tls.StartPoint.Time.ToTimestamp();
                tld.Time[1] = tls.EndPoint.Time.ToTimestamp();
                tld.Label = tls.Label;
                tld.Opacity = tls.OpacityLevel;
                tld.Visible = tls.IsVisible;
                tld.Baseline = tls.IsBaseline;
                tld.Properties = tls.Properties;

                // Only the three Value-bearing segment classes set Value; other segments leave it
                // at 0.
                if (tls is RangeLineSegment)
                {
                    tld.Value = (tls as RangeLineSegment).Value;
                }
                else if (tls is RangeArcSegment)
                {
                    tld.Value = (tls as RangeArcSegment).Value;
                }
                else if (tls is ForkRangeLineSegment)
                {
                    tld.Value = (tls as ForkRangeLineSegment).Value;
                }
                
                data.Lines.Add(tld);
            }
            return data;
        }

        public static TrendObject ConvertToTrendObject(TrendObjectData data)
        {
            if (data == null)
                return null;

            TrendObject instance = null;
            // Unknown IDs and types outside TrendObject return null; a matched type is created
            // through its parameterless constructor, which also adds its default segments.
            var type = TrendModelType.GetType(data.Type);
            if (type != null && type.IsSubclassOf(typeof(TrendObject)))
            {
                instance = (TrendObject)Activator.CreateInstance(type);
                instance.Name = data.Name;
                if (data.Properties != null)
                {
                    // The as cast gives null for any IDictionary that is not a Dictionary<string,
                    // object>, which replaces the model's empty bag with null.
                    instance.Properties = data.Properties as Dictionary<string, object>;
                }

                for (int i = 0; i < data.Lines.Count; i++)
                {
                    TrendLineData tld = data.Lines[i];
                    var lineType = TrendLineType.GetType(tld.Type);
                    if (lineType != null)
                    {
                        if (lineType == typeof(TrendLineSegment) || lineType.IsSubclassOf(typeof(TrendLineSegment)))
                        {
                            TrendLineSegment tls;

                            // Segments made by the constructor are reused by position and keep
                            // their own class even when tld.Type names another; only extra lines
                            // create new segments of lineType.
                            if (i < instance.Segments.Count)
                            {
                                tls = instance.Segments[i];
                            }
                            else
                            {
                                tls = (TrendLineSegment)Activator.CreateInstance(lineType);
                                instance.Segments.Add(tls);
                            }

                            tls.Color = tld.Color.ToThemeColor();
                            tls.LineThickness = tld.Width;
                            // Existing TrendPoint objects are updated in place rather than
                            // replaced.
                            tls.StartPoint.Price = tld.Price[0];
                            tls.StartPoint.Time = tld.Time[0].ToDateTime();
                            tls.EndPoint.Price = tld.Price[1];
                            tls.EndPoint.Time = tld.Time[1].ToDateTime();
                            // Only a stored 1 counts as extended; any other number clears the
                            // flag.
                            tls.IsExtendedEndPoint = tld.Ext[1] == 1;
                            tls.IsExtendedStartPoint = tld.Ext[0] == 1;
                            tls.Label = tld.Label;
                            tls.IsVisible = tld.Visible;
                            tls.IsBaseline = tld.Baseline;
                            tls.OpacityLevel = tld.Opacity;
                            // The segment takes the data's dictionary itself, which may be null.
                            tls.Properties = tld.Properties;

                            if (tls is RangeLineSegment)
                            {
                                (tls as RangeLineSegment).Value = tld.Value;
                            }
                            else if (tls is RangeArcSegment)
                            {
                                (tls as RangeArcSegment).Value = tld.Value;
                            }
                            else if (tls is ForkRangeLineSegment)
                            {
                                (tls as ForkRangeLineSegment).Value = tld.Value;
                            }
                        }
                    }
                }
            }
            return instance;
        }
    }
}
