/*
 * A counter that starts at zero, goes up by one on Increment and returns to zero on Reset;
 * FormulaList reads it as the current position.
 */
using System;

namespace SelreVel.Formulas
{
    public class ListIndexer
    {
        int index;
        public int Index { get { return index; } }

        public void Increment()
        {
            index++;
        }

        public void Reset()
        {
            index = 0;
        }
    }
}
