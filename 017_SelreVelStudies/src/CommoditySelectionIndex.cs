/*
 * Computes a commodity selection index, bar by bar, as the product of three things: a directional
 * movement rating, an average true range over the same period, and a constant K. K is derived from
 * value, margin and commission. Two parameter classes hold the same K inputs, one built on
 * AdxrParameters and one on DirectionalMovementParameters. Calculate only works with the second
 * kind. When it finds the first kind, it copies the needed fields into a new object of the second
 * kind and replaces Parameters with it, so every later call takes the direct branch. Changing
 * Value, Margin or Commission recomputes K, so KValue always matches the current inputs.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows.Controls;
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [DataContract]
    public class CommoditySelectionIndex : Study
    {
        public CommoditySelectionIndex()
        {
            Parameters = new CommoditySelectionIndexDIParameters();
            DefaultScale = AspenScale.AspenScaleDecimal4;
            Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Csi, 1, ThemeColor.COLOR_PLOT13, PlotType.Line));
        }

        public override void Calculate(StudyCache cache)
        {
            CommoditySelectionIndexDIParameters p;
            // The converted object takes DXPeriod and DXAverageType as its Period and AverageType.
            // It is assigned back to Parameters, so this conversion happens at most once per
            // study.
            if (Parameters is CommoditySelectionIndexParameters)
            {
                var p2 = (CommoditySelectionIndexParameters)Parameters;
                p = new CommoditySelectionIndexDIParameters();
                p.AverageType = p2.DXAverageType;
                p.Commission = p2.Commission;
                p.GapFill = p2.GapFill;
                p.Margin = p2.Margin;
                p.Period = p2.DXPeriod;
                p.Value = p2.Value;
                Parameters = p;
            }
            else
            {
                p = (CommoditySelectionIndexDIParameters)Parameters;
            }

            IList<double> dx = AverageDirectionalMovementRating.Calculate(cache.HighSeries, cache.LowSeries, cache.CloseSeries, p);
            IList<double> avgTrueRange = AverageTrueRange.Calculate(cache.TrueRangeSeries, Convert.ToInt32(p.Period));
            // If either input is missing, the line is cleared rather than partly computed.
            if (dx == null || avgTrueRange == null)
            {
                Line.DataArray = null;
                return;
            }
            // Iterating over the shorter of the two lengths keeps both index lookups in range.
            int count = Math.Min(dx.Count, avgTrueRange.Count);
            List<double> r = new List<double>(count);
            double kValue = p.KValue;
            for (int i = 0; i < count; i++)
            {
                double v1 = dx[i], v2 = avgTrueRange[i];
                // If either input is NaN at a bar, the output at that bar is NaN.
                if (!double.IsNaN(v1) && !double.IsNaN(v2))
                {
                    r.Add(v1 * v2 * kValue);
                }
                else
                {
                    r.Add(double.NaN);
                }
            }
            Line.DataArray = r;
        }
    }

    [DataContract]
    public class CommoditySelectionIndexParameters : AdxrParameters
    {
        private int atrPeriod = 14;
        private double value = 100;
        private double margin = 2500;
        private double commission = 25;
        private double kValue;

        /// <summary>
        /// K is computed here so that KValue is valid before any setter runs.
        /// </summary>
        public CommoditySelectionIndexParameters()
            : base(MovingAverageType.Modified, 14, 14, 14)
        {
            CalcKValue();
        }

        [DataMember]
        public int AtrPeriod
        {
            get { return atrPeriod; }
            set
            {
                atrPeriod = value;
            }
        }

        [DataMember]
        public double Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    CalcKValue();
                }
            }
        }

        [DataMember]
        public double Margin
        {
            get { return margin; }
            set
            {
                // Negative margins are ignored and the previous margin is kept; this keeps the
                // square root in the K formula real.
                if (margin != value && value >= 0)
                {
                    margin = value;
                    CalcKValue();
                }
            }
        }

        [DataMember]
        public double Commission
        {
            get { return commission; }
            set
            {
                if (commission != value)
                {
                    commission = value;
                    CalcKValue();
                }
            }
        }

        public override int Delay
        {
            // Reports whichever is larger: the inherited delay or the ATR period.
            get { return Math.Max(base.Delay, atrPeriod); }
        }

        public double KValue
        {
            get { return kValue; }
        }

        private void CalcKValue()
        {
            // Example with the defaults: 100 / sqrt(2500) = 2; 2 / (150 + 25) = 0.0114286; times
            // 100 gives K of about 1.143.
            kValue = value / Math.Sqrt(margin) * 1 / (150 + commission) * 100;
        }
    }

    [DataContract]
    public class CommoditySelectionIndexDIParameters : DirectionalMovementParameters
    {
        private int atrPeriod = 14;
        private double value = 100;
        private double margin = 2500;
        private double commission = 25;
        private double kValue;

        public CommoditySelectionIndexDIParameters()
            : base(MovingAverageType.Modified, 14)
        {
            // Sets K from the default inputs so that KValue is valid right after construction.
            CalcKValue();
        }

        [DataMember]
        public double Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    CalcKValue();
                }
            }
        }

        [DataMember]
        public double Margin
        {
            get { return margin; }
            set
            {
                // Negative margins are rejected here as well, keeping the previous value.
                if (margin != value && value >= 0)
                {
                    margin = value;
                    CalcKValue();
                }
            }
        }

        [DataMember]
        public double Commission
        {
            get { return commission; }
            set
            {
                if (commission != value)
                {
                    commission = value;
                    CalcKValue();
                }
            }
        }

        public override int Delay
        {
            // Same rule as in the other parameter class: the larger of the inherited delay and the
            // ATR period.
            get { return Math.Max(base.Delay, atrPeriod); }
        }

        public double KValue
        {
            get { return kValue; }
        }

        private void CalcKValue()
        {
            // Uses the same K formula as CommoditySelectionIndexParameters, so a converted
            // parameter object keeps the same K.
            kValue = value / Math.Sqrt(margin) * 1 / (150 + commission) * 100;
        }
    }
}
