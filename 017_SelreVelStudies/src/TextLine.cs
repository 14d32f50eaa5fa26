/*
 * A study line that plots a list of StudyText labels instead of values. Its constructors default
 * the plot type to labels. The styling members are re-declared only to hide them from the property
 * grid, and DashStyle, LineColor and Width are also kept out of the data contract.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using SelreVel.ComponentModel;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    [DataContract]
    public class TextLine : StudyLine
    {
        private IList<StudyText> textArray;

        /// <summary>
        /// Only sets PlotType; the name, width and color stay at the base defaults.
        /// </summary>
        public TextLine()
        {
            PlotType = PlotType.Labels;
        }


        public TextLine(string name)
            : base(name, 1, ThemeColor.DarkGrayColor, PlotType.Labels)
        {
        }

        public TextLine(string name, double width, ThemeColor color, PlotType plotType)
            : base(name, width, color, plotType)
        {
        }

        [IgnoreDataMember]
        [Browsable(false)]
        public IList<StudyText> TextArray
        {
            get
            {
                return textArray;
            }
            // The old list is cleared before the new one is stored, so any other holder of it sees
            // it empty. Assigning the list already held clears it too.
            set
            {
                if (textArray != null)
                {
                    textArray.Clear();
                }
                textArray = value;
            }
        }

        [Browsable(false)]
        public override LineType LineType
        {
            get
            {
                return base.LineType;
            }
            set
            {
                base.LineType = value;
            }
        }

        [Browsable(false)]
        public override PlotType PlotType
        {
            get
            {
                return base.PlotType;
            }
            set
            {
                base.PlotType = value;
            }
        }

        [Browsable(false)]
        [IgnoreDataMember]
        public DashStyle DashStyle
        {
            get
            {
                return base.DashStyle;
            }
            set
            {
                base.DashStyle = value;
            }
        }

        /// <summary>
        /// Maps onto the base Color property and has no field of its own.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public ThemeColor LineColor
        {
            get
            {
                return Color;
            }
            set
            {
                Color = value;
            }
        }

        /// <summary>
        /// Like DashStyle, this hides the base member rather than overriding it, so calls through a
        /// StudyLine reference reach the base Width directly.
        /// </summary>
        [Browsable(false)]
        [IgnoreDataMember]
        public new double Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }
    }
}
