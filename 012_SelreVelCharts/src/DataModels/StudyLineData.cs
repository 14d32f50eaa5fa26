/*
 * Model of one study line: label, four color strings, width, opacity, a compare-price flag, a
 * text-data type, and three lists holding numeric values, per-point color codes and text items.
 */
using System;
using System.Collections.Generic;

namespace SelreVel.Charts.DataModels
{
    public class StudyLineData: IDisposable
    {
        #region Constructors

        /// <summary>
        /// Width starts at 0. Data, DisplayColor and TextData are not created here, so they stay
        /// null until assigned and readers must check them.
        /// </summary>
        public StudyLineData()
        {
            Opacity = 1.0;
        }
        #endregion

        #region Properties

        public string Label
        {
            get;
            set;
        }

        public String Color
        {
            get;
            set;
        }

        public String DownColor
        {
            get;
            set;
        }

        public String LightColor
        {
            get;
            set;
        }

        public String DownLightColor
        {
            get;
            set;
        }

        public double Width
        {
            get;
            set;
        }

        public Boolean IsDrawLineComparePrice
        {
            get;
            set;
        }

        public Double Opacity
        {
            get;
            set;
        }

        public TextDataTypeFlag TextDataType
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing in this class keeps the lengths of Data, DisplayColor and TextData in step.
        /// </summary>
        public IList<Double> Data
        {
            get;
            set;
        }

        public IList<Int32> DisplayColor
        {
            get;
            set;
        }

        public IList<StudyTextData> TextData
        {
            get;
            set;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Drops the three lists only, leaving Label, the colors and the other settings as they
        /// were. A later call finds the lists null and changes nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.Data != null)
            {
                this.Data = null;
            }
            if (this.DisplayColor != null)
            {
                this.DisplayColor = null;
            }
            if (this.TextData != null)
            {
                this.TextData = null;
            }
        }

        #endregion
    }
}
