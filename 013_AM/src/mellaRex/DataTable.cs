/*
 * Holds shared settings and the small data types that carry quote updates and time-series bars.
 * QuoteNotifyTable keeps the latest value of each field per symbol. It hands out one symbol at a
 * time, cycling through the symbols not yet handed out in the current round, and then forgets that
 * symbol's values. QueuePack merges field-value lists per symbol and releases the symbols in the
 * order they first arrived. TimeRange folds the running BarState of several smaller bars into one
 * TimeSeries bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using BrareLor;




namespace mellaRex
{
    /// <summary>
    /// These defaults are public static fields rather than constants, so any code can change them
    /// at run time and every later reader then sees the new value.
    /// </summary>
    public class DefaultConfig
    {
        public static int MONTIOR_SESSION_INTERVAL_IN_SECOND = 30;
        public static int MAX_DATA_IN_QUEUE_PULL = 200;
        public static int ServerIntradayBarWidth = 15;
        public static int ServerRequestTimeoutMillis = 240000;
        public static int SERVER_DAILY_BAR = 1440;
        public static int MAX_DAY_OF_REQUEST = 180;
        public static int MAX_WEEK_OF_REQUEST = 260;
        public static int MAX_MONTH_OF_REQUEST = 60;
        public static int MAX_QUARTER_OF_REQUEST = 20;
        public static int MAX_INTRADAY_OF_REQUEST = 60;
        public static int MAX_YEAR_OF_REQUEST = 70;
        public static int MAX_GAP_REQUEST = 10;
        public static int REQUEST_BACK_DAY = -200;
        public static int DAY_IN_PER_YEAR = 365;
        /// <summary>
        /// The week, month, quarter and year width codes follow SERVER_DAILY_BAR one by one, so
        /// every bar width value differs from the others.
        /// </summary>
        public static int BAR_WIDTH_WEEK = 1441;
        public static int BAR_WIDTH_MONTH = 1442;
        public static int BAR_WIDTH_QUARTER = 1443;
        public static int BAR_WIDTH_YEAR = 1444;
        /// <summary>
        /// The four response flags below are separate single bits, so they can be combined with OR
        /// and tested with AND.
        /// </summary>
        public static short FLAG_TOTAL_EXACT = 0x0001;
        public static short FLAG_FIRST_RESPONSE = 0x0004;
        public static short FLAG_LAST_RESPONSE = 0x0010;
        public static short FLAG_END_OF_SEARCH = 0x0020;
        /// <summary>
        /// The three message flags share bit 0x0080 and differ only in one low bit, so testing
        /// 0x0080 alone can't tell them apart.
        /// </summary>
        public static ushort FLAG_UPDATE_MESSAGE = 0x0081;
        public static ushort FLAG_DELETE_MESSAGE = 0x0082;
        public static ushort FLAG_MODIFY_MESSAGE = 0x0084;
    }

    public class GlobalConfig
    {
        /// <summary>
        /// Formatting through this culture doesn't follow the machine's regional settings.
        /// </summary>
        public static System.Globalization.CultureInfo UICultureInfo = new System.Globalization.CultureInfo("en-US");

    }

    public class QuoteNotifyTable
    {

        /// <summary>
        /// Stores the newest value of one field for a symbol and overwrites any earlier value of
        /// that field. The table lock makes calls from several threads take turns.
        /// </summary>
        public void Add(string strSymbol, string fieldID, string strValue)
        {
            string strKey = strSymbol;

            string strvalue = String.Format("{0}{1}", fieldID, strValue);

            lock (_dataTable)
            {
                if (!_dataTable.ContainsKey(strKey)) _dataTable.Add(strKey, new Dictionary<string, string>());
                if (!_dataTable[strKey].ContainsKey(fieldID)) _dataTable[strKey].Add(fieldID, strValue);
                else
                {
                    _dataTable[strKey][fieldID] = strValue;
                }
            }
        }

        private Dictionary<string, Dictionary<string, string>> _dataTable = new Dictionary<string, Dictionary<string, string>>();
        public String _ClientID = "";
        private int _nHitCounter = 0;
        #region public 
        public int Count()
        {
            lock (_dataTable) return _dataTable.Count();
        }

        /// <summary>
        /// Holds the symbols already handed out in the current round. It is cleared once it holds
        /// as many entries as the table has symbols, which starts a new round.
        /// </summary>
        private List<string> _lstOfSymbolNotify = new List<string>();
        #endregion

        /// <summary>
        /// Replaces the caller's object with a fresh one and picks the first symbol, in dictionary
        /// order, that hasn't been handed out this round. All of that symbol's pending fields move
        /// into the object as field ID followed by value, with no separator, and the symbol is then
        /// removed from the table. An empty table yields the empty object. Example: pending A and
        /// B, with A re-added after it was handed out earlier, returns B.
        /// </summary>
        public void GetNotifyQuoteMessage(ref NotifyQuoteSymbol notifyQuoteSymbol)
        {
            notifyQuoteSymbol = new NotifyQuoteSymbol();
            lock (_dataTable)
            {

                if (_lstOfSymbolNotify.Count >= _dataTable.Count) _lstOfSymbolNotify.Clear();
                if (_dataTable.Count() > 0)
                {
                    Dictionary<string, string> dicTable = null;
                    foreach (var key in _dataTable.Keys)
                    {
                        if (!_lstOfSymbolNotify.Contains(key))
                        {
                            _lstOfSymbolNotify.Add(key);
                            dicTable = _dataTable[key];
                            notifyQuoteSymbol.Symbol = key;
                            break;
                        }
                    }


                    foreach (KeyValuePair<string, string> dicEntries in dicTable)
                    {


                        notifyQuoteSymbol.FieldValuePair.Add(string.Format("{0}{1}", dicEntries.Key, dicEntries.Value));
                    }
                    _dataTable.Remove(notifyQuoteSymbol.Symbol);
                }

            }//lock

        }
    }

    /// <summary>
    /// A per-symbol buffer of field-value strings. Every member goes through one ReaderWriterLock,
    /// and -1 makes each acquire wait with no timeout.
    /// </summary>
    public class QueuePack
    {
        private System.Threading.ReaderWriterLock _rw = new System.Threading.ReaderWriterLock();
        private Dictionary<String, List<string>> _kvText = new Dictionary<string, List<string>>();
        /// <summary>
        /// Symbols in order of first arrival. Each one appears once, with a matching entry in
        /// _kvText, and the two are added, removed and cleared together.
        /// </summary>
        List<string> lstOfValue = new List<string>();

        /// <summary>
        /// A symbol already queued keeps its place and gets the new pairs appended, so several
        /// notifications merge into one dequeue. A new symbol goes to the back. Exceptions are
        /// swallowed.
        /// </summary>
        public void Enqueue(NotifyQuoteSymbol notify)
        {
            try
            {
                string strSymbol = notify.Symbol;
                _rw.AcquireWriterLock(-1);


                if (_kvText.ContainsKey(strSymbol))
                {
                    _kvText[strSymbol].AddRange(notify.FieldValuePair.ToArray());
                }
                else
                {
                    List<string> keyValues = new List<string>();
                    keyValues.AddRange(notify.FieldValuePair.ToArray());
                    _kvText.Add(strSymbol, keyValues);
                    lstOfValue.Add(strSymbol);
                }
            }
            catch (Exception e)
            {

            }
            finally
            {
                _rw.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Counts the queued symbols, not the field-value pairs, and returns 0 if taking the lock
        /// fails.
        /// </summary>
        public int Count()
        {
            try
            {
                _rw.AcquireReaderLock(-1);
                return lstOfValue.Count;
            }
            catch (Exception ex)
            {
                return 0;
            }
            finally
            {
                _rw.ReleaseReaderLock();
            }
        }



        /// <summary>
        /// Takes the oldest symbol and hands over its accumulated list itself. Because the list
        /// leaves the dictionary, later enqueues for that symbol start a new list. On an empty
        /// queue the caller gets a freshly constructed NotifyQuoteSymbol.
        /// </summary>
        public NotifyQuoteSymbol Dequeue()
        {
            NotifyQuoteSymbol rs = new NotifyQuoteSymbol();
            try
            {
                _rw.AcquireWriterLock(-1);

                if (lstOfValue.Count > 0)
                {

                    String strSymbol = lstOfValue[0];
                    lstOfValue.RemoveAt(0);
                    rs.Symbol = strSymbol;
                    rs.FieldValuePair = _kvText[strSymbol];
                    _kvText.Remove(strSymbol);
                }
            }
            catch (Exception e)
            {

            }
            finally
            {
                _rw.ReleaseWriterLock();
            }

            return rs;

        }

        /// <summary>
        /// Clears under the writer lock, like the other members.
        /// </summary>
        public void Clear()
        {
            try
            {
                _rw.AcquireWriterLock(-1);
                _kvText.Clear();
                lstOfValue.Clear();
            }
            finally
            {
                _rw.ReleaseWriterLock();
            }
        }
    }

    public class FieldIDUpdate
    {
        public string Symbol;
        public List<string> ListOfFieldID;
    }

    public class Dt
    {
        public DateTime open;
        public DateTime close;
    }

    public class TempCounter
    {
        public int rqstCounter = 1;
        public int respCounter = 0;
        public int responseToClient = 0;
        public int counterFor5year = 0;
    }


    /// <summary>
    /// The running aggregate while smaller bars are merged. The first and last bars supply open,
    /// close and timestamp, and the other fields hold the extremes and the totals.
    /// </summary>
    public class BarState
    {
        public TimeSeries FirstBar;
        public TimeSeries LastBar;
        public int High;
        public int Low;
        public long TicksOrVol = 0;
        public long OpenInterest = 0;
    }

    public class TimeRange
    {
        public DateTime StartTime;
        public DateTime EndTime;

        public BarState BarState = new BarState();

        /// <summary>
        /// Open and timestamp come from the first bar, close from the last, and the other values
        /// from the running totals. FirstBar and LastBar must be set, or this throws. Example:
        /// first bar open 100 at 09:30, last bar close 104, High 106 and Low 99 give the bar
        /// 100/106/99/104 stamped 09:30.
        /// </summary>
        public TimeSeries BuildTimeSerie()
        {
            TimeSeries ts = new TimeSeries();
            ts.Open = this.BarState.FirstBar.Open;
            ts.High = this.BarState.High;
            ts.Low = this.BarState.Low;
            ts.Close = this.BarState.LastBar.Close;
            ts.dt = this.BarState.FirstBar.dt;
            ts.OpenInterest = this.BarState.OpenInterest;
            ts.TicksOrVol = this.BarState.TicksOrVol;
            return ts;
        }
    }

    public class TimeSeries
    {
        public DateTime dt;
        public int Open;
        public int High;
        public int Low;
        public int Close;
        public long TicksOrVol;
        public long OpenInterest;
    }

    public class BarBuildState
    {

        public List<TimeSeries> BarFragment = new List<TimeSeries>();
        public TimeRange TimeRange = new TimeRange();
    }


    public class StateAndLastTimeSymbol
    {
        public string State;
        public string LastTime;
        public string[] WatchFieldNames;
    }


}
