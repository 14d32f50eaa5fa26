/*
 * Serializable data holders for the permission list that the AAA form saves to and loads from XML.
 */
using System;

namespace AAAFeaturePermissions
{
    [Serializable]
    public class AAAFeaturePermissions
    {
        /// <summary>
        /// Items serialize as repeated elements with no wrapping element.
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public AAAFeaturePermission[] AAAFeaturePermission;
    }

    [Serializable]
    public class AAAFeaturePermission
    {
        public string FeatureName;
        public string Flag;
        public string Description;
        public bool AddOrRemove;
        public bool Enable;
    }
}
