/*
 * Read access to the high, low, open and close series for candlestick plots, plus the shadow, up
 * and down colours and switches for drawing bodies and shadows.
 */
using System.Collections.Generic;

namespace SelreVel.Studies
{
    public interface ICandleView
    {
        #region Data
        IList<double> HighArray { get; }
        IList<double> LowArray { get; }
        IList<double> OpenArray { get; }
        IList<double> CloseArray { get; }
        #endregion

        #region Rendering
        Windows.Media.ThemeColor ShadowColor { get; set; }
        Windows.Media.ThemeColor UpColor { get; set; }
        Windows.Media.ThemeColor DownColor { get; set; }
        /// <summary>
        /// The body and the shadow each have their own switch, so either part can be drawn alone.
        /// </summary>
        bool DrawBody { get; set; }
        bool DrawShadow { get; set; }
        #endregion
    }
}
