/*
 * Assembles one batch of bars from a series of GetBarsResp messages. The series opens with a
 * header holding the count and the server's next start time. One array per field follows in the
 * fixed order open, close, high, low, open interest, tick or volume and time, plus a value array
 * when the request asks for large volumes. AddGetBarsResp takes one message per call and advances
 * curField. Once IsCompletedBatch is true, UpdateBarCache turns the arrays into PlainBars in the
 * batch cache and resets for the next batch. MoreDataOnServer and GetNextStartTime tell the caller
 * whether and where to request more.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using SelreVel.Core.API;
using SelreVel.Core.API.Holiday;
using SelreVel.Core.API.Main;
using SelreVel.Core.API.TSC;
using SelreVel.Core.Msg;
using SelreVel.Core.Msg.asapClientRqst;
using SelreVel.Core.Msg.asapServerResp;
using SelreVel.Logging;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
	internal class GetBarsRespBatch
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private GetBarsRqst getBarsRequest;
		private int holidayID;
		private uint count;
		private DateTime nextStartTime;
		private int[] openArray, closeArray, highArray, lowArray, oiArray;
		private long[] tickVolArray, valueArray;
		private DateTime[] dateTimes;

		/// <summary>
		/// Names the message AddGetBarsResp expects next; COMPLETE means the batch is ready.
		/// </summary>
		private DATA_FIELDS curField;

		private enum DATA_FIELDS
		{
			HEADER,
			OPEN,
			CLOSE,
			HIGH,
			LOW,
			OPEN_INTEREST,
			TICK_OR_VOLUME,
			TIME,
			VALUE,
			COMPLETE
		}

		private BarCache batchBarCache;

		private DateTime startTime;
		private DateTime endTime;
		private bool flexLargeVol;

		internal GetBarsRespBatch(CoreMain coreMain, GetBarsRqst rqst, int holidayID)
		{
			this.getBarsRequest = rqst;
			this.holidayID = holidayID;

			// The 5 and 15 minute widths are used only when the server's intraday width matches.
			// 1440 gives daily bars, and anything else falls back to one minute.
			BarWidthVal barWidthVal = BarWidthVal.OneMinuteBarWidth;
			if (rqst.BarWidth == 15 && coreMain.ServerIntradayBarWidth == 15)
			{
				barWidthVal = BarWidthVal.FifteenMinuteBarWidth;
			}
			else if (rqst.BarWidth == 5 && coreMain.ServerIntradayBarWidth == 5)
			{
				barWidthVal = BarWidthVal.FiveMinuteBarWidth;
			}
			else if (rqst.BarWidth == 1440)
			{
				barWidthVal = BarWidthVal.DailyBarWidth;
			}
			this.batchBarCache = new BarCache(coreMain, barWidthVal);
			this.startTime = rqst.StartTime;
			this.endTime = rqst.EndTime;
			this.flexLargeVol = rqst.FlexLargeVol;
			Reset();
		}

		/// <summary>
		/// Leaves nextStartTime as it is, so paging checks still work after UpdateBarCache.
		/// </summary>
		private void Reset()
		{
			curField = DATA_FIELDS.HEADER;
			this.count = 0;
			openArray = null;
			closeArray = null;
			highArray = null;
			lowArray = null;
			valueArray = null;
			oiArray = null;
			tickVolArray = null;
			dateTimes = null;
		}

		internal void Clear()
		{
			this.batchBarCache.Clear();
			this.Reset();
		}

		internal BarCache BatchBarCache
		{
			get { return this.batchBarCache; }
		}

		internal void UpdateBarCache()
		{
			// Reads index i of every field array, so all fields must have arrived with at least
			// count entries.
			for (int i = 0; i < this.count; ++i)
			{
				DateTime dt = dateTimes[i];
				//Daily checking of holidays and session restrictions.  Intraday done by COREServer
				if (BatchBarCache.BarWidth.Equals(BarWidthVal.DailyBarWidth)
					&& (HolidayCollection.Instance.isHoliday(holidayID, dt) || dt.CompareTo(startTime) < 0 || dt.CompareTo(endTime) > 0))
				{
					continue;
				}

				// Open interest comes from the value array when one was received, otherwise from
				// the open interest array.
				PlainBar plainBar = new PlainBar(dt)
				{
					Open = openArray[i],
					High = highArray[i],
					Low = lowArray[i],
					Close = closeArray[i],
					TicksOrVol = tickVolArray[i],
					OpenInterest = (valueArray != null) ? valueArray[i] : oiArray[i]
				};
				this.BatchBarCache.AddBar(plainBar);
			}
			Reset();
		}

		/// <summary>
		/// A next start of DateTime.MinValue means nothing is left. For a forward request, a next
		/// start past the request end also ends paging.
		/// </summary>
		internal bool MoreDataOnServer()
		{
			if (nextStartTime == DateTime.MinValue)
			{
				return false;
			}
			if (getBarsRequest.StartTime < getBarsRequest.EndTime && GetNextStartTime() > getBarsRequest.EndTime)
			{
				return false;
			}
			return true;
		}

		internal void AddGetBarsResp(GetBarsResp resp, bool useDays)
		{
			switch (curField)
			{
				case DATA_FIELDS.HEADER:
					count = resp.Count;
					nextStartTime = resp.NextStartTime;
					// An empty header with nothing left completes the batch at once, skipping the
					// field messages. An empty header with more to come still expects them.
					if (count == 0 && !MoreDataOnServer())
					{
						curField = DATA_FIELDS.COMPLETE;
					}
					else
					{
						curField = DATA_FIELDS.OPEN;
					}
					break;
				case DATA_FIELDS.OPEN:
					openArray = resp.getDataInt();
					curField = DATA_FIELDS.CLOSE;
					break;
				case DATA_FIELDS.CLOSE:
					closeArray = resp.getDataInt();
					curField = DATA_FIELDS.HIGH;
					break;
				case DATA_FIELDS.HIGH:
					highArray = resp.getDataInt();
					curField = DATA_FIELDS.LOW;
					break;
				case DATA_FIELDS.LOW:
					lowArray = resp.getDataInt();
					curField = DATA_FIELDS.OPEN_INTEREST;
					break;
				case DATA_FIELDS.OPEN_INTEREST:
					oiArray = resp.getDataInt();
					// Without large volumes, a negative last open interest entry becomes
					// int.MinValue.
					if (!flexLargeVol)
						if (oiArray != null && oiArray.Length > 0)
					{
						if (oiArray[oiArray.Length - 1] < 0)
						{
							oiArray[oiArray.Length - 1] = int.MinValue;
						}
					}
					curField = DATA_FIELDS.TICK_OR_VOLUME;
					break;
				case DATA_FIELDS.TICK_OR_VOLUME:
					if (!UberMgr.Instance.CoreMain.FlexLargeVol)
						this.tickVolArray = resp.getDataInt().Select(i => (long)i).ToArray();
					else
					{
						this.tickVolArray = resp.getDataLong();
						// When the core uses large volumes but this request does not, bits 16 to
						// 31 of each open interest entry become bits 32 to 47 of the matching
						// volume. A merged result equal to 0x0000800000000002 becomes
						// long.MinValue.
						if (!flexLargeVol)
							for (int i = 0; i < oiArray.Length; i++)
							{
								long tmp = oiArray[i] & 0xFFFF0000;
								this.tickVolArray[i] |= tmp << 16;
								if (this.tickVolArray[i] == 0x0000800000000002)
								{
									this.tickVolArray[i] = long.MinValue;
								}
							}
					}
					curField = DATA_FIELDS.TIME;
					break;
				case DATA_FIELDS.TIME:
					this.dateTimes = resp.getTimes(useDays);
					curField = (flexLargeVol ? DATA_FIELDS.VALUE : DATA_FIELDS.COMPLETE);
					break;
				case DATA_FIELDS.VALUE:
					this.valueArray = resp.getDataLong();
					// Each open interest entry supplies upper bits for two fields. Its low 16 bits
					// go to bits 32 to 47 of the value, and its high 16 bits go to bits 32 to 47
					// of the volume.
					for (int i = 0; i < this.oiArray.Length; i++)
					{
						long oi = this.oiArray[i] & 0xFFFF;
						long tmp = this.oiArray[i] & 0xFFFF0000L;
						this.valueArray[i] |= (long)((ulong)oi << 32);
						if (this.valueArray[i] == 0x0000800000000002L)
						{
							this.valueArray[i] = long.MinValue;
						}
						this.tickVolArray[i] |= tmp << 16;
						if (this.tickVolArray[i] == 0x0000800000000002L)
						{
							this.tickVolArray[i] = long.MinValue;
						}
					}
					if (this.valueArray != null && this.valueArray.Length > 0)
					{
						if (this.valueArray[this.valueArray.Length - 1] < 0L)
						{
							this.valueArray[this.valueArray.Length - 1] = long.MinValue;
						}
					}
					curField = DATA_FIELDS.COMPLETE;
					break;
			}
		}

		internal bool IsCompletedBatch()
		{
			return curField == DATA_FIELDS.COMPLETE;
		}

		/// <summary>
		/// For an empty batch whose next start equals the request start, one bar width in minutes
		/// is added so the next request moves on. With width 5 and both times 10:00, the result is
		/// 10:05.
		/// </summary>
		internal DateTime GetNextStartTime()
		{
			if (Count == 0 && getBarsRequest.StartTime.Equals(nextStartTime))
			{
				return nextStartTime.AddMinutes(getBarsRequest.BarWidth);
			}
			return nextStartTime;
		}

		internal uint Count
		{
			get { return count; }
		}

		internal DateTime NextStartTime
		{
			get { return nextStartTime; }
		}

		internal DateTime StartTime
		{
			get { return startTime; }
		}

		internal DateTime EndTime
		{
			get { return endTime; }
		}

		/// <summary>
		/// Describes the received times if arrays are loaded, otherwise the cached bar range,
		/// otherwise the batch state.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(GetType().FullName);
			if (dateTimes != null)
			{
				sb.Append(" dateTimes : #" + dateTimes.Length + " from : " + dateTimes[0] + " to " +
						  dateTimes[dateTimes.Length - 1]);
			}
			else if (this.batchBarCache != null && this.batchBarCache.Count > 0)
			{
				sb.Append(" batch : #" + this.batchBarCache.Count + ", from : " +
						  this.batchBarCache.OldestBar.Time + " to " +
						  this.batchBarCache.NewestBar.Time);
			}
			else
			{
				sb.Append(" isCompletedBatch : " + this.IsCompletedBatch()
						  + ", Count : " + this.Count + ", NextStartTime : " + this.NextStartTime);
			}
			return sb.ToString();
		}
	}
}
