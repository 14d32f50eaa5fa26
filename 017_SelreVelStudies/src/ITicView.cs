/*
 * Extends the bar view with a list of MultiPrice tick entries and a single colour.
 */
using System.Collections.Generic;

using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    public interface ITicView : IBarView
    {
        #region Data
        IList<MultiPrice> TicArray { get; }
        Windows.Media.ThemeColor Color { get; set; }
        #endregion

    }
}
