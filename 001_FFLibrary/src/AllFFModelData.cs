/*
 * Data-contract records for pages. FFProperty holds one page's range, related pages, type,
 * creation time and title. FFTreeNode repeats the ID, range and title fields and nests child nodes
 * recursively.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FFLibrary
{

    [Serializable, DataContract]
    public class FFProperty : BaseFFLibraryMessage
    {
        [DataMember]
        public int PageID;
        [DataMember]
        public int PageStart = -1;
        [DataMember]
        public int PageEnd = -1;
        [DataMember]
        public List<int> RelatePage = new List<int>();
        [DataMember]
        public string PageType;
        [DataMember]
        public DateTime CreateTime;
        [DataMember]
        public string Title;

    }
    [DataContract]
    public class FFTreeNode : BaseFFLibraryMessage
    {
        [DataMember]
        public int PageID;
        [DataMember]
        public int PageStart;
        [DataMember]
        public int PageEnd;
        [DataMember]
        public string Title;

        [DataMember]
        public List<FFTreeNode> Nodes = new List<FFTreeNode>();

    }

}
