/*
 * Requests bars for one Symbol around RequestTime, shaped by BarBack, BarForward and BarWidth.
 */
using System;
namespace BrareLor
{

    public class GetBarsRequest : BaseAspenMessage
    {

        public string RequestID;
        public string Symbol;
        public DateTime RequestTime; //local time of requester
        public int BarBack;
        public int BarForward;
        public bool IsTimeAndSale;
        public int BarWidth;

        /// <summary>
        /// Log form that leaves out RequestID, RequestTime and IsTimeAndSale, e.g.
        /// "[Symbol:X,BarBack:10,BarForward:0,BarWidth:1]".
        /// </summary>
        public override string ToString()
        {
            return ("[Symbol:" + Symbol + ",BarBack:" + BarBack.ToString() + ",BarForward:" + BarForward.ToString() + ",BarWidth:" + BarWidth.ToString() + "]");
        }

    }

}
