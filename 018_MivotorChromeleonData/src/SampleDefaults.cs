using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Chromeleon.Data.Utilities;

namespace Mivotor.Chromeleon.Data
{
	#region Using Directives

	using Mivotor.Common;

	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Resources;

	#endregion

    /// <summary>
	/// Contains constants and fields for standart sample properties.
	/// </summary>
	public static class SampleDefaults
    {
        #region Public Constants

        // Specifies the maximum number of consecutive left brackets or right brackets in a given
        // property string.  This applies to the Component, Sample and Injection Level pattern
        // strings supplied with Import Raw Data. This value can be increased if needed, but only
        // in the future. The max length of these pattern strings on the IC is set to 255. Since
        // it generally only makes sense to alternate between left brackets and right brackets, a
        // sensible max would be 127. This contant is set to 5 for performance reasons. Since
        // increasing this constant will slow down the parsing of these pattern strings, we just
        // need to set it to accomodate the greatest anticipated need.
        public const int MaxAlternatingBrackets = 5;

        #endregion Public Constants

        #region Private Fields

        /// <summary>
        /// Kept as a static readonly field rather than a const; the suppression records this
        /// choice.
        /// </summary>
        [SuppressMessage(@"Microsoft.Performance", @"CA1802:UseLiteralsWhereAppropriate", Justification = @"Testing")]
        private static readonly int m_MaximumFileSize = 256; // in characters

        // Although static, immutable fields like these are only initialized once
        // so there should be no thread contention (i.e., multiple threads
        // constructing separate instances of this class and calling the 
        // SampleDefaults constructor twice).
        private static readonly FieldCollection s_OriginalPropertyFields;

        private static readonly FieldCollection s_PropertyFields;

        private static readonly ISet<string> s_ClassicFields;

        #endregion Private Fields

        #region Static Constructor

        /// <summary>
        /// Static constructor.
        /// </summary>
        static SampleDefaults()
        {
            // original and current collections must be initialized first:
		    s_OriginalPropertyFields = CreatePropertyFields( CreatePropertyTypes(), SamplePropertyNames.ResourceManager, SamplePropertyNames.Delimiter );
            // The current collection is a clone so later edits, such as the reinjection range
            // below, change only PropertyFields and leave OriginalPropertyFields at the defaults
            // built here.
            s_PropertyFields = s_OriginalPropertyFields.Clone() as FieldCollection;

            // Increase min-max to 0-9999
            TypeNumeric type = s_PropertyFields[@"NumberOfReinjections"].TypeDefinitionCollection[@"NumberOfReinjections"] as TypeNumeric;
            // The lookup result is cast with "as", so if the field's type is not numeric the
            // widening is skipped silently rather than throwing.
            if ( null != type )
            {
                // Widens the current NumberOfReinjections range from 0-99 to 0-9999 with a default
                // of 0 and no decimal places; the original collection keeps 0-99.
                IType val = new TypeNumeric( new Range< double >( 0, 9999 ), 0, 0, string.Empty, true, false );
                type.Update( val );
            }

            // Names of the fields treated as classic; AutoDilutionRatio is deliberately absent.
            s_ClassicFields = new HashSet< string >()
            {
                @"Type",
                @"Category",
                @"Status",
                @"Comment",
                @"ConcentrationLevel",
                @"Position",
                @"InjectVolume",
                @"InjectTime",
                @"SpikeGroup",
                @"ProcessingMethodName",
                @"InstrumentMethodName",
                @"Weight",
                @"DilutionFactor",
                @"IstdAmount",
                @"ReplicateId",
                @"Identification",
                @"Guid",
                @"NumberOfReinjections"
            };
        }

        #endregion Static Constructor

        #region Private Metheds

