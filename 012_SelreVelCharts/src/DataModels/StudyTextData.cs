/*
 * A text marker on a study line, with text, color, an up flag, price, signal and sentiment. Equals
 * compares only some of these.
 */
using System;

namespace SelreVel.Charts.DataModels
{
    public class StudyTextData
    {
        public StudyTextData()
        {
            //default undefined
            Sentiment = SentimentFlag.Undefined;
        }  
        
        /// <summary>
        /// Compares Text, Color, IsUp, Price and Signal but not Sentiment, so two items that differ
        /// only in Sentiment are equal. The argument is cast directly: another type throws
        /// InvalidCastException, and null throws when its Text is read. Price uses ==, so two NaN
        /// prices never compare equal.
        /// </summary>
        public override Boolean Equals(object data)
        {
            StudyTextData studyTextData = (StudyTextData)data;
            if (this.Text == studyTextData.Text &&
                this.Color == studyTextData.Color &&
                this.IsUp == studyTextData.IsUp &&
                this.Price == studyTextData.Price &&
                this.Signal.Equals(studyTextData.Signal))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Properties

        public String Text
        {
            get;
            set;
        }

        public String Color
        {
            get;
            set;
        }

        public Boolean IsUp
        {
            get;
            set;
        }

        public Double Price
        {
            get;
            set;
        }

        public SignalFlag Signal
        {
            get;
            set;
        }
        
        public SentimentFlag Sentiment
        {
            get;
            set;
        }

        #endregion
    }
}
