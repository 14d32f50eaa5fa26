/*
 * Holds one row of trade-summary figures for binding: the trade counts and percentage texts as
 * strings, and the profit and loss amounts as doubles. Each double is paired with a read-only
 * string that formats it with SummaryDecimal and appends AppendString. Setting a double raises
 * notifications for its formatted string, plus a colour property name for the total, profit and
 * loss. Setting a string raises a notification only when the value differs. ExpertAnalysis builds
 * two such rows per calculation: one in price units and one with AppendString set to a percent
 * sign.
 */
using System;
namespace SelreVel.Studies
{
    /// <summary>
    /// ExpertAnalysis Summary Data Model
    /// </summary>
    public class AnalysisSummary : SelreVel.ComponentModel.ThreadableBindableObject
    {
        /// <summary>
        /// number of win trades
        /// </summary>
        private string _winTrades = null;
        /// <summary>
        /// Number Of Loss Trades
        /// </summary>
        private string _lossTrades = null;
        /// <summary>
        /// total profit and loss
        /// </summary>
        private double _totalPL = 0;
        /// <summary>
        /// Average Profit and Loss
        /// </summary>
        private double _avgPL = 0;
        /// <summary>
        /// Average Profit and Loss Percent
        /// </summary>
        private double _avgPLPercent = 0;
        /// <summary>
        /// Profit
        /// </summary>
        private double _profit = 0;
        /// <summary>
        /// Average Profit
        /// </summary>
        private double _avgProfit = 0;
        /// <summary>
        /// Profit Percent
        /// </summary>
        private string _profitPercent = null;
        /// <summary>
        /// Loss
        /// </summary>
        private double _loss = 0;
        /// <summary>
        /// Average Loss
        /// </summary>
        private double _avgLoss = 0;
        /// <summary>
        /// Loss Percent
        /// </summary>
        private string _lossPercent = null;

        /// <summary>
        /// number of win trades
        /// </summary>
        public string WinTrades
        {
            get
            {
                return _winTrades;
            }

            set
            {
                // String properties compare with the current value, so reassigning the same text
                // raises no notification; the double properties below skip this check and notify
                // on every non-NaN assignment.
                if (value != _winTrades)
                {
                    _winTrades = value;
                    OnPropertyChanged("WinTrades");
                }
            }
        }

        /// <summary>
        /// number of loss trades
        /// </summary>
        public string LossTrades
        {
            get
            {
                return _lossTrades;
            }

            set
            {
                if (value != _lossTrades)
                {
                    _lossTrades = value;
                    OnPropertyChanged("LossTrades");
                }
            }
        }

        /// <summary>
        /// Total Profit And Loss;
        /// </summary>
        public string TotalPLString
        {
            get
            {
                // Formats with the public SummaryDecimal pattern and then appends AppendString;
                // with the default pattern and an empty suffix, 1234.5 gives 1,234.50 and -3.2
                // gives -3.20, with separators following the current culture.
                return TotalPL.ToString(SummaryDecimal) + AppendString;
            }
        }

        /// <summary>
        /// Total Profit And Loss
        /// </summary>
        public double TotalPL
        {
            get
            {
                return _totalPL;
            }

            set
            {
                // NaN is rejected silently and the old value kept; this is what leaves the
                // averages at 0 when ExpertAnalysis divides 0 by a trade count of 0.
                if (!Double.IsNaN(value))
                {
                    _totalPL = value;
                    // TotalPL itself is not announced, only the formatted string and the colour
                    // name, so a binding directly to TotalPL will not refresh.
                    OnPropertyChanged("TotalPLString");
                    OnPropertyChanged("TotalPLColor");
                }
            }
        }

        /// <summary>
        /// Average Profit And Loss;
        /// </summary>
        public string AvgPLString
        {
            get
            {
                return AvgPL.ToString(SummaryDecimal) + AppendString;
            }
        }

        /// <summary>
        /// Average Profit And Loss;
        /// </summary>
        public double AvgPL
        {
            get
            {
                return _avgPL;
            }

            set
            {
                // Same NaN guard as TotalPL; only AvgPLString is announced, with no colour name.
                if (!Double.IsNaN(value))
                {
                    _avgPL = value;
                    OnPropertyChanged("AvgPLString");
                }
            }
        }

