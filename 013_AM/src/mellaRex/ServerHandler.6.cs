/*
 * Serves bar history requests for weekly, monthly, quarterly and yearly widths. It turns each
 * received batch into TimeSeries, groups them into calendar time ranges, and writes only the bars
 * still needed to reach BarBack into the response. While the count falls short, it sends a new
 * request for an earlier window. The shared per-request TempCounter in _dicOfTempcounter counts
 * responses that came back empty, and the request stops once a width-specific limit is reached.
 * Helpers build one-minute bars from trade ticks, merge one-minute bars into wider bars, generate
 * calendar or session time ranges, choose the next weekday to request from, map counters to error
 * codes and format long values.
 */
using AM.SelreVel.Core.API;
using SelreVel.Core.API.BarCaches;
using AM.SelreVel.Core.API.TimeServices;
using AM.SelreVel.Core.API.TSC;
using static SelreVel.Core.API.Util.InstEnums;
using AM.SelreVel.Core.BaseCache;
using AM.SelreVel.Core.BaseCache.BarCacheHandler;
using AM.SelreVel.Core.BaseCache.Instruments;
using AM.SelreVel.Core.Msg;
using AM.SelreVel.Core.Msg.asapClientRqst;
using AM.SelreVel.Core.Msg.asapServerResp;
using CefSharp;
using CommandLine;
using BrareLor;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Management;
using System.Web;
using System.Windows.Forms;

namespace mellaRex
{
    #region Feed Servers
    
	public partial class ServerHandler
	{

