using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SQLiteEntity
{
        /// <summary>
        /// Snapshot information to update the process
        /// </summary>
    public class StatInfoMessage : TSSRequestMessage
    {
        #region Variables
        // SymbolId, Snapshot of bests and currents
        public Dictionary<string, List<ushort>> StatInfoList { get; set; }

        // Application Name
        public string ApplicationName { get; set; }

        // TSE Package
        public TSEPackageType TSEPackage { get; private set; }
        #endregion

        /// <summary>
        /// POST body for Stats/Pump.
        /// </summary>
        public StatInfoMessage() : base()
        {
            APIUrl = "Stats/Pump";
            APIMethod = "POST";

            // Application Name -> Because it does not provide for Mobile, default name is WIN
            ApplicationName = "WIN";

            // Information list
            StatInfoList = new Dictionary<string, List<ushort>>();

            // UNDEFINED stays in place until SetTSEPackage is called.
            TSEPackage = TSEPackageType.UNDEFINED;
        }

        /// <summary>
        /// Matching ignores case. An empty string maps to PRO, and unknown names map to UNDEFINED.
        /// A null package throws at ToUpper.
        /// </summary>
        public void SetTSEPackage(string package)
        {
            package = package.ToUpper();

            switch(package)
            {
                case "":
                    TSEPackage = TSEPackageType.PRO;
                    break;
                case "LITE":
                    TSEPackage = TSEPackageType.LITE;
                    break;
                case "DELAY":
                    TSEPackage = TSEPackageType.DELAY;
                    break;
                default:
                    TSEPackage = TSEPackageType.UNDEFINED;
                    break;
            }
        }
    }
}
