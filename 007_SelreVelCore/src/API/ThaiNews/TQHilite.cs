/*
 * Holds one highlight span from a story response: a start position and a length, both read as
 * two-byte numbers and set only by the internal constructor.
 */
namespace SelreVel.Core.API.ThaiNews
{
    /// <summary>
    /// Description of TQHilite.
    /// </summary>
    public sealed class TQHilite {
        int position;
        int length;

        internal TQHilite(int position, int length) {
            this.position = position;
            this.length = length;
        }

        public int Position {
            get { return this.position; }
        }

        public int Length {
            get { return this.length; }
        }
    }
}