        /// <summary>
        /// Handles one batch for a weekly, monthly or quarterly request and may queue the next
        /// backward request. The counter in barBatch._counterBar is carried into any replacement
        /// batch, so it keeps growing across batches until it passes req.BarBack.
        /// </summary>
        void WeekyMonthlyQuarter(GetBarsRespBatch barBatch, GetBarsRequest req, Instrument inst, GetBarsResponse getBarResp, GetBarsRqst rqst)
		{
            List<TimeRange> ts = new List<TimeRange>();
            BarBuildState temBarBuildState = null;
            // If the width matches none of the three constants, ts stays empty and the no-range
            // path below is taken.
            if (req.BarWidth == DefaultConfig.BAR_WIDTH_WEEK)
            {
                ts = GenTimeRange(barBatch.StartTime, barBatch.EndTime, INumTypeOfTimeSeries.BarWidth.Weekly);
            }
            else if (req.BarWidth == DefaultConfig.BAR_WIDTH_MONTH)
            {
                ts = GenTimeRange(barBatch.StartTime, barBatch.EndTime, INumTypeOfTimeSeries.BarWidth.Monthly);
            }
            else if (req.BarWidth == DefaultConfig.BAR_WIDTH_QUARTER)
            {
                ts = GenTimeRange(barBatch.StartTime, barBatch.EndTime, INumTypeOfTimeSeries.BarWidth.Quarter);
            }

			DateTime temp = new DateTime();
            DateTimeOffset changetemp = new DateTimeOffset();
            int BackupBatchCounter = 0;
            List<TimeSeries> lstOfResult = new List<TimeSeries>();
			if (barBatch.BatchBarCache.Count != 0)
			{
				var tsb = gentTimeSeries(barBatch.BatchBarCache); //Convert List<PlainBar> => List<TimeSeries>
                // temBarBuildState is passed by ref so that any unfinished period fragment is
                // handed to the next batch when this method re-requests.
                List<TimeSeries> lstOfRes = ProcessBarBuild(barBatch, tsb, ts, ref temBarBuildState);
                lstOfResult = lstOfRes;

				// The remaining need is taken before the counter grows. For example, with BarBack
				// 100, a counter of 90 and 25 built bars, diff is 10, the counter becomes 115 and
				// only 10 bars are sent.
				int diffTickAndBarBack = req.BarBack - barBatch._counterBar;

				if (lstOfRes.Count != 0) barBatch._counterBar = barBatch._counterBar + lstOfRes.Count;

				int temptickINRespose;
				if (diffTickAndBarBack > lstOfRes.Count) temptickINRespose = lstOfRes.Count;
				else temptickINRespose = diffTickAndBarBack;

                // The grown counter is kept separately because barBatch is replaced when a
                // re-request is made.
                BackupBatchCounter = barBatch._counterBar;
				getBarResp.TimeSeries = setGetBarRespTimeSeries(temptickINRespose, null, lstOfRes, inst); //Response 首次Bar数据
				temp = barBatch.BatchBarCache.OldestBar.Time;

				if (ts.Count != 0 && lstOfRes.Count != 0)
				{
					// Dates the next request from the first of the bars that were sent, which sits
					// temptickINRespose places from the end of lstOfRes.
					temp = setTimeForRErequestBar(null, barBatch, barBatch.BatchBarCache, ts, lstOfRes[lstOfRes.Count - temptickINRespose].dt);
					// A zero offset makes NextTime midnight UTC of the chosen date.
					changetemp = new DateTimeOffset(temp.Date, new TimeSpan());
					getBarResp.NextTime = changetemp.UtcDateTime;
				}
				else if ((ts.Count == 0 || lstOfRes.Count == 0) && barBatch.BatchBarCache.Count != 0)
				{
					// With bars but no ranges or no built results, the search steps to the day
					// before the oldest bar and sends an empty series. NextTime is left unset on
					// this path.
					DateTime x = barBatch.BatchBarCache.OldestBar.Time;
					temp = (x.AddDays(-1));
					getBarResp.TimeSeries = new List<string>();
                }
            }
			else //Response 无Bar数据
			{
				// With no bars at all, the next window ends one day before this request's start
				// date.
				temp = rqst.StartTime.Date;
				temp = temp.AddDays(-1);  //flrom-to 的起始时间  (startTime-endTime)
				
				// A fragment left over from earlier batches is flushed here with the final flag
				// set to true, so the last partial period is still delivered.
				if (barBatch._barBuildState != null && barBatch._barBuildState.BarFragment != null && barBatch._barBuildState.BarFragment.Count > 0)
				{
					lstOfResult = BarBuild.Build(barBatch._barBuildState.BarFragment, new List<TimeRange>() { barBatch._barBuildState.TimeRange }, true);
					getBarResp.TimeSeries = setGetBarRespTimeSeries(lstOfResult.Count, null, lstOfResult, inst);
				}
				getBarResp.NextTime = DateTime.MinValue;
			}
        	
			// Daily is passed as the width, so the Daily gap limit applies here. Reaching it flags
			// Barback and pushes both counters past BarBack, which blocks the re-request below.
			if (checkOverTimeInSymbol(_dicOfTempcounter[req.RequestID], lstOfResult,null,INumTypeOfTimeSeries.BarWidth.Daily))
			{
				getBarResp.Flag = (int)EMessageRespFlag.Barback;
				BackupBatchCounter = req.BarBack + 1;
				barBatch._counterBar = req.BarBack + 1;

			}

			// A re-request is sent only while bars are still missing and the server reports no
			// further data for the current request.
			if (barBatch._counterBar < req.BarBack && !barBatch.MoreDataOnServer())
			{
				//每次All setTimeForRErequestBar小於    getBarResp.NextTime
				DateTime start = temp.AddDays(-200);
				// Adding 1439 minutes (23:59) to a midnight value makes the window end at the last
				// minute of temp's day. The start is 200 days earlier.
				DateTime end = temp + TimeSpan.FromMinutes(1439);
				rqst.StartTime = start;
				rqst.EndTime = end;
				// The same request object gets its new times and is registered again with a fresh
				// batch that carries the counter and the build state.
				barBatch = new GetBarsRespBatch(rqst);
				barBatch._barRequestParams = req;
                barBatch._counterBar = BackupBatchCounter;
                barBatch._barBuildState = temBarBuildState;
				getBarsRqsts[rqst] = barBatch;
				SendDataToServer(rqst);
				// This counts the extra round trip for the request.
				_dicOfTempcounter[req.RequestID].rqstCounter++;
			}
			return;
		}
		/// <summary>
		/// The yearly counterpart of WeekyMonthlyQuarter. It builds year ranges around the newest
		/// bar, applies the Year limit of checkOverTimeInSymbol, and re-requests with a 400-day
		/// window. The re-request does not depend on MoreDataOnServer.
		/// </summary>
		void Year(GetBarsRespBatch barBatch, GetBarsRequest req, Instrument inst, GetBarsResponse getBarResp, GetBarsRqst rqst)
		{
			DateTime temp = new DateTime();
			DateTimeOffset changetemp = new DateTimeOffset();
			int BackupBatchCounter = 0;
            List<TimeSeries> TimeSeries= new List<TimeSeries>();
            BarBuildState temBarBuildState = null;
			if (barBatch.BatchBarCache.Count != 0)
			{
                temp = barBatch.BatchBarCache.NewestBar.Time;
                // Starting ten days before the newest bar gives one range, or two when the window
                // crosses New Year. See GenTimeRange.
                List<TimeRange> ts = GenTimeRange((temp.AddDays(-10)), barBatch.BatchBarCache.NewestBar.Time, INumTypeOfTimeSeries.BarWidth.Year);
                var tsb = gentTimeSeries(barBatch.BatchBarCache);  //Convert List<PlainBar> => List<TimeSeries>
                TimeSeries = ProcessBarBuild(barBatch, tsb, ts, ref temBarBuildState);

                if (ts.Count != 0 && TimeSeries.Count != 0)
                {
                    int diffTickAndBarBack = req.BarBack - barBatch._counterBar;

                    if (TimeSeries.Count != 0) barBatch._counterBar = barBatch._counterBar + TimeSeries.Count;
                    int temptickINRespose;
                    if (diffTickAndBarBack > TimeSeries.Count) temptickINRespose = TimeSeries.Count;
                    else temptickINRespose = diffTickAndBarBack;
                    BackupBatchCounter = barBatch._counterBar;
                    getBarResp.TimeSeries = setGetBarRespTimeSeries(temptickINRespose, null, TimeSeries, inst); //Response 首次Bar数据
                    // The next window ends one day before the first built bar.
                    temp = TimeSeries[0].dt.AddDays(-1);
                    // After a successful build, barBatch becomes a fresh batch for the same
                    // request that keeps only the counter. The steps below act on this new batch.
                    barBatch = new GetBarsRespBatch(rqst);
                    barBatch._counterBar = BackupBatchCounter;
                }
                else
                {
                    // With no ranges or no results, the next window ends the day before the oldest
                    // bar, and NextTime is set to that date at midnight UTC.
                    DateTime temp2 = barBatch.BatchBarCache.OldestBar.Time;
                    temp = (temp2.AddDays(-1));
                    changetemp = new DateTimeOffset(temp.Date, new TimeSpan());
                    getBarResp.NextTime = changetemp.UtcDateTime;
                }
			}
			else if (barBatch.BatchBarCache.Count == 0) //Response 无Bar数据
			{
				// With no bars, the window ends the day before the request start. Any stored
				// fragment is flushed as final and NextTime is cleared.
				temp = rqst.StartTime.Date;
				temp = temp.AddDays(-1);  //flrom-to 的起始时间  (startTime-endTime)
				if (barBatch._barBuildState != null && barBatch._barBuildState.BarFragment != null && barBatch._barBuildState.BarFragment.Count > 0)
                {
                    TimeSeries = BarBuild.Build(barBatch._barBuildState.BarFragment, new List<TimeRange>() { barBatch._barBuildState.TimeRange }, true);
					getBarResp.TimeSeries = setGetBarRespTimeSeries(TimeSeries.Count, null, TimeSeries, inst);
				}

				getBarResp.NextTime = DateTime.MinValue;
			}
			// Once the Year limit is hit, the bars still in the batch are rebuilt directly with
			// BarBuild.Build instead of ProcessBarBuild, sent, and flagged Barback.
			if (checkOverTimeInSymbol(_dicOfTempcounter[req.RequestID], TimeSeries, null, INumTypeOfTimeSeries.BarWidth.Year))
			{
				if (barBatch.BatchBarCache != null && barBatch.BatchBarCache.NewestBar != null)
				{
                    temp = barBatch.BatchBarCache.NewestBar.Time;
                    List<TimeRange> ts = GenTimeRange((temp.AddDays(-10)), barBatch.BatchBarCache.NewestBar.Time, INumTypeOfTimeSeries.BarWidth.Year);

                    var tsb = gentTimeSeries(barBatch.BatchBarCache);
                    // If ts is empty, TimeSeries keeps its earlier value.
                    if (ts.Count != 0) TimeSeries = BarBuild.Build(tsb, ts,false);

                    int diffTickAndBarBack = req.BarBack - barBatch._counterBar;

                    if (TimeSeries.Count != 0) barBatch._counterBar = barBatch._counterBar + TimeSeries.Count;
                    int temptickINRespose;
                    if (diffTickAndBarBack > TimeSeries.Count) temptickINRespose = TimeSeries.Count;
                    else temptickINRespose = diffTickAndBarBack;
                    BackupBatchCounter = barBatch._counterBar;
                    getBarResp.TimeSeries = setGetBarRespTimeSeries(temptickINRespose, null, TimeSeries, inst); //Response 首次Bar数据
                    getBarResp.Flag = (int)EMessageRespFlag.Barback;
                }
                else
				{
					getBarResp.TimeSeries = new List<string>();
                    getBarResp.Flag = (int)EMessageRespFlag.Barback;
                }

                // Setting both counters to BarBack + 1 ends the backward search, because the
                // re-request test below fails.
                BackupBatchCounter = req.BarBack + 1;
				barBatch._counterBar = req.BarBack + 1;

			}
			// The cache is emptied before the batch object is registered again, so old bars are
			// not counted a second time.
			barBatch.BatchBarCache.Clear();
			if (barBatch._counterBar < req.BarBack)
			{
				//每次All setTimeForRErequestBar小於    getBarResp.NextTime
				DateTime start = temp.AddDays(-400);
				// The window runs from 400 days before temp to 23:59 of temp's day, assuming temp
				// is a midnight value.
				DateTime end = temp + TimeSpan.FromMinutes(1439);
				rqst.StartTime = start;
				rqst.EndTime = end;

				// This reuses barBatch, which may be the fresh batch made earlier, and attaches
				// the request parameters and the build state.
				barBatch._barRequestParams = req;
				barBatch._barBuildState = temBarBuildState;
                
				getBarsRqsts[rqst] = barBatch;

				SendDataToServer(rqst);
			}
			return;
		}


