using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Exchange;
using AM.SelreVel.Core.API.Instruments;
using SelreVel.Core.API.Price;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.API.Util;
using AM.SelreVel.Core.BaseCache.Instruments.Legacy;

namespace AM.SelreVel.Core.BaseCache.Instruments
{
    /// <summary>
    /// Generic instrument to move out of qquote; to prepare for architecture change
    /// </summary>
    public abstract class BaseInst
    {
        protected volatile InstrumentData instData = null;
        protected volatile FundamentalData fundData = null;
        /// <summary>
        /// bind field changes to client code; moving away from passing intraday bars to client
        /// L1 business logic
        /// </summary>
        public event OnFieldChanged _eOnNotifyFieldChange;
        public delegate void OnFieldChanged(InstFieldUpdate[] fieldUpdate);

        /// <summary>
        /// List of watchers that want to be notified whenever a new bar is added to the BarCache
        /// of one of the bar caches of this Instrument.
        /// </summary>
        private List<IBarCacheWatcher> barCacheWatchers = null;

        /// <summary>
        /// True while we are still waiting to hear that the SQ_ProductHeader page
        /// is no longer pending for an instrument.
        /// </summary>
        private bool stillWatching;

        /// <summary>
        /// time in UTC when inst was last accessed
        /// </summary>
        private DateTime lastAccessTime;

        /// <summary>
        /// True as soon as we've received the InstFieldsClient for fundamentals.
        /// <summary>
        protected bool watchingFundamentals = false;

        private List<IInstrumentWatcher> instFieldWatchers = new List<IInstrumentWatcher>();

        // A unique ID for this Instrument instance.  Separate from ServerInum, since Instrument objects
        // units of unique state.
        // Currently this is used only for debug, but might eventually be used for
        // data structures that prefer a value-type key since a SecurityList URL is not
        // the canonical reference for an Inst instance.  (e.g. the bar cache currently
        // uses the CodedSymbol string).
        private int id;
        /// <summary>
        /// counter for unique id/instances
        /// </summary>
        private static int NextInstId = 1;

        public abstract string Symbol
        {
            get;
        }

        public abstract string Description
        {
            get;
        }

        /// <summary>
        /// This is used to identify some of the 'time' fields normally time fields have a date associated with them but we want just the time
        /// some date
        /// </summary>
        private static DateTime dtAnyDay = DateTime.Now.Date;
        #region class declarations

        //DO NOT CHANGE THE ORDER!!!
        //This must match the ordering in the server instrumentProductDetail.cs.
        public enum PrimitiveBarWidth
        {        
            /// <summary>
            /// The numeric values are shared with the server, so members may only be appended.
            /// Inserting or reordering members changes the values on the wire.
            /// </summary>
            TIME_AND_SALES,
            ZERO_MINUTE,
            ONE_MINUTE,
            INTRADAY,
            DAILY,
            MAX_PBW,
            X_MINUTE
        }

        #endregion

        // After the instrument has been found on the server and the instrument
        // data has been sent back to the client, the Instrument is said to be
        // 'Watching' the values in the InstrumentData object.  This list contains
        // the list of InstFields that we are still Watching, to indicate which fields
        // will have to be updated in the InstrumentData in response to the arrival
        // of new data.

        protected volatile InstState instState;

        protected InstField [] currentlyWatchedInstFields = null;

        protected volatile string lookupSymbol = string.Empty;
        protected volatile string notFoundReason = string.Empty;

        /// <summary>instrument instance
        /// </summary>
        /// <param name="lookupSymbol">symbol to lookup</param>

        protected BaseInst(string lookupSymbol)
        {
            // Interlocked.Increment returns the value after incrementing, so ids start at 2 and
            // are unique across threads.
            this.id = Interlocked.Increment(ref NextInstId);
            SetPending(lookupSymbol);
        }

        internal virtual void SetPending(string lookupSymbol)
        {
            lock (this)
            {
                this.lookupSymbol = lookupSymbol;
                SetState(InstState.PENDING, null);
            }
        }


        /// <summary>
        /// mark instrument as found
        /// </summary>
        /// <param name="serverInum"></param>
        internal virtual void SetFound(int serverInum)
        {
            lock (this)
            {
                SetState(InstState.FOUND, null);
                CheckWatchingFundamentals();
            }
        }

        /// <summary>
        /// marks instrument as currently watching; made public for user defined instruments
        /// </summary>

        internal virtual void SetWatching()
        {
            lock (this)
            {
                SetState(InstState.WATCHING, null);
                lastAccessTime = DateTime.UtcNow;
            }
        }

        private void CheckWatchingFundamentals()
        {
            // The flag is only ever set true here, never cleared, so once fundamentals are watched
            // the check is skipped from then on.
            if (watchingFundamentals) return;

            if (currentlyWatchedInstFields == null) return;
            foreach (InstField instField in currentlyWatchedInstFields)
            {
                if (instField.IsFundamentalField)
                {
                    watchingFundamentals = true;
                    break;
                }
            }
        }

        /// <summary>
        /// set inst state
        /// </summary>
        /// <param name="state"></param>
        internal void SetState(InstState state, string message)
        {
            // The message argument is not stored; only the state changes.
            if (this.instState != state)
            {
                this.instState = state;
            }
        }

