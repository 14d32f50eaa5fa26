/*
 * Overlays a volume-weighted moving average on the price panel. Calculate fetches volume and the
 * chosen price series with the configured shift. It then averages price times volume, and volume
 * alone, using the same type, period, delay and gap-fill settings, and divides the first average
 * by the second bar by bar. The two private helpers do the multiplication and the division, and
 * each returns null when either input is null.
 */
using SelreVel.Core;
using SelreVel.Core.API;
using SelreVel.Studies.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    /// <summary>
    /// 거래량 가중 이동평균.
    /// Parameterver : 기간, 이동평균선 타입, 이평을 적용할 시리즈.
    /// </summary>
    [DataContract]
    [Overlay(true)]
    public class VolumeWeightedMovingAverage : Study
    {
        public VolumeWeightedMovingAverage()
            : base()
        {
            this.Parameters = new VolumeWeightedMovingAverageParameters();
            this.Lines.Add(new StudyLine(Resources.Avg, 1F, SelreVel.Windows.Media.ThemeColor.Primary_Accent, PlotType.Line));
        }

        /// <summary>
        /// 거래량 가중 이동평균선 라인 반환
        /// </summary>
        [Browsable(false)]
        public StudyLine VWMALine
        {
            get { return this.Lines[0]; }
        }

        /// <summary>
        /// 거래량 가중 이동평균 데이터 계산
        /// </summary>
        public override void Calculate(StudyCache cache)
        {
            VolumeWeightedMovingAverageParameters param = (VolumeWeightedMovingAverageParameters)Parameters;
            // Shift is copied onto the study before the series are fetched, so both series use the
            // offset from the parameters.
            this.Shift = param.Shift;
            IList<double> volumeSeries = this.GetDataSeries(cache, DataSeries.Volume, Shift);
            IList<double> priceSeries = this.GetDataSeries(cache, param.Price, Shift);

            IList<double> mavWeighted = MovingAverage.CalculateMovingAverage(
                CalaulateWeightedVolumeAndPrice(volumeSeries, priceSeries), param.AverageType, param.Period, param.Delay, param.GapFill);
            // Both averages use identical settings, so their ratio is a weighted mean. With plain
            // two-bar means, prices 10, 20 and volumes 1, 3 give averages 35 and 2, so 17.5, the
            // same as (10*1 + 20*3) / 4.
            IList<double> mavVolume = MovingAverage.CalculateMovingAverage(volumeSeries, param.AverageType, param.Period, param.Delay, param.GapFill);

            this.VWMALine.DataArray = CalculateVWMALine(mavWeighted, mavVolume);
        }

        /// <summary>
        /// 거래량 가중 데이터를 계산한다.
        /// </summary>
        /// <param name="volumeSeries">거래량 데이터</param>
        /// <param name="priceSeries">가격 데이터</param>
        /// <returns> 거래량 가중 데이터 리스트</returns>
        private IList<double> CalaulateWeightedVolumeAndPrice(IList<double> volumeSeries, IList<double> priceSeries)
        {
            if (volumeSeries == null || priceSeries == null)
            {
                return null;
            }

            // Working to the shorter length keeps indexing within both series.
            int nSize = (volumeSeries.Count < priceSeries.Count) ? volumeSeries.Count : priceSeries.Count;
            IList<double> weightedValueSeries = new List<double>(nSize);

            for (int i = 0; i < nSize; i++)
            {
                double output;
                double volumeValue = volumeSeries[i];
                double priceValue = priceSeries[i];

                // A missing price or volume makes that bar's product NaN instead of zero, so the
                // average sees the gap.
                if (!double.IsNaN(volumeValue) && !double.IsNaN(priceValue))
                {
                    output = volumeValue * priceValue;
                }
                else
                {
                    output = double.NaN;
                }
                weightedValueSeries.Add(output);
            }

            return weightedValueSeries;

        }

        /// <summary>
        /// VWMALine 계산
        /// </summary>
        private IList<double> CalculateVWMALine(IList<double> mavWeighted, IList<double> mavVolume)
        {
            if (mavWeighted == null || mavVolume == null)
            {
                return null;
            }

            int nSize = mavWeighted.Count;
            IList<double> vwmaLine = new List<double>(nSize);

            for (int index = 0; index < nSize; index++)
            {
                double output;
                double weightedValue = mavWeighted[index];
                double volumeValue = mavVolume[index];
                // Zero averaged volume would mean dividing by zero, so that bar is NaN, as are
                // bars where either average is NaN.
                if (!double.IsNaN(weightedValue) && !double.IsNaN(volumeValue) && (volumeValue != 0.0))
                {
                    output = weightedValue / volumeValue;
                }
                else
                {
                    output = double.NaN;
                }
                vwmaLine.Add(output);
            }
            return vwmaLine;
        }
    }
}
