/*
 * Holds one peak component's spectral identification settings: two numeric checks, the spectra
 * match conditions, and a link to a reference spectrum kept in the reference spectra list of the
 * item that owns the component list. The spectrum link is kept both as an object and as a copied
 * id, and the object is looked up lazily by copied id, so a copied or loaded instance can find the
 * spectrum again in its own parent's list. Edits go through a backup instance created by BeginEdit
 * and copied back by EndEdit through Update. Change events from the nested match conditions and
 * the notification helper are forwarded, and some also trigger a BindingValue event. Serialization
 * writes either the whole spectrum or only its copied id, depending on a condition set on the
 * source or target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	//-//

	[CmDataContract(KnownTypes = "GetKnownTypes")]
	[TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
	public class ReferenceSpectrumSettings : IReferenceSpectrumSettings, INotifyPropertyChanged, IEditableObject, IUpdatableObject, ICmSerializable, IHashable
	{
		/// <summary>
		/// Names used both as the PropertyName of raised events and as keys in ReadFrom and
		/// WriteTo, so renaming one changes the serialized format.
		/// </summary>
		public const string PropertyBindingValue = "BindingValue";
		public const string PropertyReferenceSpectrum = "ReferenceSpectrum";
		public const string PropertySpectraMatchConditions = "SpectraMatchConditions";
		public const string PropertyCheckNumberOfRelativeExtrema = "CheckNumberOfRelativeExtrema";
		public const string PropertyRelativeMaximumDeviation = "RelativeMaximumDeviation";

		/// <summary>
		/// When this condition is defined on a serialization source or target, the spectrum object
		/// itself is written and read; otherwise only its copied id is, under the
		/// ReferenceSpectrumId key.
		/// </summary>
		public const string SerializeReferenceSpectrum = "SerializeReferenceSpectrum";
		const string ReferenceSpectrumId = "ReferenceSpectrumId";

		[DataMember]
		private SpectraMatchConditions m_SpectraMatchConditions = null;
		[DataMember]
		private NumericValue m_CheckNumberOfRelativeExtrema = null;
		[DataMember]
		private NumericValue m_RelativeMaximumDeviation = null;

		/// <summary>
		/// The cached spectrum object may be null while the copied id is set; the ReferenceSpectrum
		/// getter fills it on demand from the owning item's reference spectra list.
		/// </summary>
		private IReferenceSpectrum m_ReferenceSpectrum = null;
		private Guid m_ReferenceSpectrumCopiedId = Guid.Empty;

		/// <summary>
		/// The owning component; its Parent is expected to be an IComponentList whose Parent holds
		/// the reference spectra list, and every spectrum lookup walks this chain.
		/// </summary>
		private IComponent m_Parent = null;

		private PropertyEventNotificationHelper m_EventNotificationHelper = null;

		private PropertyChangedEventHandler m_PropertyChanged = null;

		/// <summary>
		/// While m_Editing is set, the four value getters return the backup's objects, so bound
		/// edits land in the backup until EndEdit copies them back.
		/// </summary>
		private ReferenceSpectrumSettings m_Backup = null;
		private bool m_Editing = false;

		/// <summary>
		/// Cleared during Update so that the many nested changes raise no BindingValue events one
		/// by one; Update raises a single one at the end.
		/// </summary>
		private bool m_FireNotifyBindingValueChangedEvent = true;

		//-//

		protected ReferenceSpectrumSettings()
		{
			// Hooks no events itself; ReadFrom hooks them after it has replaced the nested
			// objects.
			m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
			m_EventNotificationHelper.PropertyChanged += new PropertyChangedEventHandler(OnEventNotificationHelper_PropertyChanged);
		}

		public ReferenceSpectrumSettings(IComponent parent) 
			: this(parent, null)
		{
		}

		/// <summary>
		/// If the parent's Parent is an IComponentList, its field collection replaces the passed
		/// one; otherwise the passed collection, possibly null, is used for the type lookups. The
		/// threshold and wavelength range then start at their types' defaults.
		/// </summary>
		internal ReferenceSpectrumSettings(IComponent parent, IFieldCollection fieldCollection) 
			: this()
		{
			if ( parent == null )
				throw new ArgumentNullException("parent");

			m_Parent = parent;
			IComponentList list = m_Parent.Parent as IComponentList;
			if ( list != null )
				fieldCollection = list.FieldCollection;

			m_SpectraMatchConditions = new SpectraMatchConditions(list);

			ITypeNumeric numField = ProcessingMethod.GetChromelType(
				"ReferenceSpectrumSettings_CheckNumberOfRelativeExtrema", "TypeCheckExtrema",
				fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric;
			m_CheckNumberOfRelativeExtrema = new NumericValue(numField);

			numField = ProcessingMethod.GetChromelType(
				"ReferenceSpectrumSettings_RelativeMaximumDeviation", "TypeRelMaxDev",
				fieldCollection, ComponentDefaults.Instance, false) as ITypeNumeric;
			m_RelativeMaximumDeviation = new NumericValue(numField);

			m_SpectraMatchConditions.Threshold.Value = (m_SpectraMatchConditions.Threshold.ChromeleonType as ITypeNumeric).Default;
			ITypeNumericRange numRangeField = m_SpectraMatchConditions.WavelengthRange.ChromeleonType as ITypeNumericRange;
			m_SpectraMatchConditions.WavelengthRange.SetRange(numRangeField.DefaultMinimum, numRangeField.DefaultMaximum);


			// Hooked last so the match conditions handler attaches to the instance just created
			// and not to a later replaced one.
			HookEventNotifications();
		}

		/// <summary>
		/// Copy constructor: clones the numeric values and match conditions but takes only the
		/// copied id of the spectrum, so the copy resolves its spectrum lazily in the list of its
		/// own new parent.
		/// </summary>
		internal ReferenceSpectrumSettings(ReferenceSpectrumSettings other, IComponent parent)
		{
			m_EventNotificationHelper = new PropertyEventNotificationHelper(this);
			m_EventNotificationHelper.PropertyChanged += new PropertyChangedEventHandler(OnEventNotificationHelper_PropertyChanged);

			m_CheckNumberOfRelativeExtrema = other.CheckNumberOfRelativeExtrema.Clone() as NumericValue;
			m_RelativeMaximumDeviation = other.RelativeMaximumDeviation.Clone() as NumericValue;

			m_SpectraMatchConditions = new SpectraMatchConditions(other.SpectraMatchConditions as SpectraMatchConditions);

			m_ReferenceSpectrumCopiedId = other.m_ReferenceSpectrumCopiedId;

			m_Parent = parent;

			HookEventNotifications();
		}


		//-//
 
		[Bindable(true)]
		[BindingImplementationType(typeof(SpectraMatchConditions))]
		public virtual ISpectraMatchConditions SpectraMatchConditions
		{
			get 
			{
				if ( m_Editing )
					return m_Backup.SpectraMatchConditions;
				return m_SpectraMatchConditions;
			}
		}

		[BindingImplementationType(typeof(NumericValue))]
		[GlobalizedProperty(DisplayNameId = "ReferenceSpectrumSettings_CheckNumberOfRelativeExtrema_DisplayName",
							DescriptionId = "ReferenceSpectrumSettings_CheckNumberOfRelativeExtrema_Description",
							ShortNameId = "ReferenceSpectrumSettings_CheckNumberOfRelativeExtrema_ShortName")]
		public virtual INumericValue CheckNumberOfRelativeExtrema
		{
			get 
			{
				if ( m_Editing )
					return m_Backup.CheckNumberOfRelativeExtrema;
				return m_CheckNumberOfRelativeExtrema;
			}
		}

		[BindingImplementationType(typeof(NumericValue))]
		[GlobalizedProperty(DisplayNameId = "ReferenceSpectrumSettings_RelativeMaximumDeviation_DisplayName",
							DescriptionId = "ReferenceSpectrumSettings_RelativeMaximumDeviation_Description",
							ShortNameId = "ReferenceSpectrumSettings_RelativeMaximumDeviation_ShortName")]
		public virtual INumericValue RelativeMaximumDeviation
		{
			get 
			{
				if ( m_Editing )
					return m_Backup.RelativeMaximumDeviation;
				return m_RelativeMaximumDeviation;  
			}
		}

		[BindingImplementationType(typeof(DataItem))]
		[Bindable(true)]
		[GlobalizedProperty(DisplayNameId = "ReferenceSpectrumSettings_ReferenceSpectrum_DisplayName",
							DescriptionId = "ReferenceSpectrumSettings_ReferenceSpectrum_Description",
							ShortNameId = "ReferenceSpectrumSettings_ReferenceSpectrum_ShortName")]
		public virtual IReferenceSpectrum ReferenceSpectrum
		{
			get
			{
				if ( m_Editing )
					return m_Backup.ReferenceSpectrum;

				// Lookup runs only with no cached object, a non-empty copied id and a parent; a
				// miss leaves the cache null, so the search is repeated on the next read.
				if ( m_ReferenceSpectrum == null && m_ReferenceSpectrumCopiedId != Guid.Empty && m_Parent != null )
				{
					var list = m_Parent.Parent as IComponentList;
					if ( list != null && list.Parent != null )
					{
						var pm = list.Parent;
						m_ReferenceSpectrum = pm.Children.ReferenceSpectra.FirstOrDefault<IReferenceSpectrum>(spec => spec.CopiedId == m_ReferenceSpectrumCopiedId);
					}
				}

				return m_ReferenceSpectrum;
			}
			set
			{
				// During an edit the value is stored in the backup's field without any parent or
				// ownership checks.
				if ( m_Editing )
				{
					m_Backup.m_ReferenceSpectrum = value;
					return;
				}

				// Without a parent or a component list above it, the assignment is silently
				// ignored.
				if ( m_Parent == null )
					return;
				IComponentList list = m_Parent.Parent as IComponentList;
				if ( list == null )
					return;

				// Goes through the getter, which may first resolve the current spectrum from its
				// copied id.
				if ( !ReferenceEquals(this.ReferenceSpectrum, value) )
				{
					DataItem item = (DataItem)list.Parent;
					// A spectrum owned by another item is rejected; an unsaved one or one already
					// owned by this item is accepted.
					if ( value != null && value.Parent != null && value.Parent != (IParentItem)item )
						throw new InvalidOperationException(Properties.Resources.ReferenceSpectrumHasParent);

					IReferenceSpectrum oldSpec = this.ReferenceSpectrum;
					try
					{
						// AddReferenceSpectrum may return an existing spectrum with the same name
						// and retention time instead of value, or null; the copied id follows
						// whatever is stored.
						m_ReferenceSpectrum = AddReferenceSpectrum(value);
						m_ReferenceSpectrumCopiedId = m_ReferenceSpectrum != null ? m_ReferenceSpectrum.CopiedId : Guid.Empty;

						if ( oldSpec != null )
						{
							IReferenceSpectraList list2 = list.Parent.Children.ReferenceSpectra;

							// delete the old spectrum if it's not referenced anymore
							if ( !IsSpectrumUsedByOtherComponents(oldSpec) )
							{
								try
								{
									list2.Remove(oldSpec);
								}
								catch
								{
									if ( value != null )
									{
										try
										{
											list2.Remove(value);
										}
										catch
										{
										}
									}
								}
							}
						}
					}
					catch
					{
						// On any failure the previous object and copied id are restored and no
						// change event is raised.
						m_ReferenceSpectrum = oldSpec;
						m_ReferenceSpectrumCopiedId = m_ReferenceSpectrum != null ? m_ReferenceSpectrum.CopiedId : Guid.Empty;
						throw;
					}

					// NoTypedValue arguments make NotifyPropertyChanged follow this event with a
					// BindingValue event.
					NotifyPropertyChanged(new NoTypedValuePropertyChangedEventArgs(PropertyReferenceSpectrum));
				}
			}
		}

		[Browsable(false)]
		public IComponent Parent
		{
			get
			{
				return m_Parent;
			}
			internal set
			{
				// On a new parent, the numeric and match condition types are taken from the new
				// parent's list with checkValues set, and a cached spectrum is added to that list.
				if ( value == null )
					throw new ArgumentNullException("value");
				if ( !ReferenceEquals(value, m_Parent) )
				{
					m_Parent = value;
					if ( value.Parent != null )
						ApplyParent(value.Parent, false, true);
				}
			}
		}


		#region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// Handlers added or removed during an edit belong to this instance, as outside an
				// edit.
				m_PropertyChanged += value;
			}
			remove
			{
				m_PropertyChanged -= value;
			}
		}

		#endregion


		//-//

		private void NotifyPropertyChanged(PropertyChangedEventArgs e)
		{
			// Nothing is raised without subscribers. After the event, nested arguments are
			// unwrapped; if the innermost is a BindingValue change or NoTypedValue arguments, a
			// plain BindingValue event follows. The string overload does not repeat this check, so
			// the follow-up event cannot recurse.
			if ( m_PropertyChanged != null )
			{
				m_PropertyChanged(this, e);
				var inner = GetMostInnerEventArgs(e) as PropertyChangedEventArgs;
				if ( m_FireNotifyBindingValueChangedEvent && inner != null )
				{
					if ( inner.PropertyName == PropertyBindingValue || inner is NoTypedValuePropertyChangedEventArgs )
						NotifyPropertyChanged(PropertyBindingValue);
				}
			}
		}

		private void NotifyPropertyChanged(string info)
		{
			if ( m_PropertyChanged != null )
				m_PropertyChanged(this, new PropertyChangedEventArgs(info));
		}

		/// <summary>
		/// Follows InnerArgs through any depth of nested arguments; returns null when the arguments
		/// are not PropertyChangedEventArgs.
		/// </summary>
		private static EventArgs GetMostInnerEventArgs(EventArgs e)
		{
			var e2 = e as PropertyChangedEventArgs;
			if ( e2 != null )
			{
				var ne = e as NestedPropertyChangedEventArgs;
				if ( ne != null )
					return GetMostInnerEventArgs(ne.InnerArgs);
				else
					return e2;
			}
			else
				return null;
		}

		//-//

		private void HookEventNotifications()
		{
			m_EventNotificationHelper.HookEventNotifications();

			// Unhooking with a new delegate works because delegates for the same method and target
			// compare equal.
			if ( m_SpectraMatchConditions != null )
				m_SpectraMatchConditions.PropertyChanged += new PropertyChangedEventHandler(OnSpectraMatchConditions_PropertyChanged);
		}

		private void UnhookEventNotifications()
		{
			m_EventNotificationHelper.UnhookEventNotifications();

			if ( m_SpectraMatchConditions != null )
				m_SpectraMatchConditions.PropertyChanged -= new PropertyChangedEventHandler(OnSpectraMatchConditions_PropertyChanged);
		}


		//-//


		internal void ApplyParent(IPeakIdentificationList list, bool cloneTypes, bool checkValues)
		{
			// A null list gives a null field collection, so the lookups use ComponentDefaults. A
			// list that is not an IComponentList updates only the two numeric types and leaves the
			// match conditions and spectrum as they are.
			IFieldCollection fieldCollection = null;
			if ( list != null )
				fieldCollection = list.FieldCollection;

			m_CheckNumberOfRelativeExtrema.ChangeType(ProcessingMethod.GetChromelType(
				"ReferenceSpectrumSettings_CheckNumberOfRelativeExtrema", "TypeCheckExtrema",
				fieldCollection, ComponentDefaults.Instance, cloneTypes),
				true, checkValues);

			m_RelativeMaximumDeviation.ChangeType(ProcessingMethod.GetChromelType(
				"ReferenceSpectrumSettings_RelativeMaximumDeviation", "TypeRelMaxDev",
				fieldCollection, ComponentDefaults.Instance, cloneTypes),
				true, checkValues);

			if ( list == null )
			{
				m_SpectraMatchConditions.ApplyParent(list as IComponentList, cloneTypes, checkValues);
				return;
			}

			IComponentList tmpList = list as IComponentList;
			if ( tmpList != null )
			{
				m_SpectraMatchConditions.ApplyParent(tmpList, cloneTypes, checkValues);

				// Moves the cached spectrum into the new item's list, or replaces it with a
				// matching one there.
				if ( m_ReferenceSpectrum != null )
					m_ReferenceSpectrum = AddReferenceSpectrum(m_ReferenceSpectrum);
			}
		}

		internal bool IsValid(IPeakIdentificationList list)
		{
			// Data being loaded counts as valid without checks.
			if ( Component.IsInLoadDataMode(list) )
				return true;

			IFieldCollection fieldCollection = null;
			if ( list != null )
				fieldCollection = list.FieldCollection;

			IType field = null;
			ParseResult res = null;

			field = ProcessingMethod.GetChromelType(
				"ReferenceSpectrumSettings_CheckNumberOfRelativeExtrema", "TypeCheckExtrema",
				fieldCollection, ComponentDefaults.Instance, false);
			// Each value is formatted in invariant culture and validated against its type from the
			// list; the first failure ends the check.
			res = field.Validate(m_CheckNumberOfRelativeExtrema.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
			if ( !res.Success )
				return false;

			field = ProcessingMethod.GetChromelType(
				"ReferenceSpectrumSettings_RelativeMaximumDeviation", "TypeRelMaxDev",
				fieldCollection, ComponentDefaults.Instance, false);
			res = field.Validate(m_RelativeMaximumDeviation.ToString(FormatInfo.InvariantCultureFormat), FormatInfo.InvariantCultureFormat);
			if ( !res.Success )
				return false;

			return m_SpectraMatchConditions.IsValid(list as IComponentList);
		}


		//-//

		// check if the given spec is used by another component 
		private bool IsSpectrumUsedByOtherComponents(IReferenceSpectrum refSpec)
		{
			// Other components are compared by reference; reading their ReferenceSpectrum may
			// resolve it from its copied id first.
			IComponentList list = m_Parent.Parent as IComponentList;
			if ( list == null )
				return false;

			foreach ( var tmpComponent in list )
			{
				if ( !ReferenceEquals(tmpComponent, m_Parent) && tmpComponent.ReferenceSpectrumSettings.ReferenceSpectrum == refSpec )
					return true;
			}

			return false;
		}

		/// <summary>
		/// Returns null without a spectrum, parent or component list. An unsaved spectrum is
		/// matched by exact name with the existing spectra: if the retention times are equal the
		/// existing one is returned; otherwise, for example same name at 2.5 and 2.7, components
		/// using the old one are moved to the new one and the old one is removed.
		/// </summary>
		private IReferenceSpectrum AddReferenceSpectrum(IReferenceSpectrum refSpec)
		{
			if ( refSpec == null )
				return null;

			if ( m_Parent == null )
				return null;
			IComponentList list = m_Parent.Parent as IComponentList;
			if ( list == null )
				return null;

			IReferenceSpectraList referenceSpectralist = list.Parent.Children.ReferenceSpectra;

			// if the spec is not saved yet
			if ( refSpec.Parent == null )
			{
				// find a matching reference spectrum
				IReferenceSpectrum match = null;
				foreach ( IReferenceSpectrum element in referenceSpectralist )
				{
					if ( string.Compare(element.Name, refSpec.Name, StringComparison.Ordinal) == 0 )
					{
						// Only the first spectrum with the same name is considered.
						if ( !(Math.Abs(element.RetentionTime - refSpec.RetentionTime) > 0) ) // exactly the same
							return element;
						match = element;
						break;
					}
				}

				// remove the old selected references so we can replace them with the new one
				List<IComponent> oldComponents = new List<IComponent>();

				foreach ( IComponent tmpComponent in list )
				{
					if ( match != null && tmpComponent.ReferenceSpectrumSettings.ReferenceSpectrum == match )
					{
						// Goes through each component's own setter, which can remove the old
						// spectrum once no other component uses it.
						tmpComponent.ReferenceSpectrumSettings.ReferenceSpectrum = null;
						oldComponents.Add(tmpComponent);
					}
				}

				// remove the old selected spectrum
				if ( match != null )
					referenceSpectralist.Remove(match);

				// add the new one
				referenceSpectralist.Add(refSpec);

				// set the new selection back up
				foreach ( IComponent tmpComponent in oldComponents )
				{
					tmpComponent.ReferenceSpectrumSettings.ReferenceSpectrum = refSpec;
				} 
			} // if (refSpec.Parent == null)

			// if is null, it was there already
			if ( !referenceSpectralist.Contains(refSpec) )
				return null;
			else
				return refSpec;
		}

		internal void FixCopiedIdReferences()
		{
			IReferenceSpectrum spec = this.ReferenceSpectrum;
			if ( spec != null )
			{
				DataItem tmpItem = spec as DataItem;
				// Rebuilds the copied id from the spectrum's internal relative id; expects the
				// spectrum to be a DataItem.
				m_ReferenceSpectrumCopiedId = CopiedIdConversions.RelativeId2CopiedId(tmpItem.RelativeIdInternal);
			}
		}

		/// <summary>
		/// Prefers the cached object's id; next searches the current item's list by copied id; then
		/// searches the cached versions of that item from ItemCache, taking the first match.
		/// Returns Guid.Empty when nothing matches, and stores nothing it finds.
		/// </summary>
		internal Guid GetReferenceSpectrumId()
		{
			Guid specId = Guid.Empty;
			if ( m_ReferenceSpectrum != null )
			{
				specId = m_ReferenceSpectrum.Id;
			}
			else if ( m_ReferenceSpectrumCopiedId != Guid.Empty && m_Parent != null )
			{
				var list = m_Parent.Parent as IComponentList;
				if ( list != null && list.Parent != null )
				{
					var pm = list.Parent;
					var spec = pm.Children.ReferenceSpectra.FirstOrDefault<IReferenceSpectrum>(s => s.CopiedId == m_ReferenceSpectrumCopiedId);
					if ( spec != null)
						specId = spec.Id;
					else
					{
						var cached = ItemCache.Current.GetCachedItemVersions(pm.Id);
						foreach ( var item in cached )
						{
							var cachedPm = item as IProcessingMethod;
							var s = cachedPm.Children.ReferenceSpectra.FirstOrDefault<IReferenceSpectrum>(sp => sp.CopiedId == m_ReferenceSpectrumCopiedId);
							if ( s != null)
							{
								specId = s.Id;
								break;
							}
						}
					}
				}
			}

			return specId;
		}


		//-//


		private void OnSpectraMatchConditions_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Wraps the match conditions event under the SpectraMatchConditions name so listeners
			// can tell its source.
			NotifyPropertyChanged(new NestedPropertyChangedEventArgs(PropertySpectraMatchConditions, sender, e));
		}

		private void OnEventNotificationHelper_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			NotifyPropertyChanged(e);
		}

		//-//

		protected static IEnumerable<Type> GetKnownTypes() 
		{
			// Named in the CmDataContract attribute; built on first call and then reused.
			if ( m_KnownTypeList == null )
			{
				m_KnownTypeList = new List<Type>();
				m_KnownTypeList.Add(typeof(SpectraMatchConditions));
				m_KnownTypeList.Add(typeof(ReferenceSpectrum));
			}

			return m_KnownTypeList;
		}

		private static List<Type> m_KnownTypeList = null;

		//-//


		public static bool CompareReferenceSpectrumSettings(ReferenceSpectrumSettings refSpecSettingsA,
			ReferenceSpectrumSettings refSpecSettingsB, bool compareParent, bool compareDeep)
		{
			if ( refSpecSettingsA == null )
				throw new ArgumentNullException("refSpecSettingsA");
			if ( refSpecSettingsB == null )
				throw new ArgumentNullException("refSpecSettingsB");

			// Parents are compared by reference only when compareParent is set; the spectra are
			// compared by reference after lazy resolution.
			if ( !compareParent || ReferenceEquals(refSpecSettingsA.Parent, refSpecSettingsB.Parent) )
			{
				if ( TypeSystemUtilities.CompareNumericValue(refSpecSettingsA.CheckNumberOfRelativeExtrema, refSpecSettingsB.CheckNumberOfRelativeExtrema, compareDeep) &&
						TypeSystemUtilities.CompareNumericValue(refSpecSettingsA.RelativeMaximumDeviation, refSpecSettingsB.RelativeMaximumDeviation, compareDeep) &&
						Mivotor.Chromeleon.Data.SpectraMatchConditions.CompareSpectraMatchConditions(refSpecSettingsA.SpectraMatchConditions as SpectraMatchConditions,
						refSpecSettingsB.SpectraMatchConditions as SpectraMatchConditions, compareDeep) &&
						ReferenceEquals(refSpecSettingsA.ReferenceSpectrum, refSpecSettingsB.ReferenceSpectrum) )
				{
					return true;
				}
			}
			return false;
		}

		#region IEditableObject Members

		public void BeginEdit()
		{
			if ( !m_Editing )
			{
				// The backup is built from the current parent, so its types come from the parent's
				// list; with no parent the constructor throws. A second BeginEdit while editing
				// does nothing.
				m_Backup = new ReferenceSpectrumSettings(Parent);
				((IUpdatableObject)m_Backup).Update(this);
				m_Editing = true;
			}
		}

		public void CancelEdit()
		{
			// Cleared first so the getters below return this instance's own values, which then get
			// CancelEdit; the backup is dropped without copying anything back.
			m_Editing = false;
			
			IEditableObject edit = CheckNumberOfRelativeExtrema as IEditableObject;
			if ( edit != null )
				edit.CancelEdit();

			edit = RelativeMaximumDeviation as IEditableObject;
			if ( edit != null )
				edit.CancelEdit();

			edit = SpectraMatchConditions.Threshold as IEditableObject;
			if ( edit != null )
				edit.CancelEdit();

			edit = SpectraMatchConditions.WavelengthRange as IEditableObject;
			if ( edit != null )
				edit.CancelEdit();

			m_Backup = null;
		}

		public void EndEdit()
		{
			if ( m_Editing )
			{
				// Cleared first so the getters and the Update below act on this instance rather
				// than the backup.
				m_Editing = false;

				IEditableObject edit = CheckNumberOfRelativeExtrema as IEditableObject;
				if ( edit != null )
					edit.EndEdit();

				edit = RelativeMaximumDeviation as IEditableObject;
				if ( edit != null )
					edit.EndEdit();

				edit = SpectraMatchConditions.Threshold as IEditableObject;
				if ( edit != null )
					edit.EndEdit();

				edit = SpectraMatchConditions.WavelengthRange as IEditableObject;
				if ( edit != null )
					edit.EndEdit();

				((IUpdatableObject)this).Update(m_Backup);
			}
		}

		#endregion

		#region IUpdatableObject Members

		void IUpdatableObject.Update(object value)
		{
			if ( value == null )
				throw new ArgumentNullException("refSpecSettings");

			IReferenceSpectrumSettings other = value as IReferenceSpectrumSettings;
			if ( other == null )
				throw new ArgumentException("Invalid IReferenceSpectrumSettings object");

			try
			{
				// Suppresses BindingValue follow-ups until the finally block, which raises exactly
				// one, even when copying fails.
				m_FireNotifyBindingValueChangedEvent = false;
				this.SpectraMatchConditions.MatchCriterion = other.SpectraMatchConditions.MatchCriterion;
				this.SpectraMatchConditions.RestrictWavelengthRange = other.SpectraMatchConditions.RestrictWavelengthRange;
				this.SpectraMatchConditions.SpectrumDerivative = other.SpectraMatchConditions.SpectrumDerivative;
				this.SpectraMatchConditions.Threshold.Value = other.SpectraMatchConditions.Threshold.Value;
				this.SpectraMatchConditions.WavelengthRange.SetRange(
					other.SpectraMatchConditions.WavelengthRange.MinimumValue,
					other.SpectraMatchConditions.WavelengthRange.MaximumValue);
				this.RelativeMaximumDeviation.Value = other.RelativeMaximumDeviation.Value;
				this.CheckNumberOfRelativeExtrema.Value = other.CheckNumberOfRelativeExtrema.Value;

			
				// The spectrum is reset and set again from other below.
				m_ReferenceSpectrum = null;
				m_ReferenceSpectrumCopiedId = Guid.Empty;

				bool valueNotUpdatedYet = true;
				// Use copied ids for update because change sets may not be present during transfer.
				ReferenceSpectrumSettings temp = other as ReferenceSpectrumSettings;
				// If this item's list already holds a spectrum with other's copied id, only the id
				// is taken and the object is resolved lazily; this keeps links intact when change
				// sets are not present.
				if ( temp != null && m_Parent != null )
				{
					IComponentList list = m_Parent.Parent as IComponentList;
					if ( list != null )
					{
						IReferenceSpectraList referenceSpectralist = list.Parent.Children.ReferenceSpectra;
						foreach ( var element in referenceSpectralist )
						{
							// Guids are compared through their string form, which gives the same
							// result as comparing the values.
							if ( string.Compare(element.CopiedId.ToString(), temp.m_ReferenceSpectrumCopiedId.ToString(), StringComparison.Ordinal) == 0 )
							{
								m_ReferenceSpectrumCopiedId = temp.m_ReferenceSpectrumCopiedId;
								NotifyPropertyChanged(new NoTypedValuePropertyChangedEventArgs(PropertyReferenceSpectrum));
								valueNotUpdatedYet = false;
								break;
							}
						}
					}
				}
			
				if (valueNotUpdatedYet)
				{
					// now clone the reference spectrum
					if ( other.ReferenceSpectrum != null )
						this.ReferenceSpectrum = other.ReferenceSpectrum.CopyTo(null) as IReferenceSpectrum;
					else
						this.ReferenceSpectrum = null;
				}
			}
			finally
			{
				m_FireNotifyBindingValueChangedEvent = true;
				NotifyPropertyChanged(PropertyBindingValue);
			}
		}

		#endregion

		#region ICmSerializable Members

		public void ReadFrom(ICmSerializationSource source)
		{
			// Unhooked first so the replaced match conditions object stops forwarding events; the
			// parent is not touched here.
			UnhookEventNotifications();

			m_SpectraMatchConditions = source.ReadKnownObject<SpectraMatchConditions>(PropertySpectraMatchConditions, true);

			m_CheckNumberOfRelativeExtrema = source.ReadKnownObject<NumericValue>(PropertyCheckNumberOfRelativeExtrema, true);

			m_RelativeMaximumDeviation = source.ReadKnownObject<NumericValue>(PropertyRelativeMaximumDeviation, true);
			// The spectrum is read only when the source defines the condition, matching how
			// WriteTo wrote it; otherwise only the copied id is read.
			if ( source.Conditions.GetDefinedValue(SerializeReferenceSpectrum) != null )
			{
				m_ReferenceSpectrum = source.ReadKnownObject<ReferenceSpectrum>(PropertyReferenceSpectrum, false);
				if ( m_ReferenceSpectrum != null )
					m_ReferenceSpectrumCopiedId = m_ReferenceSpectrum.CopiedId;
			}
			else
				m_ReferenceSpectrumCopiedId = source.ReadKnownObject<Guid>(ReferenceSpectrumId, false);

			HookEventNotifications();
		}

		/// <summary>
		/// Keys and the spectrum condition must stay in step with ReadFrom; in full mode the
		/// spectrum is read through the getter, so it is resolved first.
		/// </summary>
		public void WriteTo(ICmSerializationTarget target)
		{
			target.WriteObject(PropertySpectraMatchConditions, m_SpectraMatchConditions);

			target.WriteObject(PropertyCheckNumberOfRelativeExtrema, m_CheckNumberOfRelativeExtrema);

			target.WriteObject(PropertyRelativeMaximumDeviation, m_RelativeMaximumDeviation);

			if ( target.Conditions.GetDefinedValue(SerializeReferenceSpectrum) != null )
				target.WriteObject(PropertyReferenceSpectrum, this.ReferenceSpectrum);
			else
				target.WriteGuid(ReferenceSpectrumId, m_ReferenceSpectrumCopiedId);
		}

		#endregion

		#region IHashable Members

		public void AddToHash(IHashWriter writer)
		{
			writer.WriteObject(this.SpectraMatchConditions);

			// The numeric values are hashed from the fields, bypassing any backup, while the match
			// conditions go through the getter.
			writer.WriteDouble(m_CheckNumberOfRelativeExtrema.UncheckedValue);
			writer.WriteDouble(m_RelativeMaximumDeviation.UncheckedValue);
			
			// Only the spectrum's copied id is hashed, so a spectrum that cannot be resolved
			// hashes the same as no spectrum.
			if ( this.ReferenceSpectrum != null )
			{
				Guid copiedId = this.ReferenceSpectrum.CopiedId;
				writer.WriteGuid(copiedId);
			}
		}

		#endregion
	}
}
