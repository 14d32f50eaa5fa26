/*
 * Turns a list of per-bar signal markers into simulated trades and summary statistics. A
 * top-aligned marker opens a trade at that bar's time and close when none is open, and the next
 * bottom-aligned marker closes it. Only bars after FirstBar up to LastBarr count. Assigning
 * DataSeries, or calling Calculate with a bar width, rebuilds Transactions and then the two
 * Summarys rows, amounts first and percentages second. FirstBar, LastBarr and BarWidth must be set
 * beforehand, since changing them alone recalculates nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Windows;
using SelreVel.Windows.Controls;
using SelreVel.Core.API.TSC;
using SelreVel.Utilities;

namespace SelreVel.Studies
{
    /// <summary>
    /// Expert Anaylsis
    /// </summary>
    [DataContract]
    public class ExpertAnalysis
    {

        /// <summary>
        /// The firs-ttrade Bar
        /// </summary>
        private int _firstBar = -1;

        /// <summary>
        /// last Bar
        /// </summary>
        private int _lastBar = -1;

        /// <summary>
        /// Bar Width
        /// </summary>
        private BarWidthVal _barWidth;

        /// <summary>
        /// each Transaction
        /// </summary>
        private ObservableCollection<AnalysisTransaction> _transactions = new ObservableCollection<AnalysisTransaction>();

        /// <summary>
        /// Transaction Summary 
        /// </summary>
        private ObservableCollection<AnalysisSummary> _summarys = new ObservableCollection<AnalysisSummary>();
        
        /// <summary>
        /// data series
        /// </summary>
        private List<StudyText> _dataSeries;



        /// <summary>
        /// first trade bar
        /// </summary>
        public int FirstBar
        {
            get
            {
                return _firstBar;
            }

            set
            {
                // Plain assignment with no recalculation; the scan treats this bound as exclusive,
                // so the bar at FirstBar itself is never used.
                _firstBar = value;
            }
        }


        /// <summary>
        /// last trade bar
        /// </summary>
        public int LastBarr
        {
            get
            {
                return _lastBar;
            }

            set
            {
                // Inclusive upper bound on the bars scanned; also no recalculation on change.
                _lastBar = value;
            }
        }


        public SelreVel.Core.API.TSC.BarWidthVal BarWidth
        {
            get
            {
                return _barWidth;
            }

            set
            {
                _barWidth = value;
            }
        }

        /// <summary>
        /// every Transaction
        /// </summary>
        public ObservableCollection<AnalysisTransaction> Transactions
        {
            get
            {
                return _transactions;
            }
        }


        /// <summary>
        /// Transaction Summary
        /// </summary>
        public ObservableCollection<AnalysisSummary> Summarys
        {
            get
            {
                return _summarys;
            }
        }


        /// <summary>
        /// base data
        /// </summary>
        public List<StudyText> DataSeries
        {
            get
            {
                return _dataSeries;
            }
            set
            {
                // A null series clears both collections and skips calculation.
                if (value == null)
                {
                    Transactions.Clear();
                    Summarys.Clear();
                    return;
                }

                _dataSeries = value;
                
                // Recalculation runs on every assignment, even of the same list.
                Calculate();
            }
        }

        public void Calculate(BarWidthVal barWidth)
        {
            // The width is stored first so that each rebuilt transaction formats its dates with
            // it.
            _barWidth = barWidth;
            Calculate();
        }


        private void Calculate()
        {
            StudyText study = null;
            AnalysisTransaction tran = null;
            int TransactionNum = 0;
            // With no data, or with either bound still at its initial -1, nothing is rebuilt and
            // the previous Transactions and Summarys remain.
            if (_dataSeries != null && _dataSeries.Count > 0 && FirstBar>-1 &&LastBarr>-1 )
            {
                Transactions.Clear();
                for (int i = 0; i < _dataSeries.Count; i++)
                {
                    study = _dataSeries[i];

                    // Example: FirstBar 10 and LastBarr 20 scan indices 11 to 20 only. Null
                    // entries mark bars without a signal and are skipped.
                    if (study!=null && i > FirstBar && i <= LastBarr)
                    {
                        // A top marker opens a trade only when none is open, and a bottom marker
                        // closes only an open one, so repeated markers of the same kind are
                        // ignored. A trade still open after the last bar is never added.
                        if (tran == null && study.VerticalAlignment == VerticalAlignment.Top)
                        {
                            tran = new AnalysisTransaction();
                            TransactionNum++;
                            tran.BarWidth = _barWidth;
                            tran.Trade = TransactionNum;
                            tran.EntryDate = study.Time;
                            tran.EntryPrice = study.Close;

                        }
                        else if (tran !=null && study.VerticalAlignment == VerticalAlignment.Bottom)
                        {
                            tran.ExitDate = study.Time;
                            tran.ExitPrice = study.Close;

                            Transactions.Add(tran);
                            tran = null;
                        }
                    }
                }

                Summarys.Clear();

                // A trade whose result is exactly zero counts as neither win nor loss, yet it
                // still adds to the totals below.
                int WinTrades = 0;
                int LossTrades = 0;

                double TotalPL = 0;
                double AvgPL = 0;
                double AvgPLPercent = 0;
                double Profit = 0;
                double AvgProfit = 0;
                double PctProfitPercent = 0;
                double Loss = 0;
                double AvgLoss = 0;
                double PctLossPercent = 0; 

                foreach (AnalysisTransaction tr in Transactions )
                {
                    if (tr.ProfitLoss > 0)
                    {
                        WinTrades++;
                        Profit = Profit + tr.ProfitLoss;
                        PctProfitPercent = PctProfitPercent + tr.PctProfitLoss;
                    }
                    else if (tr.ProfitLoss < 0)
                    {
                        LossTrades++;
                        Loss = Loss + tr.ProfitLoss;
                        PctLossPercent = PctLossPercent + tr.PctProfitLoss;
                    }

                    TotalPL = TotalPL + tr.ProfitLoss;
                    AvgPLPercent = AvgPLPercent + tr.PctProfitLoss;
                }

                AnalysisSummary summary = new AnalysisSummary();
                summary.WinTrades = WinTrades.ToString();
                summary.LossTrades = LossTrades.ToString();
                summary.TotalPL = TotalPL;
                // Averages divide by the matching count. Example: results 4, -2 and 0 give 1 win
                // and 1 loss, a total of 2, an average of 2 / 2 = 1, an average profit of 4 and an
                // average loss of -2. With no wins, 0 / 0 is NaN, which the setter rejects, so
                // that average stays 0.
                summary.AvgPL = TotalPL / (WinTrades + LossTrades);
                summary.Profit = Profit;
                summary.AvgProfit = Profit / WinTrades;
                summary.Loss = Loss;
                summary.AvgLoss = Loss / LossTrades;

                Summarys.Add(summary);

                AnalysisSummary summarypercent = new AnalysisSummary();
                // The suffix is set before the values so the notifications raised by the setters
                // already format with it. This row leaves the trade counts unset, so they stay
                // null.
                summarypercent.AppendString = "%";

                summarypercent.TotalPL = AvgPLPercent;
                summarypercent.AvgPL = AvgPLPercent / (WinTrades + LossTrades);
                summarypercent.Profit = PctProfitPercent;
                summarypercent.AvgProfit = PctProfitPercent / WinTrades;
                summarypercent.Loss = PctLossPercent;
                summarypercent.AvgLoss = PctLossPercent / LossTrades;

                Summarys.Add(summarypercent);

            }
        }


    }
}
