/*
 * A serializable collection of Study objects that tells the DataContract serializer which concrete
 * study types it may contain.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using SelreVel.Studies;

namespace SelreVel.Charts.Models
{
    [CollectionDataContract]
    [KnownType("GetKnownTypes")]
   
    public class StudyDataModelCollection : Collection<Study>
    {
        /// <summary>
        /// Named by the KnownType attribute. The serializer calls it to learn the derived Study
        /// types, so that collection elements of those types can be written and read back.
        /// </summary>
        public static Type[] GetKnownTypes()
        {
            return Study.GetStudyTypes();
        }
    }
}
