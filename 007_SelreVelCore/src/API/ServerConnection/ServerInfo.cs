/*
 * Holds read-only copies of server description and server version data taken from two response
 * messages, exposed as properties annotated for a localized property display. Each class has a
 * public parameterless constructor that keeps the field initializers and an internal constructor
 * that copies every field from the matching message. ServerVersionInfo also answers two feature
 * questions by comparing the parsed build ID and the build number against fixed thresholds.
 */
using SelreVel.Core.API.Util;
using SelreVel.Core.Msg;
using System;

namespace SelreVel.Core.API.ServerConnection
{
    /// <summary>
    /// The type converter and the Localizable attributes on each property supply a category label
    /// and a description key for a property display, and ReadOnly(true) keeps each property from
    /// being edited there.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(SelreVel.Core.API.Util.LocalizableTypeConverter))]
    public class ServerInfo
    {
        /// <summary>
        /// A default instance keeps the initializers: BAD_FEED, a bar width of 15, the local time
        /// at creation and the name "Not Connected", with the other numbers 0.
        /// </summary>
        public ServerInfo() { }
        /// <summary>
        /// Field initializers run before this body and are then overwritten by the response values;
        /// the feed code is converted through AspenFeed.getFeed rather than stored raw.
        /// </summary>
        internal ServerInfo(Msg.asapServerResp.GetServerInfoResp infoMsg)
        {
            feed = AspenFeed.getFeed(infoMsg.Feed);
            iDayBarWidth = infoMsg.IDayBarWidth;
            tZ = infoMsg.TZ;
            tZTextSize = infoMsg.TZTextSize;
            serviceMap = infoMsg.ServiceMap;
            time = infoMsg.Time;
            aRESType = infoMsg.ARESType;
            serverName = infoMsg.ServerName;
            systemID = infoMsg.SystemID;
            aRESServerNumber = infoMsg.ARESServerNumber;
            maxProfiles = infoMsg.MaxProfiles;
            maxUserConnections = infoMsg.MaxUserConnections;
            watchListLimit = infoMsg.WatchListLimit;
            permanentWatchListLimit = infoMsg.PermanentWatchListLimit;
        }

