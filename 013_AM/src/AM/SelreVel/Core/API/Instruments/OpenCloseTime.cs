/*
 * Holds an open and a close time as integers with a time zone code, compares by value, and
 * round-trips through XmlSerializer as three child elements.
 */
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using AM.SelreVel.Core.API.TimeServices;


namespace AM.SelreVel.Core.API.Instruments
{
    [Serializable]
    public class OpenCloseTime : IXmlSerializable
    {
        private int openTime;
        private int closeTime;
        private int tz;

        public static OpenCloseTime Empty = new OpenCloseTime(0, 0, 0);

        /// <summary>
        /// tzInfo must not be null; only its AspenTimeZone code is stored.
        /// </summary>
        public OpenCloseTime(int openTime, int closeTime, AspenTimeZoneInfo tzInfo) : this(openTime, closeTime, tzInfo.AspenTimeZone)
        {
        }

        public OpenCloseTime(int openTime, int closeTime, int tz)
        {
            // Reversed arguments are swapped so that open never exceeds close: (900, 600) stores
            // open 600 and close 900.
            if (openTime > closeTime)
            {
                this.openTime = closeTime;
                this.closeTime = openTime;
            }
            else
            {
                this.openTime = openTime;
                this.closeTime = closeTime;
            }
            this.tz = tz;
        }

        public int OpenTimeMSM
        {
            get { return openTime; }
        }

        public int CloseTimeMSM
        {
            get { return closeTime; }
        }

        public AspenTimeZoneInfo TZInfo
        {
            // Resolved from the stored code on every read.
            get { return AspenTimeZoneInfo.GetAspenTimeZone(tz); }
        }

        internal int TZ
        {
            get { return tz; }
        }

        public override String ToString()
        {
            return MethodInfo.GetCurrentMethod().DeclaringType.Name + " open:" + OpenTimeMSM + ", close:" + CloseTimeMSM + ", TZ:" + TZ;
        }

        public override bool Equals(Object obj)
        {
            OpenCloseTime time = obj as OpenCloseTime;

            return time != null && OpenTimeMSM == time.OpenTimeMSM && CloseTimeMSM == time.CloseTimeMSM && TZ == time.TZ;
        }

        /// <summary>
        /// Hash is by value, matching Equals, so equal values collide as hash keys.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + openTime;
                hash = hash * 31 + closeTime;
                hash = hash * 31 + tz;
                return hash;
            }
        }


        public XmlSchema GetSchema()
        {
            return null;
        }


        public void ReadXml(XmlReader reader)
        {
            try
            {
                // Steps past the wrapper start element, then reads the three values by position
                // without checking element names, so they must arrive in the order WriteXml writes
                // them.
                reader.Read();
                openTime = reader.ReadElementContentAsInt();
                closeTime = reader.ReadElementContentAsInt();
                tz = reader.ReadElementContentAsInt();
                reader.ReadEndElement();
            }
            catch
            {
                // A failed read zeroes all three values. Unlike the constructor, ReadXml does not
                // reorder open and close.
                openTime = 0;
                closeTime = 0;
                tz = 0;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Writes only the child elements; the serializer writes the surrounding element that
            // ReadXml steps over.
            writer.WriteElementString("OpenTime", XmlConvert.ToString(openTime));
            writer.WriteElementString("CloseTime", XmlConvert.ToString(closeTime));
            writer.WriteElementString("TimeZone", XmlConvert.ToString(tz));
        }
    }
}
