/*
 * Data shapes for an authorization response, made only of settable properties with no logic, so a
 * name-based JSON deserializer can fill them. The top level carries a message type, an error code
 * and message, a meta tag and a Data block. Data offers permissions in two layouts: a list in
 * permissionOld and a grouped form in permission. Both layouts are built from shared profile,
 * feature-package and data-package types.
 */
using SelreVel.Core.Util;
using System.Collections.Generic;

namespace SelreVel.Core.Msg.TQExtResp
{
    public class _AAAauthorizeJsonResp
    {
        public string MsgType { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorMsg { get; set; }
        public string MetaTag { get; set; }
        public _Data Data { get; set; }
        public class _Data
        {
            /// <summary>
            /// Each entry bundles one profile with its own list of data packages and a single
            /// feature package.
            /// </summary>
            public IList<_PermissionInfo> permissionOld { get; set; }
            /// <summary>
            /// Keeps profiles, feature packages and data packages in three separate lists rather
            /// than nested per profile.
            /// </summary>
            public _Permission permission { get; set; }
            /// <summary>
            /// Unlike _PermissionInfo, a profile here holds a single data package, not a list.
            /// </summary>
            public class _Profile
            {
                public int ProfileId { get; set; }
                public string ProfileName { get; set; }
                public int ProductGroupId { get; set; }
                public int ProductId { get; set; }
                public _FeaturePackageInfo FeaturePackage { get; set; }
                public _DataPackageInfo DataPackage { get; set; }
            }
            public class _FeaturePackageInfo
            {
                public int PackageId { get; set; }
                public string PackageName { get; set; }
                public int ProductId { get; set; }
                public IList<_FeatureGroup> FeatureGroups { get; set; }
                /// <summary>
                /// A named group whose features each carry a Flag kept as a string, not a bool, so
                /// its values pass through unchanged.
                /// </summary>
                public class _FeatureGroup
                {
                    public string GroupName { get; set; }
                    public IList<_FeatureProperty> FeatureList { get; set; }
                    public class _FeatureProperty
                    {
                        public string FeatureName { get; set; }
                        public string Flag { get; set; }
                    }
                }
            }
            public class _DataPackageInfo
            {
                public string PackageName { get; set; }
                public int CatalogId { get; set; }
                /// <summary>
                /// ServiceType is a string here, unlike the numeric service type used by the
                /// response message classes.
                /// </summary>
                public string ServiceType { get; set; }
                public IList<string> ServiceDirectory { get; set; }
                public string ToSType { get; set; }
            }
            public class _PermissionInfo
            {
                public int ProfileId { get; set; }
                public string ProfileName { get; set; }
                public int ProductId { get; set; }
                public int ProductGroupId { get; set; }
                public IList<_DataPackageInfo> DataPackage { get; set; }
                public _FeaturePackageInfo FeaturePackage { get; set; }
            }
            public class _Permission
            {
                public IList<_Profile> ProfileList { get; set; }
                public IList<_FeaturePackageInfo> FeaturePackageList { get; set; }
                public IList<_DataPackageInfo> DataPackageList { get; set; }
            }
        }
    }
}
