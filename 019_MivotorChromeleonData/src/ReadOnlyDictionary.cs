/*
 * Exposes an existing dictionary as a read-only view, forwarding Count, enumeration and key lookup
 * to the wrapped instance.
 */
using System.Collections.Generic;
using Wintellect.PowerCollections;

// ReSharper disable once CheckNamespace
namespace Mivotor.Chromeleon.Data
{
	public class ReadOnlyDictionary<TKey, TValue> : ReadOnlyDictionaryBase<TKey, TValue>
	{
		private IDictionary<TKey, TValue> m_Dictionary;

		public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
		{
			// The reference is stored, not copied, so later changes to the wrapped dictionary show
			// through this view.
			m_Dictionary = dictionary;
		}

		public override int Count
		{
			get
			{
				return m_Dictionary.Count;
			}
		}

		public override IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return m_Dictionary.GetEnumerator();
		}

		public override bool TryGetValue(TKey key, out TValue value)
		{
			return m_Dictionary.TryGetValue(key, out value);
		}
	}
}
