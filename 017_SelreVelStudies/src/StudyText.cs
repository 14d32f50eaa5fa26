using System;
using System.Runtime.Serialization;
using System.Windows;
using SelreVel.Windows.Media;

namespace SelreVel.Studies
{
    /// <summary>
    /// Single text label placed at a time and price on a study's TextLine.
    /// </summary>
    [DataContract]
    public class StudyText : DisplayItem
    {
        private string text;
        private HorizontalAlignment horizAlignment;
        private VerticalAlignment vertAlignment;
        private SentimentFlag sentiment;

        /// <summary>
        /// Price and Close start as NaN, which tells an unset value apart from a real zero price.
        /// </summary>
        private double price = double.NaN;
        private ThemeColor color = ThemeColor.TextColor;
        private double close = double.NaN;
        private DateTime time;
        private bool drawArrow;

        /// <summary>
        /// Gets or sets the color of the item.
        /// </summary>
        /// <value>The color.</value>
        [DataMember]
        public ThemeColor Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [draw arrow].
        /// </summary>
        /// <value><c>true</c> if [draw arrow]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool DrawArrow
        {
            get
            {
                return drawArrow;
            }
            set
            {
                drawArrow = value;
            }
        }

        /// <summary>
        /// Gets or sets the close.
        /// </summary>
        /// <value>The close.</value>
        [DataMember]
        public double Close
        {
            get
            {
                return close;
            }
            set
            {
                close = value;
            }
        }

        /// <summary>
        /// Gets or sets the time.
        /// </summary>
        /// <value>The time.</value>
        [DataMember]
        public DateTime Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }

        /// <summary>
        /// Gets or sets the horizontal alignment.
        /// </summary>
        /// <value>The horizontal alignment.</value>
        [DataMember]
        public HorizontalAlignment HorizontalAlignment
        {
            get
            {
                return horizAlignment;
            }
            set
            {
                horizAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the price.
        /// </summary>
        /// <value>The price.</value>
        [DataMember]
        public double Price
        {
            get
            {
                return price;
            }
            set
            {
                price = value;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        [DataMember]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        /// <summary>
        /// Gets or sets the vertical alignment.
        /// </summary>
        /// <value>The vertical alignment.</value>
        [DataMember]
        public VerticalAlignment VerticalAlignment
        {
            get
            {
                return vertAlignment;
            }
            set
            {
                vertAlignment = value;
            }
        }

        /// <summary>
        /// Gets or sets the sentiment.
        /// </summary>
        /// <value>The sentiment.</value>
        public SentimentFlag Sentiment
        {
            get
            {
                return sentiment;
            }
            set
            {
                sentiment = value;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            return text;
        }
    }
}
