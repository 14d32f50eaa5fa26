/*
 * A StudyLine that also carries a MultiPrice list. TicStudy assigns that list on each calculation,
 * and IgnoreDataMember keeps it out of serialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelreVel.Windows.Media;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    [DataContract]
    public class TicLine : StudyLine
    {
        private IList<MultiPrice> ticArray;

        /// <summary>
        /// The parameterless constructor forces the Tic plot type, while the other constructor
        /// keeps the plot type passed in.
        /// </summary>
        public TicLine()
            : base()
        {
            PlotType = PlotType.Tic;
        }

        public TicLine(String name, Double width, ThemeColor color, PlotType plotType)
            : base(name, width, color, plotType)
        {
        }

        [IgnoreDataMember]
        public IList<MultiPrice> TicArray
        {
            get { return ticArray; }
            set { ticArray = value; }
        }
    }
}
