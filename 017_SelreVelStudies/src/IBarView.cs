/*
 * Read access to a bar chart's high, low, open and close series, plus the colours and on/off
 * switches a renderer uses to draw the bars.
 */
using System.Collections.Generic;

namespace SelreVel.Studies
{
    public interface IBarView
    {
        #region Data
        /// <summary>
        /// The price arrays have only getters, so implementers own the lists and callers cannot
        /// replace them.
        /// </summary>
        IList<double> HighArray { get; }
        IList<double> LowArray { get; }
        IList<double> OpenArray { get; }
        IList<double> CloseArray { get; }
        #endregion

        #region Rendering
        Windows.Media.ThemeColor UpColor { get; set; }
        Windows.Media.ThemeColor DownColor { get; set; }
        Windows.Media.ThemeColor OpenColor { get; set; }
        Windows.Media.ThemeColor CloseColor { get; set; }
        /// <summary>
        /// These switches are settable, so drawing of the bar, open and close ticks can be turned
        /// on or off independently.
        /// </summary>
        bool DrawBar { get; set; }
        bool DrawOpen { get; set; }
        bool DrawClose { get; set; }
        #endregion
    }
}
