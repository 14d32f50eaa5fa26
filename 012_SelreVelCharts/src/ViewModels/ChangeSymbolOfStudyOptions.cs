/*
 * Options for changing a study's symbol: a group index and a price-axis position.
 */
using SelreVel.Charts.DataModels;

namespace SelreVel.Charts.ViewModels
{
    public class ChangeSymbolOfStudyOptions
    {
        public int GroupIndex;
        public PriceAxisPositionFlags PriceAxisPosition;
    }
}
