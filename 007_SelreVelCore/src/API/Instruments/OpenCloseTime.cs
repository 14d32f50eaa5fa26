using System;
using System.Xml.Serialization;
using SelreVel.Core.API.TimeServices;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;

namespace SelreVel.Core.API.Instruments
{
    /// <summary>
    /// Open/Close times for Mortgage Market Makers. The times are relative to a fixed time zone.
    /// </summary>
    [Serializable]
    public class OpenCloseTime : IXmlSerializable
    {
        #region fields

        //----------------------------------------------------------------------
        // Private Variables
        //----------------------------------------------------------------------
        private int openTime;  // Millis since Midnight
        /// <summary>
        /// Milliseconds since midnight.
        /// </summary>
        private int closeTime; // Millis since Midnight
        /// <summary>
        /// A time zone code read through AspenTimeZoneInfo.GetAspenTimeZone.
        /// </summary>
        private int tz;

        //----------------------------------------------------------------------
        // Public/Constant Variables
        //----------------------------------------------------------------------

        /// <summary>
        /// An empty value (time 0:0:0, New_York_NY time zone)
        /// </summary>
        public static OpenCloseTime Empty = new OpenCloseTime(0, 0, 0);

        #endregion fields

        #region ctor

        //----------------------------------------------------------------------
        // Constructors
        //----------------------------------------------------------------------

        /// <summary>
        /// Creates an instance from an open and close time (MSM) and a time zone.
        /// </summary>
        /// <param name="openTime">Open time Milliseconds Since Midnight.</param>
        /// <param name="closeTime">Close time Milliseconds Since Midnight.</param>
        /// <param name="tz">Aspen time zone uses AspenTimeZoneInfo.Aspen_Time_Zones.</param>
        public OpenCloseTime(int openTime, int closeTime, int tz)
        {
            // The constructor swaps its arguments when open is after close, so open <= close
            // always holds after construction. ReadXml does not swap.
            if (openTime <= closeTime)
            {
                this.openTime = openTime;
                this.closeTime = closeTime;
            }
            else
            {
                this.openTime = closeTime;
                this.closeTime = openTime;
            }
            this.tz = tz;
        }

        #endregion ctor

        #region public properties

        //----------------------------------------------------------------------
        // Read-Only Properities
        //----------------------------------------------------------------------
        /// <summary>
        /// The open time is milliseconds since midnight
        /// </summary>
        public int OpenTimeMSM
        {
            get
            {
                return openTime;
            }
        }

        /// <summary>
        /// The close time is milliseconds since midnight
        /// </summary>
        public int CloseTimeMSM
        {
            get
            {
                return closeTime;
            }
        }

        /// <summary>
        /// The Aspen time zone is one of AspeSn_Time_Zones.
        /// </summary>
        public AspenTimeZoneInfo TZInfo
        {
            get
            {
                // Looks the zone up again on every read; nothing is cached.
                return AspenTimeZoneInfo.GetAspenTimeZone(tz);
            }
        }
        /// <summary>
        /// The Aspen time zone. One of values in AspenTimeZoneInfo.Aspen_Time_Zones.
        /// </summary>
        internal int TZ
        {
            get
            {
                return tz;
            }
        }

        #endregion public properties
        #region public methods

        /// <summary>
        /// Returns name:value pairs
        /// </summary>
        public override String ToString()
        {
            return MethodBase.GetCurrentMethod().DeclaringType.Name + " open:"
                + OpenTimeMSM + ", close:" + CloseTimeMSM + ", TZ:" + TZ;
        }

        //----------------------------------------------------------------------
        // public methods
        //----------------------------------------------------------------------

        /// <summary>
        /// Tue if obj is the same as this
        /// </summary>
        public override bool Equals(Object obj)
        {
            OpenCloseTime oc = obj as OpenCloseTime;

            if (oc == null)
            {
                return false;
            }

            // Equality is by value, so IsEmpty is true for any instance holding 0, 0, 0 as well as
            // for Empty itself.
            return OpenTimeMSM == oc.OpenTimeMSM && CloseTimeMSM == oc.CloseTimeMSM && TZ == oc.TZ;
        }

        /// <summary>
        /// Returns true is this == OpenClose.Empty
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // Also true after a failed ReadXml, which resets all three fields to zero.
                return Equals(Empty);
            }
        }

        /// <summary>
        /// Returns hash code for this object
        /// </summary>
        public override int GetHashCode()
        {
            // Value hash over the same fields that Equals compares.
            unchecked
            {
                return (openTime * 397) ^ (closeTime * 31) ^ tz;
            }
        }

        #endregion public methods

        /// <summary>
        /// This method is reserved and should not be used.When implementing the
        /// IXmlSerializable interface, you should return null from this method,
        /// and instead, if specifying a custom schema is required, apply the 
        /// XmlSchemaProviderAttribute to the class.
        /// </summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The deserialization logic should be placed in the ReadXml method.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            try
            {
                // Steps past the wrapper start element to the first child. Elements are then read
                // by position, not by name, so the order must match WriteXml.
                reader.Read();

                // Each ReadElementContentAsInt moves past its element, so the three reads take
                // OpenTime, CloseTime and TimeZone in turn.
                openTime = reader.ReadElementContentAsInt();

                closeTime = reader.ReadElementContentAsInt();

                tz = reader.ReadElementContentAsInt();

                // Consumes the wrapper end element.
                reader.ReadEndElement();
            }
            catch
            {
                // Any read failure gives zeros and no exception. The reader may be left partway
                // into the element.
                openTime = 0;
                closeTime = 0;
                tz = 0;
            }
        }

        /// <summary>
        /// The serialization logic is placed in the WriteXml method.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            // The element order here is the order ReadXml depends on. XmlConvert gives
            // culture-invariant number text.
            writer.WriteElementString("OpenTime", XmlConvert.ToString(openTime));
            writer.WriteElementString("CloseTime", XmlConvert.ToString(closeTime));
            writer.WriteElementString("TimeZone", XmlConvert.ToString(tz));
        }
    }
}