        private static Dictionary< string, IType > CreatePropertyTypes()
        {
            // Entries are added with Add, so a duplicate name would throw; the insertion order
            // here is the order fields are added in CreatePropertyFields.
            Dictionary< string, IType > types = new Dictionary< string, IType >();

            // string default is empty, false (allow editing), allow empty, disable trimming
            types.Add( @"Comment", new TypeString( 255, string.Empty, false, false, true ) );
            types.Add( @"SpikeGroup", new TypeString( 32, string.Empty, false, false, true ) );
            types.Add( @"ReplicateId", new TypeString( 32, string.Empty, false, false, true ) );

            DiscreteValueCollection< string > discreteString = new DiscreteValueCollection< string >();
            discreteString.Add( new DiscreteValue< string >( string.Empty ) );
	        // Method names are limited to m_MaximumFileSize (256) characters, which is one more
	        // than the 255 used for other strings. The discrete list initially holds only the
	        // empty string.
	        TypeString typeDef = new TypeString( m_MaximumFileSize, string.Empty, discreteString, false, false, true );
	        types.Add( @"InstrumentMethodName", typeDef );

            // A separate discrete collection is created so the processing method list does not
            // share values with the instrument method list.
            discreteString = new DiscreteValueCollection< string >();
            discreteString.Add( new DiscreteValue< string >( string.Empty ) );
            typeDef = new TypeString( m_MaximumFileSize, string.Empty, discreteString, false, false, true );
            types.Add( @"ProcessingMethodName", typeDef );

            types.Add( @"Identification", new TypeString( 32, string.Empty, false, false, true ) );
            types.Add( @"ConcentrationLevel", new TypeString( 255, string.Empty, false, false, true ) );
            types.Add( @"Position", new TypeString( 255, string.Empty, false, false, true ) );

            // Dilution factor, ISTD amount and weight share the range 1e-10 to 1e10 with default
            // 1.0 and 4 decimals; zero and negative values fall outside the range.
            TypeNumeric typeNumeric = new TypeNumeric( new Range< double >( 1.0e-10, 1.0e+10 ), 1.0, 4, string.Empty, true, false );
            types.Add( @"DilutionFactor", typeNumeric );
            // Inject volume defaults to 20 in localized microliters, range 1e-10 to 100000.
            types.Add( @"InjectVolume", new TypeNumeric( new Range< double >( 1.0e-10, 100000 ), 20.0, 4, PhysicalUnits.GetLocalizedName( PhysicalUnits.Unit.Microliter ), false, false ) );
            typeNumeric = new TypeNumeric( new Range< double >( 1.0e-10, 1.0e+10 ), 1.0, 4, string.Empty, true, false );
            types.Add( @"IstdAmount", typeNumeric );
            typeNumeric = new TypeNumeric( new Range< double >( 1.0e-10, 1.0e+10 ), 1.0, 4, string.Empty, true, false );
            types.Add( @"Weight", typeNumeric );
            types.Add( @"InjectTime", new TypeDateTimeOffset( true, false ) ); // TypeDefinition<DateTimeOffset>

            DiscreteValueCollection< double > discreteValues = new DiscreteValueCollection< double >( InjectionTypeLocalizationService.Instance );
            // SampleType.Last is excluded from the allowed values, so any value meant only as an
            // end marker never appears as a choice.
            foreach ( SampleType type in Enum.GetValues( typeof( SampleType ) ) )
                if ( type != SampleType.Last )
                    discreteValues.Add( new DiscreteValue< double >( Convert.ToDouble( type ), type.ToString() ) );

            // Type has no range; its allowed values are the discrete enum values only, with
            // Unknown as the default and zero decimal places.
            types.Add( @"Type", new TypeNumeric( null, (int)SampleType.Unknown, 0, string.Empty, discreteValues, false, false ) );

            discreteValues = new DiscreteValueCollection< double >( EnumLocalizationService.Instance );
            // InjectionStatus.Excluded is not offered as an allowed status value.
            foreach ( InjectionStatus status in Enum.GetValues( typeof( InjectionStatus ) ) )
                if ( status != InjectionStatus.Excluded )
                    discreteValues.Add( new DiscreteValue< double >( Convert.ToDouble( status ), status.ToString() ) );

            // Status defaults to Planned and is limited to the discrete enum values listed above.
            types.Add( @"Status", new TypeNumeric( null, (double)InjectionStatus.Planned, 0, string.Empty, discreteValues, false, false ) );

            DiscreteValueCollection< string > discreteCategories = new DiscreteValueCollection< string >( SampleCategoryLocalizationService.Instance );

            foreach ( SampleCategory category in Enum.GetValues( typeof( SampleCategory ) ) )
            {
                // Bracket is expanded into numbered values Bracket1 through Bracket5
                // (MaxAlternatingBrackets), so plain "Bracket" is never an allowed category;
                // raising the constant adds more steps.
                if ( SampleCategory.Bracket == category )
                {
                    // Discrete values for Bracket must contain steps 1-to-n.
                    for ( int index = 1; index <= MaxAlternatingBrackets; ++index )
                        discreteCategories.Add( new DiscreteValue< string >( category.ToString() + index, category.ToString() + index ) );
                }
                else
                    discreteCategories.Add( new DiscreteValue< string >( category.ToString(), category.ToString() ) );
            }

            // Category defaults to the Sample category's name and accepts only the discrete names
            // built above.
            typeDef = new TypeString( 255, SampleCategory.Sample.ToString(), discreteCategories, false, false, true );
            types.Add( @"Category", typeDef );
            
            types.Add( @"Guid", new TypeString( 255, string.Empty, false, false, true ) );
            types.Add( @"NumberOfReinjections", new TypeNumeric( new Range< double >( 0.0, 99 ), 0, 0, string.Empty, true, false ) );
            // AutoDilutionRatio is a fraction from 0 to 1 with 2 decimals, for example 0.25. It is
            // not in the classic field set.
            types.Add( @"AutoDilutionRatio", new TypeNumeric( new Range< double >( 0, 1 ), 0, 2, string.Empty, true, false ) );

            return types;
        }

