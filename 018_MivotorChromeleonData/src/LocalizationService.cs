/*
 * Looks up localized strings in resources of the data-item interface assembly. It maps keys to
 * text for the current UI culture, and maps text back to keys. The abstract base builds one
 * ResourceManager lazily from an overridable base name. The component service substitutes its own
 * resource name and is shared through a single instance created under a lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Resources;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	internal abstract class EnumLocalizationServiceBase : ILocalizationService
	{
		private ResourceManager m_Manager;
		public abstract string Identifier { get; }

		protected virtual string ResourceBaseName
		{
			get { return typeof(IDataItem).Namespace + ".Interfaces.Resources.Enums"; }
		}

		protected ResourceManager Manager
		{
			// Created on first access and reused. ResourceBaseName is read only at that moment, so
			// an override must return its final value from the start.
			get { return m_Manager ?? (m_Manager = new ResourceManager(ResourceBaseName, typeof(IDataItem).Assembly)); }
		}

		/// <summary>
		/// Reverse lookup: scans every entry of the current UI culture's resource set and collects
		/// each key whose value equals localizedValue (ordinal, case-sensitive). Several keys may
		/// share one text, and no match gives an empty list.
		/// </summary>
		public virtual IList<string> GetKeys(string localizedValue)
		{
			var keys = new List<string>();
			var resourceSet = Manager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
			var dictionaryEnumerator = resourceSet.GetEnumerator();
			while (dictionaryEnumerator.MoveNext())
			{
				if (String.Equals(localizedValue, dictionaryEnumerator.Value as string))
				{
					keys.Add(dictionaryEnumerator.Key as string);
				}
			}

			return keys;
		}

		/// <summary>
		/// Never throws on lookup. A null result or any exception leaves the key itself as the
		/// result, so key "X" with no resource comes back as "X".
		/// </summary>
		public virtual string GetLocalizedString(string key)
		{
			var localizedValue = key;
			try
			{
				localizedValue = Manager.GetString(key, CultureInfo.CurrentUICulture);
				if (localizedValue == null)
				{
					localizedValue = key;
				}
			}
			catch
			{
				localizedValue = key;
			}

			return localizedValue;
		}
	}

	internal class ComponentLocalizationService : EnumLocalizationServiceBase
	{
		private const string ComponentLocalizationServiceId = "ComponentLocalizationService";

		private static ComponentLocalizationService s_Instance;

		private static readonly object s_SyncRoot = new object();

		public static ComponentLocalizationService Instance
		{
			get
			{
				// The lock is taken on every read, so concurrent first reads still create only one
				// instance.
				lock (s_SyncRoot)
				{
					if (s_Instance == null)
					{
						s_Instance = new ComponentLocalizationService();
					}
				}
				return s_Instance;
			}
		}

		/// <summary>
		/// Same manager logic as the base, but reads the component resources instead of the enum
		/// ones.
		/// </summary>
		protected override string ResourceBaseName
		{
			get { return typeof(IDataItem).Namespace + ".Interfaces.Resources.Component"; }
		}

		public override string Identifier
		{
			get { return ComponentLocalizationServiceId; }
		}
	}
}