		/// <summary>
		/// Folds trade ticks into one-minute bars. It depends on the ticks being in time order.
		/// </summary>
		private BarCache BuildOneMinuteBarsFromTicks(Instrument instrument, BarCache timeAndSalesTicks)
		{
			LogDebug("BuildOneMinuteBarsFromTicks ...");

			// next, compute 1 minute bars from time and sales
			BarCache oneMinutesBars = new BarCache(BarWidthVal.OneMinuteBarWidth);
			if (timeAndSalesTicks.Count > 0)
			{
				TradeRules tradeRules = instrument.InstData.TradeRules;
				PlainBar bar = null;
				// The loop walks from OldestIndex to NewestIndex inclusive. This is the cache's
				// own indexing and not a zero-based count.
				for (int index = timeAndSalesTicks.OldestIndex; index <= timeAndSalesTicks.NewestIndex; index++)
				{
					TimeAndSalesTick timeAndSales = (TimeAndSalesTick)timeAndSalesTicks[index];
					DateTime minuteTime = AspenDate.TruncateToMinute(timeAndSales.Time);
					// A new bar starts only when the minute differs from the previous tick's
					// minute, so out-of-order ticks that return to an earlier minute open a second
					// bar for it.
					if (bar == null || bar.Time != minuteTime)
					{
						bar = new PlainBar(minuteTime);
						bar.Open = timeAndSales.Price;

						oneMinutesBars.AddBar(bar);
					}
					// update bar with this tick
					if (CanMakeHigh(timeAndSales.Bate.MyBateCode, tradeRules) && timeAndSales.Price > bar.High)
					{
						bar.High = timeAndSales.Price;
					}
					// Low is also taken while it is still NaN, so the first qualifying price sets
					// it. Ticks whose code the trade rules reject for high or low still set Close
					// and add volume.
					if (CanMakeLow(timeAndSales.Bate.MyBateCode, tradeRules) && (timeAndSales.Price < bar.Low || InstEnums.IsNotANumber(bar.Low)))
					{
						bar.Low = timeAndSales.Price;
					}
					bar.Close = timeAndSales.Price;
					// Sizes are summed and NaN sizes are skipped, so sizes 5, NaN and 3 give a
					// volume of 8.
					if (!InstEnums.IsNotANumber(timeAndSales.Size))
					{
						if (InstEnums.IsNotANumber(bar.TicksOrVol))
						{
							bar.TicksOrVol = (int)timeAndSales.Size;
						}
						else
						{
							bar.TicksOrVol += (int)timeAndSales.Size;
						}
					}
				}
			}
			return oneMinutesBars;
		}

