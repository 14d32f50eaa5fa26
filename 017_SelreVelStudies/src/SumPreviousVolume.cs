/*
 * Plots a rolling sum of volume over the last Day bars that have volume. The sum is kept as a
 * running total that adds the new bar and drops the oldest. With ForceSumVol off, each point shows
 * the total of the Day bars before it; with it on, the total includes the bar itself. Bars with
 * NaN volume output NaN and are left out of the window. The line is replaced only when there are
 * more volume bars than Day.
 */
using SelreVel.Core.API.Price;
using SelreVel.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SelreVel.Studies
{
    [DataContract]
    public class SumPreviousVolume : Study
    {
        public SumPreviousVolume()
        {
            this.Parameters = new SumPreviousVolumeParameters();
            this.DefaultScale = AspenScale.AspenScaleInteger;
            this.Lines.Add(new StudyLine(SelreVel.Studies.Properties.Resources.Vol, 1, ThemeColor.Chart3, PlotType.Line));
            this.Lines[0].Color = ThemeColor.Chart3;
        }

        public override void Calculate(StudyCache cache)
        {
            IList<double> volumes = cache.VolumeSeries;
            SumPreviousVolumeParameters parameter = this.Parameters as SumPreviousVolumeParameters;
            int noOfDays = parameter.Day;
            List<double> result = new List<double>();
            // When volumes are null or not longer than Day, the line keeps its previous data.
            if (volumes != null && volumes.Count > noOfDays)
            {
                List<double> sum = new List<double>();
                if (parameter.ForceSumVol == false)
                {
                    double tmp = double.NaN;
                    for (int i = 0; i < volumes.Count; i++)
                    {
                        if (!double.IsNaN(volumes[i]))
                        {
                            sum.Add(volumes[i]);
                            // The first full window only seeds tmp and outputs NaN. From the next
                            // bar on, the stored total is output before it is rolled forward,
                            // which shifts each sum one bar later. Example: Day 3 and volumes 10,
                            // 20, 30, 40, 50 give NaN, NaN, NaN, 60, 90.
                            if (sum.Count >= noOfDays)
                            {
                                if (!double.IsNaN(tmp))
                                {
                                    result.Add(tmp);
                                    tmp = tmp - sum[0] + volumes[i];
                                    sum.RemoveAt(0);
                                }
                                else
                                {
                                    tmp = sum.Sum();
                                    result.Add(double.NaN);
                                }
                            }
                            else
                            {
                                result.Add(double.NaN);
                            }
                        }
                        else
                        {
                            result.Add(double.NaN);
                        }
                    }
                }
                else
                {
                    double value = double.NaN;
                    for (int i = 0; i < volumes.Count; i++)
                    {
                        if (!double.IsNaN(volumes[i]))
                        {
                            sum.Add(volumes[i]);
                            if (sum.Count >= noOfDays)
                            {
                                // Here the total is rolled first and then output, so the same
                                // volumes give NaN, NaN, 60, 90, 120.
                                if (!double.IsNaN(value))
                                {
                                    value = value - sum[0] + volumes[i];
                                    result.Add(value);
                                    sum.RemoveAt(0);
                                }
                                else
                                {
                                    value = sum.Sum();
                                    result.Add(value);
                                }
                            }
                            else
                            {
                                result.Add(double.NaN);
                            }
                        }
                        else
                        {
                            result.Add(double.NaN);
                        }
                    }

                }

                this.Line.DataArray = result;
            }
        }
    }
}
