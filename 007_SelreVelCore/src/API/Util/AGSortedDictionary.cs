using System.Collections.Generic;

namespace SelreVel.Core.API.Util
{
    /// <summary>A dictionary kept in key order.</summary>
    public class AGSortedDictionary<K, V> : SortedDictionary<K, V>
    {
    }
}
