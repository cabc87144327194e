/*
 * Keeps a report formula in two forms: culture-invariant text for storage and hashing, and
 * localized text for display and editing. The invariant string sits in a field and is mirrored
 * into a ReportFormula object, which converts between the two forms. The constructors, both
 * setters and ReadFrom each update the field and the parser together, and recompute whether the
 * text is a plain number. The setters raise change events for both property names, because one
 * edit alters both forms. Only the invariant text is serialized and hashed.
 */
using System;
using System.Globalization;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    [CmDataContract]
    public class FormulaString : NotifyPropertyChangedImplementation, IInterpretedFormulaString, ICloneable, ICmSerializable, ICmExtensibleDataObject, IHashable
    {
        #region Public constants

        /// <summary>
        /// Used as the change-notification name and also as the key under which WriteTo and
        /// ReadFrom store the text.
        /// </summary>
        public const string PropertyInvariantFormula = "CultureInvariantFormula";
        public const string PropertyVariantFormula = "LocalizedFormula";

        #endregion

        #region Private members

        private string m_InvariantFormula = string.Empty;
        /// <summary>
        /// True when the text parses as a double under NumberStyles.Number, which accepts a sign, a
        /// decimal point and group separators but no exponent: "1,000.5" counts, "1e3" does not.
        /// </summary>
        private bool m_NumericConstant = false;
        /// <summary>
        /// Built with the parser localization of the thread that creates the object; it does the
        /// invariant/localized conversion.
        /// </summary>
        private ReportFormula m_ReportFormula = new ReportFormula( ReportFormula.CreateCurrentThreadParserLocalization() );

        #endregion

        #region Constructors, destructor

        public FormulaString()
        {
            // Keeps the parser in step with the empty default text.
            m_ReportFormula.InvariantFormula = m_InvariantFormula;
        }

        public FormulaString(string invariantFormula)
        {
            if ( invariantFormula == null )
            {
                throw new ArgumentNullException( "invariantFormula" );
            }

            m_InvariantFormula = invariantFormula;
            m_ReportFormula.InvariantFormula = invariantFormula;
            double value;
            // Parsed with the invariant culture, since this text is the invariant form.
            m_NumericConstant = double.TryParse( invariantFormula, NumberStyles.Number,
                                  CultureInfo.InvariantCulture,
                                  out value );
        }

        protected FormulaString( FormulaString other)
		{
            // Assigned through the setter, so this copy's own parser and numeric flag are filled
            // from the other's text.
            CultureInvariantFormula = other.CultureInvariantFormula;
		}

        #endregion

        #region IInterpretedFormula Members

        [Bindable( true )]
        public string CultureInvariantFormula
        {
            get { return m_InvariantFormula; }
            set
            {
                if ( value == null )
                {
                    throw new ArgumentNullException();
                }

                // Assigning equal text does nothing: no parse and no events.
                if ( m_InvariantFormula != value )
                {
                    double dummy;

                    m_NumericConstant = double.TryParse( value, NumberStyles.Number,
                                          CultureInfo.InvariantCulture,
                                          out dummy );
                    m_InvariantFormula = value;
                    m_ReportFormula.InvariantFormula = m_InvariantFormula;
                    OnPropertyChanged( PropertyInvariantFormula );
                    OnPropertyChanged( PropertyVariantFormula );
                }
            }
        }

        [Bindable( true )]
        public string LocalizedFormula
        {
            get { return m_ReportFormula.Formula; }
            set
            {
                if ( value == null )
                {
                    throw new ArgumentNullException();
                }

                double val;
                // Localized text is parsed with the current culture, and the flag is stored before
                // any of the early returns below.
                m_NumericConstant = double.TryParse( value, NumberStyles.Number,
                                          CultureInfo.CurrentCulture,
                                          out val );
                if ( m_NumericConstant )
                {
                    // When the parser already holds a single constant, a numerically equal entry
                    // is ignored: with "1.5" stored, entering "1.50" keeps the stored text and
                    // raises no events.
                    if ( m_ReportFormula.FormulaRootNode != null && m_ReportFormula.FormulaRootNode.Type == FormulaNodeType.Const )
                    {
                        if ( m_ReportFormula.FormulaRootNode.ConstNumber != val )
                        {
                            m_ReportFormula.Formula = value;
                            // The invariant field is read back from the parser, which derived it
                            // from the localized text.
                            m_InvariantFormula = m_ReportFormula.InvariantFormula;
                            OnPropertyChanged( PropertyVariantFormula );
                            OnPropertyChanged( PropertyInvariantFormula );
                        }
                        return;
                    }
                    
                    // A number that replaces a non-constant formula is always applied and always
                    // raises events.
                    m_ReportFormula.Formula = value;
                    m_InvariantFormula = m_ReportFormula.InvariantFormula;
                    OnPropertyChanged( PropertyVariantFormula );
                    OnPropertyChanged( PropertyInvariantFormula );
                    
                    return;
                }

                // Non-numeric text is applied only when it differs from the parser's current
                // localized text.
                if ( m_ReportFormula.Formula != value )
                {
                    m_ReportFormula.Formula = value;
                    m_InvariantFormula = m_ReportFormula.InvariantFormula;
                    OnPropertyChanged( PropertyVariantFormula );
                    OnPropertyChanged( PropertyInvariantFormula );
                }
            }
        }

        public bool IsNumericConstant
        {
            get { return m_NumericConstant; }
        }

        public object Clone()
        {
            return new FormulaString(this);
        }

        #region ICmSerializable Members

        public void ReadFrom( ICmSerializationSource source )
        {
            // Assigns the field directly, so loading raises no change events.
            source.ReadString( PropertyInvariantFormula, out m_InvariantFormula, true );
            m_ReportFormula.InvariantFormula = m_InvariantFormula;
            double dummy;
            m_NumericConstant = double.TryParse( m_InvariantFormula, NumberStyles.Number,
                                  CultureInfo.InvariantCulture,
                                  out dummy );
        }

        public void WriteTo( ICmSerializationTarget target )
        {
            // Only the invariant text is stored; the localized form is rebuilt from it on load.
            target.WriteString( PropertyInvariantFormula, m_InvariantFormula );
        }
        #endregion ICmSerializable Members

        #region ICmExtensibleDataObject Members

        public CmExtensionDataObject ExtensionData { get; set; }

        #endregion ICmExtensibleDataObject Members

        #region IHashable Members

        public void AddToHash( IHashWriter writer )
        {
            // The hash depends on the invariant text alone.
            writer.WriteString( m_InvariantFormula );
        }

        #endregion IHashable Members

        #endregion IInterpretedFormula Members
    }
}
