/*
 * Search criteria for headlines: a query, a date window, a result count and an ordering flag.
 * ToString formats all five for logs.
 */
using System;

namespace BrareLor
{
    public class SearchParameter : BaseAspenMessage
    {
        public int ReturnCount;
        public DateTime DateFrom;
        public DateTime DateTo;
        public bool OldestFirst;
        public string Query;

        public override string ToString()
        {
            return "SearchParameter [Query: " + Query + ", From: " + DateFrom + 
                ", To: " + DateTo + ", Returned Count: " + ReturnCount + ", Oldest: " + OldestFirst + "]";
        }
    }
}