		/// <summary>
		/// Queues a time-and-sales tick request for the range, records how many items are still
		/// wanted, and counts the round trip. Assigning to the tickBatch parameter does not reach
		/// the caller's variable.
		/// </summary>
		private void NextRqstTimeAndSale(DateTime startTime, DateTime endTime, GetBarsRequest req, int temptickINRequest, GetTickRespBatch tickBatch, Instrument inst)
		{
			var tickRqst = new GetTicksRqst(inst.InstData.ServerInum, startTime, endTime, 2048, 30, 22, inst.Id, req.RequestID);
			tickBatch = new GetTickRespBatch(tickRqst, BarWidthVal.TimeAndSalesBarWidth);
			tickBatch._barRequestParams = req;
			tickBatch._count = temptickINRequest;
			getTicksRqsts.Add(tickRqst, tickBatch);
			SendDataToServer(tickRqst);
			_dicOfTempcounter[req.RequestID].rqstCounter++;
		}
		private void NextRqstTick(DateTime startTime, DateTime endTime, GetBarsRequest req, int temptickINRequest, GetTickRespBatch tickBatch, Instrument inst,BarWidthVal barWidthVal,int GetNotHaveDataTime=0,BarBuildState barState=null)
		{
			// Like NextRqstTimeAndSale, but the batch is built for the given bar width and carries
			// the bar build state and the no-data attempt count.
			var tickRqst = new GetTicksRqst(inst.InstData.ServerInum, startTime, endTime, 2048, 14, 0x8000, inst.Id, req.RequestID);
			// The fourth constructor argument is true unless GetNotHaveDataTime is exactly 1.
			tickBatch = new GetTickRespBatch(tickRqst, barWidthVal, int.MaxValue, GetNotHaveDataTime != 1?true:false);
			tickBatch._barRequestParams = req;
			tickBatch._count = temptickINRequest;
            tickBatch._barBuildState = barState;
            tickBatch.GetNotHaveDataTimes = GetNotHaveDataTime;
            getTicksRqsts.Add(tickRqst, tickBatch);
			SendDataToServer(tickRqst);
			_dicOfTempcounter[req.RequestID].rqstCounter++;
		}
		/// <summary>
		/// Builds monthly ranges between the oldest and newest cached bar. The oldest and newest
		/// bars are read before Count is checked.
		/// </summary>
		void BuildMonthly(GetBarsRespBatch barBatch)
		{
			List<TimeRange> ts = GenTimeRange(barBatch.BatchBarCache.OldestBar.Time, barBatch.BatchBarCache.NewestBar.Time, INumTypeOfTimeSeries.BarWidth.Monthly);
			// The first range is dropped when the first cached bar does not sit exactly on its
			// start.
			if (barBatch.BatchBarCache.Count != 0 && barBatch.BatchBarCache[0].Time != ts[0].StartTime)
			{
				ts.RemoveAt(0);
			}
		}

