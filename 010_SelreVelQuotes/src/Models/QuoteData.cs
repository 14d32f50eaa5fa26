/*
 * Plain data holders: QuoteData carries a numeric ID, an untyped value and error text,
 * QuoteFullData adds a code, and Quote pairs a string ID with a result.
 */
using SelreVel.Core.API.Instruments;

namespace SelreVel.Quotes.Models
{
    public class QuoteData
    {
        public int ID { get; set; }

        public object Value { get; set; }

        public string Error { get; set; }

        public QuoteData() { }
    }

    public class QuoteFullData : QuoteData
    {
        public string Code { get; set; }

        public QuoteFullData() { }
    }

    public class Quote
    {
        public string ID { get; set; }

        public object Result { get; set; }

        public Quote() { }
    }

}
