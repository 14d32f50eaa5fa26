using System;

namespace BrareLor
{
    /// <summary>
    /// Client device details; every value is text with a one-byte length prefix, so at most 255
    /// characters.
    /// </summary>
    public class InformationDevice : BaseAspenMessage       //CSAMsgInformationDevice
    {
        public String VersionOS;     //1byte = (char) len + String
        public String DeviceName;    //1byte = (char) len + String
        public String TypeDevice;    //1byte = (char) len + String
        public String TypeConnection;//1byte = (char) len + String
        public String AppVersion;    //1byte = (char) len + String
        public String BuildVersion;  //1byte = (char) len + String
        /// <summary>
        /// The space values are text and must be parsed before any arithmetic.
        /// </summary>
        public String FreeSpace;     //1byte = (char) len + String
        public String TotalSpace;    //1byte = (char) len + String
    }
}
