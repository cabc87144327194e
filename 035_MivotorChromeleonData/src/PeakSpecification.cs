/*
 * Holds a peak specification in one of the modes named by PeakSpecificationMode: rest of
 * chromatogram, largest or smallest by an extremized property, peak name, or peak number. Three
 * child values, two strings and one number, exist whatever the mode. They are registered with the
 * base notifier class under property-name constants, and ReadFrom replaces and re-registers them.
 * The mode decides which child appears in the text from ToString, and CompareTo uses that text as
 * the sort key. Parsing from text is not supported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract( KnownTypes = "GetKnownTypes" )]
    public class PeakSpecification : NotifyPropertyChangedImplementation, IPeakSpecification, IValue, IComparable, ICloneable, ISupportUpdate<IPeakSpecification>, ICmSerializable, ICmExtensibleDataObject, IHashable
    {
        public const string PropertyMode = "Mode";
        public const string PropertyExtremizedProperty = "ExtremizedProperty";
        public const string PropertyName = "PropertyName";
        public const string PropertyNumber = "PropertyNumber";

        /// <summary>
        /// Starts as PeakName, but the default constructor switches it to RestOfChromatogram.
        /// </summary>
        [CmDataMemberAttribute( MemberName = "Mode" )]
        private EnumSerializationAdapter<PeakSpecificationMode> m_Mode = new EnumSerializationAdapter<PeakSpecificationMode>( PeakSpecificationMode.PeakName );
        private StringValue m_ExtremizedProperty;
        private StringValue m_Name;
        private NumericValue m_Number;
        private FormatInfo m_FormatInfo = new FormatInfo();
        private IType m_ChromeleonType;
        private static List<Type> m_KnownTypeList;

        public PeakSpecification()
        {
            m_ChromeleonType = new PeakSpecificationType( this, false, true );
            // This differs from the adapter's initial PeakName, so a PropertyMode change is raised
            // before any child is registered.
            Mode = PeakSpecificationMode.RestOfChromatogram;
            // One TypeString instance backs both string values.
            ITypeString typeString = new TypeString( 255, string.Empty, false, false, true );
            m_ExtremizedProperty = new StringValue( typeString );
            m_Name = new StringValue( typeString );
            // Peak numbers are typed with the range 1.0 to 999.0.
            m_Number = new NumericValue( new TypeNumeric( new Range<double>( 1.0, 999.0 ), 1, 0, string.Empty, false, false ) );
            // Runs last, because it registers the three children created above.
            SetUpPropertyChangedEvents();
        }

        protected PeakSpecification( PeakSpecification other )
        {
            // Each child and the type object are copied through Clone, so the copy shares none of
            // them with the original.
            m_ChromeleonType = other.ChromeleonType.Clone() as IType;
            Mode = other.Mode;
            m_ExtremizedProperty = other.ExtremizedProperty.Clone() as StringValue;
            m_Name = other.Name.Clone() as StringValue;
            m_Number = other.Number.Clone() as NumericValue;
            SetUpPropertyChangedEvents();
        }

        private void SetUpPropertyChangedEvents()
        {
            // Registers each child under its property-name constant, then hooks change handling;
            // TearDownPropertyChangedEvents reverses this.
            Add( m_ExtremizedProperty, PropertyExtremizedProperty );
            Add( m_Name, PropertyName );
            Add( m_Number, PropertyNumber );
            HookPropertyChanged();
        }

        private void TearDownPropertyChangedEvents()
        {
            UnHookPropertyChanged();
            Clear();
        }

        #region IPeakSpecification Members

        public PeakSpecificationMode Mode
        {
            get { return m_Mode.Value; }
            set
            {
                if( value != m_Mode.Value )
                {
                    m_Mode.Value = value;
                    OnPropertyChanged( PropertyMode );
                }
            }
        }

        public IStringValue ExtremizedProperty
        {
            get { return m_ExtremizedProperty; }
        }

        public IStringValue Name
        {
            get { return m_Name; }
        }

        public INumericValue Number
        {
            get { return m_Number; }
        }

        #endregion IPeakSpecification Members

        #region IValue Members

        [Bindable( true )]
        public string BindingValue
        {
            get { return ToString(); }
            // Assigning goes through Parse, which throws NotSupportedException for any text, so in
            // practice this property can only be read.
            set { Parse( value, DefaultFormatInfo ); }
        }

        public IType ChromeleonType
        {
            get { return m_ChromeleonType; }
        }

        /// <summary>
        /// Converts an assigned provider into a FormatInfo through FormatInfo.From.
        /// </summary>
        IFormatProvider IValue.DefaultFormatInfo { get { return DefaultFormatInfo; } set { DefaultFormatInfo = FormatInfo.From(value); } }

        public FormatInfo DefaultFormatInfo
        {
            get { return m_FormatInfo; }
            set { m_FormatInfo = value; }
        }

        public void Parse( string text )
        {
            // Delegates with the default format and so throws as well.
            Parse( text, m_FormatInfo );
        }

        public void Parse( string text, FormatInfo formatInfo )
        {
            throw new NotSupportedException();
        }

        // Summary:
        //     Returns string representation of the value in the invariant format to be used
        //     in files and on the clipboard
        public string ToString( FormatInfo formatInfo )
        {
            string result = string.Empty;
            switch( Mode )
            {
                case PeakSpecificationMode.RestOfChromatogram:
                    // Shows only the localized mode name; none of the children appear.
                    result = Mode.ToLocalizedString();
                    break;
                case PeakSpecificationMode.LargestOfPropertiyExtreme:
                case PeakSpecificationMode.SmallestOfPropertyExtreme:
                    // Both extreme modes use one layout: the localized mode name, ": ", then the
                    // extremized property formatted with formatInfo.
                    result = string.Format( "{0}: {1}", Mode.ToLocalizedString(), m_ExtremizedProperty.ToString( formatInfo ) );
                    break;
                case PeakSpecificationMode.PeakName:
                    // Name mode shows the name alone, without a mode label.
                    result = m_Name.ToString( formatInfo );
                    break;
                case PeakSpecificationMode.PeakNumber:
                    // Number mode shows the localized mode name, ": ", then the number formatted
                    // with formatInfo.
                    result = string.Format( "{0}: {1}", Mode.ToLocalizedString(), m_Number.ToString( formatInfo ) );
                    break;
                default:
                    throw new NotSupportedException( m_Mode.ToString() );
            }
            return result;
        }

        public ParseResult Validate( string text )
        {
            // Throws instead of returning a ParseResult, so callers cannot validate text for this
            // type.
            throw new NotSupportedException();
        }

        #endregion IValue Members

        #region IComparable

        // Summary:
        //     Compares the PeakSpecification with another object. Used for sorting in the grid
        //     when user presses column header's.
        public int CompareTo( object obj )
        {
            if( obj == null ) throw new ArgumentNullException( "obj" );

            IPeakSpecification otherEntry = obj as IPeakSpecification;
            if( otherEntry == null )
            {
                throw new ArgumentException( string.Format( CultureInfo.CurrentCulture, Resources.InvalidIValue, obj.GetType().ToString() ) );
            }

            // Compares display text only. Example: every RestOfChromatogram specification renders
            // as the same mode name, so any two of them compare as 0 whatever their children hold.
            return string.Compare( ToString(), otherEntry.ToString() );
        }

        #endregion

        #region Conversion operators

        // Summary:
        //     Returns string representation of the value for display in current culture format.
        // Returns:
        //     string representation of the value.
        public override string ToString()
        {
            return ToString( m_FormatInfo );
        }

        #endregion Conversion operators

        #region ICloneable Members

        // Summary:
        //     Makes a deep copy of itself.
        // Returns:
        //     The copy.
        public object Clone()
        {
            return new PeakSpecification( this );
        }

        #endregion ICloneable Members

        #region ICmSerializable Members

        private static IEnumerable<Type> GetKnownTypes()
        {
            // Built lazily on the first call and shared by all instances; the serializer finds it
            // by the name in the CmDataContract attribute.
            if( m_KnownTypeList == null )
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add( typeof( StringValue ) );
                m_KnownTypeList.Add( typeof( NumericValue ) );
            }
            return m_KnownTypeList;
        }

        public void ReadFrom( ICmSerializationSource source )
        {
            // Unregisters the old children before replacement and re-registers the new ones, so
            // change relaying follows the objects now held.
            TearDownPropertyChangedEvents();
            m_ExtremizedProperty = source.ReadKnownObject<StringValue>( PropertyExtremizedProperty, true );
            // The serialization keys are the literals "Name" and "Number", not the PropertyName
            // and PropertyNumber constants; ReadFrom and WriteTo must keep using the same keys.
            m_Name = source.ReadKnownObject<StringValue>( "Name", true );
            m_Number = source.ReadKnownObject<NumericValue>( "Number", true );
            SetUpPropertyChangedEvents();
        }

        public void WriteTo( ICmSerializationTarget target )
        {
            target.WriteObject( PropertyExtremizedProperty, m_ExtremizedProperty );
            target.WriteObject( "Name", m_Name );
            target.WriteObject( "Number", m_Number );
        }
        #endregion ICmSerializable Members

        public void Update( IPeakSpecification other )
        {
            // Children are copied through their BindingValue text, so each one takes the other's
            // text through its own type. Mode goes through its setter and notifies only on a
            // change.
            ExtremizedProperty.BindingValue = other.ExtremizedProperty.BindingValue;
            Mode = other.Mode;
            Name.BindingValue = other.Name.BindingValue;
            Number.BindingValue = other.Number.BindingValue;
        }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion ICmExtensibleDataObject Members

        #region IHashable Members

        public void AddToHash( IHashWriter writer )
        {
            // The order of these writes determines the hash.
            writer.WriteEnum( Mode );
            writer.WriteObject( Name );
            writer.WriteObject( Number );
            writer.WriteObject( ExtremizedProperty );
        }

        #endregion IHashable Members
    }
}
