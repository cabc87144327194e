using System;
using System.ComponentModel;
using System.Linq;

using Mivotor.Common.Globalization;
using Mivotor.Common.EventBroker;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using System.Collections.Generic;
using System.Globalization;

using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	[TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
	public class MassTraceExtractionSettings : IMassTraceExtractionSettings, ICmSerializable, ICmFormattedSerializable, ICloneable, INotifyPropertyChanged
	{
		#region Private Members

		private PropertyChangeManager m_PropertyChangeManager;

		private IMassTraceExtractionWindow m_ExtractionWindow;

		private IMassTraceSettingsList m_MassTraceSettingsList;

		private IMassTraceSettings m_QuanPeak;

		private bool m_CanRaisePropertyChangeEvents = false;

		/// <summary>
		/// MassTraceSettingsList may contain WeakTingbats, so the "Quan Peak" must be set
		/// when LoadDataMode is complete.  However, the list may change after a bulk list
		/// change, so it cannot be cached.  To do the "Quan Peak" binding,
		/// this flag will be checked to see if a property change event is pending.
		/// Changes to the list are suppressed via the ListChanged Event Handler.
		/// The propery change "gate" (m_CanRaise...) is controlled via the
		/// ComponentListBulkChanging/ComponentListBulkChanged events.
		/// </summary>
		private bool m_SwallowedListChanges = false;

		private static List<Type> s_KnownTypeList = null;

		#endregion

		public static MassTraceExtractionSettings CreateEmptySettings()
		{
			// Only this factory turns notifications on at once. The private constructor leaves
			// them off until ReadFrom or Clone sets the flag, so a deserialized object stays
			// silent while it is being filled.
			return new MassTraceExtractionSettings() { m_CanRaisePropertyChangeEvents = true };
		}
		#region Construction

		/// <summary>
		/// The setters run before m_CanRaisePropertyChangeEvents is true, so assigning the window
		/// and list here raises no PropertyChanged.
		/// </summary>
		private MassTraceExtractionSettings()
		{
			ExtractionWindow = new MassTraceExtractionWindow();
			MassTraceSettingsList = new MassTraceSettingsList();
			EventInspector.Register(this);
		}

		/// <summary>
		/// </summary>
		/// <param name="other"> Cloned, not copied reference </param>
		public MassTraceExtractionSettings(IMassTraceExtractionSettings other)
		{
			ExtractionWindow = new MassTraceExtractionWindow(other.ExtractionWindow);
			MassTraceSettingsList = new MassTraceSettingsList(other.MassTraceSettingsList);
			// This has to come after the list copy, because the quan peak is found by its index in
			// the new list, not taken as a reference from other.
			SynchronizeQuanPeak(other);

			// Notifications are enabled only once the copy is complete, so listeners never see a
			// half-built object.
			m_CanRaisePropertyChangeEvents = true;
			EventInspector.Register(this);
		}


		#endregion

		#region Event Handling

		/// <summary>
		/// Only events processed, ones that are in the MassTraceSettingsList.
		/// A null Data is valid for both received events.
		/// If Data is null, or the ProcessMethod is in the MassTraceSettingsList
		/// then updates must be halted.
		/// </summary>
		[EventSubscription("ComponentListBulkChanging")]
		public void OnComponentListBulkChanging(object sender, DataEventArgs<IProcessingMethod> e)
		{
			if (e != null && e.Data != null)
			{
				// An empty list cannot be matched against the method, so it is treated as affected
				// and also closes the gate.
				if (!MassTraceSettingsList.Any() || MassTraceSettingsList.Any(item => item.ProcessingMethod == e.Data))
				{
					m_CanRaisePropertyChangeEvents = false;
				}
			}
		}

		/// <summary>
		/// <see cref="OnComponentListBulkChanging"/>
		/// If m_SwallowedListChanges is true, then the MassTraceSettingsList changed,
		/// but the listen was not connected, so fire a PropertyChange event here when
		/// the list has been rebuilt.
		/// </summary>
		[EventSubscription("ComponentListBulkChanged")]
		public void OnComponentListBulkChanged(object sender, DataEventArgs<IProcessingMethod> e)
		{

			if (e != null && e.Data != null)
			{
				// The test matches the one in OnComponentListBulkChanging, so the gate is reopened
				// under the same condition that closed it.
				if (!MassTraceSettingsList.Any() || MassTraceSettingsList.Any(item => item.ProcessingMethod == e.Data))
				{
					// If the gate is already open, nothing was suppressed and no event is raised.
					// Any change made during the bulk change is announced once, as a single
					// MassTraceSettingsList change.
					if (!m_CanRaisePropertyChangeEvents)
					{
						m_CanRaisePropertyChangeEvents = true;

						if (m_SwallowedListChanges == true)
						{
							m_SwallowedListChanges = false;
							NotifyPropertyChanged(MassTraceExtractionSettingsPropertyNames.MassTraceSettingsList);
						}
					}

				}
			}

		}
		#endregion

		#region Methods

		/// <summary>
		/// Call from clone and copy constructors.
		/// </summary>
		private void SynchronizeQuanPeak(IMassTraceExtractionSettings other)
		{
			if (other.QuanPeak != null)
			{
				// Copying by index depends on both lists holding the same items in the same order.
				// If other.QuanPeak is missing from its own list, IndexOf returns -1 and ElementAt
				// throws.
				int index = other.MassTraceSettingsList.IndexOf(other.QuanPeak);
				// The QuanPeak setter requires the element to be in MassTraceSettingsList, which
				// holds here because it is taken from that list.
				QuanPeak = MassTraceSettingsList.ElementAt(index);
			}
		}

		/// <summary>
		/// Called from Component.Validate.
		/// All MassTraceSettings must be in the Component's list.
		/// QuanPeak must also be in the component list.
		/// Component.Load may call before the list is connected to the ProcessingMethod
		/// (via LoadDataMode).
		/// </summary>
		internal bool IsValid(IPeakIdentificationList list)
		{
			// While the list is in load mode, the quan peak might not be rebound yet, so the check
			// passes without testing membership.
			return Component.IsInLoadDataMode(list) || QuanPeak == null || MassTraceSettingsList.Contains(QuanPeak);
		}

		/// <summary>
		/// If the PeakListAndPeaks comes from a ProcessingMethod, build the WeakPeaks
		/// and Tingbats here.
		/// If the PeakListAndPeaks comes from a Report, or a DataComponent, then the
		/// ProcessingMethod is not set, and the "ChangeSet" in Component.Validate must
		/// handle the build-up.
		/// 
		/// Also applies the parent to children objects.
		/// </summary>
		/// <param name="list">Parent object to set</param>
		internal void ApplyParent(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
		{

			// Only assign a ProcessingMethod (IComponentList) to the ProcessingMethod.
			// If Report.Validate() calls ApplyParent, it is not valid if Report's parent
			// is used.
			IComponentList parent = list as IComponentList;
			// A list that is not an IComponentList leaves every item's ProcessingMethod unchanged.
			if (parent != null)
			{
				foreach (IMassTraceSettings massTraceSettings in MassTraceSettingsList)
				{
					massTraceSettings.ProcessingMethod = parent.Parent;
				}
			}

		}

		public override string ToString()
		{
			if (MassTraceSettingsList.Any())
			{
				List<string> description = new List<string>();
				// Only the quan peak is taken out of the count. For example, 3 traces with a quan
				// peak give "Quan, 2 Confirming".
				int count = MassTraceSettingsList.Count();
				if (QuanPeak != null)
				{
					description.Add(ProcessingMethodResources.Component_QuanPeak_ShortName);
					count -= 1;
				}
				description.Add(String.Format(CultureInfo.CurrentCulture, @"{0} {1}",
					count, ProcessingMethodResources.Component_ConfirmingPeaks_ShortName));

				// The window's ToString is appended after "@". With 0 traces the result is the
				// None resource instead.
				return String.Format(CultureInfo.CurrentCulture, @"{0} [@{1}]",
					description.ToDelimitedString(), ExtractionWindow);
			}

			return ProcessingMethodResources.None;
		}

		#endregion

		#region Public Properties

		[CmDataMember]
		[GlobalizedProperty(DisplayNameId = "MassTraceExtractionSettings_ExtractionWindow_DisplayName",
			DescriptionId = "MassTraceExtractionSettings_ExtractionWindow_Description",
			ShortNameId = "MassTraceExtractionSettings_ExtractionWindow_ShortName")]
		public IMassTraceExtractionWindow ExtractionWindow
		{
			get { return m_ExtractionWindow; }
			private set
			{
				if (value != m_ExtractionWindow)
				{
					if (m_ExtractionWindow != null)
					{
						m_ExtractionWindow.PropertyChanged -= OnExtractionWindowPropertyChanged;
					}
					m_ExtractionWindow = value;
					// The new window is attached only after the event is raised, and the old one
					// is detached first, so forwarding never stays on a replaced window.
					NotifyPropertyChanged(MassTraceExtractionSettingsPropertyNames.ExtractionWindow);
					if (m_ExtractionWindow != null)
					{
						m_ExtractionWindow.PropertyChanged += OnExtractionWindowPropertyChanged;
					}
				}
			}
		}

		[ContextAwareHandler]
		void OnExtractionWindowPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(MassTraceExtractionSettingsPropertyNames.ExtractionWindow); 
		}

		[CmDataMember]
		[GlobalizedProperty(DisplayNameId = "MassTraceExtractionSettings_TraceSettingsList_DisplayName",
			DescriptionId = "MassTraceExtractionSettings_TraceSettingsList_Description",
			ShortNameId = "MassTraceExtractionSettings_TraceSettingsList_ShortName")]
		public IMassTraceSettingsList MassTraceSettingsList
		{
			get { return m_MassTraceSettingsList; }
			private set
			{
				if (value != m_MassTraceSettingsList)
				{
					if (m_MassTraceSettingsList != null)
					{
						m_MassTraceSettingsList.ListChanged -= OnMassTraceSettingsListChanged;
					}
					m_MassTraceSettingsList = value;
					// While the gate is closed this notification is dropped, but it is not
					// recorded as swallowed. Only ListChanged sets m_SwallowedListChanges.
					NotifyPropertyChanged(MassTraceExtractionSettingsPropertyNames.MassTraceSettingsList);
					if (m_MassTraceSettingsList != null)
					{
						m_MassTraceSettingsList.ListChanged += OnMassTraceSettingsListChanged;
					}
				}
			}
		}

		/// <summary>
		/// See <see cref="m_SwallowedListChanges">m_SwallowedListChanges</see>
		/// </summary>
		/// <param name="sender"> ignored </param>
		/// <param name="e"> ignored</param>
		[ContextAwareHandler]
		void OnMassTraceSettingsListChanged(object sender, ListChangedEventArgs e)
		{
			if (m_CanRaisePropertyChangeEvents)
			{
				// Any pending swallowed change is cleared here, because this event already
				// announces the current list.
				m_SwallowedListChanges = false;
				NotifyPropertyChanged(MassTraceExtractionSettingsPropertyNames.MassTraceSettingsList);
			}
			else
			{
				m_SwallowedListChanges = true;
			}
		}

		/// <summary>
		/// Null is allowed in Full IPM mode.  "Quan Peak" property is defined when
		/// Tingbats are present, but a Component (e.g. Report) may have a set of MassTraces
		/// without the Tingbat list.
		/// </summary>
		[GlobalizedProperty(DisplayNameId = "MassTraceExtractionSettings_QuanPeak_DisplayName",
			DescriptionId = "MassTraceExtractionSettings_QuanPeak_Description",
			ShortNameId = "MassTraceExtractionSettings_QuanPeak_ShortName")]
		public IMassTraceSettings QuanPeak
		{
			get { return m_QuanPeak; }
			set
			{
				if (value != m_QuanPeak)
				{
					// Must assign to the Quan peak if non-null.
					if(value != null && !MassTraceSettingsList.Contains(value))
					{
						throw new InvalidOperationException(@"Quan Peak must be in the MassTraceSettingsList");
					}
					m_QuanPeak = value;
					NotifyPropertyChanged(MassTraceExtractionSettingsPropertyNames.QuanPeak); 
				}
			}
		}

		#endregion

		#region ICmSerializable Members


		private static readonly String s_QuanPeakIndexTag = "QuanPeakIndex";

		public void ReadFrom(ICmSerializationSource source)
		{
			int quanPeakIndex;
			if (source.ReadInteger(s_QuanPeakIndexTag, out quanPeakIndex, false))
			{
				// If the stored index is out of range, or is the -1 written for no quan peak,
				// QuanPeak is left as it is instead of throwing.
				if (quanPeakIndex >= 0 && quanPeakIndex < MassTraceSettingsList.Count())
				{
					QuanPeak = MassTraceSettingsList.ElementAt(quanPeakIndex);
				}
			}
			// This is where deserialized instances, built by the private constructor, start
			// raising events. Until then every setter has been silent.
			m_CanRaisePropertyChangeEvents = true;
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			// This writes -1 when there is no quan peak. ReadFrom skips any index outside the
			// list, so -1 reads back as no quan peak.
			int index = QuanPeak == null ? -1 : MassTraceSettingsList.IndexOf(QuanPeak);
			target.WriteInteger(s_QuanPeakIndexTag, index);
		}
		#endregion

		#region DataContract KnownTypes

		protected static IEnumerable<Type> GetKnownTypes()
		{
			// The list is built lazily and without a lock. If two threads call this together, both
			// may build it, which gives equal contents.
			if (s_KnownTypeList == null)
			{
				s_KnownTypeList = new List<Type>();
				s_KnownTypeList.Add(typeof(MassTraceExtractionWindow));
				s_KnownTypeList.Add(typeof(MassTraceSettings));
				s_KnownTypeList.Add(typeof(MassTraceSettingsList));
			}
			return s_KnownTypeList;
		}

		#endregion

		#region INotifyPropertyChanged Members

		protected PropertyChangeManager PropertyChangeManager
		{
			get
			{
				if (m_PropertyChangeManager == null)
				{
					m_PropertyChangeManager = new PropertyChangeManager();
				}
				return m_PropertyChangeManager;
			}
		}

		protected void NotifyPropertyChanged(string propertyName)
		{
			// Every change notification in this class passes through this gate, including ones
			// forwarded from the extraction window.
			if (m_CanRaisePropertyChangeEvents)
			{
				PropertyChangeManager.RaiseEvent(propertyName, this);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { PropertyChangeManager.Add(value); }
			remove { PropertyChangeManager.Remove(value); }
		}

		#endregion

		#region ICmFormattedSerializable Members

		protected virtual void WriteTo(ICmFormattedSerializationTarget target)
		{
			GlobalizedPropertyAttributeInfo propAttrInfo = new GlobalizedPropertyAttributeInfo(this);

			target.WriteObject(
				propAttrInfo.GetPropertyAttributeValue("ExtractionWindow", GlobalizedPropertyAttributeType.DisplayName),
				ExtractionWindow as ICmFormattedSerializable);

			if (QuanPeak != null)
			{
				target.WriteObject(
					propAttrInfo.GetPropertyAttributeValue("QuanPeak", GlobalizedPropertyAttributeType.DisplayName),
					QuanPeak as ICmFormattedSerializable, QuanPeak.Id.ToString());
			}

			// Retrieve all mass traces except the quanpeak
			List<IMassTraceSettings> confirmingPeakList = MassTraceSettingsList.Where(item =>
				 !Object.ReferenceEquals(item, QuanPeak)).ToList();
			for (int index = 0; index < confirmingPeakList.Count; ++index)
			{
				IMassTraceSettings confirmingPeak = confirmingPeakList[index];

				target.WriteObject(String.Format(CultureInfo.CurrentCulture,
					ProcessingMethodResources.MassTraceExtractionSettings_ConfirmingPeakFormat, index + 1),
					 confirmingPeak as ICmFormattedSerializable, confirmingPeak.Id.ToString());
			}
		}

		void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
		{
			WriteTo(target);
		}
		#endregion

		#region ICloneable Members

		public object Clone()
		{
			MassTraceExtractionSettings extractionSettings = new MassTraceExtractionSettings()
			{
				ExtractionWindow = new MassTraceExtractionWindow(ExtractionWindow),
				MassTraceSettingsList = ((MassTraceSettingsList)this.MassTraceSettingsList).Clone() as MassTraceSettingsList
			};
			extractionSettings.SynchronizeQuanPeak(this);
			// The setters in the initializer ran with notifications off, so the clone is silent
			// until this point.
			extractionSettings.m_CanRaisePropertyChangeEvents = true;
			return extractionSettings;
		}
		#endregion
	}
}
