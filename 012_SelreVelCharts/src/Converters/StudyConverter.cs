/*
 * Turns a study type code plus a JSON input container into a configured Study object. The type
 * code picks the concrete study class. The container is read only when it holds more than one
 * item, and each numeric input is copied into a fresh parameters object only when it passes a
 * range or enum check. A rejected input leaves that parameter at its default, and an unrecognised
 * type code returns null.
 */
using Newtonsoft.Json.Linq;
using System;
using SelreVel.Studies;

namespace SelreVel.Charts.Converters
{
    public class StudyConverter
    {
        /// <summary>
        /// For a known type, inputs must not be null because Count is read on it. For an unknown
        /// type it is never touched.
        /// </summary>
        public static Study CreateStudy(String type, JContainer inputs)
        {
            Study study = null;

            DataSeries ds;
            MovingAverageType mat;
            int period;

            switch (type)
            {
                case "CCI":     // Commodity Channel Index
                    {
                        study = new CommodityChannelIndex();

                        // Only a container with two or more items is read; with one or none, the
                        // study keeps the parameters its own constructor set. For example, a JSON
                        // object {"Period":20,"X":0} has Count 2, so Period 20 is applied.
                        if (inputs.Count > 1) 
                        { 
                            // Values are read by property name. A period of 0 or less is ignored,
                            // so the study's default parameters stay in place.
                            period = ((JToken)inputs).Value<int>("Period");
                            if (period > 0)
                            {
                                study.Parameters = new PeriodParameters(period);
                            }
                        }
                    }
                    break;

                case "MAV":     // Moving Average
                    {
                        study = new MovingAverage();

                        if (inputs.Count > 1)
                        {
                            // Starts from a new MovingAverageParameters, so any field whose input
                            // is rejected keeps that class's default, not the study's current
                            // value.
                            MovingAverageParameters parameters = new MovingAverageParameters();

                            period = ((JToken)inputs).Value<int>("Period");
                            if (period > 0)
                            {
                                parameters.Period = period;
                            }

                            ds = (DataSeries)((JToken)inputs).Value<int>("Price");
                            // The integer is cast to DataSeries and kept only if it is above 0 and
                            // a defined member. For example, 0 or an undefined number leaves Price
                            // at its default.
                            if (ds > 0 && Enum.IsDefined(typeof(DataSeries), ds))
                            {
                                parameters.Price = ds;
                            }

                            mat = (MovingAverageType)((JToken)inputs).Value<int>("AverageType");
                            // Unlike Price, 0 is accepted here, as long as it is a defined
                            // MovingAverageType member.
                            if (Enum.IsDefined(typeof(MovingAverageType), mat))
                            {
                                parameters.AverageType = mat;
                            }

                            study.Parameters = parameters;
                        }
                    }
                    break;

                case "RSI":     // Relative Strength Index
                    {
                        study = new RelativeStrengthIndex();

                        if (inputs.Count > 1)
                        {
                            RelativeStrengthIndexParameters parameters = new RelativeStrengthIndexParameters();

                            period = ((JToken)inputs).Value<int>("Period");
                            if (period > 0)
                            {
                                parameters.Period = period;
                            }

                            ds = (DataSeries)((JToken)inputs).Value<int>("Price");
                            if (ds > 0 && Enum.IsDefined(typeof(DataSeries), ds))
                            {
                                parameters.Price = ds;
                            }

                            study.Parameters = parameters;
                        }
                    }
                    break;

                // The three MACD variants share one case. The type picks the study class here and,
                // further down, the parameters class.
                case "MACD":        // MACD
                case "MACDCS":      // MACD Convergence/Divergence
                case "MACDD":       // MACD Divergence
                    {
                        if (type == "MACD")
                        {
                            study = new Macd();
                        }
                        else if (type == "MACDCS")
                        {
                            study = new Macdc();
                        }
                        else // MACDD
                        {
                            study = new Macdd();
                        }

                        if (inputs.Count > 1)
                        {
                            MacdParameters parameters = null;

                            if (type == "MACD")
                            {
                                parameters = new MacdParameters();
                            }
                            else if (type == "MACDCS")
                            {
                                parameters = new MacdcParameters();
                            }
                            else // MACDD: its MacddParameters is no MacdParameters, so the study keeps its own
                            {
                                break;
                            }

                            // Input names contain spaces and must match exactly. Each of the three
                            // periods is applied on its own, so Fast 12 with Slow 0 sets only
                            // Period1.
                            period = ((JToken)inputs).Value<int>("Fast MA Period");
                            if (period > 0)
                            {
                                ((MacdParameters)parameters).Period1 = period;
                            }

                            period = ((JToken)inputs).Value<int>("Slow MA Period");
                            if (period > 0)
                            {
                                ((MacdParameters)parameters).Period2 = period;
                            }

                            period = ((JToken)inputs).Value<int>("Signal Period");
                            if (period > 0)
                            {
                                ((MacdParameters)parameters).SignalPeriod = period;
                            }

                            study.Parameters = parameters;
                        }
                    }
                    break;
            }            

            // Null only when type matched no case.
            return study;
        }        
    }
}