        /// <summary>mark instrument as stale and last access
        /// </summary>
        internal virtual void SetStaleData(string message)
        {
            lock (this)
            {
                SetState(InstState.STALE_DATA, message);
                this.lastAccessTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// return last access time in UTC
        /// </summary>
        internal DateTime LastAccessTime
        {
            get
            {
                return lastAccessTime;
            }
        }

        internal virtual bool StillWatching
        {
            get
            {
                return stillWatching;
            }

            set
            {
                stillWatching = value;
            }
        }


        /// <summary>marks instrument as not found
        /// </summary>
        /// <param name="lookupSymbol">last found symbol</param>

        internal virtual void SetNotFound(string lookupSymbol, string description)
        {

            lock (this)
            {
                // A null or empty description leaves any earlier notFoundReason in place.
                if (description != null && description.Length > 0)
                {
                    this.notFoundReason = description;
                }
                this.lookupSymbol = lookupSymbol;
                SetState(InstState.NOT_FOUND, description);
            }
        }

        /// <summary>return instance id
        /// </summary>
        public int Id
        {
            get { return id; }
        }

        /// <summary>gets look up symbol
        /// </summary>
        public virtual string LookupSymbol
        {
            get { return lookupSymbol; }
        }

        /// <summary>current state
        /// </summary>
        public InstState State
        {
            get { return instState; }
        }

        /// <summary>reason why this symbol is not found
        /// </summary>
        public string NotFoundReason
        {
            get
            {
                return notFoundReason;
            }
        }

        /// <summary>
        /// publish instrument data to outside world
        /// </summary>
        public virtual InstrumentData InstData
        {
            get
            {
                return instData;
            }
        }

        /// <summary>
        /// publish instrument fundamental data to outside world
        /// </summary>
        internal virtual FundamentalData FundData
        {
            get { return fundData; }
        }

        /// <summary>Get the InstFields/InstFieldClient key set for which this security is currently registered.
        /// </summary>
        /// <returns>the currentlyWatchedInstFields</returns>
        public InstField [] GetCurrentlyWatch()
        {
            return currentlyWatchedInstFields;
        }

        /// <summary>Erase all concept of previously watched Inst fields
        /// </summary>
        public void ClearCurrentWatch()
        {
            currentlyWatchedInstFields = null;
        }

        /// <summary>Set the InstFields/InstFieldClient key set for which this security is currently registered.
        /// </summary>
        /// <param name="fieldList"></param>
        public void SetCurrentWatch(List<InstField> fieldList)
        {
            // The first call copies the list as it is and sets stillWatching. Later calls merge
            // the existing fields into the caller's own list, which is modified, without adding
            // duplicates.
            if (currentlyWatchedInstFields == null)
            {
                var newCurrentlyWatchedInstFields = new InstField[fieldList.Count];
                for (int i = 0; i < newCurrentlyWatchedInstFields.Length; i++)
                {
                    newCurrentlyWatchedInstFields[i] = fieldList[i];
                }
                currentlyWatchedInstFields = newCurrentlyWatchedInstFields;
                stillWatching = true;
            }
            else
            {
                for (int i = 0; i < currentlyWatchedInstFields.Length; i++)
                {
                    if (!fieldList.Contains(currentlyWatchedInstFields[i]))
                    {
                        fieldList.Add(currentlyWatchedInstFields[i]);
                    }
                }
                currentlyWatchedInstFields = fieldList.ToArray();
            }
        }

        /// <summary>Remove Inst field set from the key set that this security is registered upon
        /// </summary>
        /// <param name="fieldList">the list to be cleared</param>
        public void RemoveCurrentWatch(List<InstField> fieldList)
        {
	        // An empty list is a no-op. A null list passes this check and then fails on
	        // fieldList.Count further down.
	        if (fieldList != null && fieldList.Count == 0) return;
            if (currentlyWatchedInstFields == null) return;
      			
            List<InstField> m_currentlyWatchedInstFields = new List<InstField>();
            for (int i = 0; i < currentlyWatchedInstFields.Length; i++)
            {
                m_currentlyWatchedInstFields.Add(currentlyWatchedInstFields[i]);
            }

            // List.Remove drops only the first match, so a field that was watched twice keeps one
            // copy.
            for (int i = 0; i < fieldList.Count; i++)
            {
                if (m_currentlyWatchedInstFields.Contains(fieldList[i]))
                {
                    m_currentlyWatchedInstFields.Remove(fieldList[i]);
                }
            }

            currentlyWatchedInstFields = m_currentlyWatchedInstFields.ToArray();
        }

        /// <summary>number of field watchers
        /// </summary>
        internal int NumInstFieldWatchers
        {
            get
            {
                // This throws if instFieldWatchers has never been assigned.
                return this.instFieldWatchers.Count;
            }
        }

        /// <summary>set instrument data
        /// </summary>
        /// <param name="data">to set</param>
        internal void SetInstrumentData(InstrumentData data)
        {
            instData = data;
        }


        /// <summary>apply instrument new replace and send mods to client
        /// </summary>
        /// <param name="newData">new values</param>
        /// <param name="transitionedToReal">this symbol now has a server inum, it has become real, and this is the first updates</param>
        /// <param name="fullUpdate">This is a single instrument full update message containing all the instrument fields</param>

        internal bool ApplyInstUpdate(InstrumentData newData, bool transitionedToReal, bool fullUpdate)
        {
            // Take the old snapshot before overwriting instData so that the two can be compared.
            InstrumentData currData = InstData;
            instData = newData;
            // Determine which fields were changed and save them in the object.
            if (currentlyWatchedInstFields != null)
            {
                CalcChangedInstFields(currData, newData, lastChanged: true);
            }

            // Recycle the currData's MultiTab.
            LegacyInstrument.myByteArraySet.recycleByteArray(currData.LegacyContractRawBytes);
            return true;
        }

        private int NextCycleCount(int oldCycleCount)
        {
            oldCycleCount++;
            if (oldCycleCount > MAX_CYCLE_COUNT) oldCycleCount = 0;
            return oldCycleCount;
        }

        /// <summary>
        /// Cycle counts wrap to 0 after 65535.
        /// </summary>
        private const int MAX_CYCLE_COUNT = UInt16.MaxValue;

        private void CalcChangedInstFields(InstrumentData oldData, InstrumentData newData, bool lastChanged)
        {            
            // Changed fields are ordered by their id.
            List<InstField> allFields = InstField.AllFields.OrderBy(x => x.Id).ToList();

            //re adjust the known change fields
            if (currentlyWatchedInstFields == null) return;
            // Once the new security info has been stored in the bitarray, notify Intraday.
            BitArray changedFields = new BitArray(InstField.InstFieldCount);
            List<TimeAndSalesTick> ticksSinceLastUpdate;

            foreach (InstField field in currentlyWatchedInstFields)
            {
                if (!field.IsInstDataField)
                {
                    continue;
                }

                bool fieldChanged = false;
                // An old snapshot with ServerInum zero is treated as the first server update, so
                // every watched field counts as changed.
                if (oldData.ServerInum == 0)
                {
                    // If the stored data is zero'd out, this is the first update from the server
                    // so force it to be considered different from zero or null.
                    fieldChanged = true;
                }
                else
                {
                    object oldField = field.GetFieldFromInstrumentData(oldData);
                    object newField = field.GetFieldFromInstrumentData(newData);
                    // A field that is null in both snapshots never counts as changed. A field that
                    // goes from null to a value always counts as changed.
                    if (oldField != null || newField != null)
                    {
                        fieldChanged |= oldField == null || (!oldField.Equals(newField));
                    }
                }
                changedFields[field.Id] = fieldChanged;
            }
            // The teleTool guys needs access to the time and sales for real time updates to
            // their graph.  Normally, you want to only pass endOfBar ticks here, but we can't
            // figure out what eob's look like without any code to keep the state of the
            // last tick (also, a tick can be both an EOB and have a new price).  That's
            // why masterTableTicks will have both cases; you're going to have to figure it
            // out for now.  Maybe future DDE clients know how to deal with it better.
            ticksSinceLastUpdate = newData.NewTicksSinceLastUpdate(oldData);

            //always prevent a duplicate entries by setting the tts field as not changed inside this function, the caller will send the non filtered ticks if the last change flag.
            changedFields[InstField.TIMEANDSALESTICKS.Id] = false;

            if (ticksSinceLastUpdate != null && ticksSinceLastUpdate.Count > 0)
            {
                for (int i = 0; i < ticksSinceLastUpdate.Count; i++)
                    if (ticksSinceLastUpdate[i].FormatBate().Trim() == "t")
                    {
                        changedFields[InstField.TIMEANDSALESTICKS.Id] = true;
                    }
            }

            NotifyChangedInstFields(changedFields, newData.Symbol, oldData, newData, null, null);
        }

        /// <summary>
        /// This returns true for the last-trade, trend, bate, last-tick price, volume and time, and
        /// last-exchange fields.
        /// </summary>
        protected bool checkFlat(InstField instField)
        {
            switch (instField.InstFieldVal)
            {
                case InstField.Vals.LAST:
                case InstField.Vals.TREND:
                case InstField.Vals.BATE:
                case InstField.Vals.LAST_TIME:
                case InstField.Vals.LAST_PRICE1:
                case InstField.Vals.LAST_PRICE2:
                case InstField.Vals.LAST_PRICE3:
                case InstField.Vals.LAST_PRICE4:
                case InstField.Vals.LAST_PRICE5:
                case InstField.Vals.LAST_PRICE6:
                case InstField.Vals.LAST_PRICE7:
                case InstField.Vals.LAST_PRICE8:
                case InstField.Vals.LAST_TICKVOL:
                case InstField.Vals.LAST_TICKVOL1:
                case InstField.Vals.LAST_TICKVOL2:
                case InstField.Vals.LAST_TICKVOL3:
                case InstField.Vals.LAST_TICKVOL4:
                case InstField.Vals.LAST_TICKVOL5:
                case InstField.Vals.LAST_TICKVOL6:
                case InstField.Vals.LAST_TICKVOL7:
                case InstField.Vals.LAST_TICKVOL8:
                case InstField.Vals.LAST_TICKTIME1:
                case InstField.Vals.LAST_TICKTIME2:
                case InstField.Vals.LAST_TICKTIME3:
                case InstField.Vals.LAST_TICKTIME4:
                case InstField.Vals.LAST_TICKTIME5:
                case InstField.Vals.LAST_TICKTIME6:
                case InstField.Vals.LAST_TICKTIME7:
                case InstField.Vals.LAST_TICKTIME8:
                case InstField.Vals.LAST_EXCH:
                    return true;
            }
            return false;
        }

        /// <summary>set fundamental data
        /// </summary>
        /// <param name="data">to set</param>
        internal void SetFundamentalData(FundamentalData data)
        {
            fundData = data;
        }

        /// <summary>apply update to fundamental data to instrument, notify changes to client via news feed
        /// </summary>
        /// <param name="newData"></param>
        internal void ApplyFundamentalUpdate(FundamentalData newData)
        {
            FundamentalData oldData = this.fundData;
            //re adjust the known change fields
            if (currentlyWatchedInstFields == null) return;
            // On the first fundamental update there is nothing to compare against, so every
            // watched field is flagged. The flags are also narrowed again later inside
            // NotifyChangedInstFields.
            if (fundData == null)
            {
                this.fundData = newData;

                // This means the fields have been sent through on a LeagacySecurityUpdate.
                // Need to copy those fields into the instData.
                // Once the new fundamental info has been copied, notify Intraday if it is watching fundamental fields.

                // We need to notify the news feed in this case, even though all fields haven't technically changed.
                BitArray changedFields1 = new BitArray(InstField.InstFieldCount);
                foreach (InstField field in currentlyWatchedInstFields)
                {
                    changedFields1[field.Id] = true;
                }
                changedFields1[InstField.TIMEANDSALESTICKS.Id] = false;
                NotifyChangedInstFields(changedFields1, newData.Symbol, null, null, oldData, newData);
            }
            else
            {
                // The field is replaced before the comparison, and oldData still holds the
                // previous instance.
                this.fundData = newData;
                // Determine which fields were changed and save them in the object.
                CalcChangedFundamentalFields(oldData, fundData);
            }
        }

        /// <summary>calculate fundamentals field changes and notify client
        /// </summary>
        /// <param name="oldData"></param>
        /// <param name="newData"></param>
        private void CalcChangedFundamentalFields(FundamentalData oldData, FundamentalData newData)
        {
            // Now that all fields are in the newest fundamental data, we can find out what has
            // changed.
            // Since all the fields exist in both the old and new instances, just iterate through
            // the fields and compare equality.

            if (currentlyWatchedInstFields == null) return;
            BitArray changedFields = new BitArray(InstField.InstFieldCount);
            foreach (InstField field in currentlyWatchedInstFields)
            {
                if (!field.IsFundamentalField)
                {
                    continue;
                }

                bool fieldChanged = false;
                // An old snapshot with Inum zero is treated as the first update, so every watched
                // fundamental field counts as changed.
                if (oldData.Inum == 0)
                {
                    // If the stored data is zero'd out, this is the first update from the server
                    // so force it to be considered different from zero or null.
                    fieldChanged = true;
                }
                else
                {
                    object oldField = field.GetFieldFromFundamentalData(oldData);
                    object newField = field.GetFieldFromFundamentalData(newData);
                    if (oldField != null || newField != null)
                    {
                        fieldChanged |= oldField == null || (!oldField.Equals(newField));
                    }
                }
                changedFields[field.Id] = fieldChanged;
            }
            // The fundamental arguments are passed here as new then old, the reverse of the
            // first-update call above. NotifyChangedInstFields does not read them, so the swap has
            // no effect there.
            NotifyChangedInstFields(changedFields, newData.Symbol, null, null, newData, oldData);
        }

        protected void NotifyChangedInstFields(BitArray changedFields, string symbol,
            InstrumentData mtabOld, InstrumentData mtabNew,
            FundamentalData fundDataOld, FundamentalData fundDataNew)
		{

            // This is called for each subscriber that needs to know what has been updated inside
            // this particular Security instance.  Intraday will want to be notified even if
            // no fields have changed as it needs to get symbol/description.  In that case,
            // we pass a null changedFields.

            // Ask which InstFields were actually 'watched' by the subscriber in the past,
            // and pick out the subset of those that have changed.
            IQuoteField[] watchedFields = currentlyWatchedInstFields;

            // Only changes to fields that are still watched are reported. A null mask stops
            // notification altogether.
            BitArray fieldNumBits = InstField.buildBitArray(watchedFields);
            if (fieldNumBits == null) return;

            // Clone before the And so that the caller's BitArray is not overwritten.
            BitArray interestingChangedFields = (BitArray) changedFields.Clone();
            interestingChangedFields.And(fieldNumBits);

            InstField[] interestingChangedFieldArray = InstField.getInstFields(interestingChangedFields);
            if (interestingChangedFieldArray.Length == 0)
            {
                // Nothing interesting to report.
                return;

            }

            // The array is sized for every changed field, but a time-and-sales field with no new
            // ticks leaves its slot null. Handlers can therefore receive trailing null entries.
            InstFieldUpdate[] instFieldUpdateArray = new InstFieldUpdate[interestingChangedFieldArray.Length];

            int i = 0;
            foreach (InstField field in interestingChangedFieldArray)
            {
                if (field.Id != InstField.TIMEANDSALESTICKS.Id)
                {
                    BaseFieldUpdate updateField = GetUpdateField(field);
                    instFieldUpdateArray[i] = new InstFieldUpdate(field, updateField);
                    instFieldUpdateArray[i++].Symbol = symbol;
                }
                else
                {
                    StringBuilder sbTicks  = new StringBuilder();
                    // Tick prices use the instrument's general scale.
                    AspenScale scale = AspenScale.scaleFactory(InstData.Scale);
                    List<TimeAndSalesTick> newTicksSinceLastUpdate = mtabNew.NewTicksSinceLastUpdate(mtabOld);
                    if (newTicksSinceLastUpdate != null && newTicksSinceLastUpdate.Count > 0)
                    {
                        for (int i1 = 0; i1 < newTicksSinceLastUpdate.Count; i1++)
                        {
                            if (i1 > 0)
                            {
                                sbTicks.Append("|");
                            }
                            // Each tick is formatted as "time,price,volume,bate,bateEx". The time
                            // is in invariant en-US 24-hour form, and ticks are separated by "|".
                            sbTicks.Append(string.Format("{0},{1},{2},{3},{4}", 
                                newTicksSinceLastUpdate[i1].Time.ToString("yyyy-MM-dd HH:mm:ss", new CultureInfo("en-US")),
                                priceFactory(newTicksSinceLastUpdate[i1].Price, scale).ToString(),
                                newTicksSinceLastUpdate[i1].FormatVolume(),
                                newTicksSinceLastUpdate[i1].FormatBate(),
                                newTicksSinceLastUpdate[i1].FormatBateEx()));
                        }

                        var baseField = new StringField(sbTicks.ToString());
                        instFieldUpdateArray[i] = new InstFieldUpdate(field, baseField);
                        instFieldUpdateArray[i++].Symbol = symbol;
                    }
                }
            }

            ProcessFieldChange(instFieldUpdateArray);
        }

        private void ProcessFieldChange(InstFieldUpdate[] fieldUpdateArray)
        {
           // This raises the event only when a handler is subscribed.
           OnFieldChanged handler = _eOnNotifyFieldChange;
           if (handler != null) handler(fieldUpdateArray);
        }

        /// <summary>Given an InstField, return the value as a proper typed boxed value that the UI 
        /// end of things is expecting.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public BaseFieldUpdate GetUpdateField(InstField field)
        {
            try
            {
                // Option fields always produce a gap here, whatever their update type.
                if (field.IsOptField)
                {
                    return AspenPrice.Gap;
                }

                switch (field.UpdateFieldType)
                {
                    case BaseFieldUpdate.FieldType.ASPEN_PRICE:
                        {
                            int price = (int)field.GetFieldFromInstrument(this);
                            AspenScale scale = AspenScale.scaleFactory(InstData.Scale);
                            //strike is a special case-strike scale is stored in the exra field because the strike overrides the generic scale for the secondable...
                            if (field.InstFieldVal == InstField.Vals.STRIKE)
                            {
                                // Strike prices use their own scale from StrikeScale rather than
                                // the instrument's general scale.
                                scale = AspenScale.scaleFactory((InstEnums.ScaleFactors)InstData.StrikeScale);
                            }
                            //Future ask5 and Futures Bid5 are for display only and not present in the tick table, so add the delta when displaying to the ui...
                            if (field.InstFieldVal == InstField.Vals.FUTURE_ASK5PRICE || field.InstFieldVal == InstField.Vals.FUTURE_BID5PRICE)
                            {
                                // Instrument.MaxBidAskDelta marks a missing level-5 price, so it
                                // is shown as zero instead of having the base added.
                                if (price == Instrument.MaxBidAskDelta)
                                {
                                    price = 0;
                                }
                                else
                                {
                                    // When BidAskBase is above 1,000,000, the stored delta is
                                    // first raised by the general scale's digit count and then the
                                    // base is added. For example, with 2 digits, a delta of 5 and
                                    // a base of 2,000,000 give 5 * 100 + 2,000,000 = 2,000,500.
                                    if (InstData.BidAskBase > 1000000)
                                    {
                                        //futures.dat uses the general scale in place of the bid/ask post 5 scale, if the general scale indicates 3 digits, we need to add those digits, since the difference does not affect scaling computations.
                                        price = ((int)(price * Math.Pow(10, scale.NumDigits))) + InstData.BidAskBase;
                                    }
                                    else
                                    {
                                        //step 1 recoveer the b5 price we had stored on the dat file
                                        price = price + InstData.BidAskBase;
                                    }
                                }
                            }
                            return priceFactory(price, scale);
                        }

                    case BaseFieldUpdate.FieldType.BATE:
                        return new BateField((AspenBate)field.GetFieldFromInstrument(this));

                    case BaseFieldUpdate.FieldType.BOOLEAN:
                        return new BooleanField((Boolean)field.GetFieldFromInstrument(this));

                    case BaseFieldUpdate.FieldType.DIRECTION:
                        if (field.InstFieldVal == InstField.Vals.TREND)
                        {
                            return ComputeTrend();
                        }
                        else
                        {
                            return new DirectionField((DirectionField.Direction)field.GetFieldFromInstrument(this));
                        }

                    case BaseFieldUpdate.FieldType.DOUBLE:
                        return new DoubleField((float)field.GetFieldFromInstrument(this));

                    case BaseFieldUpdate.FieldType.FULLTICK:
                        return ComputeFullTick(field);

                    case BaseFieldUpdate.FieldType.INSTRUMENT_TYPE:
                        return new InstTypeField((InstrumentType)field.GetFieldFromInstrument(this));

                    case BaseFieldUpdate.FieldType.INT:
                        if (field.InstFieldVal == InstField.Vals.INST_TYPE)
                        {
                            return new IntField(((InstrumentType)field.GetFieldFromInstrument(this)).Type);
                        }
                        else if (field.GetFieldFromInstrument(this) == null)
                        {
                            return AspenPrice.Gap;
                        }
                        else
                            return new IntField((int)field.GetFieldFromInstrument(this));

                    case BaseFieldUpdate.FieldType.MULTIPRICE:
                        return AspenPrice.Gap;

                    case BaseFieldUpdate.FieldType.SCALE:
                        return AspenScale.scaleFactory((InstEnums.ScaleFactors)field.GetFieldFromInstrument(this));

                    case BaseFieldUpdate.FieldType.STRING:
                        switch (field.InstFieldVal)
                        {
                            // Use a recomputed Symbol and not the Symbol received from the MTAB.
                            case InstField.Vals.SYMBOL:
                                return new StringField(Symbol);
                            // Use a recomputed Symbol and not the Symbol received from the MTAB.
                            case InstField.Vals.LSYMBOL:
                                return new StringField(lookupSymbol);
                            // Description recomputed above.
                            case InstField.Vals.DESCRIPTION:
                                return new StringField(Description);
                            // All the Exchange vals are actually character exchange codes
                            case InstField.Vals.MARKET_CENTER:
                                return GetMarketCenter();
                            case InstField.Vals.CONDITION:
                                int codeInt = (int)field.GetFieldFromInstrument(this);
                                if (codeInt == 0)
                                {
                                    return StringField.Gap;
                                }
                                else
                                {
                                    // A condition code of zero means no condition, so a gap is
                                    // shown. Any other code is shown as a single character.
                                    return new StringField(char.ToString((char)codeInt));
                                }
                            case InstField.Vals.BID_EXCH:
                            case InstField.Vals.ASK_EXCH:
                            case InstField.Vals.TRADE_EXCH:
                            case InstField.Vals.LAST_EXCH:
                            case InstField.Vals.BEST_BID_SOURCE:
                            case InstField.Vals.BEST_ASK_SOURCE:
                                int charCode = (int)field.GetFieldFromInstrument(this);
                                return new StringField(char.ToString((char)charCode));

                            // Objtain the exchange string from the lingraph.dat table
                            case InstField.Vals.EXCHANGE:
                                int excCode1 = (int)field.GetFieldFromInstrument(this);
                                // An exchange code missing from the collection is shown as
                                // "Unknown" followed by the code, rather than failing.
                                ExchangeInfo excInfo1 = (ExchangeCollection.Instance).GetExchangeInfo(excCode1);
                                if (excInfo1 == null)
                                {
                                    return new StringField("Unknown " + excCode1);
                                }
                                else
                                {
                                    return new StringField(excInfo1.Name);
                                }
                            case InstField.Vals.EXCHDESC:
                                int excCode2 = (int)field.GetFieldFromInstrument(this);
                                ExchangeInfo excInfo2 = (ExchangeCollection.Instance).GetExchangeInfo(excCode2);
                                if (excInfo2 == null)
                                {
                                    return new StringField("Unknown " + excCode2);
                                }
                                else
                                {
                                    return new StringField(excInfo2.Description);
                                }
                        }
                        return new StringField((string)field.GetFieldFromInstrument(this));

                    case BaseFieldUpdate.FieldType.TIME:
                        BaseFieldUpdate retVal1 = AspenPrice.Gap;

                        if (IsTODField(field))
                        {
                            var milliSecFromMidnight = (int)field.GetFieldFromInstrument(this);

                            switch (field.InstFieldVal)
                            {
                                case InstField.Vals.OPEN_TIME:
                                case InstField.Vals.OPEN_TIME1:
                                case InstField.Vals.OPEN_TIME2:
                                case InstField.Vals.OPEN_TIME3:
                                case InstField.Vals.OPEN_TIME4:
                                case InstField.Vals.CLOSE_TIME:
                                case InstField.Vals.CLOSE_TIME1:
                                case InstField.Vals.CLOSE_TIME2:
                                case InstField.Vals.CLOSE_TIME3:
                                case InstField.Vals.CLOSE_TIME4:
                                    if (milliSecFromMidnight < 0)
                                    {
                                        // Negative open and close times are shifted forward by
                                        // 1440. For example, -60 becomes 1380.
                                        milliSecFromMidnight = 1440 + milliSecFromMidnight;
                                    }
                                    break;
                            }

                            // The time zone always comes from the first OpenCloseTimes entry,
                            // whichever field is being converted.
                            var esternTZ = instData.OpenCloseTimes[0].TZInfo;

                            retVal1 = TimeField.TimeFieldFactory(milliSecFromMidnight, d => AspenTimeZoneInfo.ConvertToUTC(esternTZ, d), IsTZAdjustField(field), dtAnyDay);
                        }
                        else if (IsDateField(field))
                        {
                            retVal1 = new TimeField((DateTime)field.GetFieldFromInstrument(this), isDate: true);
                        }
                        else
                        {
                            var retVal = (DateTime)field.GetFieldFromInstrument(this);
                            // A timestamp more than ten days older than local now is shown as a
                            // date instead of a time of day.
                            if (DateTime.Now.Ticks - retVal.Ticks > TimeSpan.TicksPerDay * 10)
                            {
                                retVal1 = new TimeField(retVal, isDate: true);  //some times we get very old dates, this may be due to querusm before the exchange datafeed updated - in that case we want to show the date instead of the time
                            }
                            else
                            {
                                retVal1 = new TimeField(retVal, isDate: false);
                            }
                        }
                        return retVal1;

                    default:
                        break;
                }
                return AspenPrice.Gap;
            }
            catch (Exception ex)
            {
                // Any failure in reading or casting a field produces a gap value, so a single bad
                // field never stops the rest of the update array from being built.
                return AspenPrice.Gap;
            }
        }

        //given an InstField with a field type value of UpdateFieldType == BaseFieldUpdate.FieldType.TIME it computes if this field holds a time of day...

        private bool IsTODField(InstField field)
        {
            switch (field.InstFieldVal)
            {
                case InstField.Vals.BID_TOD:
                case InstField.Vals.BID_TOD2:
                case InstField.Vals.BID_TOD3:
                case InstField.Vals.BID_TOD4:
                case InstField.Vals.BID_TOD5:
                case InstField.Vals.BID_TOD6:
                case InstField.Vals.BID_TOD7:
                case InstField.Vals.ASK_TOD:
                case InstField.Vals.ASK_TOD2:
                case InstField.Vals.ASK_TOD3:
                case InstField.Vals.ASK_TOD4:
                case InstField.Vals.ASK_TOD5:
                case InstField.Vals.ASK_TOD6:
                case InstField.Vals.ASK_TOD7:
                case InstField.Vals.TRADE_TOD:
                case InstField.Vals.BEST_BID_TIME:
                case InstField.Vals.BEST_ASK_TIME:
                case InstField.Vals.OPEN_TIME:
                case InstField.Vals.OPEN_TIME1:
                case InstField.Vals.OPEN_TIME2:
                case InstField.Vals.OPEN_TIME3:
                case InstField.Vals.OPEN_TIME4:
                case InstField.Vals.CLOSE_TIME:
                case InstField.Vals.CLOSE_TIME1:
                case InstField.Vals.CLOSE_TIME2:
                case InstField.Vals.CLOSE_TIME3:
                case InstField.Vals.CLOSE_TIME4:
                    return true;
                    break;

                default:
                    return false;
                    break;
            }
        }

        //given an InstField with a field type value of UpdateFieldType == BaseFieldUpdate.FieldType.TIME it computes if this field needs a time zone adjustment...

        private bool IsTZAdjustField(InstField field)
        {
            switch (field.InstFieldVal)
            {
                case InstField.Vals.BID_TOD:
                case InstField.Vals.BID_TOD2:
                case InstField.Vals.BID_TOD3:
                case InstField.Vals.BID_TOD4:
                case InstField.Vals.BID_TOD5:
                case InstField.Vals.BID_TOD6:
                case InstField.Vals.BID_TOD7:
                case InstField.Vals.ASK_TOD:
                case InstField.Vals.ASK_TOD2:
                case InstField.Vals.ASK_TOD3:
                case InstField.Vals.ASK_TOD4:
                case InstField.Vals.ASK_TOD5:
                case InstField.Vals.ASK_TOD6:
                case InstField.Vals.ASK_TOD7:
                case InstField.Vals.TRADE_TOD:
                case InstField.Vals.BEST_BID_TIME:
                case InstField.Vals.BEST_ASK_TIME:
                case InstField.Vals.OPEN_TIME:
                case InstField.Vals.OPEN_TIME1:
                case InstField.Vals.OPEN_TIME2:
                case InstField.Vals.OPEN_TIME3:
                case InstField.Vals.OPEN_TIME4:
                case InstField.Vals.CLOSE_TIME:
                case InstField.Vals.CLOSE_TIME1:
                case InstField.Vals.CLOSE_TIME2:
                case InstField.Vals.CLOSE_TIME3:
                case InstField.Vals.CLOSE_TIME4:
                    return false; ;
                    break;

                default:
                    return true ;
                    break;
            }
        }
        /// <summary>
        /// Only the expiry, UPDOC and trade-date fields are shown as plain dates.
        /// </summary>
        public static bool IsDateField(InstField field)
        {
            switch (field.InstFieldVal)
            {
                case InstField.Vals.EXPIRE:
                case InstField.Vals.UPDOC:
                case InstField.Vals.TRADE_DATE:
                    return true;
                    break;

            }
            return false;
        }

        // Convert the code char to a string
        private StringField GetMarketCenter()
        {
            String exchangeString = "Unknown";
            // The "Unknown" default is always overwritten; the market center code is cast straight
            // to one character.
            exchangeString = new String((char)InstData.MarketCenter, 1);
            return new StringField(exchangeString);
        }

        // Compute FullTick field.
        private FullTick ComputeFullTick(InstField field)
        {
            TimeAndSalesTick tick;
            AspenScale scale = AspenScale.scaleFactory(InstData.Scale);

            switch (field.InstFieldVal)
            {
                case InstField.Vals.LAST:
                    return new FullTick(priceFactory(instData.Last, scale), instData.Bate, instData.LastSize);
                case InstField.Vals.LAST_PRICE1:
                    tick = instData.LastTick1; break;
                case InstField.Vals.LAST_PRICE2:
                    tick = instData.LastTick2; break;
                case InstField.Vals.LAST_PRICE3:
                    tick = instData.LastTick3; break;
                case InstField.Vals.LAST_PRICE4:
                    tick = instData.LastTick4; break;
                case InstField.Vals.LAST_PRICE5:
                    tick = instData.LastTick5; break;
                case InstField.Vals.LAST_PRICE6:
                    tick = instData.LastTick6; break;
                case InstField.Vals.LAST_PRICE7:
                    tick = instData.LastTick7; break;
                case InstField.Vals.LAST_PRICE8:
                    tick = instData.LastTick8; break;
                default:
                    // Fields that are not one of the last-price slots produce a gap tick with
                    // LastBate and size 0.
                    return new FullTick(AspenPrice.Gap, AspenBate.LastBate, 0);
            }
            return new FullTick(priceFactory(tick.Price, scale), tick.Bate, tick.Size);
        }

        // Create an AspenPrice with null handling done.
        private AspenPrice priceFactory(int feedPrice, AspenScale scale)
        {
            AspenPrice price = AspenPrice.Gap;
            // Instrument.NoNum marks a missing feed price, which becomes a gap rather than a
            // scaled value.
            if (feedPrice != Instrument.NoNum)
            {
                price = new AspenPrice(feedPrice, scale);
            }
            return price;
        }
        public string priceFactory2(int feedPrice, AspenScale scale)
        {
            AspenPrice price = AspenPrice.Gap;
            if (feedPrice != Instrument.NoNum)
            {
                price = new AspenPrice(feedPrice, scale);
            }


            // A missing price is returned as a newline string instead of formatted text.
            if (feedPrice == int.MinValue || price == AspenPrice.Gap || price.FeedPrice == Instrument.NoNum)
                return "\n";
            else
                return price.ToString();
        }

        // Compute the trend.
        private DirectionField ComputeTrend()
        {
            List<TimeAndSalesTick> masterTableTicks = InstData.MasterTableTicks;
            List<DirectionField.Direction> trendList = new List<DirectionField.Direction>();
            int trendCount = 0;
            // the version here is the legacy computation
            for (int i = 0; i < masterTableTicks.Count; i++)
            {
                TimeAndSalesTick tick = masterTableTicks[i];
                var bate = tick.Bate;

                // A bid or ask counts toward the trend only if the trade rules allow trading at
                // that side or at the midpoint. Trades always count, and settles count only when
                // they are not filtered.
                if (
                    (bate.MyBateCode == AspenBate.BateCode.ASK && (InstData.TradeRules & (InstEnums.TradeRules.MIDTRD | InstEnums.TradeRules.ASKTRD)) != 0) ||
                    (bate.MyBateCode == AspenBate.BateCode.BID && (InstData.TradeRules & (InstEnums.TradeRules.BIDTRD | InstEnums.TradeRules.MIDTRD)) != 0) ||
                    (bate.MyBateCode == AspenBate.BateCode.TRADE) || (bate.MyBateCode == AspenBate.BateCode.SETTLE && !bate.IsFiltered))
                {
                    if ((bate.MyBateExtension & AspenBate.BateExtension.UPTICK) != 0)
                    {
                        trendList.Add(DirectionField.Direction.UP);
                    }
                    else if ((bate.MyBateExtension & AspenBate.BateExtension.DNTICK) != 0)
                    {
                        trendList.Add(DirectionField.Direction.DOWN);
                    }
                    else
                    {
                        trendList.Add(DirectionField.Direction.FLAT);
                    }
                    // At most eight qualifying ticks are collected, in the order they appear in
                    // MasterTableTicks.
                    if (++trendCount == 8)
                    {
                        break;
                    }
                }
            }
            // With no qualifying ticks the trend is a gap, not flat.
            if (trendList.Count == 0)
            {
                return DirectionField.Gap;
            }
            return new DirectionField(trendList.ToArray());
        }
    }
}
