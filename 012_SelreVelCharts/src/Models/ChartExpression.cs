/*
 * Holds one charted instrument with its real-time study cache, a second cache used for delayed and
 * snapshot data, and the study groups drawn from them. Assigning Instrument resets the price and
 * titles, clears the real-time cache and drops the delayed cache. The Update overloads feed
 * incoming price or time-and-sales data into the real-time cache and return its current bar.
 * MergeStudyCache then builds a new cache that appends the real-time bars to the database history,
 * replacing bars whose times overlap. ChartExpressionCollection keys expressions by instrument and
 * assigns palette colors in order whenever coloring is on or more than one expression is present.
 */
using System;
using System.ComponentModel;
using System.Text;
using SelreVel.ApplicationModel;
using SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TimeAndSales;
using SelreVel.Core.API.TSC;
using SelreVel.Studies;
using SelreVel.Windows.Media;
using SQLiteEntity;
using System.Collections.Generic;
using System.Linq;

namespace SelreVel.Charts.Models 
{
    /// <summary>
    /// Setting Symbol or Description raises PropertyChanged and then TitleChanged through
    /// BuildTitles. Price and Scale raise their own events only when the value really changes.
    /// </summary>
    public class ChartExpression : Model, IDisposable
    {

        #region members

        private IInstrument instrument;
        private ThemeColor color;
        private bool useColor;
        private bool isFormula;
        private InstState state;
        /// <summary>
        /// Starts at Gap and is set back to Gap on every change of Instrument, without raising
        /// PriceChanged.
        /// </summary>
        private AspenPrice price = AspenPrice.Gap;
        private AspenScale scale = AspenScale.AspenScaleInteger;
        private string symbol = String.Empty;
        private string description = String.Empty;
        private string longTitle = String.Empty;
        private string shortTitle = String.Empty;
        private string notFoundReason = "";
        /// <summary>
        /// The same StudyCache object lasts for the life of the expression. An instrument change
        /// clears it rather than replacing it, so a reference taken from the StudyCache property
        /// stays current.
        /// </summary>
        private StudyCache studyCache = new StudyCache();
        /// <summary>
        /// Stays at DateTime.MinValue until MergeStudyCache sets it to the time of the layer's
        /// current bar.
        /// </summary>
        private DateTime rtRefDateTime = DateTime.MinValue;

        // for delay and snapshot
        private DbStudyCache dbStudyCache = new DbStudyCache(false, false);
        

        private StudyGroupCollection studyGroups = new StudyGroupCollection();

        #endregion

        #region constructors

        public ChartExpression()
        {
        }

        /// <summary>
        /// Copies symbol, lookup symbol and description straight into the fields, so no
        /// PropertyChanged is raised. BuildTitles still raises TitleChanged. inst must not be null,
        /// because its members are read at once.
        /// </summary>
        public ChartExpression(IInstrument inst)
        {
            instrument = inst;
            this.symbol = inst.Symbol;
            this.LookupSymbol = inst.LookupSymbol;
            this.description = inst.Description;
            BuildTitles();
        }

        #endregion

        #region public properties

        public bool NeedCalculate { get; set; }

        public InstState State
        {
            get { return state; }
            set { state = value; }
        }

        public String NotFoundReason
        {
            get { return notFoundReason; }
            set { notFoundReason = value; }
        }

        public IInstrument Instrument
        {
            get { return instrument; }
            set
            {
                // Assigning the instrument already held does nothing, so the caches and the price
                // survive a redundant assignment.
                if (instrument != value)
                {
                    instrument = value;
                    price = AspenPrice.Gap;
                    if (instrument != null)
                    {
                        this.Symbol = instrument.Symbol;
                        this.LookupSymbol = instrument.LookupSymbol;
                        this.Description = instrument.Description;
                    }
                    else
                    {
                        // On null, the Symbol and Description setters each rebuild titles if their
                        // value changes. With both null, BuildTitles gives an empty long title and
                        // leaves the short title as it was.
                        isFormula = false;
                        this.Symbol = null;
                        this.LookupSymbol = null;
                        this.Description = null;
                    }
                    // The cache is cleared before the groups are recalculated, so each group runs
                    // against an empty cache rather than data from the previous instrument.
                    studyCache.Clear();
                    dbStudyCache = null;
                    foreach (StudyGroup group in studyGroups)
                        group.Calculate(studyCache);
                    // Called even though the Symbol and Description setters may already have
                    // rebuilt the titles. This covers the case where neither value changed, so
                    // TitleChanged can fire more than once for one assignment.
                    BuildTitles();
                }
            }
        }

