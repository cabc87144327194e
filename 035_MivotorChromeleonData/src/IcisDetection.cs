/*
 * Holds the ICIS peak detection settings: two flags, a noise type, and nine NumericValue
 * parameters, each built from a TypeNumeric with its own range and starting value. Every non-null
 * NumericValue gets a PropertyChanged handler and an entry in m_PropertyList pairing it with its
 * property name. A change inside a nested value is therefore raised again from this object as
 * NestedPropertyChangedEventArgs carrying that name. Whenever the nine values are replaced, the
 * old ones must be unsubscribed first and the new ones subscribed afterwards, as ReadFrom and the
 * copy constructor do. The settings are also written to a serialization target, a hash writer and
 * a localized, formatted property list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Describes the peak detection settings for the ICIS integration algorithm in Chromeleon
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class IcisDetection : IIcisDetection, INotifyPropertyChanged, ICmSerializable, ICmFormattedSerializable, IHashable, ICmExtensibleDataObject
	{
		#region Serialization Constants

		/// <summary>
		/// Constant for <see cref="CalculateNoiseAsRms"/>.
		/// </summary>
		public const string PropertyCalculateNoiseAsRms = "CalculateNoiseAsRms";

		/// <summary>
		/// Constant for <see cref="AreaNoiseFactor"/>.
		/// </summary>
		public const string PropertyAreaNoiseFactor = "AreaNoiseFactor";

		/// <summary>
		/// Constant for <see cref="AreaScanWindow"/>.
		/// </summary>
		public const string PropertyAreaScanWindow = "AreaScanWindow";

		/// <summary>
		/// Constant for <see cref="AreaTailExtension"/>.
		/// </summary>
		public const string PropertyAreaTailExtension = "AreaTailExtension";

		/// <summary>
		/// Constant for <see cref="BaselineWindow"/>.
		/// </summary>
		public const string PropertyBaselineWindow = "BaselineWindow";

		/// <summary>
		/// Constant for <see cref="ConstrainPeakWidth"/>.
		/// </summary>
		public const string PropertyConstrainPeakWidth = "ConstrainPeakWidth";

		/// <summary>
		/// Constant for <see cref="MinimumPeakWidth"/>.
		/// </summary>
		public const string PropertyMinimumPeakWidth = "MinimumPeakWidth";

		/// <summary>
		/// Constant for <see cref="MultipletResolution"/>.
		/// </summary>
		public const string PropertyMultipletResolution = "MultipletResolution";

		/// <summary>
		/// Constant for <see cref="NoiseMethod"/>.
		/// </summary>
		public const string PropertyNoiseMethod = "NoiseMethod";

		/// <summary>
		/// Constant for <see cref="PeakHeight"/>.
		/// </summary>
		public const string PropertyPeakHeight = "PeakHeight";

		/// <summary>
		/// Constant for <see cref="PeakNoiseFactor"/>.
		/// </summary>
		public const string PropertyPeakNoiseFactor = "PeakNoiseFactor";

		/// <summary>
		/// Constant for <see cref="TailingFactor"/>.
		/// </summary>
		public const string PropertyTailingFactor = "TailingFactor";

		#endregion

		#region Serialized properties

		/// <summary>
		/// <see cref="ConstrainPeakWidth"/>
		/// </summary>
		[CmDataMember(MemberName = PropertyConstrainPeakWidth)]
		private bool m_ConstrainPeakWidth;

		/// <summary>
		/// <see cref="CalculateNoiseAsRms"/>
		/// </summary>
		[CmDataMember(MemberName = PropertyCalculateNoiseAsRms)]
		private bool m_CalculateNoiseAsRms;

		/// <summary>
		/// <see cref="NoiseMethod"/>
		/// </summary>
		[CmDataMember(MemberName = PropertyNoiseMethod)]
		private readonly EnumSerializationAdapter<IcisNoiseType> m_NoiseMethod = new EnumSerializationAdapter<IcisNoiseType>(default(IcisNoiseType));

		#endregion

		#region Property fields

		/// <summary>
		/// The nine numeric settings are set by InitializeFields, cloned by the copy constructor or
		/// replaced by ReadFrom. Each instance held here is registered with OnPropertyChanged by
		/// Subscribe, so any code that swaps one must call Unsubscribe while the old instance is
		/// still in its field.
		/// </summary>
		private NumericValue m_AreaNoiseFactor;
		private NumericValue m_AreaScanWindow;
		private NumericValue m_AreaTailExtension;
		private NumericValue m_BaselineWindow;
		private NumericValue m_MinimumPeakWidth;
		private NumericValue m_MultipletResolution;
		private NumericValue m_PeakHeight;
		private NumericValue m_PeakNoiseFactor;
		private NumericValue m_TailingFactor;
		/// <summary>
		/// Shared by all instances and built lazily on the first GetKnownTypes call; it only ever
		/// holds typeof(NumericValue).
		/// </summary>
		private static List<Type> s_KnownTypeList;
		/// <summary>
		/// Pairs each subscribed NumericValue with the name of the property exposing it.
		/// OnPropertyChanged finds the entry by comparing against the sender. Each value must
		/// appear at most once, because SingleOrDefault throws InvalidOperationException when two
		/// entries match.
		/// </summary>
		private readonly List<NotifyPropertyHelper> m_PropertyList = new List<NotifyPropertyHelper>();

		#endregion

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public IcisDetection()
		{
			// Builds all nine numeric values from their default types and subscribes them. The
			// flags stay false and the noise method stays default(IcisNoiseType).
			InitializeFields();
		}
		#endregion

		#region Copy Constructor
		/// <summary>
		/// Constructor for copy operation
		/// </summary>
		internal IcisDetection(IcisDetection other)
		{
			// Each value goes through Clone() before being stored. Every numeric property of other
			// must be non-null, or the Clone call throws NullReferenceException. If Clone returns
			// something that is not a NumericValue, the as cast stores null and Subscribe skips
			// that field.
			m_AreaNoiseFactor = other.AreaNoiseFactor.Clone() as NumericValue;
			m_AreaScanWindow = other.AreaScanWindow.Clone() as NumericValue;
			m_AreaTailExtension = other.AreaTailExtension.Clone() as NumericValue;
			m_BaselineWindow = other.BaselineWindow.Clone() as NumericValue;

			m_ConstrainPeakWidth = other.ConstrainPeakWidth;
			m_MinimumPeakWidth = other.MinimumPeakWidth.Clone() as NumericValue;
			m_MultipletResolution = other.MultipletResolution.Clone() as NumericValue;
			// Writes into the adapter created by the field initializer, bypassing the NoiseMethod
			// setter, so no PropertyChanged is raised here.
			m_NoiseMethod.Value = other.NoiseMethod;
			m_PeakHeight = other.PeakHeight.Clone() as NumericValue;
			m_PeakNoiseFactor = other.PeakNoiseFactor.Clone() as NumericValue;
			m_TailingFactor = other.TailingFactor.Clone() as NumericValue;
			m_CalculateNoiseAsRms = other.CalculateNoiseAsRms;

			// Runs only after all nine fields are assigned, so every non-null clone gets its
			// handler and its m_PropertyList entry. The list starts empty, so no duplicates can
			// arise.
			Subscribe();
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Maps a property-name constant to a TypeNumeric with that setting's bounds, a value
		/// passed after the range, an integer, a unit string and two flags. For AreaNoiseFactor
		/// this is the range 1 to 500 with 5.0. PeakHeight is the only case passing "%", and it and
		/// TailingFactor are the only ones passing 1 instead of 0 as the integer.
		/// </summary>
		private static T CreateDefaultType<T>(string fieldName) where T : class, IType
		{
			IType type = null;
			// The cases use the same constants as the serialized names and property list, so a
			// name without a case falls through and leaves type null.
			switch (fieldName)
			{
				case PropertyAreaNoiseFactor:
					type = new TypeNumeric(new Range<double>(1.0, 500.0), 5.0, 0, "", false, false);
					break;
				case PropertyAreaScanWindow:
					type = new TypeNumeric(new Range<double>(0.0, 100.0), 0.0, 0, "", false, false);
					break;
				case PropertyAreaTailExtension:
					type = new TypeNumeric(new Range<double>(0.0, 100.0), 5.0, 0, "", false, false);
					break;
				case PropertyBaselineWindow:
					type = new TypeNumeric(new Range<double>(1.0, 500.0), 40.0, 0, "", false, false);
					break;
				case PropertyMinimumPeakWidth:
					type = new TypeNumeric(new Range<double>(0.0, 100.0), 3.0, 0, "", false, false);
					break;
				case PropertyMultipletResolution:
					type = new TypeNumeric(new Range<double>(1.0, 500.0), 10.0, 0, "", false, false);
					break;
				case PropertyPeakNoiseFactor:
					type = new TypeNumeric(new Range<double>(1.0, 1000.0), 10.0, 0, "", false, false);
					break;
				case PropertyPeakHeight:
					type = new TypeNumeric(new Range<double>(0.0, 100.0), 0.0, 1, "%", false, false);
					break;
				case PropertyTailingFactor:
					// Unlike the other cases, whose lower bounds are 0 or 1, this range starts at
					// 0.5, and the value passed after it equals that lower bound.
					type = new TypeNumeric(new Range<double>(0.5, 9.0), 0.5, 1, "", false, false);
					break;
			}
			// Yields null for an unmatched name, or when TypeNumeric does not implement T;
			// NumericValue then receives null.
			return type as T;
		}

		/// <summary>
		/// Called only from the default constructor, so m_PropertyList is still empty when
		/// Subscribe runs at the end.
		/// </summary>
		private void InitializeFields()
		{
			// One local is reused for each of the nine types, since each is consumed right away by
			// its NumericValue constructor.
			ITypeNumeric type = null;
			type = CreateDefaultType<ITypeNumeric>(PropertyAreaNoiseFactor);
			m_AreaNoiseFactor = new NumericValue(type);

			type = CreateDefaultType<ITypeNumeric>(PropertyAreaScanWindow);
			m_AreaScanWindow = new NumericValue(type);

			type = CreateDefaultType<ITypeNumeric>(PropertyAreaTailExtension);
			m_AreaTailExtension = new NumericValue(type);

			type = CreateDefaultType<ITypeNumeric>(PropertyBaselineWindow);
			m_BaselineWindow = new NumericValue(type);

			type = CreateDefaultType<ITypeNumeric>(PropertyMinimumPeakWidth);
			m_MinimumPeakWidth = new NumericValue(type);

			type = CreateDefaultType<ITypeNumeric>(PropertyMultipletResolution);
			m_MultipletResolution = new NumericValue(type);

			type = CreateDefaultType<ITypeNumeric>(PropertyPeakHeight);
			m_PeakHeight = new NumericValue(type);

			type = CreateDefaultType<ITypeNumeric>(PropertyPeakNoiseFactor);
			m_PeakNoiseFactor = new NumericValue(type);

			type = CreateDefaultType<ITypeNumeric>(PropertyTailingFactor);
			m_TailingFactor = new NumericValue(type);

			Subscribe();
		}

		/// <summary>
		/// Not idempotent: a second call without Unsubscribe attaches each handler twice and adds
		/// duplicate list entries. After that, a nested change raises the event twice, and
		/// OnPropertyChanged's SingleOrDefault throws. Null fields are skipped, so they neither
		/// report changes nor get list entries.
		/// </summary>
		private void Subscribe()
		{
			if (m_AreaNoiseFactor != null)
			{
				//subscribe to changes in numeric value type
				m_AreaNoiseFactor.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_AreaNoiseFactor, PropertyAreaNoiseFactor));
			}

			if (m_AreaScanWindow != null)
			{
				//subscribe to changes in numeric value type
				m_AreaScanWindow.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_AreaScanWindow, PropertyAreaScanWindow));
			}

			if (m_AreaTailExtension != null)
			{
				//subscribe to changes in numeric value type
				m_AreaTailExtension.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_AreaTailExtension, PropertyAreaTailExtension));
			}

			if (m_BaselineWindow != null)
			{
				//subscribe to changes in numeric value type
				m_BaselineWindow.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_BaselineWindow, PropertyBaselineWindow));
			}

			if (m_MinimumPeakWidth != null)
			{
				//subscribe to changes in numeric value type
				m_MinimumPeakWidth.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_MinimumPeakWidth, PropertyMinimumPeakWidth));
			}

			if (m_MultipletResolution != null)
			{
				//subscribe to changes in numeric value type
				m_MultipletResolution.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_MultipletResolution, PropertyMultipletResolution));
			}

			if (m_PeakHeight != null)
			{
				//subscribe to changes in numeric value type
				m_PeakHeight.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_PeakHeight, PropertyPeakHeight));
			}

			if (m_PeakNoiseFactor != null)
			{
				//subscribe to changes in numeric value type
				m_PeakNoiseFactor.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_PeakNoiseFactor, PropertyPeakNoiseFactor));
			}

			if (m_TailingFactor != null)
			{
				//subscribe to changes in numeric value type
				m_TailingFactor.PropertyChanged += OnPropertyChanged;

				//remember the numeric value and property name - need it in nested object's property changed handler
				m_PropertyList.Add(new NotifyPropertyHelper(m_TailingFactor, PropertyTailingFactor));
			}
		}

		/// <summary>
		/// Detaches and forgets only the instances currently held in the fields. Values already
		/// replaced keep their handler and their stale entry, which is why callers run this before
		/// assigning new instances.
		/// </summary>
		private void Unsubscribe()
		{
			NotifyPropertyHelper helper;

			if (m_AreaNoiseFactor != null)
			{
				m_AreaNoiseFactor.PropertyChanged -= OnPropertyChanged;
				// Returns null when the value was never registered, for example when it was null
				// at Subscribe time, so there is nothing to remove.
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_AreaNoiseFactor);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}

			if (m_AreaScanWindow != null)
			{
				m_AreaScanWindow.PropertyChanged -= OnPropertyChanged;
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_AreaScanWindow);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}

			if (m_AreaTailExtension != null)
			{
				m_AreaTailExtension.PropertyChanged -= OnPropertyChanged;
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_AreaTailExtension);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}

			if (m_BaselineWindow != null)
			{
				m_BaselineWindow.PropertyChanged -= OnPropertyChanged;
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_BaselineWindow);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}

			if (m_MinimumPeakWidth != null)
			{
				m_MinimumPeakWidth.PropertyChanged -= OnPropertyChanged;
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_MinimumPeakWidth);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}

			if (m_MultipletResolution != null)
			{
				m_MultipletResolution.PropertyChanged -= OnPropertyChanged;
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_MultipletResolution);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}

			if (m_PeakHeight != null)
			{
				m_PeakHeight.PropertyChanged -= OnPropertyChanged;
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_PeakHeight);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}

			if (m_PeakNoiseFactor != null)
			{
				m_PeakNoiseFactor.PropertyChanged -= OnPropertyChanged;
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_PeakNoiseFactor);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}

			if (m_TailingFactor != null)
			{
				m_TailingFactor.PropertyChanged -= OnPropertyChanged;
				helper = m_PropertyList.SingleOrDefault(item => item.Property == m_TailingFactor);
				if (helper != null)
					m_PropertyList.Remove(helper);
			}
		}

		/// <summary>
		/// Translates a nested change into a change of this object. If m_PeakHeight raises
		/// PropertyChanged, the lookup finds the entry named "PeakHeight", and listeners of this
		/// object receive NestedPropertyChangedEventArgs with that name, the PeakHeight instance
		/// and the original args. Senders without an entry are ignored.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var helper = m_PropertyList.SingleOrDefault(item => item.Property == sender);
			if (helper != null)
			{
				var args = new NestedPropertyChangedEventArgs(helper.PropertyName, sender, e);
				NotifyPropertyChanged(args);
			}
		}

		/// <summary>
		/// Named by the KnownTypes string in the CmDataContract attribute, so renaming this method
		/// breaks that link. It lists NumericValue so the serializer can handle the nine numeric
		/// fields.
		/// </summary>
		private static IEnumerable<Type> GetKnownTypes()
		{
			if (s_KnownTypeList == null)
				s_KnownTypeList = new List<Type>() { typeof(NumericValue) };

			return s_KnownTypeList;
		}
		#endregion

		#region IIcisDetection Members

		/// <inheritdoc cref="IIcisDetection.CalculateNoiseAsRms"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_CalculateNoiseAsRms_DisplayName",
			ShortNameId = "Icis_CalculateNoiseAsRms_ShortName",
			DescriptionId = "Icis_CalculateNoiseAsRms_Description")]
		public bool CalculateNoiseAsRms
		{
			get { return m_CalculateNoiseAsRms; }
			set
			{
				// The event is raised only on an actual change, so assigning the current value
				// notifies nobody.
				if (m_CalculateNoiseAsRms != value)
				{
					m_CalculateNoiseAsRms = value;
					NotifyPropertyChanged(PropertyCalculateNoiseAsRms);
				}
			}
		}

		/// <inheritdoc cref="IIcisDetection.AreaNoiseFactor"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_AreaNoiseFactor_DisplayName",
			ShortNameId = "Icis_AreaNoiseFactor_ShortName",
			DescriptionId = "Icis_AreaNoiseFactor_Description")]
		public INumericValue AreaNoiseFactor
		{
			// The numeric settings have no setters. Callers change the value inside the returned
			// object, and that change reaches this object's listeners through OnPropertyChanged.
			get { return m_AreaNoiseFactor; }
		}

		/// <inheritdoc cref="IIcisDetection.AreaScanWindow"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_AreaScanWindow_DisplayName",
			ShortNameId = "Icis_AreaScanWindow_ShortName",
			DescriptionId = "Icis_AreaScanWindow_Description")]
		public INumericValue AreaScanWindow
		{
			get { return m_AreaScanWindow; }
		}

		/// <inheritdoc cref="IIcisDetection.AreaTailExtension"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_AreaTailExtension_DisplayName",
			ShortNameId = "Icis_AreaTailExtension_ShortName",
			DescriptionId = "Icis_AreaTailExtension_Description")]
		public INumericValue AreaTailExtension
		{
			get { return m_AreaTailExtension; }
		}

		/// <inheritdoc cref="IIcisDetection.BaselineWindow"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_BaselineWindow_DisplayName",
			ShortNameId = "Icis_BaselineWindow_ShortName",
			DescriptionId = "Icis_BaselineWindow_Description")]
		public INumericValue BaselineWindow
		{
			get { return m_BaselineWindow; }
		}

		/// <inheritdoc cref="IIcisDetection.ConstrainPeakWidth"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_ConstrainPeakWidth_DisplayName",
			ShortNameId = "Icis_ConstrainPeakWidth_ShortName",
			DescriptionId = "Icis_ConstrainPeakWidth_Description")]
		public bool ConstrainPeakWidth
		{
			get { return m_ConstrainPeakWidth; }
			set
			{
				if (m_ConstrainPeakWidth != value)
				{
					m_ConstrainPeakWidth = value;
					NotifyPropertyChanged(PropertyConstrainPeakWidth);
				}
			}
		}

		/// <inheritdoc cref="IIcisDetection.MinimumPeakWidth"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_MinimumPeakWidth_DisplayName",
			ShortNameId = "Icis_MinimumPeakWidth_ShortName",
			DescriptionId = "Icis_MinimumPeakWidth_Description")]
		public INumericValue MinimumPeakWidth
		{
			get { return m_MinimumPeakWidth; }
		}

		/// <inheritdoc cref="IIcisDetection.MultipletResolution"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_MultipletResolution_DisplayName",
			ShortNameId = "Icis_MultipletResolution_ShortName",
			DescriptionId = "Icis_MultipletResolution_Description")]
		public INumericValue MultipletResolution
		{
			get { return m_MultipletResolution; }
		}

		/// <inheritdoc cref="IIcisDetection.NoiseMethod"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_NoiseMethod_DisplayName",
			ShortNameId = "Icis_NoiseMethod_ShortName",
			DescriptionId = "Icis_NoiseMethod_Description")]
		public IcisNoiseType NoiseMethod
		{
			// The enum is held in an EnumSerializationAdapter, the object marked for
			// serialization, so every read and write goes through its Value.
			get { return m_NoiseMethod.Value; }
			set
			{
				// Same rule as the flags: an unchanged value raises no event.
				if (m_NoiseMethod.Value != value)
				{
					m_NoiseMethod.Value = value;
					NotifyPropertyChanged(PropertyNoiseMethod);
				}
			}
		}

		/// <inheritdoc cref="IIcisDetection.PeakHeight"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_PeakHeight_DisplayName",
			ShortNameId = "Icis_PeakHeight_ShortName",
			DescriptionId = "Icis_PeakHeight_Description")]
		public INumericValue PeakHeight
		{
			get { return m_PeakHeight; }
		}

		/// <inheritdoc cref="IIcisDetection.PeakNoiseFactor"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_PeakNoiseFactor_DisplayName",
			ShortNameId = "Icis_PeakNoiseFactor_ShortName",
			DescriptionId = "Icis_PeakNoiseFactor_Description")]
		public INumericValue PeakNoiseFactor
		{
			get { return m_PeakNoiseFactor; }
		}

		/// <inheritdoc cref="IIcisDetection.TailingFactor"/>
		[GlobalizedProperty(
			DisplayNameId = "Icis_TailingFactor_DisplayName",
			ShortNameId = "Icis_TailingFactor_ShortName",
			DescriptionId = "Icis_TailingFactor_Description")]
		public INumericValue TailingFactor
		{
			get { return m_TailingFactor; }
		}

		#endregion
		#region INotifyPropertyChanged Members

		/// <inheritdoc cref="INotifyPropertyChanged.PropertyChanged"/>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// OnPropertyChanged uses this overload to pass a prepared NestedPropertyChangedEventArgs
		/// through unchanged. Being virtual, it lets a derived class intercept nested and direct
		/// changes alike.
		/// </summary>
		protected virtual void NotifyPropertyChanged(PropertyChangedEventArgs args)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, args);
		}

		/// <summary>
		/// Calls <see cref="PropertyChanged"/> if it is not null.
		/// </summary>
		/// <param name="propertyName">Name of a property that changed.</param>
		protected virtual void NotifyPropertyChanged(string propertyName)
		{
			// Used by the three directly stored settings, which report only their own property
			// name and no nested sender.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region ICmSerializable Members

		/// <inheritdoc cref="ICmReadable.ReadFrom"/>
		public void ReadFrom(ICmSerializationSource source)
		{
			// Must precede the assignments below, because Unsubscribe finds list entries through
			// the old instances still in the fields. In the reverse order, the old values would
			// keep their handlers and stale entries would stay in m_PropertyList. No
			// PropertyChanged is raised for the replaced values.
			Unsubscribe();

			m_AreaNoiseFactor = source.ReadKnownObject<NumericValue>(PropertyAreaNoiseFactor, true);
			m_AreaScanWindow = source.ReadKnownObject<NumericValue>(PropertyAreaScanWindow, true);
			m_AreaTailExtension = source.ReadKnownObject<NumericValue>(PropertyAreaTailExtension, true);
			m_BaselineWindow = source.ReadKnownObject<NumericValue>(PropertyBaselineWindow, true);
			m_MinimumPeakWidth = source.ReadKnownObject<NumericValue>(PropertyMinimumPeakWidth, true);
			m_MultipletResolution = source.ReadKnownObject<NumericValue>(PropertyMultipletResolution, true);
			m_PeakHeight = source.ReadKnownObject<NumericValue>(PropertyPeakHeight, true);
			m_PeakNoiseFactor = source.ReadKnownObject<NumericValue>(PropertyPeakNoiseFactor, true);
			m_TailingFactor = source.ReadKnownObject<NumericValue>(PropertyTailingFactor, true);

			// Registers the newly read values; any field read as null is skipped and stays
			// unregistered.
			Subscribe();
		}

		/// <inheritdoc cref="ICmWriteable.WriteTo"/>
		public void WriteTo(ICmSerializationTarget target)
		{
			// Writes the nine numeric values under the same names ReadFrom reads them by, so the
			// constants used here and there must stay matched. The flags and noise method are not
			// written by this method.
			target.WriteObject(PropertyAreaNoiseFactor, m_AreaNoiseFactor);
			target.WriteObject(PropertyAreaScanWindow, m_AreaScanWindow);
			target.WriteObject(PropertyAreaTailExtension, m_AreaTailExtension);
			target.WriteObject(PropertyBaselineWindow, m_BaselineWindow);
			target.WriteObject(PropertyMinimumPeakWidth, m_MinimumPeakWidth);
			target.WriteObject(PropertyMultipletResolution, m_MultipletResolution);
			target.WriteObject(PropertyPeakHeight, m_PeakHeight);
			target.WriteObject(PropertyPeakNoiseFactor, m_PeakNoiseFactor);
			target.WriteObject(PropertyTailingFactor, m_TailingFactor);

		}

		#endregion

		#region ICmExtensibleDataObject Members

		/// <inheritdoc cref="ICmExtensibleDataObject.ExtensionData"/>
		public CmExtensionDataObject ExtensionData { get; set; }

		#endregion
		#region IHashable Members

		/// <inheritdoc cref="IHashable.AddToHash"/>
		public void AddToHash(IHashWriter writer)
		{
			// Feeds all twelve settings in a fixed order: the enum, the two flags, then the nine
			// doubles. Reordering these calls changes the hash for identical settings. Each
			// numeric field must be non-null, because its Value is read directly.
			writer.WriteEnum(m_NoiseMethod.Value);
			writer.WriteBool(m_ConstrainPeakWidth);
			writer.WriteBool(m_CalculateNoiseAsRms);
			writer.WriteDouble(m_AreaNoiseFactor.Value);
			writer.WriteDouble(m_AreaScanWindow.Value);
			writer.WriteDouble(m_AreaTailExtension.Value);
			writer.WriteDouble(m_BaselineWindow.Value);
			writer.WriteDouble(m_MinimumPeakWidth.Value);
			writer.WriteDouble(m_MultipletResolution.Value);
			writer.WriteDouble(m_PeakHeight.Value);
			writer.WriteDouble(m_PeakNoiseFactor.Value);
			writer.WriteDouble(m_TailingFactor.Value);
		}

		#endregion

		#region ICmFormattedSerializable Members

		/// <inheritdoc cref="ICmFormattedSerializable.WriteTo"/>
		public void WriteTo(ICmFormattedSerializationTarget target)
		{
			// Produces twelve human-readable entries, pairing a localized display name from
			// ProcessingMethodResources with the value's text. The flags print through
			// bool.ToString, and the noise method is the only value that uses ToLocalizedString.
			target.WriteProperty(ProcessingMethodResources.IcisDetection_AreaNoiseFactor_DisplayName, AreaNoiseFactor.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_AreaScanWindow_DisplayName, AreaScanWindow.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_AreaTailExtension_DisplayName, AreaTailExtension.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_BaselineWindow_DisplayName, BaselineWindow.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_ConstrainPeakWidth_DisplayName, ConstrainPeakWidth.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_MinimumPeakWidth_DisplayName, MinimumPeakWidth.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_MultipletResolution_DisplayName, MultipletResolution.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_NoiseMethod_DisplayName, NoiseMethod.ToLocalizedString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_PeakHeight_DisplayName, PeakHeight.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_PeakNoiseFactor_DisplayName, PeakNoiseFactor.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_TailingFactor_DisplayName, TailingFactor.ToString());
			target.WriteProperty(ProcessingMethodResources.IcisDetection_CalculateNoiseAsRms_DisplayName, CalculateNoiseAsRms.ToString());
		}

		#endregion
	}
}
