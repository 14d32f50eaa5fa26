/*
 * Holds the serialized settings for a line-break style study: a reversal count, a point-and-figure
 * method and a flag for how the last bar's opacity is drawn. The three values are plain fields
 * behind DataMember properties. Only Reversal checks its input.
 */
using System;
using System.Runtime.Serialization;
using SelreVel.Core.API.Price;
using SelreVel.Core.API.TSC;
using SelreVel.Windows.Media;
using SelreVel.ComponentModel;
using SelreVel.Studies.Properties;


namespace SelreVel.Studies
{
    [DataContract]
    public class LineBreakParameters : StudyParameters
    {
        /// <summary>
        /// Defaults to 3. The Reversal setter keeps it at 1 or more.
        /// </summary>
        private int reversal = 3;
        private BarWidthVal.PointAndFigureMethod method = BarWidthVal.PointAndFigureMethod.STANDARD;
        private Boolean fillOpacityLastBar; //designed to adapt the way of drawing the opacity in the last bar (since it could mean an imminent change...)
        
        #region Properties

        [DataMember]
        public int Reversal
        {
            get
            {
                return reversal;
            }
            set
            {
                // A zero or negative value is dropped silently, so the previous reversal stays in
                // place.
                if (value > 0)
                {
                    reversal = value;
                }
            }
        }
        [DataMember]
        public BarWidthVal.PointAndFigureMethod Method
        {
            get
            {
                return this.method;
            }
            set
            {
                this.method = value;
            }
        }

        [DataMember]
        public Boolean FillOpacityLastBar
        {
            get
            {
                return fillOpacityLastBar;
            }
            set
            {
                fillOpacityLastBar = value;
            }
        }

        #endregion

        #region Overrides
        /// <summary>
        /// Returns an empty string, so this study adds no parameter values to its label.
        /// </summary>
        public override string GetParamValueLabel()
        {
            return "";
        }
        #endregion
    }
}