        /// <summary>
        /// Only checks that an instrument is assigned. It says nothing about whether any data has
        /// arrived.
        /// </summary>
        public Boolean IsValid
        {
            get { return instrument != null; }
        }

        public StudyGroupCollection StudyGroups
        {
            get
            {
                return studyGroups;
            }
        }

        public StudyCache StudyCache
        {
            get
            {
                return studyCache;
            }
        }

        public DateTime RTRefDateTime
        {
            get { return rtRefDateTime; }
            set { rtRefDateTime = value; }
        }

        public DbStudyCache DbStudyCache
        {
            get { return dbStudyCache; }
            set { dbStudyCache = value; }
        }

        /// <summary>
        /// Drops all handlers of PriceChanged and TitleChanged so that subscribers no longer keep
        /// this object reachable through them. The caches and study groups are left untouched.
        /// </summary>
        public void Dispose()
        {
            this.PriceChanged = null;
            this.TitleChanged = null;
        }

        #endregion

        #region Color, UseColor

        public ThemeColor Color
        {
            get
            {
                return color;
            }
            set
            {
                // Pushed on to the study groups, so their display color follows the color that
                // ChartExpressionCollection assigns.
                color = value;
                studyGroups.DisplayColor = value;
            }
        }

        public bool UseColor
        {
            get
            {
                return useColor;
            }
            set
            {
                useColor = value;
                studyGroups.UseDisplayColor = value;
            }
        }

        #endregion

        #region Symbol, Description property

        /// <summary>
        ///     Gets and sets the Symbol for this ChartExpression.
        /// </summary>
        /// <value>
        ///     The Symbol for this ChartExpression.
        /// </value>
        public String Symbol
        {
            get
            {
                return symbol;
            }
            set
            {
                // String inequality treats null and "" as different. Replacing one with the other
                // therefore raises PropertyChanged and rebuilds the titles.
                if (symbol != value)
                {
                    symbol = value;
                    RaisePropertyChanged("Symbol");
                    BuildTitles();
                }
            }
        }

        /// <summary>
        /// A plain auto property: changing it raises no event and has no effect on the titles.
        /// </summary>
        public String LookupSymbol { get; set; }

        public String Description
        {
            get
            {
                return description;
            }
            set
            {
                if (description != value)
                {
                    description = value;
                    RaisePropertyChanged("Description");
                    BuildTitles();
                }
            }
        }
        #endregion

        #region AspenScale

        public event EventHandler ScaleChanged;
        
