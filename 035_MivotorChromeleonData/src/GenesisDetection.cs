/*
 * Holds the Genesis peak detection settings as three bool flags and ten range-bound NumericValue
 * objects, and reports a change to any of them through one PropertyChanged event. The default
 * constructor builds each numeric value from a TypeNumeric made by CreateDefaultType. The internal
 * copy constructor takes clones of another instance's values. Both end with Subscribe, which hooks
 * each value's own change event and records its Property* name in m_PropertyList so
 * OnPropertyChanged can raise it again as a nested change. ReadFrom and WriteTo persist the
 * numeric values under those names, and a second WriteTo emits a localized, readable listing,
 * while AddToHash feeds every flag and number to a hash writer in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Display the parameters used by the Genesis Peak Detection algorithm
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	public class GenesisDetection : IGenesisDetection, INotifyPropertyChanged, ICmSerializable, ICmFormattedSerializable, IHashable, ICmExtensibleDataObject
	{
		/// <summary>Identifies the "CalculateNoiseAsRms" property.</summary>
		public const string PropertyCalculateNoiseAsRms = "CalculateNoiseAsRms";
		/// <summary>Identifies the "ConstrainPeak" property.</summary>
		public const string PropertyConstrainPeak = "ConstrainPeak";
		/// <summary>Identifies the "ValleyDetection" property.</summary>
		public const string PropertyValleyDetection = "ValleyDetection";
		/// <summary>Identifies the "BaselineNoiseRejectionFactor" property.</summary>
		public const string PropertyBaselineNoiseRejectionFactor = "BaselineNoiseRejectionFactor";
		/// <summary>Identifies the "BaselineNoiseTolerance" property.</summary>
		public const string PropertyBaselineNoiseTolerance = "BaselineNoiseTolerance";
		/// <summary>Identifies the "ExpectedPeakWidth" property.</summary>
		public const string PropertyExpectedPeakWidth = "ExpectedPeakWidth";
		/// <summary>Identifies the "MinScansInBaseline" property.</summary>
		public const string PropertyMinScansInBaseline = "MinScansInBaseline";
		/// <summary>Identifies the "PeakHeight" property.</summary>
		public const string PropertyPeakHeight = "PeakHeight";
		/// <summary>Identifies the "PeakSignalToNoiseRatioCutoff" property.</summary>
		public const string PropertyPeakSignalToNoiseRatioCutoff = "PeakSignalToNoiseRatioCutoff";
		/// <summary>Identifies the "RisePercent" property.</summary>
		public const string PropertyRisePercent = "RisePercent";
		/// <summary>Identifies the "SignalToNoiseThreshold" property.</summary>
		public const string PropertySignalToNoiseThreshold = "SignalToNoiseThreshold";
		/// <summary>Identifies the "TailingFactor" property.</summary>
		public const string PropertyTailingFactor = "TailingFactor";
		/// <summary>Identifies the "ValleyDepth" property.</summary>
		public const string PropertyValleyDepth = "ValleyDepth";

		#region Fields

		/// <summary>
		/// The three flags carry CmDataMember names equal to their Property* constants, and
		/// ReadFrom and WriteTo below do not read or write them. CalculateNoiseAsRms starts as true
		/// and the other two as false.
		/// </summary>
		[CmDataMember(MemberName = "CalculateNoiseAsRms")]
		private bool      m_CalculateNoiseAsRms = true;
		[CmDataMember(MemberName = "ConstrainPeak")]
		private bool      m_ConstrainPeak;
		[CmDataMember(MemberName = "ValleyDetection")]
		private bool      m_ValleyDetection;
		/// <summary>
		/// Each numeric field holds a NumericValue whose type, from CreateDefaultType, carries its
		/// range and default. The public properties only expose getters, so within this class only
		/// the constructors and ReadFrom replace these instances, and those paths keep
		/// m_PropertyList in step.
		/// </summary>
		private NumericValue  m_BaselineNoiseRejectionFactor;
		private NumericValue  m_BaselineNoiseTolerance;
		private NumericValue  m_ExpectedPeakWidth;
		private NumericValue  m_MinScansInBaseline;
		private NumericValue  m_PeakHeight;
		private NumericValue  m_PeakSignalToNoiseRatioCutoff;
		private NumericValue  m_RisePercent;
		private NumericValue  m_SignalToNoiseThreshold;
		private NumericValue  m_TailingFactor;
		private NumericValue  m_ValleyDepth;

		/// <summary>
		/// Pairs each subscribed NumericValue with the Property* name used when forwarding its
		/// change. Each value may appear at most once, because Unsubscribe and OnPropertyChanged
		/// look it up with SingleOrDefault, which throws InvalidOperationException when two entries
		/// match.
		/// </summary>
		private readonly List<NotifyPropertyHelper> m_PropertyList = new List<NotifyPropertyHelper>();

		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new GenesisDetection instance.
		/// </summary>
		/// <remarks>Properties are initialized with the default values.</remarks>
		public GenesisDetection ()
		{
			// Field initializers have already set the flags, with CalculateNoiseAsRms true; this
			// fills in the ten numeric values and hooks them.
			InitializeFields();
		}

		/// <summary>
		/// Takes each numeric value from other's Clone result rather than sharing the reference,
		/// and copies the flags. The new instance's PropertyChanged starts with no handlers,
		/// whatever is attached to other.
		/// </summary>
		internal GenesisDetection( GenesisDetection other )
		{
			// The as cast leaves a field null if Clone returns something that is not a
			// NumericValue; Subscribe then skips that field.
			m_ValleyDepth = other.ValleyDepth.Clone() as NumericValue;
			m_TailingFactor = other.TailingFactor.Clone() as NumericValue;
			m_SignalToNoiseThreshold = other.SignalToNoiseThreshold.Clone() as NumericValue;
			m_RisePercent = other.RisePercent.Clone() as NumericValue;
			m_PeakSignalToNoiseRatioCutoff = other.PeakSignalToNoiseRatioCutoff.Clone() as NumericValue;
			m_PeakHeight = other.PeakHeight.Clone() as NumericValue;
			m_MinScansInBaseline = other.MinScansInBaseline.Clone() as NumericValue;
			m_ExpectedPeakWidth = other.ExpectedPeakWidth.Clone() as NumericValue;
			m_BaselineNoiseTolerance = other.BaselineNoiseTolerance.Clone() as NumericValue;
			m_BaselineNoiseRejectionFactor = other.BaselineNoiseRejectionFactor.Clone() as NumericValue;
			// Assigning the fields directly bypasses the setters, so the copy raises no
			// notifications while it is being built.
			m_ValleyDetection = other.ValleyDetection;
			m_ConstrainPeak = other.ConstrainPeak;
			m_CalculateNoiseAsRms = other.CalculateNoiseAsRms;

			// Must come after all numeric fields are assigned, since it hooks only the values
			// present at the time of the call.
			Subscribe();
		}
		#endregion

		#region Properties
		/// <summary>
		/// "Calculate Noise as RMS" property.
		/// </summary>
		/// <remarks>Default value: TRUE.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_CalculateNoiseAsRms_DisplayName", ShortNameId = "Genesis_CalculateNoiseAsRms_ShortName", DescriptionId = "Genesis_CalculateNoiseAsRms_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public bool CalculateNoiseAsRms
		{
			get { return m_CalculateNoiseAsRms; }
			set
			{
				// Assigning the current value raises nothing; only a real change reaches
				// NotifyPropertyChanged with the flag's Property* name. ConstrainPeak and
				// ValleyDetection follow the same rule.
				if( m_CalculateNoiseAsRms != value )
				{
					m_CalculateNoiseAsRms = value;
					NotifyPropertyChanged( PropertyCalculateNoiseAsRms );
				}
			}
		}

		/// <summary>
		/// "Constrain Peak" property.
		/// </summary>
		/// <remarks>Default value: FALSE.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_ConstrainPeak_DisplayName", ShortNameId = "Genesis_ConstrainPeak_ShortName", DescriptionId = "Genesis_ConstrainPeak_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public bool ConstrainPeak
		{
			get { return m_ConstrainPeak; }
			set
			{
				if( m_ConstrainPeak != value )
				{
					m_ConstrainPeak = value;
					NotifyPropertyChanged( PropertyConstrainPeak );
				}
			}
		}

		/// <summary>
		/// "Valley Detection" property.
		/// </summary>
		/// <remarks>Default value: FALSE.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_ValleyDetection_DisplayName", ShortNameId = "Genesis_ValleyDetection_ShortName", DescriptionId = "Genesis_ValleyDetection_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public bool ValleyDetection
		{
			get { return m_ValleyDetection; }
			set
			{
				if( m_ValleyDetection != value )
				{
					m_ValleyDetection = value;
					NotifyPropertyChanged( PropertyValleyDetection );
				}
			}
		}

		/// <summary>
		/// "Baseline Noise Rejection Factor" property.
		/// </summary>
		/// <remarks>Default value: 2.0.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_BaselineNoiseRejectionFactor_DisplayName", ShortNameId = "Genesis_BaselineNoiseRejectionFactor_ShortName", DescriptionId = "Genesis_BaselineNoiseRejectionFactor_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue BaselineNoiseRejectionFactor
		{
			// Numeric properties return the held reference. A change to its contents does not pass
			// through this getter: it comes back as a nested PropertyChanged through
			// OnPropertyChanged.
			get { return m_BaselineNoiseRejectionFactor; }
		}

		/// <summary>
		/// "Noise Tolerance" property.
		/// </summary>
		/// <remarks>Default value: 0%.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_BaselineNoiseTolerance_DisplayName", ShortNameId = "Genesis_BaselineNoiseTolerance_ShortName", DescriptionId = "Genesis_BaselineNoiseTolerance_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue BaselineNoiseTolerance
		{
			get { return m_BaselineNoiseTolerance; }
		}

		/// <summary>
		/// "Minimum Peak Width for Integration" property.
		/// </summary>
		/// <remarks>Default value: 0.00.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_ExpectedPeakWidth_DisplayName", ShortNameId = "Genesis_ExpectedPeakWidth_ShortName", DescriptionId = "Genesis_ExpectedPeakWidth_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue ExpectedPeakWidth
		{
			get { return m_ExpectedPeakWidth; }
		}

		/// <summary>
		/// "Minimum data points in baseline for noise calculation" property.
		/// </summary>
		/// <remarks>Default value: 2.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_MinScansInBaseline_DisplayName", ShortNameId = "Genesis_MinScansInBaseline_ShortName", DescriptionId = "Genesis_MinScansInBaseline_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue MinScansInBaseline
		{
			get { return m_MinScansInBaseline; }
		}

		/// <summary>
		/// "Extent Factor" property.
		/// </summary>
		/// <remarks>Default value: 0.0%.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_PeakHeight_DisplayName", ShortNameId = "Genesis_PeakHeight_ShortName", DescriptionId = "Genesis_PeakHeight_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue PeakHeight
		{
			get { return m_PeakHeight; }
		}

		/// <summary>
		/// "Peak Signal-to-Noise Cutoff" property.
		/// </summary>
		/// <remarks>Default value: 50.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_PeakSignalToNoiseRatioCutoff_DisplayName", ShortNameId = "Genesis_PeakSignalToNoiseRatioCutoff_ShortName", DescriptionId = "Genesis_PeakSignalToNoiseRatioCutoff_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue PeakSignalToNoiseRatioCutoff
		{
			get { return m_PeakSignalToNoiseRatioCutoff; }
		}

		/// <summary>
		/// "Rise Percentage" property.
		/// </summary>
		/// <remarks>Default value: 0.1%.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_RisePercent_DisplayName", ShortNameId = "Genesis_RisePercent_ShortName", DescriptionId = "Genesis_RisePercent_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue RisePercent
		{
			get { return m_RisePercent; }
		}

		/// <summary>
		/// "Area S/N Threshold" property.
		/// </summary>
		/// <remarks>Default value: 0.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_SignalToNoiseThreshold_DisplayName", ShortNameId = "Genesis_SignalToNoiseThreshold_ShortName", DescriptionId = "Genesis_SignalToNoiseThreshold_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue SignalToNoiseThreshold
		{
			get { return m_SignalToNoiseThreshold; }
		}

		/// <summary>
		/// "Tailing Factor" property.
		/// </summary>
		/// <remarks>Default value: 0.5.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_TailingFactor_DisplayName", ShortNameId = "Genesis_TailingFactor_ShortName", DescriptionId = "Genesis_TailingFactor_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue TailingFactor
		{
			get { return m_TailingFactor; }
		}

		/// <summary>
		/// "Valley Depth" property.
		/// </summary>
		/// <remarks>Default value: 1%.</remarks>
		[GlobalizedProperty( DisplayNameId = "Genesis_ValleyDepth_DisplayName", ShortNameId = "Genesis_ValleyDepth_ShortName", DescriptionId = "Genesis_ValleyDepth_Description" )]
		[SuppressMessage( "Microsoft.Globalization", "CA1303", Justification = "Descriptions will be read from string resources at run time." )]
		public INumericValue ValleyDepth
		{
			get { return m_ValleyDepth; }
		}
		#endregion

		#region Underlying types
		/// <summary>
		/// Creates a default IType instance based on the specified field name.
		/// </summary>
		/// <remarks>The given field name must be one of the Property* constants defined by this class.</remarks>
		/// <returns>A new <see cref="IType"/> instance or null if <paramref name="fieldName"/> is not known.</returns>
		private static T CreateDefaultType<T>( string fieldName ) where T : class, IType
		{
			// Starts as null so that an unknown name, or a flag's name, falls through the switch
			// and yields null. In each case the second TypeNumeric argument equals the default
			// listed in the matching property's remarks, for example 2.0 for
			// BaselineNoiseRejectionFactor.
			IType type = null;
			switch (fieldName)
			{
				case PropertyBaselineNoiseRejectionFactor:
					// This is the only case whose default, 2.0, lies inside its range (0.1 to
					// 10.0) rather than at the lower bound. Every other case defaults to its
					// range's minimum, for example 50 within 50 to 10000.
					type = new TypeNumeric( new Range<double>( 0.1, 10.0 ), 2.0, 1, "", false, false );
					break;
				case PropertyMinScansInBaseline:
					type = new TypeNumeric( new Range<double>( 2, 100 ), 2, 0, "", false, false );
					break;
				case PropertyBaselineNoiseTolerance:
					type = new TypeNumeric( new Range<double>( 0.0, 100.0 ), 0.0, 1, "", false, false );
					break;
				case PropertyValleyDepth:
					type = new TypeNumeric( new Range<double>( 1.0, 100.0 ), 1.0, 1, "", false, false );
					break;
				case PropertyRisePercent:
					type = new TypeNumeric( new Range<double>( 0.1, 50.0 ), 0.1, 1, "", false, false );
					break;
				case PropertyPeakSignalToNoiseRatioCutoff:
					type = new TypeNumeric( new Range<double>( 50, 10000 ), 50, 1, "", false, false );
					break;
				case PropertySignalToNoiseThreshold:
					type = new TypeNumeric( new Range<double>( 0, 999 ), 0, 1, "", false, false );
					break;
				case PropertyExpectedPeakWidth:
					// Only this case and PeakHeight pass a unit string, "s" here and "%" there;
					// the rest pass an empty one. This is also the one case with 2 as the third
					// argument.
					type = new TypeNumeric( new Range<double>( 0.0, 999.0 ), 0.0, 2, "s", false, false );
					break;
				case PropertyTailingFactor:
					type = new TypeNumeric( new Range<double>( 0.5, 9.0 ), 0.5, 1, "", false, false );
					break;
				case PropertyPeakHeight:
					type = new TypeNumeric( new Range<double>( 0, 100.0 ), 0.0, 1, "%", false, false );
					break;
			}
			// The as cast also yields null when the built TypeNumeric does not implement T, so a
			// mismatched type argument gives null rather than an exception.
			return type as T;
		}
		#endregion

		/// <summary>
		/// Creates all numeric properties with their default types and values and subscribes to their change notifications.
		/// </summary>
		private void InitializeFields()
		{
			// Every name passed below has a case in CreateDefaultType, so none of these calls gets
			// null. The shared local only carries each freshly built type to its NumericValue.
			ITypeNumeric type;

			type = CreateDefaultType<ITypeNumeric>( PropertyBaselineNoiseRejectionFactor );
			m_BaselineNoiseRejectionFactor = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertyMinScansInBaseline );
			m_MinScansInBaseline = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertyBaselineNoiseTolerance );
			m_BaselineNoiseTolerance = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertyValleyDepth );
			m_ValleyDepth = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertyRisePercent );
			m_RisePercent = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertyPeakSignalToNoiseRatioCutoff );
			m_PeakSignalToNoiseRatioCutoff = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertySignalToNoiseThreshold );
			m_SignalToNoiseThreshold = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertyExpectedPeakWidth );
			m_ExpectedPeakWidth = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertyTailingFactor );
			m_TailingFactor = new NumericValue( type );

			type = CreateDefaultType<ITypeNumeric>( PropertyPeakHeight );
			m_PeakHeight = new NumericValue( type );

			// Runs last so that all ten values exist before they are hooked and listed in
			// m_PropertyList.
			Subscribe();
		}

		#region PropertyChanged
		/// <summary>
		/// Attaches OnPropertyChanged to each non-null numeric value and adds a helper that pairs
		/// the value with its Property* name. It does not look for existing entries, so it needs
		/// fresh fields or a preceding Unsubscribe. Otherwise a value would be listed twice and
		/// later SingleOrDefault lookups on it would throw.
		/// </summary>
		private void Subscribe()
		{
			// A null field is skipped, so it gets no helper and nothing is forwarded for it.
			if( m_BaselineNoiseRejectionFactor != null )
			{
				m_BaselineNoiseRejectionFactor.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_BaselineNoiseRejectionFactor, PropertyBaselineNoiseRejectionFactor ) );
			}
			if( m_BaselineNoiseTolerance != null )
			{
				m_BaselineNoiseTolerance.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_BaselineNoiseTolerance, PropertyBaselineNoiseTolerance ) );
			}
			if( m_ExpectedPeakWidth != null )
			{
				m_ExpectedPeakWidth.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_ExpectedPeakWidth, PropertyExpectedPeakWidth ) );
			}
			if( m_MinScansInBaseline != null )
			{
				m_MinScansInBaseline.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_MinScansInBaseline, PropertyMinScansInBaseline ) );
			}
			if( m_PeakHeight != null )
			{
				m_PeakHeight.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_PeakHeight, PropertyPeakHeight ) );
			}
			if( m_PeakSignalToNoiseRatioCutoff != null )
			{
				m_PeakSignalToNoiseRatioCutoff.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_PeakSignalToNoiseRatioCutoff, PropertyPeakSignalToNoiseRatioCutoff ) );
			}
			if( m_RisePercent != null )
			{
				m_RisePercent.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_RisePercent, PropertyRisePercent ) );
			}
			if( m_SignalToNoiseThreshold != null )
			{
				m_SignalToNoiseThreshold.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_SignalToNoiseThreshold, PropertySignalToNoiseThreshold ) );
			}
			if( m_TailingFactor != null )
			{
				m_TailingFactor.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_TailingFactor, PropertyTailingFactor ) );
			}
			if( m_ValleyDepth != null )
			{
				m_ValleyDepth.PropertyChanged += OnPropertyChanged;
				m_PropertyList.Add( new NotifyPropertyHelper( m_ValleyDepth, PropertyValleyDepth ) );
			}
		}

		/// <summary>
		/// Reverses Subscribe for the values currently held in the fields: detaches the handler and
		/// drops the matching helper. It must run before those fields are reassigned, because it
		/// finds helpers through the field references. A value replaced first would stay hooked and
		/// listed.
		/// </summary>
		private void Unsubscribe()
		{
			if( m_BaselineNoiseRejectionFactor != null )
			{
				m_BaselineNoiseRejectionFactor.PropertyChanged -= OnPropertyChanged;
				// Matched by the reference held in the field. If no helper is found, for example
				// because the value was never subscribed, the list is left unchanged.
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_BaselineNoiseRejectionFactor );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_BaselineNoiseTolerance != null )
			{
				m_BaselineNoiseTolerance.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_BaselineNoiseTolerance );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_ExpectedPeakWidth != null )
			{
				m_ExpectedPeakWidth.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_ExpectedPeakWidth );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_MinScansInBaseline != null )
			{
				m_MinScansInBaseline.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_MinScansInBaseline );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_PeakHeight != null )
			{
				m_PeakHeight.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_PeakHeight );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_PeakSignalToNoiseRatioCutoff != null )
			{
				m_PeakSignalToNoiseRatioCutoff.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_PeakSignalToNoiseRatioCutoff );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_RisePercent != null )
			{
				m_RisePercent.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_RisePercent );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_SignalToNoiseThreshold != null )
			{
				m_SignalToNoiseThreshold.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_SignalToNoiseThreshold );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_TailingFactor != null )
			{
				m_TailingFactor.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_TailingFactor );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
			if( m_ValleyDepth != null )
			{
				m_ValleyDepth.PropertyChanged -= OnPropertyChanged;
				NotifyPropertyHelper helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == m_ValleyDepth );
				if( helper != null )
				{
					m_PropertyList.Remove( helper );
				}
			}
		}

		/// <summary>
		/// Receives changes from every subscribed NumericValue and finds the property each belongs
		/// to by matching the sender against the helpers. A sender with no helper, such as a value
		/// already unsubscribed, is ignored.
		/// </summary>
		private void OnPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// SingleOrDefault relies on each value being listed once; a duplicate entry would make
			// this throw inside the event handler.
			var helper = m_PropertyList.SingleOrDefault( ( helper1 ) => helper1.Property == sender );
			if( helper != null )
			{
				// The outer name comes from the helper, for example PropertyTailingFactor for a
				// change inside TailingFactor. The changed value and its original args travel
				// along with it.
				var args = new NestedPropertyChangedEventArgs( helper.PropertyName, sender, e);
				NotifyPropertyChanged( args );
			}
		}

		/// <summary>
		/// Occurs after a new value has been assigned to a property.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Called when a property value has changed.
		/// </summary>
		/// <param name="args">Arguments for <see cref="PropertyChanged"/> notification</param>
		protected virtual void NotifyPropertyChanged( PropertyChangedEventArgs args )
		{
			// Copies the delegate to a local so the null check and the call use the same handler
			// list, even if a handler is removed in between.
			var handler = PropertyChanged;
			if( handler != null )
			{
				handler( this, args );
			}
		}

		/// <summary>
		/// Called when a property value has changed.
		/// </summary>
		/// <param name="propertyName">The name of the changed property.</param>
		protected virtual void NotifyPropertyChanged( string propertyName )
		{
			// Same pattern as the overload above, used by the bool setters. It carries only the
			// name, with no nested sender or inner args.
			var handler = PropertyChanged;
			if( handler != null )
			{
				handler( this, new PropertyChangedEventArgs( propertyName ) );
			}
		}
		#endregion

		#region Serialization

		/// <summary>
		/// Replaces the ten numeric values with objects read under their Property* names; the three
		/// flags are not read here. Unsubscribe must run first, while the fields still point at the
		/// old values, and Subscribe last, once all new values are in place. Swapping either step
		/// would leave stale handlers and helpers, or new values that are not hooked.
		/// </summary>
		public void ReadFrom( ICmSerializationSource source )
		{
			Unsubscribe();

			// Keep this sequence and these names in step with WriteTo below, which writes the same
			// ten names in the same order.
			m_BaselineNoiseRejectionFactor = source.ReadKnownObject<NumericValue>( PropertyBaselineNoiseRejectionFactor, true );
			m_MinScansInBaseline = source.ReadKnownObject<NumericValue>( PropertyMinScansInBaseline, true );
			m_BaselineNoiseTolerance = source.ReadKnownObject<NumericValue>( PropertyBaselineNoiseTolerance, true );
			m_ValleyDepth = source.ReadKnownObject<NumericValue>( PropertyValleyDepth, true );
			m_RisePercent = source.ReadKnownObject<NumericValue>( PropertyRisePercent, true );
			m_PeakSignalToNoiseRatioCutoff = source.ReadKnownObject<NumericValue>( PropertyPeakSignalToNoiseRatioCutoff, true );
			m_SignalToNoiseThreshold = source.ReadKnownObject<NumericValue>( PropertySignalToNoiseThreshold, true );
			m_ExpectedPeakWidth = source.ReadKnownObject<NumericValue>( PropertyExpectedPeakWidth, true );
			m_TailingFactor = source.ReadKnownObject<NumericValue>( PropertyTailingFactor, true );
			m_PeakHeight = source.ReadKnownObject<NumericValue>( PropertyPeakHeight, true );

			// A field the source left null stays unhooked, and its getter then returns null.
			Subscribe();
		}

		/// <summary>
		/// The Property* constants are the stored keys, so changing a constant's text changes both
		/// what is written here and what ReadFrom asks for.
		/// </summary>
		public void WriteTo( ICmSerializationTarget target )
		{
			target.WriteObject( PropertyBaselineNoiseRejectionFactor, m_BaselineNoiseRejectionFactor );
			target.WriteObject( PropertyMinScansInBaseline, m_MinScansInBaseline );
			target.WriteObject( PropertyBaselineNoiseTolerance, m_BaselineNoiseTolerance );
			target.WriteObject( PropertyValleyDepth, m_ValleyDepth );
			target.WriteObject( PropertyRisePercent, m_RisePercent );
			target.WriteObject( PropertyPeakSignalToNoiseRatioCutoff, m_PeakSignalToNoiseRatioCutoff );
			target.WriteObject( PropertySignalToNoiseThreshold, m_SignalToNoiseThreshold );
			target.WriteObject( PropertyExpectedPeakWidth, m_ExpectedPeakWidth );
			target.WriteObject( PropertyTailingFactor, m_TailingFactor );
			target.WriteObject( PropertyPeakHeight, m_PeakHeight );
		}

		/// <summary>
		/// Defines derived data types.
		/// </summary>
		[SuppressMessage( "Microsoft.Design", "CA1811", Justification = "Possibly unused member may be needed in future versions." )]
		private static List<Type> s_KnownTypeList;
		/// <summary>
		/// Referenced by name from the KnownTypes string in the CmDataContract attribute, so
		/// renaming it breaks that link without a compile error. Builds the list on the first call
		/// and returns the same instance afterwards, naming NumericValue as the one extra type.
		/// </summary>
		private static IEnumerable<Type> GetKnownTypes()
		{
			// The list is created only when the static field is still null.
			if( s_KnownTypeList == null )
				s_KnownTypeList = new List<Type> { typeof( NumericValue ) };
			return s_KnownTypeList;
		}

		/// <summary>
		/// Produces a readable listing in which each entry pairs a localized display name from
		/// ProcessingMethodResources with the value's ToString text. Unlike the serialization
		/// WriteTo, it includes the three flags, so all thirteen settings appear.
		/// </summary>
		public void WriteTo( ICmFormattedSerializationTarget target )
		{
			// Flags print as bool.ToString gives them, "True" or "False"; numeric text comes from
			// each value's ToString.
			target.WriteProperty(ProcessingMethodResources.Genesis_CalculateNoiseAsRms_DisplayName, this.CalculateNoiseAsRms.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_ConstrainPeak_DisplayName, this.ConstrainPeak.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_ValleyDetection_DisplayName, this.ValleyDetection.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_BaselineNoiseRejectionFactor_DisplayName, this.BaselineNoiseRejectionFactor.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_BaselineNoiseTolerance_DisplayName, this.BaselineNoiseTolerance.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_ExpectedPeakWidth_DisplayName, this.ExpectedPeakWidth.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_MinScansInBaseline_DisplayName, this.MinScansInBaseline.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_PeakHeight_DisplayName, this.PeakHeight.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_PeakSignalToNoiseRatioCutoff_DisplayName, this.PeakSignalToNoiseRatioCutoff.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_RisePercent_DisplayName, this.RisePercent.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_SignalToNoiseThreshold_DisplayName, this.SignalToNoiseThreshold.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_TailingFactor_DisplayName, this.TailingFactor.ToString());
			target.WriteProperty(ProcessingMethodResources.Genesis_ValleyDepth_DisplayName, this.ValleyDepth.ToString());
		}

		#endregion
		#region Hashing
		/// <summary>
		/// Feeds three flags and then ten doubles to the writer in a fixed order, so reordering
		/// these lines changes every hash produced. Only each value's Value goes in, so instances
		/// with equal numbers but different types or ranges hash alike.
		/// </summary>
		public void AddToHash( IHashWriter writer )
		{
			writer.WriteBool( CalculateNoiseAsRms );
			writer.WriteBool( ConstrainPeak );
			writer.WriteBool( ValleyDetection );
			// The numeric order here is alphabetical by property name, as is the flag order above.
			// It is not the order used by ReadFrom and WriteTo.
			writer.WriteDouble( BaselineNoiseRejectionFactor.Value );
			writer.WriteDouble( BaselineNoiseTolerance.Value );
			writer.WriteDouble( ExpectedPeakWidth.Value );
			writer.WriteDouble( MinScansInBaseline.Value );
			writer.WriteDouble( PeakHeight.Value );
			writer.WriteDouble( PeakSignalToNoiseRatioCutoff.Value );
			writer.WriteDouble( RisePercent.Value );
			writer.WriteDouble( SignalToNoiseThreshold.Value );
			writer.WriteDouble( TailingFactor.Value );
			writer.WriteDouble( ValleyDepth.Value );
		}
		#endregion

		/// <summary>
		/// Part of ICmExtensibleDataObject. It is not included in AddToHash or in either WriteTo.
		/// </summary>
		public CmExtensionDataObject ExtensionData { get; set; }
	}
}