        private static FieldCollection CreatePropertyFields( Dictionary<string, IType> types, ResourceManager resourceManager, string delimiter )
        {
            FieldCollection collection = new FieldCollection();

            foreach ( KeyValuePair<string, IType> pair in types )
            {
                // The resource lookup uses the current UI culture's thread setting as
                // CultureInfo.CurrentCulture, so the namespace and type text can vary by culture
                // if localized resources exist.
                string namespaceAndType = resourceManager.GetString( pair.Key, CultureInfo.CurrentCulture );
                // Each resource string must hold namespace and type joined by the delimiter; a
                // value with no delimiter gives a one-element array and indexing split[1] throws.
                // A missing resource key leaves namespaceAndType null, so Split throws.
                string[] split = namespaceAndType.Split( new string[] { delimiter }, StringSplitOptions.None );

                string _namespace = split[ 0 ];
                string _type = split[ 1 ];

                Field field = new Field( pair.Key, _namespace, _type, pair.Value );

                collection.Add( field );
            }

            return collection;
        }


		#endregion Private Metheds

		#region Public Properties

        /// <summary>
        /// Gets the collection of fields with original definitions for all local and user defined properties.
        /// </summary>
        public static FieldCollection OriginalPropertyFields
        {
            // Get the collection of fields with original definitions for all local and user defined properties.
            get
            {
                return s_OriginalPropertyFields;
            }
        }

        // Get the collection of fields with definitions for all local and user defined properties.
        /// <summary>
        /// Gets the collection of fields.
        /// </summary>
        public static FieldCollection PropertyFields
        {
            // Get the collection of fields with definitions for all local and user defined properties.
            get
            {
                return s_PropertyFields;
            }
        }

        /// <summary>
		/// Gets a collection of classic fields (7.2 SR1).
		/// </summary>
		public static ISet<string> ClassicFields72SR1 => SampleDefaults.s_ClassicFields;

		#endregion Public Properties
	}
}
