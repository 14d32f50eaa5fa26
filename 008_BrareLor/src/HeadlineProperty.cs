/*
 * One headline entry in HeadlineResponse.News; ProductName is "N/A" unless set, while the other
 * strings start as null.
 */
using System;

namespace BrareLor
{
    public class HeadlineProperty
    {
        public string NewsID;
        public DateTime DisplayTime;
        public DateTime StoryTime;
        public string Headline;
        public string ProductCode;
        public string Symbol;
        public string Categories;
        public string Keywords;
        public string ProductName = "N/A";
    }
}