        private void OnScaleChanged(EventArgs e)
        {
            if (ScaleChanged != null)
            {
                ScaleChanged(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the Scale.
        /// </summary>
        /// <value>
        ///     The Scale for this ChartExpression.
        /// </value>
        public AspenScale Scale
        {
            get { return scale; }
            set
            {
                // Raises ScaleChanged only on a real change, so reassigning the same scale is
                // silent.
                if (scale != value)
                {
                    scale = value;
                    OnScaleChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Price

        public event EventHandler PriceChanged;

        private void OnPriceChanged(EventArgs e)
        {
            if (PriceChanged != null)
            {
                PriceChanged(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the Price.
        /// </summary>
        /// <value>
        ///     The Price for this ChartExpression.
        /// </value>
        public AspenPrice Price
        {
            get { return price; }
            set
            {
                // The Instrument setter writes the field directly, so resetting to Gap there does
                // not pass through this check or raise PriceChanged.
                if (price != value)
                {
                    price = value;
                    OnPriceChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region title encoding

        public String LongTitle
        {
            get
            {
                return longTitle;
            }
        }

        public String ShortTitle
        {
            get
            {
                return shortTitle;
            }
        }

        /// <summary>
        /// The long title is the description followed by the symbol in parentheses, and the short
        /// title is the symbol. For example, description "Gold Futures" and symbol "GC" give "Gold
        /// Futures (GC)" and "GC". With no description, desc falls back to the symbol, so symbol
        /// "GC" alone gives "GC (GC)".
        /// </summary>
        internal void BuildTitles()
        {
            StringBuilder titleBuilder = new StringBuilder();
            string desc = (description != null && description.Length > 0) ? description : symbol;
            bool usingSym = (symbol != null && symbol.Length > 0);
            bool closeParen = false;
            titleBuilder.Append(desc);
            // The parentheses are added only when something precedes the symbol. With a usable
            // symbol, desc is never empty, so in practice this branch always runs.
            if (titleBuilder.Length > 0 && usingSym)
            {
                closeParen = true;
                titleBuilder.Append(" (");
            }
            if (usingSym)
            {
                titleBuilder.Append(symbol);
                if (closeParen)
                {
                    titleBuilder.Append(')');
                }
            }
            longTitle = titleBuilder.ToString();

            if (usingSym)
            {
                shortTitle = symbol;
            }
            else if (desc != null && desc.Length > 0)
            {
                if (desc.Length <= 8)
                {
                    shortTitle = desc;
                }
                else
                {
                    shortTitle = desc.Substring(0, 8);
                }
            }

            // Fires on every rebuild, even when neither title changed.
            OnTitleChanged(EventArgs.Empty);
        }

        public event EventHandler TitleChanged;

        private void OnTitleChanged(EventArgs e)
        {
            if (TitleChanged != null)
            {
                TitleChanged(this, e);
            }
        }
        #endregion


        /// <summary>
        /// Returns int.MaxValue as a "not mine" result when no instrument is set or the update
        /// belongs to another instrument. Otherwise it returns the cache's current bar. Unlike the
        /// time-and-sales overload, this one does not recalculate the study groups.
        /// </summary>
        public int Update(InstUpdate update, DataEventArgs e)
        {
            if (instrument == null || !instrument.Equals(update.Instrument))
            {
                return int.MaxValue;
            }
            studyCache.Calculate(update, e);
            return studyCache.CurBar;
        }

        public int Update(TimeAndSalesEventArgs e)
        {
            // No instrument match is checked here. Every call computes the cache and then each
            // study group in collection order, so the groups see the freshly updated cache.
            studyCache.Calculate(Instrument, e);
            foreach (StudyGroup group in studyGroups)
            {
                group.Calculate(studyCache);
            }
            return studyCache.CurBar;
        }

        /// <summary>
        /// layerCurbar is the index in studyCache.TimeSeries of this layer's current bar, and it
        /// must be within that series. The method returns null when there is no database cache. If
        /// studyCache has no TimeSeries, the result holds only the database series, with no
        /// real-time bars and no RealtimeCurBar set.
        /// </summary>
        public StudyCache MergeStudyCache(int layerCurbar)
        {
            if (dbStudyCache == null)
                return null;
            //special delay function.
            //the time series of the first layer can be delayed, then the others need to merge its own current bar.
            StudyCacheDynamic newCache = new StudyCacheDynamic(studyCache);
            try
            {
                // The new cache is seeded from studyCache, its data series are emptied, and the
                // database series are cloned in. Real-time bars are then merged on top.
                newCache.ClearDataSeries();
                // Some slots take substitute series by instrument type. For a non-future, the
                // open-interest slot holds the value series. For an index, the ATO volume and ATO
                // value slots hold volume and value.
                newCache.CloneAllSeries(dbStudyCache.TimeSeries,
                                        dbStudyCache.HighSeries,
                                        dbStudyCache.LowSeries,
                                        dbStudyCache.OpenSeries,
                                        dbStudyCache.CloseSeries,
                                        dbStudyCache.VolumeSeries,
                                        dbStudyCache.ValueSeries,
                                        instrument.InstData.InstType == InstrumentType.FUTURE ? dbStudyCache.OpenInterestSeries : dbStudyCache.ValueSeries,
                                        dbStudyCache.BuyVolumeSeries,
                                        dbStudyCache.SellVolumeSeries,
                                        instrument.InstData.InstType == InstrumentType.IX ? dbStudyCache.VolumeSeries : dbStudyCache.ATOVolume,
                                        dbStudyCache.BuyValueSeries,
                                        dbStudyCache.SellValueSeries,
                                        instrument.InstData.InstType == InstrumentType.IX ? dbStudyCache.ValueSeries : dbStudyCache.ATOValue,
                                        dbStudyCache.LastTimeUpdate
                                        );

                newCache.ActualBarBacks = dbStudyCache.ActualBarBacks;
                if (studyCache.TimeSeries != null)
                {
                    // Fixes the real-time reference time as the layer's current bar. This value
                    // later bounds the delay check and locates RealtimeCurBar.
                    rtRefDateTime = (studyCache.TimeSeries[layerCurbar]);
                    List<double> OpenInterestList = null;
                    List<double> BuyVolumeList = null;
                    List<double> SellVolumeList = null;
                    List<double> ATOVolumeList = null;
                    List<double> ValueList = null;
                    List<double> BuyValueList = null;
                    List<double> SellValueList = null;
                    List<double> ATOValueList = null;
                    // The real-time series are copied so that NaN gaps can be filled from database
                    // rows without changing studyCache itself.
                    if (studyCache.OpenInterestSeries != null)
                        OpenInterestList = new List<double>(studyCache.OpenInterestSeries);
                    if (studyCache.BuyVolumeSeries != null)
                        BuyVolumeList = new List<double>(studyCache.BuyVolumeSeries);
                    if (studyCache.SellVolumeSeries != null)
                        SellVolumeList = new List<double>(studyCache.SellVolumeSeries);
                    // For an index, the ATO volume copy comes from VolumeSeries, matching the
                    // substitution made for the database side above.
                    if (studyCache.ATOVolumeSeries != null)
                        if (this.instrument.InstData.InstType == InstrumentType.IX)
                            ATOVolumeList = new List<double>(studyCache.VolumeSeries);
                        else
                            ATOVolumeList = new List<double>(studyCache.ATOVolumeSeries);
                    if (studyCache.ValueSeries != null)
                        ValueList = new List<double>(studyCache.ValueSeries);
                    if (studyCache.BuyValueSeries != null)
                        BuyValueList = new List<double>(studyCache.BuyValueSeries);
                    if (studyCache.SellValueSeries != null)
                        SellValueList = new List<double>(studyCache.SellValueSeries);
                    if (studyCache.ATOValueSeries != null)
                        if (this.instrument.InstData.InstType == InstrumentType.IX)
                            ATOValueList = new List<double>(studyCache.ValueSeries);
                        else
                            ATOValueList = new List<double>(studyCache.ATOValueSeries);
                    // Each real-time bar up to the current one is looked up by exact time among
                    // the database bars. A matching database row is dropped, so the real-time bar
                    // replaces it when the bars are appended below.
                    for (int i = 0; i <= layerCurbar; i++)
                    {
                        DateTime dt= studyCache.TimeSeries[i];
                        int index = newCache.TimeSeries.IndexOf(dt);
                        
                        if (index >= 0)
                        {
                             // The time is removed even when the index has no matching price row.
                             // The other series are touched only when the index is inside
                             // OpenSeries.
                             newCache.TimeSeries.RemoveAt(index);
                            if (index < newCache.OpenSeries.Count)
                            {
                                // A NaN in a real-time series at bar i is filled from the database
                                // row before that row is discarded. For example, a NaN buy volume
                                // at i takes the database buy volume at index.
                                if (OpenInterestList != null && OpenInterestList.Count > i && Double.IsNaN(OpenInterestList[i]))
                                    OpenInterestList[i] = this.instrument.InstData.InstType == InstrumentType.FUTURE ? newCache.OpenInterestSeries[index] : newCache.ValueSeries[index];
                                if (BuyVolumeList != null && BuyVolumeList.Count > i && Double.IsNaN(BuyVolumeList[i]))
                                    BuyVolumeList[i] = newCache.BuyVolumeSeries[index];
                                if (SellVolumeList != null && SellVolumeList.Count > i && Double.IsNaN(SellVolumeList[i]))
                                    SellVolumeList[i] = newCache.SellVolumeSeries[index];
                                if (ATOVolumeList != null && ATOVolumeList.Count > i && Double.IsNaN(ATOVolumeList[i]))
                                    ATOVolumeList[i] = this.instrument.InstData.InstType == InstrumentType.IX ? newCache.VolumeSeries[index] : newCache.ATOVolumeSeries[index];
                                if (ValueList != null && ValueList.Count > i && Double.IsNaN(ValueList[i]))
                                    ValueList[i] = newCache.ValueSeries[index];
                                if (BuyValueList != null && BuyValueList.Count > i && Double.IsNaN(BuyValueList[i]))
                                    BuyValueList[i] = newCache.BuyValueSeries[index];
                                if (SellValueList != null && SellValueList.Count > i && Double.IsNaN(SellValueList[i]))
                                    SellValueList[i] = newCache.SellValueSeries[index];
                                if (ATOValueList != null && ATOValueList.Count > i && Double.IsNaN(ATOValueList[i]))
                                    ATOValueList[i] = this.instrument.InstData.InstType == InstrumentType.IX ? newCache.ValueSeries[index] : newCache.ATOValueSeries[index];

                                // Every series loses the same index, which keeps all database
                                // series the same length as one another.
                                newCache.HighSeries.RemoveAt(index);
                                newCache.LowSeries.RemoveAt(index);
                                newCache.OpenSeries.RemoveAt(index);
                                newCache.CloseSeries.RemoveAt(index);
                                newCache.VolumeSeries.RemoveAt(index);
                                newCache.OpenInterestSeries.RemoveAt(index);
                                newCache.ValueSeries.RemoveAt(index);
                                newCache.BuyVolumeSeries.RemoveAt(index);
                                newCache.SellVolumeSeries.RemoveAt(index);
                                newCache.ATOVolumeSeries.RemoveAt(index);
                                newCache.BuyValueSeries.RemoveAt(index);
                                newCache.SellValueSeries.RemoveAt(index);
                                newCache.ATOValueSeries.RemoveAt(index);
                            }
                        }

                    }
                    // A non-zero BarsForward means the window extends past the current bar. The
                    // current bar is then appended even if its open is NaN.
                    int barForward = studyCache.BarWindow.BarsForward;
                    bool mergedForward = barForward != 0;
                    // The last database time left after overlap removal. It is the lower bound of
                    // the delay window below, and stays MinValue when no database bars remain.
                    DateTime lastTime = newCache.TimeSeries.Count > 0 ? newCache.TimeSeries.Last() : DateTime.MinValue;
                   
                    for (int i = 0; i <= layerCurbar; i++)
                    {
                        bool NeedRest = false;


                        if (studyCache.OpenSeries.Count > i)
                        {
                            bool NotDelayed = true;
                            // For delayed or snapshot data on bars under thirty minutes, an empty
                            // real-time bar (NaN open) lying strictly between lastTime and
                            // rtRefDateTime is skipped entirely, not even its time is added. This
                            // keeps the gap that delayed data has not yet reached.
                            if (dbStudyCache.Delay || dbStudyCache.Snapshot)
                            {
                                if (studyCache.IsLessThanThirtyMinute)
                                {
                                    DateTime processTime = studyCache.TimeSeries[i];
                                    if ((Double.IsNaN(studyCache.OpenSeries[i])) && processTime > lastTime && processTime < rtRefDateTime)
                                        NotDelayed = false;
                                }
                            }
                            if (NotDelayed)
                            {
                                // A full row is appended when the bar has an open price, or when
                                // it is the current bar and forward bars are on. Missing volume,
                                // value or split series entries become NaN.
                                if (!Double.IsNaN(studyCache.OpenSeries[i]) || mergedForward && i == layerCurbar)
                                {

                                    newCache.HighSeries.Add(studyCache.HighSeries[i]);
                                    newCache.LowSeries.Add(studyCache.LowSeries[i]);
                                    newCache.OpenSeries.Add(studyCache.OpenSeries[i]);
                                    newCache.CloseSeries.Add(studyCache.CloseSeries[i]);
                                    newCache.TimeSeries.Add(studyCache.TimeSeries[i]);
                                    newCache.VolumeSeries.Add(studyCache.VolumeSeries != null && studyCache.VolumeSeries.Count > i ? studyCache.VolumeSeries[i] : Double.NaN);
                                    Double OpenInterest = OpenInterestList != null && OpenInterestList.Count > i ? OpenInterestList[i] : Double.NaN;
                                    newCache.OpenInterestSeries.Add(OpenInterest);
                                    newCache.BuyVolumeSeries.Add(BuyVolumeList != null && BuyVolumeList.Count > i ? BuyVolumeList[i] : Double.NaN);
                                    newCache.SellVolumeSeries.Add(SellVolumeList != null && SellVolumeList.Count > i ? SellVolumeList[i] : Double.NaN);
                                    newCache.ATOVolumeSeries.Add(ATOVolumeList != null && ATOVolumeList.Count > i ? ATOVolumeList[i] : Double.NaN);
                                    newCache.ValueSeries.Add(ValueList != null && ValueList.Count > i ? ValueList[i] : Double.NaN);
                                    newCache.BuyValueSeries.Add(BuyValueList != null && BuyValueList.Count > i ? BuyValueList[i] : Double.NaN);
                                    newCache.SellValueSeries.Add(SellValueList != null && SellValueList.Count > i ? SellValueList[i] : Double.NaN);
                                    newCache.ATOValueSeries.Add(ATOValueList != null && ATOValueList.Count > i ? ATOValueList[i] : Double.NaN);

                                }
                                else if (!mergedForward)
                                {
                                    NeedRest = true;
                                }
                            }
                        }
                        else 
                            NeedRest = true;

                        if(NeedRest)
                             //for SOD with forward bars, will reach here
                            newCache.TimeSeries.Add(studyCache.TimeSeries[i]);
                    }
                    // Later bars always get their time. The first barForward - layerCurbar of them
                    // also get NaN price rows. For example, with BarsForward 5 and layerCurbar 2,
                    // three later bars get NaN rows and any beyond that get only a time.
                    int remainingForward = barForward - layerCurbar;
                    for (int i = layerCurbar+1; i < studyCache.TimeSeries.Count; i++)
                    { 
                        newCache.TimeSeries.Add(studyCache.TimeSeries[i]);
                        if (remainingForward > 0)
                        {
                            //add just to meet the count request, this won't happen on delayed data with forward bar
                            newCache.HighSeries.Add(Double.NaN);
                            newCache.LowSeries.Add(Double.NaN);
                            newCache.OpenSeries.Add(Double.NaN);
                            newCache.CloseSeries.Add(Double.NaN);
                            newCache.VolumeSeries.Add(Double.NaN);
                            newCache.OpenInterestSeries.Add(Double.NaN);
                            newCache.BuyVolumeSeries.Add(Double.NaN);
                            newCache.SellVolumeSeries.Add(Double.NaN);
                            newCache.ATOVolumeSeries.Add(Double.NaN);
                            newCache.ValueSeries.Add(Double.NaN);
                            newCache.BuyValueSeries.Add(Double.NaN);
                            newCache.SellValueSeries.Add(Double.NaN);
                            newCache.ATOValueSeries.Add(Double.NaN);
                            remainingForward--;
                        }
                    }
                    newCache.RealTimeDateTime = rtRefDateTime;
                    // The position of the reference time in the merged series. It depends on the
                    // reference bar itself having been added, and not skipped, above.
                    newCache.RealtimeCurBar = newCache.TimeSeries.IndexOf(rtRefDateTime);
                }
            }
            catch (Exception)
            {
                return null;
               
            }
           // An exception yields null rather than a partly built cache.
           return newCache;
        }

    }

    /// <summary>
    /// Keyed by each expression's Instrument. Every insertion reassigns colors to all items.
    /// </summary>
    public class ChartExpressionCollection : SelreVel.Collections.ObjectModel.ObservableKeyedCollection<IInstrument, ChartExpression>
    {

        /// <summary>
        /// Starting index into the StudyColors palette for the first expression.
        /// </summary>
        int firstColor;
        bool useColor;
        StudyColors colors = new StudyColors();

        public ChartExpressionCollection()
        { }

        protected override IInstrument GetKeyForItem(ChartExpression item)
        {
            return item.Instrument;
        }

        protected override void InsertItem(int index, ChartExpression item)
        {
            base.InsertItem(index, item);
            SetColorsImpl();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            // Colors are reassigned only when one expression is left. Unless UseColor is set, that
            // expression stops using a color, and removals that leave more than one keep the
            // existing colors.
            if (Count == 1)
            {
                SetColorsImpl();
            }
        }

        public int FirstColor
        {
            get { return firstColor; }
            set
            {
                if (firstColor != value)
                {
                    firstColor = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("FirstColor"));
                }
                // Runs even when the value is unchanged, so assigning FirstColor always repaints
                // every expression.
                SetColorsImpl();
            }
        }

        public bool UseColor
        {
            get { return useColor; }
            // Changing this alone does not recolor the items. Colors update on the next insert,
            // qualifying removal or FirstColor assignment.
            set
            {
                if (useColor != value)
                {
                    useColor = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("UseColor"));
                }
            }
        }

        /// <summary>
        /// Writes the useColor field directly, so no UseColor change is raised. It forces
        /// FirstColor to 0 when coloring is off and then repaints through the FirstColor setter. It
        /// returns the number of expressions.
        /// </summary>
        public int SetColors(bool useColor, int firstColor)
        {
            this.useColor = useColor;
            FirstColor = useColor ? firstColor : 0;
            return Count;
        }

        private void SetColorsImpl()
        {
            // Items take consecutive palette entries in collection order. For example, with
            // firstColor 2 and three expressions, they get colors[2], colors[3] and colors[4]. A
            // single expression is colored only when useColor is set.
            if (useColor || Count > 1)
            {
                int next = firstColor;
                foreach (ChartExpression item in this)
                {
                    item.Color = colors[next++];
                    item.UseColor = true;
                }
            }
            else
            {
                foreach (ChartExpression  item in this)
                {
                    item.UseColor = false;
                }
            }
        }

    }
}