        /// <summary>
        /// Remains BAD_FEED until a response is copied in.
        /// </summary>
        private AspenFeed feed = AspenFeed.BAD_FEED;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("Feed.Description",typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public AspenFeed Feed { get { return feed; } }

        private int iDayBarWidth = 15;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("IDayBarWidth.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int IDayBarWidth { get { return iDayBarWidth; } }

        private int tZ;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("TZ.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int TZ { get { return tZ; } }

        private int tZTextSize;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("TZTextSize.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int TZTextSize { get { return tZTextSize; } }

        private int serviceMap;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("ServiceMap.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int ServiceMap { get { return serviceMap; } }

        /// <summary>
        /// Captured with DateTime.Now, so a default instance reports its local creation time rather
        /// than a time sent by the server.
        /// </summary>
        private DateTime time = DateTime.Now;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("Time.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public DateTime Time { get { return time; } }

        private int aRESType;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("ARESType.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int ARESType { get { return aRESType; } }

        private string serverName = "Not Connected";
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("ServerName.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public string ServerName { get { return serverName; } }

        private uint systemID;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("SystemID.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public uint SystemID { get { return systemID; } }

        private int aRESServerNumber;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("ARESServerNumber.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int ARESServerNumber { get { return aRESServerNumber; } }

        private int maxProfiles;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("MaxProfiles.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int MaxProfiles { get { return maxProfiles; } }

        private int maxUserConnections;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("MaxUserConnections.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int MaxUserConnections { get { return maxUserConnections; } }

        private int watchListLimit;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("WatchListLimit.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int WatchListLimit { get { return watchListLimit; } }

        private int permanentWatchListLimit;
        [LocalizableCategory("Server Info", typeof(ServerInfo))]
        [LocalizableDescription("PermanentWatchListLimit.Description", typeof(ServerInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int PermanentWatchListLimit { get { return permanentWatchListLimit; } }

        /// <summary>
        /// Returns an empty string, so nothing appears wherever the object itself is rendered as
        /// text; the values are reachable only through the properties.
        /// </summary>
        public override string  ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// Same display pattern as ServerInfo, applied to the version response.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(SelreVel.Core.API.Util.LocalizableTypeConverter))]
    public class ServerVersionInfo
    {
        /// <summary>
        /// A default instance has a null buildID and zero numbers, so Use4DigitVWAP returns true
        /// and ShowTFEXBuySellValue returns false.
        /// </summary>
        public ServerVersionInfo() { }
        /// <summary>
        /// Copies each value from the version response as it is, with no conversion.
        /// </summary>
        internal ServerVersionInfo(Msg.asapServerResp.GetServerVersionResp versionMsg)
        {
            buildNumber = versionMsg.BuildNumber;
            buildID = versionMsg.BuildID;
            mtabVersion = versionMsg.MtabVersion;
            platform = versionMsg.Platform;
            version = versionMsg.Version;
            maintRevision = versionMsg.MaintRevision;
            releaseType = versionMsg.ReleaseType;
            releaseCycle = versionMsg.ReleaseCycle;
        }
        
        private int buildNumber;
        [LocalizableCategory("Server Version Info", typeof(ServerVersionInfo))]
        [LocalizableDescription("BuildNumber.Description", typeof(ServerVersionInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int BuildNumber { get { return buildNumber; } }

        private string buildID;
        [LocalizableCategory("Server Version Info", typeof(ServerVersionInfo))]
        [LocalizableDescription("BuildID.Description", typeof(ServerVersionInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public string BuildID { get { return buildID; } }

        private int mtabVersion;
        [LocalizableCategory("Server Version Info", typeof(ServerVersionInfo))]
        [LocalizableDescription("MtabVersion.Description", typeof(ServerVersionInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int MtabVersion { get { return mtabVersion; } }

        private char platform;
        [LocalizableCategory("Server Version Info", typeof(ServerVersionInfo))]
        [LocalizableDescription("Platform.Description", typeof(ServerVersionInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public char Platform { get { return platform; } }

        private int version;
        [LocalizableCategory("Server Version Info", typeof(ServerVersionInfo))]
        [LocalizableDescription("Version.Description", typeof(ServerVersionInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int Version { get { return version; } }

        private char maintRevision;
        [LocalizableCategory("Server Version Info", typeof(ServerVersionInfo))]
        [LocalizableDescription("MaintRevision.Description", typeof(ServerVersionInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public char MaintRevision { get { return maintRevision; } }

        private int releaseType;
        [LocalizableCategory("Server Version Info", typeof(ServerVersionInfo))]
        [LocalizableDescription("ReleaseType.Description", typeof(ServerVersionInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int ReleaseType { get { return releaseType; } }

        private int releaseCycle;
        [LocalizableCategory("Server Version Info", typeof(ServerVersionInfo))]
        [LocalizableDescription("ReleaseCycle.Description", typeof(ServerVersionInfo))]
        [System.ComponentModel.ReadOnly(true)]
        public int ReleaseCycle { get { return releaseCycle; } }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// True when buildID is null, parses above 5, or is 5 with buildNumber above 60. Because
        /// &amp;&amp; binds tighter than ||, the build number matters only for build ID 5. Example:
        /// "5" with 61 is true; "5" with 60 is false.
        /// </summary>
        public bool Use4DigitVWAP()
        {
            // TryParse writes 0 on failure and its return value is ignored, so a non-numeric
            // buildID such as "abc" counts as 0 and yields false.
            int buildIDParsed = 0;
            int.TryParse(buildID, out buildIDParsed);
            return buildID == null ||
                   buildIDParsed > 5 ||
                   buildIDParsed == 5 && buildNumber > 60
                   ;
        }

        /// <summary>
        /// Same rule with thresholds 6 and 70 but without the null clause, so a null or non-numeric
        /// buildID parses as 0 and returns false. Example: "7" is true, "6" with 71 is true, and
        /// "6" with 70 is false.
        /// </summary>
        public bool ShowTFEXBuySellValue()
        {
            int buildIDParsed = 0;
            int.TryParse(buildID, out buildIDParsed);
            return buildIDParsed > 6 ||
                   buildIDParsed == 6 && buildNumber > 70
                   ;
        }
    }
}
