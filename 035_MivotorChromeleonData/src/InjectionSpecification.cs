/*
 * Holds an injection specification in one of four modes: by sample type, by a custom script
 * formula, by sample type combined with a script, or by a property condition. The mode and sample
 * type are enum values wrapped in serialization adapters. The custom formula and the property
 * condition are child objects that are registered with the base notifier class under their
 * property names. When those children are replaced, the registration is torn down and set up
 * again. The object renders itself as text according to its mode, and CompareTo sorts by that same
 * text. It cannot be parsed from text, so its values come from the setters, Update, Clone or
 * ReadFrom.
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
    [CmDataContract( KnownTypes="GetKnownTypes" )]
    public class InjectionSpecification : NotifyPropertyChangedImplementation, IInjectionSpecification, IValue, IComparable, ICloneable, ISupportUpdate<IInjectionSpecification>, ICmSerializable, ICmExtensibleDataObject, IHashable
    {
        #region Public constants

        public const string PropertyMode = "Mode";
        public const string PropertyInjectionType = "InjectionType";
        public const string PropertyCustomCondition = "CustomCondition";
        public const string PropertyPropertyCondition = "PropertyCondition";

        #endregion

        #region Private members
        
        /// <summary>
        /// The enum values are handled through these attributed adapters; ReadFrom and WriteTo deal
        /// only with the two child objects.
        /// </summary>
        [CmDataMemberAttribute( MemberName = "InjectionType" )]
        private EnumSerializationAdapter<SampleType> m_InjectionType = new EnumSerializationAdapter<SampleType>( SampleType.Sample );
        [CmDataMemberAttribute( MemberName = "Mode" )]
        private EnumSerializationAdapter<InjectionSpecificationMode> m_Mode = new EnumSerializationAdapter<InjectionSpecificationMode>( InjectionSpecificationMode.SampleType );
        /// <summary>
        /// ReadFrom replaces this object as a whole, while Update changes the existing object
        /// through its CultureInvariantFormula.
        /// </summary>
        private IInterpretedFormulaString m_CustomCondition;
        private InjectionPropertyCondition m_PropertyCondition;
        /// <summary>
        /// Used by ToString() and Parse(string).
        /// </summary>
        private FormatInfo m_FormatInfo = new FormatInfo();
        private IType m_ChromeleonType;
        /// <summary>
        /// Shared by all instances and built on the first call to GetKnownTypes.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        #endregion

        #region Constructors, destructor

        public InjectionSpecification()
        {
            // These equal the adapters' initial values, so no change events are raised here.
            InjectionType = SampleType.Sample;
            Mode = InjectionSpecificationMode.SampleType;
            m_PropertyCondition = new InjectionPropertyCondition();
            m_ChromeleonType = new InjectionSpecificationType( this, false, true );
            m_CustomCondition = new FormulaString();
            // Must run after both children exist, since it registers them.
            SetUpPropertyChangedEvents();
        }

        protected InjectionSpecification(InjectionSpecification other )
		{
            // Each child is copied through its own Clone, so the copy does not share child objects
            // with the original.
            m_CustomCondition = other.CustomCondition.Clone() as IInterpretedFormulaString;
            InjectionType = other.InjectionType;
            Mode = other.Mode;
            m_PropertyCondition = other.PropertyCondition.Clone() as InjectionPropertyCondition;
            m_ChromeleonType = other.ChromeleonType.Clone() as IType;
            SetUpPropertyChangedEvents();
		}

        private void SetUpPropertyChangedEvents()
        {
            // Registers the children under their property-name constants, then hooks change
            // handling in the base class; TearDownPropertyChangedEvents undoes both steps in
            // reverse order.
            Add( m_CustomCondition, PropertyCustomCondition );
            Add( m_PropertyCondition, PropertyPropertyCondition );
            HookPropertyChanged();
        }

        private void TearDownPropertyChangedEvents()
        {
            UnHookPropertyChanged();
            Clear();
        }

        #endregion

        #region IInjectionSpecification Members

        public InjectionSpecificationMode Mode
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

        public IInterpretedFormulaString CustomCondition
        {
            get { return m_CustomCondition; }
        }

        public SampleType InjectionType
        {
            get { return m_InjectionType.Value; }
            set
            {
                if( m_InjectionType.Value != value )
                {
                    m_InjectionType.Value = value;
                    OnPropertyChanged( PropertyInjectionType );
                }
            }
        }

        public IInjectionPropertyCondition PropertyCondition
        {
            get { return m_PropertyCondition; }
        }

        #endregion IInjectionSpecification Members

        #region IValue Members

        [Bindable( true )]
        public string BindingValue
        {
            // The getter returns the display text; assigning throws.
            get { return ToString(); }
            set { throw new NotSupportedException(); }
        }

        public IType ChromeleonType
        {
            get { return m_ChromeleonType; }
        }

        /// <summary>
        /// Converts whatever provider is assigned into a FormatInfo through FormatInfo.From.
        /// </summary>
        IFormatProvider IValue.DefaultFormatInfo { get { return DefaultFormatInfo; } set { DefaultFormatInfo = FormatInfo.From(value); } }

        public FormatInfo DefaultFormatInfo
        {
            get { return m_FormatInfo; }
            set { m_FormatInfo = value; }
        }

        public void Parse( string text )
        {
            // Delegates with the default format, which throws NotSupportedException, so this type
            // cannot be built from text.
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
                case InjectionSpecificationMode.SampleType:
                    // Shows the localized mode name only, without the sample type.
                    result = Mode.ToLocalizedString();
                    break;
                case InjectionSpecificationMode.ScriptCustom:
                    // ScriptCustom output follows formatInfo.CultureInvariant: the invariant
                    // formula for files and the clipboard, the localized formula otherwise.
                    result = formatInfo.CultureInvariant ? m_CustomCondition.CultureInvariantFormula : m_CustomCondition.LocalizedFormula;
                    break;
                case InjectionSpecificationMode.SampleTypeAndScript:
                    // Produces the localized mode name, a colon and a space, then the localized
                    // sample type; the formula text is not included.
                    result = string.Format( "{0}: {1}", Mode.ToLocalizedString(), InjectionType.ToLocalizedString() );
                    break;
                case InjectionSpecificationMode.PropertyCondition:
                    result = m_PropertyCondition.ToString( formatInfo );
                    break;
                default:
                    // Reached only for mode values outside the four handled above.
                    throw new NotSupportedException( m_Mode.ToString() );
            }
            return result;
        }

        public ParseResult Validate( string text )
        {
            // Reports NotSupported without looking at the text, in line with Parse.
            return ParseResult.FromError( ParseError.NotSupported );
        }

        #endregion IValue Members

        #region IComparable

        // Summary:
        //     Compares the InjectionSpecification with another object. Used for sorting in 
        //     `the grid when user presses column header's.
        public int CompareTo( object obj )
        {
            if( obj == null ) throw new ArgumentNullException( "obj" );

            IInjectionSpecification otherEntry = obj as IInjectionSpecification;
            if( otherEntry == null )
            {
                throw new ArgumentException( string.Format( CultureInfo.CurrentCulture, Resources.InvalidIValue, obj.GetType().ToString() ) );
            }

            // Sorts by the display text of both sides, using culture-sensitive string.Compare.
            // Example: two specifications in SampleType mode with different sample types both
            // render as the mode name alone, so they compare as 0.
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
            return new InjectionSpecification( this );
        }

        #endregion ICloneable Members

        #region ICmSerializable Members

        private static IEnumerable<Type> GetKnownTypes()
        {
            // Built lazily on the first call; the serializer finds this method by the name given
            // in the CmDataContract attribute.
            if( m_KnownTypeList == null )
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add( typeof( FormulaString ) );
                m_KnownTypeList.Add( typeof( InjectionPropertyCondition ) );
            }
            return m_KnownTypeList;
        }

        public void ReadFrom( ICmSerializationSource source )
        {
            // Unregisters the old children before they are replaced, and re-registers the newly
            // read ones afterwards, so notifications track the objects now held.
            TearDownPropertyChangedEvents();
            m_CustomCondition = source.ReadKnownObject<FormulaString>( PropertyCustomCondition, true );
            m_PropertyCondition = source.ReadKnownObject<InjectionPropertyCondition>( PropertyPropertyCondition, true );
            SetUpPropertyChangedEvents();
        }

        public void WriteTo( ICmSerializationTarget target )
        {
            // Keys match those used by ReadFrom.
            target.WriteObject( PropertyCustomCondition, m_CustomCondition );
            target.WriteObject( PropertyPropertyCondition, m_PropertyCondition );
        }
        #endregion ICmSerializable Members

        public void Update( IInjectionSpecification other )
        {
            // Goes through the setters, so change events fire only for values that differ.
            InjectionType = other.InjectionType;
            Mode = other.Mode;
            (PropertyCondition as ISupportUpdate<IInjectionPropertyCondition>).Update( other.PropertyCondition );
            // The formula is copied as invariant text into the existing object, which keeps its
            // instance and raises events only if the text differs.
            CustomCondition.CultureInvariantFormula = other.CustomCondition.CultureInvariantFormula;
        }

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion ICmExtensibleDataObject Members

        #region IHasHash Members

        public void AddToHash( IHashWriter writer )
        {
            // The order of these writes determines the hash; changing the order changes the
            // result.
            writer.WriteEnum( InjectionType );
            writer.WriteEnum( Mode );
            writer.WriteObject( CustomCondition );
            writer.WriteObject( PropertyCondition );
        }

        #endregion IHasHash Members
    }
}
