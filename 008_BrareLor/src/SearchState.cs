/*
 * Extends SearchParameter with position fields and result counters for a headline search: upper
 * and lower news IDs and display times, page numbers, and the last and past totals. Every field is
 * a plain public value with no logic, so keeping them consistent is up to the code that updates
 * them. Its own SearchDirection field is separate from SAPSession.SearchDirection.
 */
using System;

namespace BrareLor
{
    public class SearchState : SearchParameter
    {
        public string UpperNewsID;
        public string LowerNewsID;
        public DateTime UpperDisplayTime;
        public DateTime LowerDisplayTime;
        public int PageNumber;

        public int LastEstimatedTotal;
        public int LastReturn;
        public int TotalReturn;
        public string LastNewsID;
        public DateTime LastDisplayTime;
        public int LastPageNumber;
        public int LastDirection;
        public int PastEstimatedTotal;
        public int PastReturn;
        public int PastTotalReturn;
        public string ReferenceID;

        public SearchDirection SearchDirection;

        public int AmountPrevNews;
        public int AmountNextNews;
        public int AmountLastRespNews;
        public bool AlreadyMarkBoundDisplaytime;
        public int EstimateTotal;
    }
}
