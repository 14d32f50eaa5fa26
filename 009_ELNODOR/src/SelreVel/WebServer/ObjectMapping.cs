/*
 * Holds objects by string key in a concurrent dictionary, and every operation is also serialized
 * by a lock on the instance.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace SelreVel.WebServer
{
	public class ObjectMapping<T>
	{
		private readonly ConcurrentDictionary<string, T> _objects =
			new ConcurrentDictionary<string, T>();

		public int Count
		{
			get
			{
				lock (this)
				{
					return _objects.Count;
				}
			}
		}

		/// <summary>
		/// A key that is already present keeps its first object, and the new one is ignored.
		/// </summary>
		public void Add(string key, T obj)
		{
			lock (this)
			{
				_objects.TryAdd(key, obj);
			}
		}

		/// <summary>
		/// Returns the type's default value, null for reference types, when the key is missing.
		/// </summary>
		public T GetObject(string key)
		{
			lock (this)
			{
				T out_;

				if (_objects.TryGetValue(key, out out_))
				{
					return out_;
				}

				return default(T);
			}
		}

		public void Remove(string key)
		{
			lock (this)
			{
				T out_;
				_objects.TryRemove(key, out out_);
			}
		}

		public void Clear()
		{
			lock (this)
			{
				_objects.Clear();
			}
		}

		/// <summary>
		/// ConcurrentDictionary.Values returns a snapshot, so later adds and removes do not appear
		/// in it.
		/// </summary>
		public ICollection<T> GetAllValues()
		{
			lock (this)
			{
				return _objects.Values;
			}
		}
	}
}
