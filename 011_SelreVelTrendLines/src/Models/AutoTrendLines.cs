/*
 * A ChannelLines variant that RemoveAllOnExpressionChanged keeps while it removes other objects.
 */
namespace SelreVel.TrendLines.Models
{
    public class AutoTrendLines : ChannelLines
    {
        public AutoTrendLines() { }
    }
}
