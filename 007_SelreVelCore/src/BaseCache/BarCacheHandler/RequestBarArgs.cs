/*
 * Carries the parameters of a bar request for an instrument: a reference time with a bar count, or
 * a start and end time, plus the bar width, request ID and request type.
 */
using System;
using SelreVel.Core.BaseCache.Instruments;

namespace SelreVel.Core.BaseCache.BarCacheHandler
{
	internal class RequestBarArgs
	{
		public enum RqstType { BarsBack, BarsFwd, StartEnd };

		public Instrument Inst;
		public DateTime RefBarTime;
		public DateTime StartTime, EndTime;
		public int NumBars;
		public BaseInst.PrimitiveBarWidth BarWidth;
		public int RequestID;
		public RqstType Type;

		/// <summary>
		/// Count-based form; StartTime and EndTime keep their default values.
		/// </summary>
		public RequestBarArgs(Instrument inst, DateTime refBarTime, int numBars, BaseInst.PrimitiveBarWidth barWidth, int requestID, RqstType type)
		{
			Inst = inst;
			RefBarTime = refBarTime;
			NumBars = numBars;
			BarWidth = barWidth;
			RequestID = requestID;
			Type = type;
		}

		/// <summary>
		/// Range form; RefBarTime and NumBars keep their default values.
		/// </summary>
		public RequestBarArgs(Instrument inst, DateTime startTime, DateTime endTime, BaseInst.PrimitiveBarWidth barWidth,
							  int requestID, RqstType type)
		{
			Inst = inst;
			StartTime = startTime;
			EndTime = endTime;
			BarWidth = barWidth;
			RequestID = requestID;
			Type = type;
		}
	}
}
