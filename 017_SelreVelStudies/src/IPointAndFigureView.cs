/*
 * Point-and-figure plot data as high and low series with a per-entry direction list, plus up and
 * down colours, on top of the general view members.
 */
using System.Collections.Generic;

using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    public interface IPointAndFigureView : IView, IDisplayColor
    {
        IList<double> HighArray { get; }
        IList<double> LowArray { get; }
        /// <summary>
        /// Each entry holds a DirectionField instead of a double.
        /// </summary>
        IList<DirectionField> DirectionArray { get; }

        Windows.Media.ThemeColor UpColor { get; set; }
        Windows.Media.ThemeColor DownColor { get; set; }

    }
}
