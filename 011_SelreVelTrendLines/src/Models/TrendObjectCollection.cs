using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace SelreVel.TrendLines.Models
{
    /// <summary>
    /// Known types are found by reflection, so a new TrendObject subclass in this assembly needs no
    /// registration.
    /// </summary>
    [CollectionDataContract]
    [KnownType("GetKnownTypes")]
    public class TrendObjectCollection : Collection<TrendObject>
    {
        static List<Type> _knownTypes;

        /// <summary>
        /// Built once on first call and then cached; the lazy setup has no lock.
        /// </summary>
        public static Type[] GetKnownTypes()
        {
            if (_knownTypes == null)
            {
                EnumerateTypes();
            }

            return _knownTypes.ToArray();
        }
        private static void EnumerateTypes()
        {
            _knownTypes = new List<Type>();
            // Get all types known to this class
            Type baseClassType = typeof(TrendObject);
            Type[] typesInThisAssembly = baseClassType.Assembly.GetTypes();
            foreach (Type tp in typesInThisAssembly)
            {
                // Add any type that is the custom class or is derived from the custom class
                if (baseClassType.IsAssignableFrom(tp))
                {
                    _knownTypes.Add(tp);
                }
            }
        }
    }
}
