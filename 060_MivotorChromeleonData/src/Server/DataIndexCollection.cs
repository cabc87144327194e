using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Provides a container for instances of <see cref="DataIndex"/>.
	/// </summary>
	public class DataIndexCollection : ICollection<DataIndex>, IReadOnlyDictionary<string, DataIndex>
	{
		#region Constructors and destructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DataIndexCollection"/> class.
		/// </summary>
		/// <param name="table">The <see cref="DataTable"/> that contains the indexes.</param>
		public DataIndexCollection(DataTable table)
		{
			if (table == null)
			{
				throw new ArgumentNullException(
					"table"
				);
			}

			// Index names are matched ignoring case, so names differing only in case collide on
			// Add.
			Indexes = new Dictionary<string, DataIndex>(StringComparer.OrdinalIgnoreCase);
			Table = table;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the corresponding <see cref="DataTable"/>.
		/// </summary>
		public DataTable Table { get; private set; }

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>An enumerator that iterates through the collection.</returns>
		public IEnumerator<DataIndex> GetEnumerator()
		{
			return Indexes.Values.GetEnumerator();
		}

		#endregion

		#region ICollection<T>

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Adds an index to the collection.
		/// </summary>
		/// <param name="item">A <see cref="DataIndex"/> instance.</param>
		public void Add(DataIndex item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// Indexes belong to a single table; an index from any other table is rejected by
			// reference comparison.
			if (item.Table != Table)
			{
				throw new ArgumentException();
			}

			// Throws on a duplicate name, including one that differs only in case.
			Indexes.Add(item.IndexName, item);
		}

		/// <summary>
		/// Removes all indexes from the collection.
		/// </summary>
		public void Clear()
		{
			Indexes.Clear();
		}

		/// <summary>
		/// Determines whether an index is contained in the collection.
		/// </summary>
		/// <param name="item">A <see cref="DataIndex"/> instance.</param>
		/// <returns>True if the index exists in the collection. Otherwise false.</returns>
		public bool Contains(DataIndex item)
		{
			// A linear search over the values, using DataIndex equality rather than the name.
			return Indexes.Values.Contains(item);
		}

		/// <summary>
		/// Copies the indexes to an array.
		/// </summary>
		/// <param name="array">The destination array.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		public void CopyTo(DataIndex[] array, int arrayIndex)
		{
			Indexes.Values.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Removes a <see cref="DataIndex"/> instance from the collection.
		/// </summary>
		/// <param name="item">A <see cref="DataIndex"/> instance.</param>
		/// <returns>True if the index was successfully removed. Otherwise false.</returns>
		public bool Remove(DataIndex item)
		{
			// The value check comes first, so a different index with the same name is not removed.
			return Contains(item) && Indexes.Remove(item.IndexName);
		}

		/// <summary>
		/// Gets the number of elements contained in the collection.
		/// </summary>
		public int Count
		{
			get
			{
				return Indexes.Count;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the collection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get
			{
				// This always returns false for the underlying dictionary, so the collection is
				// always writable through Add, Remove and Clear.
				return Indexes.IsReadOnly;
			}
		}
		#endregion

		#region IReadOnlyDictionary<string, DataIndex>

		IEnumerator<KeyValuePair<string, DataIndex>> IEnumerable<KeyValuePair<string, DataIndex>>.GetEnumerator()
		{
			return Indexes.GetEnumerator();
		}

		/// <summary>
		/// Determines whether the collection contains an element with the specified <paramref name="key"/>.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns>True if an element with the specified key is found in the collection. Otherwise false.</returns>
		public bool ContainsKey(string key)
		{
			return Indexes.ContainsKey(key);
		}

		/// <summary>
		/// Gets the associated <see cref="DataIndex"/> instance for <paramref name="key"/>.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">Contains the <see cref="DataIndex"/> with the specified <paramref name="key"/>.</param>
		/// <returns>True a <see cref="DataIndex"/> with the specified <paramref name="key"/> was found. Otherwise false.</returns>
		public bool TryGetValue(string key, out DataIndex value)
		{
			return Indexes.TryGetValue(key, out value);
		}

		/// <summary>
		/// Gets the associated <see cref="DataIndex"/> instance for <paramref name="key"/>.
		/// </summary>
		/// <param name="key">Name of the index.</param>
		/// <returns>The <see cref="DataIndex"/> associated with <paramref name="key"/>.</returns>
		public DataIndex this[string key]
		{
			get
			{
				// Throws KeyNotFoundException for an unknown name; TryGetValue avoids that.
				return Indexes[key];
			}
		}

		/// <summary>
		/// Enumerates the index names.
		/// </summary>
		public IEnumerable<string> Keys
		{
			get
			{
				return Indexes.Keys;
			}
		}

		/// <summary>
		/// Enumerates the <see cref="DataIndex"/> instances.
		/// </summary>
		public IEnumerable<DataIndex> Values
		{
			get
			{
				return Indexes.Values;
			}
		}

		private IDictionary<string, DataIndex> Indexes { get; set; }
		#endregion
	}
}