        /// <summary>
        /// AvgPLPercent;
        /// </summary>
        public string AvgPLPercentString
        {
            get
            {
                // With AppendString set to a percent sign, an average of 2.5 shows as 2.50%.
                return AvgPLPercent.ToString(SummaryDecimal) + AppendString;
            }
        }

        /// <summary>
        /// AvgPPLPercentL
        /// </summary>
        public double AvgPLPercent
        {
            get
            {
                return _avgPLPercent;
            }

            set
            {
                if (!Double.IsNaN(value))
                {
                    _avgPLPercent = value;
                    OnPropertyChanged("AvgPLPercentString");
                }
            }
        }

        public string ProfitString
        {
            get
            {
                return Profit.ToString(SummaryDecimal) + AppendString;

            }
        }

        /// <summary>
        /// Profit
        /// </summary>
        public double Profit
        {
            get
            {
                return _profit;
            }

            set
            {
                if (!Double.IsNaN(value))
                {
                    _profit = value;
                    OnPropertyChanged("ProfitString");
                    // Profit raises a colour name as well as its string, like TotalPL and Loss;
                    // the average setters raise only their string.
                    OnPropertyChanged("ProfitColor");
                }
            }
        }

        /// <summary>
        /// Average Profit
        /// </summary>
        public string AvgProfitString
        {
            get
            {
                return AvgProfit.ToString(SummaryDecimal) + AppendString;
            }
        }

        /// <summary>
        /// Average Profit
        /// </summary>
        public double AvgProfit
        {
            get
            {
                return _avgProfit;
            }

            set
            {
                if (!Double.IsNaN(value))
                {
                    // ExpertAnalysis sets this from Profit divided by the number of winning
                    // trades.
                    _avgProfit = value;
                    OnPropertyChanged("AvgProfitString");
                }
            }
        }

        /// <summary>
        /// Profit Percent
        /// </summary>
        public string ProfitPercent
        {
            get
            {
                return _profitPercent;
            }

            set
            {
                // Not derived from Profit; it has to be filled in separately, and ExpertAnalysis
                // leaves it null.
                if (value != _profitPercent)
                {
                    _profitPercent = value;
                    OnPropertyChanged("ProfitPercent");
                }
            }
        }



        /// <summary>
        /// Loss
        /// </summary>
        public string LossString
        {
            get
            {
                return Loss.ToString(SummaryDecimal) + AppendString;
            }
        }

        /// <summary>
        /// Loss
        /// </summary>
        public double Loss
        {
            get
            {
                return _loss;
            }

            set
            {
                if (!Double.IsNaN(value))
                {
                    // In ExpertAnalysis this is a sum of negative trade results, so LossString
                    // normally carries a minus sign: -250 becomes -250.00.
                    _loss = value;
                    OnPropertyChanged("LossString");
                    OnPropertyChanged("LossColor");
                }
            }
        }

        /// <summary>
        /// AvgLossString
        /// </summary>
        public string AvgLossString
        {
            get
            {
                return AvgLoss.ToString(SummaryDecimal) + AppendString;
            }
        }

        /// <summary>
        /// Average Loss
        /// </summary>
        public double AvgLoss
        {
            get
            {
                return _avgLoss;
            }

            set
            {
                if (!Double.IsNaN(value))
                {
                    // ExpertAnalysis sets this from Loss divided by the number of losing trades,
                    // so it is negative, or stays 0 when there are none.
                    _avgLoss = value;
                    OnPropertyChanged("AvgLossString");
                }
            }
        }

        /// <summary>
        /// Loss Percent
        /// </summary>
        public string LossPercent
        {
            get
            {
                return _lossPercent;
            }

            set
            {
                // Same unchanged-value check as ProfitPercent; ExpertAnalysis leaves this null as
                // well.
                if (value != _lossPercent)
                {
                    _lossPercent = value;
                    OnPropertyChanged("LossPercent");
                }
            }
        }

        /// <summary>
        /// Custom numeric pattern used by every string getter above: group separators, at least one
        /// integer digit and exactly two decimals. It is a plain field, so changing it raises no
        /// notification, and bound strings update only when a value setter next runs.
        /// </summary>
        public string SummaryDecimal = "#,###,##0.00";

        /// <summary>
        /// Suffix appended after formatting. It must be set before the values, as ExpertAnalysis
        /// does for the percent row, because the notifications come from the value setters, not
        /// from this field.
        /// </summary>
        public string AppendString = "";

    }
}
