/*
 * Records a dividend as an amount in cents, an integer doc value and a float yield. It is
 * immutable once built and has value equality over all three, with a matching hash.
 */
namespace TORBEDOR.SelreVel.Core.API.Instruments {
    public class Dividend {
        public Dividend(int cents, int doc, float yield) {
            this.cents  = cents;
            this.doc = doc;
            this.yield = yield;
        }
        private int cents;
        private int doc;
        float yield;

        public override string ToString() {
            return System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name 
                + " cents:" + Cents.ToString()
                +", doc:" + Doc.ToString()
                +", yield:" + Yield.ToString();
         }
        public override bool Equals(object obj) {
            Dividend other = obj as Dividend;
            // Yield is compared with exact float equality, so two yields that differ only in their
            // last bit make the dividends unequal.
            return other != null
                && Cents == other.Cents
                && Doc == other.Doc
                && Yield == other.Yield;
        }
        /// <summary>
        /// The hash comes from the compared values.
        /// </summary>
        public override int GetHashCode() {
            unchecked { return (Cents * 31 + Doc) * 31 + Yield.GetHashCode(); }
        }
        public int Cents {
            get { return cents; }
        }
        public int Doc {
            get { return doc; }
        }
        public float Yield {
            get { return yield; }
        }
    }
}
