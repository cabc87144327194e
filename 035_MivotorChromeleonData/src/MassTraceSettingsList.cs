/*
 * Holds mass-trace settings in a binding list. Items are copied when the list is built from a
 * sequence, and the whole list is serialized as a single object under one tag. ApplyParent gives
 * every item the parent processing method, and that setter re-links each item's extraction
 * settings and default filter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Binding list of MassTraceSettings objects
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class MassTraceSettingsList : BindingList<IMassTraceSettings>, IMassTraceSettingsList, ICmSerializable, ICloneable
	{
		private static readonly MassTraceSettingsComparer s_Comparer = new MassTraceSettingsComparer();
		private static readonly string s_ListTag = "List";
		/// <summary>
		/// Default constructur
		/// </summary>
		public MassTraceSettingsList()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="settings">Mass trace settings to add</param>
		public MassTraceSettingsList(IEnumerable<IMassTraceSettings> settings)
		{
			// The copy constructor keeps the source's processing method but gets a new Id, because
			// only Clone carries the Id across.
			foreach (var item in settings)
				Add(new MassTraceSettings(item));
		}

		internal void ApplyParent(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
		{
			var settingList = list as IComponentList;
			// Items are left unchanged when the list is not an IComponentList.
			if (settingList != null)
			{
				foreach (IMassTraceSettings item in this)
					item.ProcessingMethod = settingList.Parent;
			}
		}

		private static List<Type> m_KnownTypeList;

		private static IEnumerable<Type> GetKnownTypes()
		{
			if (m_KnownTypeList == null)
			{
				m_KnownTypeList = new List<System.Type>()
				{
					typeof(MassTraceSettings)
				};
			}
			return m_KnownTypeList;
		}

		/// <inheritdoc />
		public void ReadFrom(Mivotor.Common.Serialization.ICmSerializationSource source)
		{

			List<IMassTraceSettings> newList = source.ReadKnownObject<List<IMassTraceSettings>>(s_ListTag, true);
			// Event raising is switched off so that clearing and re-adding do not raise one
			// notification per item. The saved flag is restored afterwards, and ResetBindings then
			// raises a single reset.
			bool savedRaiseListChangedEvents = this.RaiseListChangedEvents;
			this.RaiseListChangedEvents = false;
			this.ClearItems();
			foreach (IMassTraceSettings item in newList)
				base.Add(item);
			this.RaiseListChangedEvents = savedRaiseListChangedEvents;
			this.ResetBindings();
		}

		/// <inheritdoc />
		public void WriteTo(Mivotor.Common.Serialization.ICmSerializationTarget target)
		{
			target.WriteObject(s_ListTag, this.ToList());
		}

		/// <summary>
		/// Returns a string representation of the mass-trace settings.
		/// </summary>
		public override string ToString()
		{
			return this.ToDelimitedString();
		}

		/// <summary>
		/// Clone MassTraceSettingsList
		/// </summary>
		public object Clone()
		{
			var ret = new MassTraceSettingsList();
			// Each copy comes from the item's own Clone, which for MassTraceSettings keeps the Id,
			// unlike the constructor above.
			ret.AddMany(Items.SafeToList().Select(item => item.Clone() as IMassTraceSettings));
			return ret;
		}
	}
}
