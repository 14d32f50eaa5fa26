/*
 * The serializable price axis settings: auto scaling, center, decibels, scale index and type, and
 * percent base index. It has defaults that apply both to new objects and to data loaded without
 * those members.
 */
using System.Runtime.Serialization;

namespace SelreVel.Charts.Models
{
    [DataContract]
    public class PriceAxisDataModel
    {

        /// <summary>
        /// The DataContract serializer skips constructors and initializers, so SetDefaults gives
        /// members missing from stored data these same defaults.
        /// </summary>
        private bool autoScale = true;
        [DataMember]
        public bool AutoScale
        {
            get { return this.autoScale; }
            set { this.autoScale = value; }
        }

        private double center = 1.0D;
        [DataMember]
        public double Center
        {
            get { return center; }
            set { center = value; }
        }

        private double decibels = 1.0D;
        [DataMember]
        public double Decibels
        {
            get { return decibels; }
            set { decibels = value; }
        }

        /// <summary>
        /// The default 18 applies here and again in SetDefaults, so both values must stay the same.
        /// </summary>
        private int scaleIndex = 18;
        [DataMember]
        public int ScaleIndex
        {
            get { return scaleIndex; }
            set { scaleIndex = value; }
        }

        [DataMember]
        public ScaleType ScaleType
        {
            get { return scaleType; }
            set { scaleType = value; }
        }

        /// <summary>
        /// Not reset in SetDefaults, so a stored layout without this member loads it as 0, and
        /// ScaleType as its default enum value.
        /// </summary>
        private int percentBaseIndex;

        private ScaleType scaleType;
        [DataMember]
        public int PercentBaseIndex
        {
            get { return percentBaseIndex; }
            set { percentBaseIndex = value; }
        }

        /// <summary>
        /// OnDeserializing runs before the stored members are assigned, so values present in the
        /// data override these defaults.
        /// </summary>
        [OnDeserializing]
        void SetDefaults(StreamingContext context)
        {
            autoScale = true;
            center = 1.0D;
            decibels = 1.0D;
            scaleIndex = 18;
        }
    }
}
