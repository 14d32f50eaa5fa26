/*
 * Holds a dividend as an amount in cents, a doc value and a float yield. The values are fixed at
 * construction because only getters are exposed, and instances compare equal by those three
 * values.
 */
using System;
using System.Reflection;

namespace SelreVel.Core.API.Instruments {
    public class Dividend {
        private int cents;
        private int doc;
        private float yield;

        public Dividend(int cents, int doc, float yield) {
            this.cents = cents;
            this.doc = doc;
            this.yield = yield;
        }

        public override string ToString() {
            return MethodBase.GetCurrentMethod().DeclaringType.Name + " cents:" + Cents + ", doc:" + Doc + ", yield:" + Yield;
        }

        /// <summary>
        /// Yield uses exact float equality, so yields that differ in the last bit make the
        /// instances unequal.
        /// </summary>
        public override bool Equals(Object obj) {
            Dividend that = obj as Dividend;
            return that != null
                && Cents == that.Cents
                && Doc == that.Doc
                && Yield == that.Yield;
        }

        // To keep Resharper from complaining...
        public override int GetHashCode() {
            unchecked {
                // Seeds the hash with cents itself rather than a constant, then folds in doc and
                // yield with factor 31.
                int hash = cents;
                hash = hash * 31 + doc;
                hash = hash * 31 + yield.GetHashCode();
                return hash;
            }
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