		/// <summary>
		/// Keeps a per-request count of empty results in counterFor5year and returns true once that
		/// count reaches the limit for the given width. Widths other than the four checked always
		/// return false.
		/// </summary>
		private bool checkOverTimeInSymbol(TempCounter tempcounter, List<TimeSeries> lstOfResult, BarCache cache,INumTypeOfTimeSeries.BarWidth bw)
		{
			// With no list, the cache decides what counts as empty. With no cache, the list
			// decides. When both are given, nothing is counted.
			if (lstOfResult == null)
			{
				if (cache.Count == 0)
					tempcounter.counterFor5year++;
				LogDebug("NOT DATA Request = {0}, ClientId = {1}", tempcounter.counterFor5year, ClientSession.ClientID);
			}
			else if (cache == null)
			{
				if (lstOfResult.Count == 0)
					tempcounter.counterFor5year++;
			}
			// Each width has its own limit: OneMinute uses MAX_DAY_OF_REQUEST, Daily uses
			// MAX_GAP_REQUEST, IntraDay uses MAX_INTRADAY_OF_REQUEST and Year uses
			// MAX_YEAR_OF_REQUEST.
			if (bw == INumTypeOfTimeSeries.BarWidth.OneMinute && tempcounter.counterFor5year >= DefaultConfig.MAX_DAY_OF_REQUEST)
				return true;
			else if (bw == INumTypeOfTimeSeries.BarWidth.Daily && tempcounter.counterFor5year >= DefaultConfig.MAX_GAP_REQUEST)
			{
				return true;
			}
			else if (bw == INumTypeOfTimeSeries.BarWidth.IntraDay && tempcounter.counterFor5year >= DefaultConfig.MAX_INTRADAY_OF_REQUEST)
			{
				return true;
			}
			else if (bw == INumTypeOfTimeSeries.BarWidth.Year && tempcounter.counterFor5year >= DefaultConfig.MAX_YEAR_OF_REQUEST)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Picks the date that ends the next backward request. It is one day before the relevant
		/// point, moved back to Friday when that day falls on a weekend. When barBatch is null,
		/// tickBatch must be set.
		/// </summary>
		private DateTime setTimeForRErequestBar(GetTickRespBatch tickBatch, GetBarsRespBatch barBatch, BarCache cacheData, List<TimeRange> ts, DateTime date)
		{
			DateTime temp;
			DateTime realTime;

			if (barBatch != null)
			{
                // Widths that are whole multiples of the server daily width, wider than 1440, and
                // not equal to 365 of those days use the day before date.
                if (barBatch.barWidth % DefaultConfig.SERVER_DAILY_BAR == 0 && barBatch.barWidth > 1440 && (barBatch.barWidth / DefaultConfig.SERVER_DAILY_BAR) != 365)
                {
                    DateTime temp2 = date.Date;
                    realTime = temp2.AddDays(-1);
                }
                else
                {
                    // Other bar widths step back from the batch StartTime when the cache is empty,
                    // or from date otherwise.
                    if (barBatch.BatchBarCache.Count == 0)
                    { temp = barBatch.StartTime; realTime = (temp.AddDays(-1)).Date; }
                    else { DateTime temp2 = date.AddDays(-1); realTime = temp2.Date; }
                }
                  
            }
			else   //current time - 1.
			{
				// For ticks, the batch FirstTime is used when nothing arrived. Otherwise the first
				// element of cacheData is used.
				if (tickBatch.BatchBarCache.Count == 0)
				{ temp = tickBatch.FirstTime; realTime = (temp.AddDays(-1)).Date; }
				else { DateTime temp2 = cacheData[0].Time; realTime = (temp2.AddDays(-1)).Date; }
			}

			temp = realTime.Date;
			// Sunday moves back two days and Saturday one, so a date on a Monday gives Sunday,
			// which becomes Friday.
			if (temp.DayOfWeek == DayOfWeek.Sunday) { DateTime temp2 = realTime.AddDays(-2); realTime = temp2.Date; }
			else { temp = realTime.Date; if (temp.DayOfWeek == DayOfWeek.Saturday) { DateTime temp2 = realTime.AddDays(-1); realTime = temp2.Date; } };
			
			return realTime;
		}
		/// <summary>
		/// Builds bar ranges of barwidth minutes that cover each session's open-to-close span.
		/// Session lists share one running cursor, and lstofDate skips any start that has already
		/// been added.
		/// </summary>
		public List<TimeRange> calDateTime(int barwidth,List<Dt> lstOfStarEndTime)
		{
			List<DateTime> lstofDate = new List<DateTime>();
			DateTime temp = lstOfStarEndTime[0].open.AddHours(-10);
			// The cursor begins at midnight, at a fixed -10 hour offset, on the day of the first
			// open shifted back 10 hours.
			DateTimeOffset newTickTime = new DateTimeOffset(temp.Year, temp.Month, temp.Day, 0, 0, 0, new TimeSpan(-10, 0, 0));
			DateTimeOffset temp1;
			List<TimeRange> timeranges = new List<TimeRange>();
            TimeRange t;
			for (int index = 0; index < lstOfStarEndTime.Count; index++)
			{
				while (true)
				{
					// Steps the cursor forward until the next step would pass the open. The range
					// that contains the open is then added, ending one tick before the next step.
					temp1 = incrementData(newTickTime, barwidth);
					if (temp1.UtcDateTime > lstOfStarEndTime[index].open)
					{
						if (!(lstofDate.Contains(newTickTime.UtcDateTime)))
						{
							t = new TimeRange();
							t.StartTime = newTickTime.UtcDateTime;
							t.EndTime = temp1.UtcDateTime.AddTicks(-1);
							timeranges.Add(t);
							lstofDate.Add(newTickTime.UtcDateTime);
						}
						break;
					}
					else
					{
						newTickTime = temp1;
					}
				}

				// The test runs before each advance, so the loop also adds the range that starts
				// at or just after close. For example, with width 30 and close at 10:00, a cursor
				// at 09:30 advances and adds 10:00.
				temp1 = incrementData(newTickTime, barwidth);
				while (newTickTime.UtcDateTime < lstOfStarEndTime[index].close)
				{
					newTickTime = temp1;
					// Here the end is start plus barwidth minus one second, unlike the first
					// range, which ends one tick before the next start.
					if (!(lstofDate.Contains(newTickTime.UtcDateTime)))
					{
						t = new TimeRange();
						t.StartTime = newTickTime.UtcDateTime;
						t.EndTime = temp1.UtcDateTime.AddMinutes(barwidth).AddSeconds(-1);
						timeranges.Add(t);
						lstofDate.Add(newTickTime.UtcDateTime);
					}
					temp1 = incrementData(newTickTime, barwidth);
				}
			}
			return timeranges;
		}

		/// <summary>
		/// Adds BarWidth minutes, but snaps to midnight when the step crosses a calendar day, so
		/// bars restart each day. With width 60, 23:30 steps to 00:00 and not to 00:30.
		/// </summary>
		public DateTimeOffset incrementData(DateTimeOffset oldDate, int BarWidth)
		{
			DateTimeOffset temp = oldDate.AddMinutes(BarWidth);
			if (temp.Date != oldDate.Date)
			{
				return new DateTimeOffset(temp.Year, temp.Month, temp.Day, 0, 0, 0, temp.Offset);
			}
			return temp;
		}
		/// <summary>
		/// Merges one-minute bars into one bar per boundary in lstofDateTime. Each window runs from
		/// its boundary to one minute before the next boundary.
		/// </summary>
		private BarCache BuildXXMinuteBarsFromOneMinute(Instrument instrument, BarCache xMinute, List<DateTime> lstofDateTime)
		{
			BarCache content = new BarCache(BarWidthVal.XMinuteBarWidth);
            PlainBar xminiBars;
            PlainBar bars;
            DateTime dtStart,dtEnd , dt;
			for (int barIndex = 0; barIndex < lstofDateTime.Count; barIndex++)
			{
				dtStart = lstofDateTime[barIndex];
				if (barIndex + 1 >= lstofDateTime.Count)
				{ dtEnd = lstofDateTime[barIndex]; } else { dtEnd = (lstofDateTime[barIndex + 1]).AddMinutes(-1); }

                dt = AspenDate.TruncateToMinute(lstofDateTime[barIndex]);
				bars = new PlainBar(dt);

				for (int Index = 0; Index < xMinute.Count; Index++)
				{
					xminiBars = (PlainBar)xMinute[Index];
					// dtStart moves forward to each later bar time, so bars are taken in time
					// order. Each window scans xMinute again from index 0.
					if (dtStart < xMinute[Index].Time) dtStart = xMinute[Index].Time;

					// With boundaries at 09:00 and 09:05, the first window merges the bars from
					// 09:00 to 09:04 and is added when dtStart reaches 09:04.
					if (xMinute[Index].Time == dtStart && (dtStart <= dtEnd || barIndex + 1 >= lstofDateTime.Count))
					{
						// An Open equal to int.MinValue is treated as not yet set. The first
						// merged bar sets both Open and Low.
						if (bars.Open == int.MinValue) { bars.Open = xminiBars.Open; bars.Low = xminiBars.Low; }
						if (xminiBars.High > bars.High)
						{
							bars.High = xminiBars.High;
						}
						if (xminiBars.Low < bars.Low)
						{
							bars.Low = xminiBars.Low;
						}
						bars.Close = xminiBars.Close;
						if (InstEnums.IsNotANumber(bars.TicksOrVol)) bars.TicksOrVol = xminiBars.TicksOrVol;
						else if (!InstEnums.IsNotANumber(xminiBars.TicksOrVol)) bars.TicksOrVol += xminiBars.TicksOrVol;
						bars.OpenInterest = xminiBars.OpenInterest;
					}

					// A bar past the window end closes the window without being merged.
					if (dtStart == dtEnd || dtStart > dtEnd)
					{
						content.AddBar(bars);
						break;
					}
					else if (Index == xMinute.Count - 1)
					{
						content.AddBar(bars);
						break;
					}
				}
			}
			return content;
		}

		/// <summary>
		/// Returns calendar ranges for each period from startTime up to endTime, and adds one extra
		/// range when the last range ends before endTime. For example, a Year request from 22 May
		/// to 1 June of one year gives one range, for that whole year.
		/// </summary>
		private List<TimeRange> GenTimeRange(DateTime startTime, DateTime endTime, INumTypeOfTimeSeries.BarWidth bw)
		{
			TimeRange tr;
			List<TimeRange> ts = new List<TimeRange>();
			while (startTime < endTime)
			{
				tr = new TimeRange();
				switch (bw)
				{
					case INumTypeOfTimeSeries.BarWidth.OneMinute:
						tr.StartTime = startTime.Date.Add(new TimeSpan(startTime.Hour, startTime.Minute, 0));
						tr.EndTime = startTime.Date.Add(new TimeSpan(startTime.Hour, startTime.Minute, 59));
						startTime = startTime.AddMinutes(1);
						break;
					// Weeks run Monday to Sunday 23:59:59. A Sunday input, whose DayOfWeek is 0,
					// maps to the following Monday.
					case INumTypeOfTimeSeries.BarWidth.Weekly:
						tr.StartTime = startTime.Date.AddDays(-1 * (int)startTime.DayOfWeek + 1);
						tr.EndTime = startTime.Date.AddDays(-1 * (int)startTime.DayOfWeek + 7).Add(new TimeSpan(23, 59, 59));
						startTime = startTime.AddDays(7);
						break;
					// Monthly, quarterly and yearly EndTime values are midnight at the start of
					// the last day.
					case INumTypeOfTimeSeries.BarWidth.Monthly:
						tr.StartTime = new DateTime(startTime.Year, startTime.Month, 1);
						tr.EndTime = new DateTime(startTime.Year, startTime.Month, DateTime.DaysInMonth(startTime.Year, startTime.Month));
						startTime = tr.EndTime.AddDays(1);
						break;
					// The quarter runs from its first month through the last day of its third
					// month, and the cursor steps three months.
					case INumTypeOfTimeSeries.BarWidth.Quarter:
						tr.StartTime = new DateTime(startTime.Year, GetStartMonthOfQuarter(startTime), 1);
						tr.EndTime = new DateTime(startTime.Year, GetStartMonthOfQuarter(startTime) + 2, DateTime.DaysInMonth(startTime.Year, GetStartMonthOfQuarter(startTime) + 2));
						startTime = startTime.AddMonths(3);
						break;
					// Year ranges cover 1 January to 31 December.
					case INumTypeOfTimeSeries.BarWidth.Year:
						tr.StartTime = new DateTime(startTime.Year, 1, 1);
						tr.EndTime = new DateTime(startTime.Year, 12, DateTime.DaysInMonth(startTime.Year, 12));
						startTime = startTime.AddYears(1);
						break;


					// For an unsupported width, the list built so far is returned, which is empty
					// on the first pass.
					default: return ts;
				}
				ts.Add(tr);
			}

			if (ts.Count == 0)
			{
				return ts;
			}
			else
			{
				// The tail range uses the cursor already advanced past endTime, so the final
				// period is covered.
				if (ts[ts.Count - 1].EndTime < endTime)
				{
					tr = new TimeRange();
					switch (bw)
					{
						case INumTypeOfTimeSeries.BarWidth.OneMinute:
							tr.StartTime = startTime.Date.Add(new TimeSpan(startTime.Hour, startTime.Minute, 0));
							tr.EndTime = startTime.Date.Add(new TimeSpan(startTime.Hour, startTime.Minute, 59));
							startTime = startTime.AddMinutes(1);
							break;
						case INumTypeOfTimeSeries.BarWidth.Weekly:
							tr.StartTime = startTime.Date.AddDays(-1 * (int)startTime.DayOfWeek + 1);
							tr.EndTime = startTime.Date.AddDays(-1 * (int)startTime.DayOfWeek + 7).Add(new TimeSpan(23, 59, 59));
							startTime = startTime.AddDays(7);
							break;
						case INumTypeOfTimeSeries.BarWidth.Monthly:
							tr.StartTime = new DateTime(startTime.Year, startTime.Month, 1);
							tr.EndTime = new DateTime(startTime.Year, startTime.Month, DateTime.DaysInMonth(startTime.Year, startTime.Month));
							startTime = tr.EndTime.AddDays(1);
							break;
						case INumTypeOfTimeSeries.BarWidth.Quarter:
							tr.StartTime = new DateTime(startTime.Year, GetStartMonthOfQuarter(startTime), 1);
							tr.EndTime = new DateTime(startTime.Year, GetStartMonthOfQuarter(startTime) + 2, DateTime.DaysInMonth(startTime.Year, GetStartMonthOfQuarter(startTime) + 2));
							startTime = startTime.AddMonths(3);
							break;
						case INumTypeOfTimeSeries.BarWidth.Year:
							tr.StartTime = new DateTime(startTime.Year, 1, 1);
							tr.EndTime = new DateTime(startTime.Year, 12, DateTime.DaysInMonth(startTime.Year, 12));
							startTime = startTime.AddYears(1);
							break;

						default: return ts;
					}
					ts.Add(tr);
				}
				return ts;
			}
		}

		private int GetStartMonthOfQuarter(DateTime dateTime)
		{
			if (dateTime.Month <= 3) return 1;
			else if (dateTime.Month <= 6) return 4;
			else if (dateTime.Month <= 9) return 7;
			else return 10;
		}

		/// <summary>
		/// Copies each cached PlainBar into a TimeSeries in cache order.
		/// </summary>
		private List<TimeSeries> gentTimeSeries(BarCache cache)
		{
			List<TimeSeries> result = new List<TimeSeries>();
			TimeSeries ts;
			for (int index = 0; index < cache.Count; index++)
			{
				PlainBar x = (PlainBar)cache[index];
				ts = new TimeSeries();
				ts.dt = x.Time;
				ts.Open = x.Open;
				ts.Close = x.Close;
				ts.High = x.High;
				ts.Low = x.Low;
				// Open interest and volume are copied only when positive, and NaN is not positive,
				// so otherwise the TimeSeries defaults remain.
				if (x.OpenInterest > 0) ts.OpenInterest = x.OpenInterest;
				if (x.TicksOrVol > 0) ts.TicksOrVol = x.TicksOrVol;
				result.Add(ts);
			}
			return result;

		}
		/// <summary>
		/// Maps the response flag and TempCounter state to an error code. tempcountAllData is
		/// compared with barback to tell a full result from a short one.
		/// </summary>
		private int chkFirstAndLastResp(int tempcountAllData, int barback, TempCounter rs, int flag)
		{
			int errorCode = int.MinValue;

            // On RespondCompleted, a respCounter of 2 gives Barback_2 when short or
            // FoundFirstBarData when full. Higher counts give Barback_1 or GetToUseLimitDataErr,
            // and anything else gives NoError.
            if (flag == (int)EMessageRespFlag.RespondCompleted)
            {
                if (flag == (int)EMessageRespFlag.DataAvailabilityIssue && rs.responseToClient > 1) return errorCode = (int)EMessageRespErr.BarBackIncompleteError;
                else if (flag == (int)EMessageRespFlag.DataAvailabilityIssue && rs.responseToClient == 1) return errorCode = (int)EMessageRespErr.FoundFirstBarDataAndDataAvailabilityIssue;
                else if (rs.respCounter == 2 && tempcountAllData < barback)
                    return errorCode = (int)EMessageRespErr.Barback_2;
                else if (rs.respCounter == 2 && tempcountAllData >= barback)
                    return errorCode = (int)EMessageRespErr.FoundFirstBarData;
                else if (rs.respCounter > 1 && tempcountAllData < barback)
                    return errorCode = (int)EMessageRespErr.Barback_1;
                else if (rs.respCounter > 1 && tempcountAllData >= barback)
                    return errorCode = (int)EMessageRespErr.GetToUseLimitDataErr;
                else
                    return (int)EMessageRespErr.NoError;
            }
            else
            {
                // For other flags, DataAvailabilityIssue is decided by responseToClient being
                // above 1 or equal to 1. Otherwise a respCounter of 1 with 80 of 100 bars gives
                // Barback_2, and when nothing matches the method returns int.MinValue.
                if (flag == (int)EMessageRespFlag.DataAvailabilityIssue && rs.responseToClient > 1) return errorCode = (int)EMessageRespErr.BarBackIncompleteError;
                else if (flag == (int)EMessageRespFlag.DataAvailabilityIssue && rs.responseToClient == 1) return errorCode = (int)EMessageRespErr.FoundFirstBarDataAndDataAvailabilityIssue;
                else if (rs.respCounter == 1 && tempcountAllData < barback)
                    return errorCode = (int)EMessageRespErr.Barback_2;
                else if (rs.respCounter == 1 && tempcountAllData >= barback)
                    return errorCode = (int)EMessageRespErr.FoundFirstBarData;
                else if (rs.respCounter > 1 && tempcountAllData < barback)
                    return errorCode = (int)EMessageRespErr.Barback_1;
                else if (rs.respCounter > 1 && tempcountAllData >= barback)
                    return errorCode = (int)EMessageRespErr.GetToUseLimitDataErr;
                else
                {
                    return errorCode;
                }
			}
		}
		/// <summary>
		/// Formats a long for output and writes "\n" in place of the marker values.
		/// </summary>
		private string CheckNoNumAndintMinvalue(long t)
		{
			string strResult = "";
			// The uint cast keeps only the low 32 bits of t, and zero and long.MinValue also map
			// to "\n". For example, 42 gives "42".
			if (t == long.MinValue || (uint)t == 2147483650u || t == 0)
			{
				strResult = "\n";
			}
			else
			{
				strResult = t.ToString();
			}
			return strResult;
		}
    }
	
    #endregion Feed Servers
}
