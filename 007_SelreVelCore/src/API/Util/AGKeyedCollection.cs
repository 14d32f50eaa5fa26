using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SelreVel.Core.API.Util
{
    /// <summary>A list of items also reachable by the key each item gives through GetKeyForItem.</summary>
    public abstract class AGKeyedCollection<K, T> : KeyedCollection<K, T>
    {
        public ICollection<T> Values
        {
            get { return Items; }
        }

        public bool TryGetValue(K key, out T item)
        {
            if (Dictionary != null)
                return Dictionary.TryGetValue(key, out item);
            foreach (T t in Items)
            {
                if (EqualityComparer<K>.Default.Equals(GetKeyForItem(t), key))
                {
                    item = t;
                    return true;
                }
            }
            item = default(T);
            return false;
        }
    }
}
