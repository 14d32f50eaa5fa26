/*
 * Builds and updates the series of a time series collection from an instrument's bar caches,
 * mapping each slot of the shared time array onto that instrument's trading sessions (VOCVs).
 * BuildBarsFromInstrument first calls BarToStartEnd to turn every slot time into a start/end
 * window clipped to session boundaries. It then fills each series of the instrument from the tick,
 * one-minute or intraday cache, and overlays merged TSE bar values where a TSE data manager
 * exists. AddTick later applies one live bar update to the matching slot, pads series as the time
 * array grows, and returns a DataEventArgs, or null when nothing visible changed. Both paths share
 * instToLastVolume, so a full build records the last volume bar that later ticks must not count
 * twice.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using SelreVel.Core.API.BarCaches;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Core.API.Util;
using SelreVel.Core.BaseCache.BarCacheHandler;
using SelreVel.Core.BaseCache.Instruments;
using static SelreVel.Core.BaseCache.Instruments.VOCVBuilder;
using SelreVel.Core.Util;
using SelreVel.Logging;

namespace SelreVel.Core.BaseCache.TimeSeries.DataManagers {
  internal class IntraDayDataMgr {
    private readonly static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Owning collection: it supplies the time array, session rules, bar width, per-instrument
    /// sessions and series, and receives the values written here.
    /// </summary>
    private TSCIntraDay tsc;

    /// <summary>
    /// Per instrument, the cache index and volume of the last bar whose volume went into the VOLUME
    /// series. BuildBarsFromInstrument seeds it, and AddTick reads and advances it so that a
    /// re-sent bar's volume replaces its earlier contribution.
    /// </summary>
    private ConcurrentDictionary<BaseInst, DataManagerUtil.VolumeAccumulator> instToLastVolume;

    internal IntraDayDataMgr(TSCIntraDay tsc) {
      this.tsc = tsc;
      instToLastVolume = new ConcurrentDictionary<BaseInst, DataManagerUtil.VolumeAccumulator>();
    }

    /// <summary>
    /// Maps each time in tsc.timeMgr.TimeArray to the span its bar covers inside a session, or to
    /// null when that span is inverted; a time falling between sessions gets no key at all.
    /// Precondition: vocvs is non-empty, since Max on an empty int sequence throws, and the slot
    /// times are distinct, since Dictionary.Add throws on a duplicate key.
    /// </summary>
    private IDictionary<DateTime, DateTimePair> BarToStartEnd(List<VOCV> vocvs, int barInterval) {
      IDictionary<DateTime, DateTimePair> result = new Dictionary<DateTime, DateTimePair>();

      // Scanning resumes from the session last matched, so with slot times in ascending order the
      // pass walks the session list once instead of once per slot.
      int startVocvIndex = 0;
      // Highest session number. Sessions carrying it are tested against the rule-selected valid
      // close, and earlier ones against ValidClose.
      int lastVocv = vocvs.Select(vocvItem => vocvItem.SessionNumber).Max();

      // Loop within tsc.timeMgr.TimeArray
      foreach (DateTime time in tsc.timeMgr.TimeArray) {
        for (int i = startVocvIndex; i < vocvs.Count; i++) {
          VOCV vocv = vocvs[i];
          bool isContiguosVocvs = false;

          if (tsc.TSCDataRules.ContainsSession(vocv.SessionNumber)) {
            DateTime vocvOpenTime = time;
            // The bar spans BarWidth minutes, including its first minute: with a width of 5 and a
            // time of 09:30, its last minute is 09:34.
            DateTime vocvCloseTime = time.AddMinutes(tsc.BarWidth.BarWidth - 1);
            if (vocv.SessionNumber < lastVocv) {
              if (vocv.ValidClose <= vocvOpenTime)
                continue;
            } else if (vocv.SelectedValidClose(tsc.TSCDataRules.AllData) <= vocvOpenTime)
              continue;

            // Stored before the between-sessions check, so the next slot starts from this session
            // even when this slot gets no entry.
            startVocvIndex = i;

            // Don't count bars between two sessions
            if (vocv.SelectedValidOpen(tsc.TSCDataRules.AllData) > vocvCloseTime)
              break;

            // If vocvOpenTime is in between the Session Valid Open and Close
            if (vocvOpenTime <= vocv.Open) {
              // A bar starting at or before the session open is moved to the rule-selected valid
              // open, or to Open itself when no valid open is set (MinValue).
              vocvOpenTime = vocv.SelectedValidOpen(tsc.TSCDataRules.AllData);
              if (vocvOpenTime.Equals(DateTime.MinValue))
                vocvOpenTime = vocv.Open;
            }
            // remove one minute from Valid close  (Valid Close = vocv.close-1)
            if (vocvCloseTime >= vocv.Close.AddMinutes(-1)) {
              // Near the session end, the close is pulled back to the valid close unless the next
              // session opens by the bar's last minute. In that case the bar spans both sessions
              // and is flagged, so BuildBarsFromInstrument re-checks each of its minutes against
              // the sessions.
              bool changeCloseTime = true;
              if ((i + 1) < vocvs.Count) {
                // check the bar end time for next vocv
                VOCV nextVocv = vocvs[i + 1];
                if (vocvCloseTime >= nextVocv.Open) {
                  // these are contiguos VOCVs
                  changeCloseTime = false;
                  isContiguosVocvs = true;
                }
              }
              if (changeCloseTime) {
                vocvCloseTime = vocv.SelectedValidClose(tsc.TSCDataRules.AllData);
                if (vocvCloseTime.Equals(DateTime.MinValue))
                  vocvCloseTime = vocv.Close.AddMinutes(-1);
                else
                  vocvCloseTime = vocvCloseTime.AddMinutes(-1);
              }
            }

            if (barInterval > 1) {
              // Aligns the start down to a multiple of the bar interval: 09:32 with an interval of
              // 5 gives a remainder of 2 and becomes 09:30.
              int result1 = vocvOpenTime.Minute % barInterval;
              if (result1 != 0) {
                vocvOpenTime = vocvOpenTime.AddMinutes(-1 * result1);
              }
            }

            // Extends the last minute to its final tick, so 09:34 becomes the tick before 09:35
            // and a bar stamped 09:34:30 still falls inside the window.
            vocvCloseTime = vocvCloseTime.AddMinutes(1).AddTicks(-1);
            // An inverted window, as when the valid close comes before the adjusted open, is
            // stored as null, and BuildBarsFromInstrument then fills that slot with a gap or NaN.
            if (vocvCloseTime < vocvOpenTime) {
              result.Add(time, null);
              break;
            }
            result.Add(time, new DateTimePair(vocvOpenTime, vocvCloseTime, isContiguosVocvs));
            break;
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Rebuilds every series of inst for slots 0 through maxTimeIndx and replaces each series'
    /// value list; maxTimeIndx must be a valid index into the time array. An instrument without
    /// sessions is logged and left untouched.
    /// </summary>
    internal void BuildBarsFromInstrument(BaseInst inst, int maxTimeIndx) {
      List<VOCV> vocvs = null;
      if (tsc.instToVOCVs.TryGetValue(inst, out vocvs) == false) {
        log.Warn("[BuildBarsFromInstrument] Inst not found " + inst);
        return;
      }
      // Step, in minutes, between the cache bars read for one slot: 1 for the one-minute cache, or
      // the server intraday width otherwise.
      int barInterval = 1;
      if (tsc.IsIntradayWidth) {
        barInterval = tsc.CoreMain.ServerIntradayBarWidth;
      }
      IDictionary<DateTime, DateTimePair> dtValues = BarToStartEnd(vocvs, barInterval);

      IDictionary<int, object> multipriceSet = new AGSortedDictionary<int, object>();
      DateTime minTime = tsc.timeMgr.TimeArray[0];
      // End bound used when merging TSE bars past the last slot: the final slot's window end plus
      // one second, or the slot time plus one interval when that slot has no window.
      DateTime maxTime = tsc.timeMgr.TimeArray[maxTimeIndx];
      DateTimePair dtPair;
      if (dtValues.TryGetValue(maxTime, out dtPair) && dtPair != null)
        maxTime = dtPair.EndDate.AddSeconds(1);
      else
        maxTime = maxTime.AddMinutes(barInterval);

      PlainBar tseBar = null;
      int tseIndex = -1;
      PlainBar tseBar2 = null;
      int tseIndex2 = -1;
      if (tsc.tseDataMgr != null) {
        DateTime barTime = tsc.tseDataMgr.GetExpectBarTime(inst);
        if (barTime != DateTime.MinValue) {
          // BinarySearch returns the complement of the insertion point when barTime is not a slot.
          // Then nextIndex is -1 and nextTime falls back to maxTime.
          tseIndex = tsc.timeMgr.TimeArray.BinarySearch(barTime);
          int nextIndex = tseIndex >= 0 ? tseIndex + 1 : -1;
          DateTime nextTime = nextIndex > 0 && nextIndex < tsc.timeMgr.TimeArray.Count ? tsc.timeMgr.TimeArray[nextIndex] : maxTime;
          tseBar = tsc.tseDataMgr.MergeTSEBarWithOneMinutes(inst, barTime, nextTime);

          if (DateTime.UtcNow > barTime) {
            tseIndex2 = tsc.timeMgr.TimeArray.BinarySearch(DateTime.UtcNow);
            if (tseIndex2 < 0) {
              // When the current UTC time is not a slot, ~tseIndex2 - 1 is the slot just before
              // it, which is the bar now in progress; a time before the first slot gives -1.
              tseIndex2 = ~tseIndex2 - 1;
            }
            // Merge the current bar only while it started within the last 4 minutes
            if (tseIndex2 < tsc.timeMgr.TimeArray.Count && tseIndex < tseIndex2) {
              if (tsc.timeMgr.TimeArray[tseIndex2] > DateTime.UtcNow.AddMinutes(-4)) {
                int nextIndex2 = tseIndex2 >= 0 ? tseIndex2 + 1 : -1;
                DateTime nextTime2 = nextIndex2 > 0 && nextIndex2 < tsc.timeMgr.TimeArray.Count ? tsc.timeMgr.TimeArray[nextIndex2] : maxTime;
                tseBar2 = tsc.tseDataMgr.MergeTSEBarWithOneMinutes(inst, tsc.timeMgr.TimeArray[tseIndex2], nextTime2);
              }
            }
          }
        }
      }

      // Each series of inst gets one value per slot from 0 to maxTimeIndx, so every finished list
      // has maxTimeIndx + 1 entries.
      foreach (var series in tsc.instToSeries[inst]) {
        List<BaseFieldUpdate> multiPriceList = null;
        List<double> priceList = null;
        bool usePriceChache = false;
        if (series.Descriptor == TSCDescriptor.DOT_TICK) {
          multiPriceList = new List<BaseFieldUpdate>();
          // For DOT_TICK, a true flag means the tick cache is empty and every slot becomes a gap.
          usePriceChache = inst.ZeroMinuteCache.Count==0;
        } else {
          priceList = new List<double>();
          if (tsc.IsIntradayWidth) {
            // Non-tick series are filled with NaN when the cache is empty, when its newest bar
            // predates the first slot, or when the date (midnight) of its oldest bar is at or
            // after maxTime.
            usePriceChache = inst.IntradayCache.Count == 0
            || inst.IntradayCache[inst.IntradayCache.NewestIndex].Time < minTime
            || inst.IntradayCache[0].Time.Date >= maxTime;
          } else {
            usePriceChache = inst.OneMinuteCache.Count == 0
            || inst.OneMinuteCache[inst.OneMinuteCache.NewestIndex].Time < minTime
            || inst.OneMinuteCache[0].Time.Date >= maxTime;
          }
        }

        // Session cursor for VocvAdjustedTime. It is reset for each series and carried across
        // slots, so each lookup resumes where the previous one matched.
        int VOCVIndex = 0;
        for (int timeIndx = 0; timeIndx <= maxTimeIndx; timeIndx++) {
          DateTimePair dtPairValue = null;
          if (usePriceChache == false) {
            DateTime currTime = tsc.timeMgr.TimeArray[timeIndx];
            if (dtValues.TryGetValue(currTime, out dtPairValue) && dtPairValue != null)
              dtPairValue = new DateTimePair(dtPairValue.StartDate, dtPairValue.EndDate, dtPairValue.RecheckVocv);
          }
          if (series.Descriptor == TSCDescriptor.DOT_TICK) {
            if (usePriceChache) { // The bar cache is empty
              multiPriceList.Add(MultiPrice.Gap);
            } else if (dtPairValue == null) {
              multiPriceList.Add(MultiPrice.Gap);
            } else {
              // Clamp the range to the cache span. This changes a copy of the pair, so series
              // handled later still see the full range.
              if (dtPairValue.StartDate < inst.ZeroMinuteCache.OldestBar.Time)
                dtPairValue.StartDate = inst.ZeroMinuteCache.OldestBar.Time;
              if (dtPairValue.EndDate > inst.ZeroMinuteCache.NewestBar.Time)
                dtPairValue.EndDate = inst.ZeroMinuteCache.NewestBar.Time;
              if (dtPairValue.StartDate > dtPairValue.EndDate) {
                multiPriceList.Add(MultiPrice.Gap);
              } else {
                multipriceSet.Clear();
                // IndexClosestToDate may land on a tick before StartDate; the time test in the
                // loop skips such ticks instead of adding them.
                int cacheIndx = inst.ZeroMinuteCache.IndexClosestToDate(dtPairValue.StartDate);
                TimeAndSalesTick tsTick = (TimeAndSalesTick)inst.ZeroMinuteCache[cacheIndx];
                DateTime dt = tsTick.Time;
                while (dt <= dtPairValue.EndDate &&
                  cacheIndx <= inst.ZeroMinuteCache.NewestIndex) {
                  // Each distinct int price is kept once per slot; the set is cleared and reused
                  // for every slot.
                  if (tsTick.Time >= dtPairValue.StartDate && multipriceSet.ContainsKey(tsTick.Price) == false) {
                    multipriceSet.Add(tsTick.Price, null);
                  }
                  // Stops explicitly at the newest tick, because the pre-increment below would
                  // otherwise index past NewestIndex.
                  if (cacheIndx == inst.ZeroMinuteCache.NewestIndex)
                    break;
                  tsTick = (TimeAndSalesTick)inst.ZeroMinuteCache[++cacheIndx];
                  dt = tsTick.Time;
                }
                if (multipriceSet.Count == 0) {
                  multiPriceList.Add(MultiPrice.Gap);
                } else {
                  List<BaseFieldUpdate> prices = new List<BaseFieldUpdate>();
                  foreach (var tmpValue in multipriceSet) {
                    // Each distinct price becomes one AspenPrice with the instrument's scale, in
                    // the order in which multipriceSet enumerates its keys.
                    prices.Add(new AspenPrice(tmpValue.Key,
                      AspenScale.scaleFactory(inst.InstData.Scale)));
                  }
                  multiPriceList.Add(new MultiPrice(prices));
                }
              }
            }
          } else {
            if (usePriceChache) { // The bar cache is empty
              priceList.Add(Double.NaN);
            } else if (dtPairValue == null) {
              priceList.Add(Double.NaN);
            } else {
              if (tsc.IsIntradayWidth) {
                if (dtPairValue.StartDate < inst.IntradayCache.OldestBar.Time)
                  dtPairValue.StartDate = inst.IntradayCache.OldestBar.Time;
                if (dtPairValue.EndDate > inst.IntradayCache.NewestBar.Time)
                  dtPairValue.EndDate = inst.IntradayCache.NewestBar.Time;
              } else {
                if (dtPairValue.StartDate < inst.OneMinuteCache.OldestBar.Time)
                  dtPairValue.StartDate = inst.OneMinuteCache.OldestBar.Time;
                if (dtPairValue.EndDate > inst.OneMinuteCache.NewestBar.Time)
                  dtPairValue.EndDate = inst.OneMinuteCache.NewestBar.Time;
              }
              if (dtPairValue.StartDate > dtPairValue.EndDate) {
                priceList.Add(Double.NaN);
              } else {
                // Use integer to avoid the accuracy for many consequent multiplications
                int price = Int32.MinValue;
                // val accumulates VOLUME and OPEN_INT as a double, while price accumulates other
                // fields as a scaled integer starting at Int32.MinValue; each is passed to its
                // merge helper along with every cache bar.
                double val = Double.NaN;
                DateTime vocvTime = dtPairValue.StartDate;
                // Reads one cache bar per interval step from StartDate to EndDate inclusive: a
                // 09:30 to 09:34:59 window with an interval of 1 visits five one-minute bars.
                while (vocvTime <= dtPairValue.EndDate) {
                  // Only windows flagged as spanning contiguous sessions test each step against
                  // the sessions, and a step that lies outside every session is skipped.
                  if (dtPairValue.RecheckVocv == false ||
                    VocvAdjustedTime(vocvs, VOCVIndex, vocvTime, out VOCVIndex) != DateTime.MinValue) {
                    PlainBar plainBar = null;
                    int cacheIndex = -1;
                    if (tsc.IsIntradayWidth) {
                      // IndexExactlyOnDate means only a bar stamped exactly at the step is merged;
                      // when the cache yields null, the step adds nothing.
                      cacheIndex = inst.IntradayCache.IndexExactlyOnDate(vocvTime);
                      plainBar = (PlainBar)(inst.IntradayCache[cacheIndex]);
                    } else {
                      cacheIndex = inst.OneMinuteCache.IndexExactlyOnDate(vocvTime);
                      plainBar = (PlainBar)(inst.OneMinuteCache[cacheIndex]);
                    }

                    if (plainBar != null) {
                      bool merged;
                      if (series.Descriptor == TSCDescriptor.VOLUME ||
                         series.Descriptor == TSCDescriptor.OPEN_INT) {
                        val = DataManagerUtil.MergePlainBarVolumeValueOI(plainBar, val, series.Descriptor, out merged, inst.InstData.InstType);
                      } else if (series.Descriptor == TSCDescriptor.BUY_VOLUME ||
                                series.Descriptor == TSCDescriptor.SELL_VOLUME ||
                                series.Descriptor == TSCDescriptor.ATO_VOLUME ||

                                series.Descriptor == TSCDescriptor.VALUE ||
                                series.Descriptor == TSCDescriptor.BUY_VALUE ||
                                series.Descriptor == TSCDescriptor.SELL_VALUE ||
                                series.Descriptor == TSCDescriptor.ATO_VALUE) {
                        // these values are calculted bellow for the BUilt otherwise will have double counting
                        val = Double.NaN;
                      } else {
                        price = DataManagerUtil.MergePlainBar(plainBar, price, series.Descriptor, out merged);
                      }

                      // Records the last cache bar with positive volume for inst. After all slots
                      // this is the newest such bar in the range, which AddTick uses to avoid
                      // double counting when that bar updates.
                      if (series.Descriptor == TSCDescriptor.VOLUME && plainBar.TicksOrVol > 0) {
                        DataManagerUtil.VolumeAccumulator volAccumulator;
                        if (instToLastVolume.TryGetValue(inst, out volAccumulator)) {
                          volAccumulator.BarIndex = cacheIndex;
                          volAccumulator.Volume = plainBar.TicksOrVol;
                        } else {
                          instToLastVolume.TryAdd(inst, new DataManagerUtil.VolumeAccumulator(cacheIndex, plainBar.TicksOrVol));
                        }
                      }
                    }
                  }
                  vocvTime = vocvTime.AddMinutes(barInterval);
                }
                // Volume, open interest and the TSE-filled fields are stored as doubles; other
                // fields are converted from the integer accumulator using the instrument's scale.
                if (series.Descriptor == TSCDescriptor.VOLUME ||
                    series.Descriptor == TSCDescriptor.OPEN_INT ||
                    series.Descriptor == TSCDescriptor.BUY_VOLUME ||
                    series.Descriptor == TSCDescriptor.SELL_VOLUME ||
                    series.Descriptor == TSCDescriptor.ATO_VOLUME ||
                    series.Descriptor == TSCDescriptor.VALUE ||
                    series.Descriptor == TSCDescriptor.BUY_VALUE ||
                    series.Descriptor == TSCDescriptor.SELL_VALUE ||
                    series.Descriptor == TSCDescriptor.ATO_VALUE) {
                  priceList.Add(val);
                } else {
                  priceList.Add(TSCBarTypeBase.ScalePrice(price, series.Descriptor,
                    AspenScale.scaleFactory(inst.InstData.Scale)));
                }
              }
            }
          }
        }
        // For the fields left NaN above, the slot of the expected TSE bar and the slot of the
        // current in-progress bar take the merged TSE values; an index outside the built list is
        // ignored.
        if (series.Descriptor == TSCDescriptor.BUY_VOLUME ||
            series.Descriptor == TSCDescriptor.SELL_VOLUME ||
            series.Descriptor == TSCDescriptor.ATO_VOLUME ||
            series.Descriptor == TSCDescriptor.VALUE ||
            series.Descriptor == TSCDescriptor.BUY_VALUE ||
            series.Descriptor == TSCDescriptor.SELL_VALUE ||
            series.Descriptor == TSCDescriptor.ATO_VALUE) {

          if (tseIndex >= 0 && tseIndex < priceList.Count && tseBar != null) {
            if (series.Descriptor == TSCDescriptor.BUY_VOLUME) {
              priceList[tseIndex] = tseBar.ActualBuyVolume;
            } else if (series.Descriptor == TSCDescriptor.SELL_VOLUME) {
              priceList[tseIndex] = tseBar.ActualSellVolume;
            } else if (series.Descriptor == TSCDescriptor.ATO_VOLUME) {
              priceList[tseIndex] = tseBar.ActualAtoVolume;
            } else if (series.Descriptor == TSCDescriptor.VALUE) {
              priceList[tseIndex] = tseBar.ActualTotValue;
            } else if (series.Descriptor == TSCDescriptor.BUY_VALUE) {
              priceList[tseIndex] = tseBar.ActualBuyValue;
            } else if (series.Descriptor == TSCDescriptor.SELL_VALUE) {
              priceList[tseIndex] = tseBar.ActualSellValue;
            } else if (series.Descriptor == TSCDescriptor.ATO_VALUE) {
              priceList[tseIndex] = tseBar.ActualAtoValue;
            }
          }

          if (tseIndex2 >= 0 && tseIndex2 < priceList.Count && tseBar2 != null) {
            if (series.Descriptor == TSCDescriptor.BUY_VOLUME) {
              priceList[tseIndex2] = tseBar2.ActualBuyVolume;
            } else if (series.Descriptor == TSCDescriptor.SELL_VOLUME) {
              priceList[tseIndex2] = tseBar2.ActualSellVolume;
            } else if (series.Descriptor == TSCDescriptor.ATO_VOLUME) {
              priceList[tseIndex2] = tseBar2.ActualAtoVolume;
            } else if (series.Descriptor == TSCDescriptor.VALUE) {
              priceList[tseIndex2] = tseBar2.ActualTotValue;
            } else if (series.Descriptor == TSCDescriptor.BUY_VALUE) {
              priceList[tseIndex2] = tseBar2.ActualBuyValue;
            } else if (series.Descriptor == TSCDescriptor.SELL_VALUE) {
              priceList[tseIndex2] = tseBar2.ActualSellValue;
            } else if (series.Descriptor == TSCDescriptor.ATO_VALUE) {
              priceList[tseIndex2] = tseBar2.ActualAtoValue;
            }
          }
        }
        // The finished list replaces the series' values rather than being appended to the previous
        // contents.
        if (series.Descriptor == TSCDescriptor.DOT_TICK) {
          series.Vals = multiPriceList;
        } else {
          series.DoubleVals = priceList;
        }
      }
    }

    /// <summary>
    /// Maps a live bar time onto its session: times from the valid open to Open snap to Open, times
    /// inside the session are kept, and times after Close up to the valid close snap to Close.
    /// Returns MinValue when no session holds the time, or when the time is earlier than the
    /// composite time of a session's valid open, which ends the search.
    /// </summary>
    private DateTime VocvAdjustedTime(List<VOCV> vocvs, DateTime time) {
      foreach (VOCV vocv in vocvs) {
        if (tsc.TSCDataRules.ContainsSession(vocv.SessionNumber)) {
          DateTime vocvValidOpen = vocv.SelectedValidOpen(tsc.TSCDataRules.AllData);
          if (time < vocvValidOpen) {
            // if (vocvValidOpen - time) >= 1 minute
            //  ==> the time is not during trading time ==> The time is session restart time
            if (time < tsc.timeMgr.GetCompositeTime(vocvValidOpen, 0))
              break;
            // A time before the valid open but not before its composite time is kept as it is.
            return time;
          }
          if (vocvValidOpen <= time && time <= vocv.Open) {
            return vocv.Open;
          }
          if (vocv.Open <= time && time <= vocv.Close) {
            return time; // No adjustment
          }
          if (vocv.Close < time && time <= vocv.SelectedValidClose(tsc.TSCDataRules.AllData)) {
            // return the Session close
            return vocv.Close;
          }
        }
      }
      return DateTime.MinValue;
    }

    /// <summary>
    /// Same mapping as the other overload, but it starts from session vocvsIndex and has no
    /// composite-time test. nextVocvIndex receives the index of the session that decided the
    /// result, or stays vocvsIndex when none did, so callers moving forward in time skip sessions
    /// already passed.
    /// </summary>
    private DateTime VocvAdjustedTime(List<VOCV> vocvs, int vocvsIndex, DateTime time, out int nextVocvIndex) {
      nextVocvIndex = vocvsIndex;
      for (int i = vocvsIndex; i < vocvs.Count; i++) {
        VOCV vocv = vocvs[i];
        if (tsc.TSCDataRules.ContainsSession(vocv.SessionNumber)) {
          // A time before this session's valid open lies in the gap before it. The result is
          // MinValue, and the cursor stays on this session for later times.
          if (time < vocv.SelectedValidOpen(tsc.TSCDataRules.AllData)) {
            nextVocvIndex = i;
            break;
          }
          if (vocv.SelectedValidOpen(tsc.TSCDataRules.AllData) <= time && time <= vocv.Open) {
            nextVocvIndex = i;
            return vocv.Open;
          }
          if (vocv.Open <= time && time <= vocv.Close) {
            nextVocvIndex = i;
            return time;
          }
          if (vocv.Close < time && time <= vocv.SelectedValidClose(tsc.TSCDataRules.AllData)) {
            // return the Session close
            nextVocvIndex = i;
            return vocv.Close;
          }
        }
      }
      return DateTime.MinValue;
    }

    /// <summary>
    /// Inserts price into newPrices, which must already be in ascending order. Returns true only
    /// when the price was not yet present; a duplicate leaves the list unchanged and returns false.
    /// </summary>
    private bool AddMPValue(List<BaseFieldUpdate> newPrices, AspenPrice price) {
      if (newPrices.Count == 0) {
        newPrices.Add(price);
        return true;
      }
      int barIndex = newPrices.BinarySearch(price);
      if (barIndex < 0) {
        // BinarySearch returns the complement of the insertion point when the price is missing,
        // so ~barIndex keeps the prices in ascending order.
        barIndex = ~barIndex;
        newPrices.Insert(barIndex, price);
        return true;
      }
      if (barIndex == newPrices.Count) {
        newPrices.Add(price);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Applies the bar at eventArgs.CurBar to the slot for its session-adjusted time in every
    /// series of inst, then builds updates for all instruments of the collection. Returns null when
    /// inst has no sessions, the bar converts to null, its time is outside every session, no slot
    /// is given, the slot is off screen, or no value changed.
    /// </summary>
    internal DataEventArgs AddTick(BaseInst inst, BarCacheEventArgs eventArgs) {
      List<VOCV> vocvs = null;
      if (tsc.instToVOCVs.TryGetValue(inst, out vocvs) == false) {
        log.Warn("[AddTick] Inst not found " + inst);
        return null;
      }
      // The bar is passed through AddAdjustmentFactory(0) and cast to PlainBar; a null result ends
      // the update.
      PlainBar plainBarClone = (PlainBar)eventArgs.CurBarCache[eventArgs.CurBar].AddAdjustmentFactory(0);
      if (plainBarClone == null) {
        return null;
      }

      DateTime time = VocvAdjustedTime(vocvs, plainBarClone.Time);
      if (time == DateTime.MinValue) {
        return null;
      }

      // The time manager returns the slot for the adjusted time, which may be newly inserted; a
      // not-a-number index means no slot is used.
      int timeIndex = tsc.timeMgr.InsertUpdateNewTick(time);
      if (InstEnums.IsNotANumber(timeIndex))
        return null;

      DateTime tseExpectTime = DateTime.MinValue;
      if (timeIndex >= 0 && timeIndex < tsc.timeMgr.TimeArray.Count) {
        tseExpectTime = tsc.timeMgr.TimeArray[timeIndex];
      }

      bool datachanged = true;
      tsc.curRefBarIndex = tsc.timeMgr.RefBarIndex;
      // Slots older than the reference bar minus the visible window are still written into the
      // series below, but no InstUpdate entries are built for them and null is returned.
      if (timeIndex < tsc.curRefBarIndex - tsc.BarWindow.BarsBack) {
        // Outside the screen
        // OK, then we do not need updating info here. We could save some time.
        // We still pass this event into MainDataMgr
        datachanged = false;
      }
      bool priceChanged = false;
      bool recalculateBarIndex = false;
      InstUpdateCollection updates = new InstUpdateCollection();

      // Every instrument of the collection gets an InstUpdate, but only the series of inst itself
      // are modified; the other instruments report Int32.MinValue as their changed index.
      foreach (var instSeriesPair in tsc.instToSeries) {
        InstEntry[] instEntries = null;
        InstUpdate instUpd = null;
        if (datachanged) {
          instEntries = tsc.GetInstEntries(instSeriesPair.Key);
          instUpd = new InstUpdate(instSeriesPair.Key, instEntries);
        }
        AspenScale scaleFactory = AspenScale.scaleFactory(inst.InstData.Scale);

        PlainBar plainBar = null;
        // The TSE bar spans from this slot's time to the next slot's time, or to DateTime.MaxValue
        // when this is the last slot.
        int nextTimeIndex = timeIndex + 1;
        DateTime nextTseExpectTime = DateTime.MaxValue;
        if (nextTimeIndex < tsc.timeMgr.TimeArray.Count) {
          nextTseExpectTime = tsc.timeMgr.TimeArray[nextTimeIndex];
        }
        if (tsc.tseDataMgr != null && tseExpectTime != DateTime.MinValue) {
          plainBar = tsc.tseDataMgr.MergeTSEBarWithOneMinutes(inst, tseExpectTime, nextTseExpectTime);
        }

        foreach (var series in instSeriesPair.Value) {
          bool recalcBI = false;
          int indexChanged = Int32.MinValue;
          if (inst.Equals(instSeriesPair.Key)) {
            if (series.Descriptor == TSCDescriptor.DOT_TICK) {
              List<BaseFieldUpdate> prices = series.Vals;
              // DOT_TICK lists are padded with gaps up to timeIndex, and any padding marks the
              // update for recalculation because the time array has grown.
              while (prices.Count < timeIndex) {
                prices.Add(MultiPrice.Gap);
                recalcBI = true;
              }
              List<BaseFieldUpdate> newPrices = null;
              // An existing slot whose MultiPrice has no price list gets a new one; otherwise the
              // slot is appended.
              if (prices.Count > timeIndex) {
                newPrices = ((MultiPrice)(prices[timeIndex])).Prices;
                if (newPrices == null) {
                  newPrices = new List<BaseFieldUpdate>();
                  MultiPrice mp = new MultiPrice(newPrices);
                  prices[timeIndex] = mp;
                }
              } else {
                newPrices = new List<BaseFieldUpdate>();
                MultiPrice mp = new MultiPrice(newPrices);
                prices.Add(mp);
              }
              // Adds the bar's close as one more distinct price. priceChanged is cumulative across
              // all series, so after any change each later DOT_TICK series also reports timeIndex.
              priceChanged |= AddMPValue(newPrices, new AspenPrice(plainBarClone.Close, scaleFactory));
              if (priceChanged)
                indexChanged = timeIndex;
            } else {
              List<double> prices = series.DoubleVals;
              // Numeric lists are padded with NaN until timeIndex exists, so the slot can be read
              // and written below.
              while (prices.Count <= timeIndex) {
                prices.Add(Double.NaN);
                recalcBI = true;
              }
              double price = prices[timeIndex];
              bool merged;
              TSCBar bar = new TSCBar(plainBarClone, AspenScale.scaleFactory(inst.InstData.Scale));
              if (series.Descriptor == TSCDescriptor.VOLUME && plainBarClone.TicksOrVol > 0) {
                DataManagerUtil.VolumeAccumulator volAccumulator;
                if (!instToLastVolume.TryGetValue(instSeriesPair.Key, out volAccumulator)) {
                  if (log.IsDebugEnabled) {
                    log.Debug("Volume accumulator not defined for " + inst);
                  }
                  // This is taking care of the case where the subscribers are unsubscribed and
                  // resubscibed. Start off the accumulator with an invalid barindex
                  instToLastVolume.TryAdd(instSeriesPair.Key, volAccumulator = new DataManagerUtil.VolumeAccumulator(0, 0));
                }
                // This code deal with two cases
                // 1) x = (x - v) + y without the counter being de-initialied
                // 2) x = (x - v) + y with the counter defined
                // Both cases would have formula x = y.
                if (eventArgs.CurBar == volAccumulator.BarIndex ||
									(int)eventArgs.ChangedVal == 0) {
                  // Example following the formula above: the slot holds 1500 and the same cache
                  // bar last contributed 500; with a new volume of 700, 1500 - 500 gives 1000,
                  // which the formula completes to 1700. A slot at NaN or zero is not reduced,
                  // because the price > 0 test fails.
                  if (price > 0) {
                    price -= volAccumulator.Volume;
                  }
                }
                // The accumulator always moves to the current cache bar and its volume, so the
                // next update of that bar subtracts this volume.
                volAccumulator.BarIndex = eventArgs.CurBar;
                volAccumulator.Volume = plainBarClone.TicksOrVol;
              }
              price = DataManagerUtil.MergeTSCBar(bar, price, series.Descriptor, out merged);

              if (series.Descriptor == TSCDescriptor.BUY_VOLUME ||
                 series.Descriptor == TSCDescriptor.SELL_VOLUME ||
                 series.Descriptor == TSCDescriptor.ATO_VOLUME ||
                 series.Descriptor == TSCDescriptor.VALUE ||
                 series.Descriptor == TSCDescriptor.BUY_VALUE ||
                 series.Descriptor == TSCDescriptor.SELL_VALUE ||
                 series.Descriptor == TSCDescriptor.ATO_VALUE) {
                // TSE merge the tse bar here
                if (tsc.tseDataMgr != null && plainBar != null) {
                  if (series.Descriptor == TSCDescriptor.BUY_VOLUME) {
                    price = plainBar.ActualBuyVolume;
                  } else if (series.Descriptor == TSCDescriptor.SELL_VOLUME) {
                    price = plainBar.ActualSellVolume;
                  } else if (series.Descriptor == TSCDescriptor.ATO_VOLUME) {
                    price = plainBar.ActualAtoVolume;
                  } else if (series.Descriptor == TSCDescriptor.VALUE) {
                    price = plainBar.ActualTotValue;
                  } else if (series.Descriptor == TSCDescriptor.BUY_VALUE) {
                    price = plainBar.ActualBuyValue;
                  } else if (series.Descriptor == TSCDescriptor.SELL_VALUE) {
                    price = plainBar.ActualSellValue;
                  } else if (series.Descriptor == TSCDescriptor.ATO_VALUE) {
                    price = plainBar.ActualAtoValue;
                  }
                  // Values taken from the TSE bar count as merged, even when the bar-derived merge
                  // above did not merge.
                  merged = true;
                }
              }
              // A slot is written only for a non-NaN merged value; the single & evaluates both
              // sides, which has no side effect here.
              if (!double.IsNaN(price) & merged) {
                priceChanged = true;
                indexChanged = timeIndex;
                prices[timeIndex] = price;
              } else if (recalcBI) {
                // When the new bar is added to product a NaN data to series
                // but not changed, we do not recalculate series here.
                // CandleStick symbol type is affected by this. When the bar is against the screen
                // There is no symbol shown for the candle stick bar because of this.
                // To fix issued we add this code which clears recalcBI.  Therefore the 
                // recalculation of the series value does not occur.
                recalcBI = false;
              }
            }
          }
          if (datachanged) {
            // indexChanged stays Int32.MinValue for any series in which no value was written.
            SeriesUpdate update = new SeriesUpdate(instSeriesPair.Key, series, indexChanged,
                recalcBI, instEntries);
            instUpd.Add(update);
          }
          recalculateBarIndex |= recalcBI;
        }
        if (datachanged) {
          updates.Add(instUpd);
        }
      }
      // Values for an off-screen slot are already stored in the series, even though null is
      // returned.
      if (datachanged == false || priceChanged == false) {
        return null;
      }
      // Padding grew at least one series, so the collection prunes and the event reports the
      // refreshed reference bar as a recalculation; otherwise it reports only timeIndex as an
      // update.
      if (recalculateBarIndex) {
        tsc.PruneTimeAndUpdates();
        tsc.curRefBarIndex = tsc.timeMgr.RefBarIndex;
      }
      return new DataEventArgs(tsc.timeMgr.TimeArray, updates, recalculateBarIndex ?
        tsc.curRefBarIndex : timeIndex,
        (recalculateBarIndex ? DataEventArgs.DataEventType.Recalculagte :
        DataEventArgs.DataEventType.Update));
    }
  }
}
