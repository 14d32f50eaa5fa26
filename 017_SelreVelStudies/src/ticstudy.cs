/*
 * Extends BarStudy with a tic line that is not drawn and, after the base calculation, points that
 * line at the cache's tic series.
 */
using SelreVel.Windows.Media;
using System.Runtime.Serialization;
using SelreVel.Studies.Properties;
using SelreVel.Core.API.Price;

namespace SelreVel.Studies
{
    [DataContract]
    [Primitive(true)]
    public class TicStudy : BarStudy
    {
        public TicStudy()
            : base()
        {
            Lines.Add(new TicLine(Resources.Tic, 1d, ThemeColor.Gainsboro, PlotType.NotDrawn));
        }
        
        public TicLine TicLine 
        { 
            // Index 4 assumes the base constructor added four lines before this one; any other
            // line at that index makes the cast throw.
            get { return (TicLine)Lines[4]; }
        }

        public override void Calculate(StudyCache cache)
        {
            base.Calculate(cache);
            this.TicLine.TicArray = cache.TicSeries;
        }
    }
}
