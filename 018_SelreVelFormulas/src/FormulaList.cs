/*
 * Wraps a list so scripts can index it relative to a shared, moving position. The indexer maps i
 * to indexer.Index - i: with Index 5, item[0] reads list[5] and item[2] reads list[3]. Index 0 is
 * therefore the current position, and larger indices look back. Every other member, including
 * IndexOf, Insert and enumeration, works on raw list positions. The ListIndexer can be shared, so
 * advancing it shifts what every wrapper over it returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.ClearScript;

namespace SelreVel.Formulas
{
    public class FormulaList<T> : IList<T>
    {
        IList<T> list;
        ListIndexer indexer;
        public FormulaList(IList<T> list, ListIndexer indexer)
        {
            this.list = list;
            this.indexer = indexer;
        }

        int GetIndex(int i)
        {
            return this.indexer.Index - i;
        }

        public int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            list.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        public T this[int index]
        {

            get
            {
                // A position before the start or past the end reads as default(T) instead of
                // throwing, and the setter ignores it.
                int idx = GetIndex(index); if (idx >= 0 && idx < list.Count)
                {
                    return list[idx];
                }
                return default(T);
            }
            set
            {
                int idx = GetIndex(index); if (idx >= 0 && idx < list.Count)
                {
                    list[idx] = value;
                }
            }
        }

        public void Add(T item)
        {
            list.Add(item);
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(T item)
        {
            return list.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return list.IsReadOnly; }
        }

        public bool Remove(T item)
        {
            return list.Remove(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
