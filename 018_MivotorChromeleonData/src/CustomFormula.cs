using System;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Defines a custom formula. This is a formula that can be applied to the results of a sequence which does
    /// not appear as part of the standard Chromeleon tool set, but has been custom-written by a user.
    /// </summary>
    [CmDataContract]
    public class CustomFormula : ICustomFormula, ICmFormattedSerializable
    {
        // Pattern: Must contain only alphanumeric or underscore("_") characters.  Must start with an alpha character.
        /// <summary>
        /// Regular expression pattern that all column names must match.
        /// </summary>
        public const string AlphaNumericPattern = @"^([a-zA-Z]\w*)$";

        /// <summary>
        /// Unit to be used when no unit is supplied.
        /// </summary>
        public const string NoUnit = "\"\"";

        /// <summary>
        /// Header to be used when no header is supplied.
        /// </summary>
        public const string NoHeader = "\"\"";

        /// <summary>
        /// Header and Unit are held in backing fields so that their setters can replace null or
        /// empty values with placeholders.
        /// </summary>
        private string m_Header;
        private string m_Unit;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomFormula"/> class.
        /// </summary>
        public CustomFormula()
        {
            // The default constructor skips name validation; the random GUID name keeps default
            // instances distinct, even though a GUID string does not match AlphaNumericPattern.
            Name = Guid.NewGuid().ToString();
            Formula = string.Empty;
            Header = NoHeader;
            Unit = NoUnit;
            // GeneralFormat is a static field declared further down; static fields are initialised
            // before any constructor runs, so its value is ready here.
            Format = GeneralFormat;
            Description = string.Empty;
            // Each new formula gets its own template ID, while the copy constructor keeps the ID
            // of the source.
            TemplateId = Guid.NewGuid();
        }

        /// <summary>
        /// The name of the column that will contain the results of the custom formula.
        /// </summary>
        [CmDataMember(MemberName = "Name")]
        public string Name { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomFormula"/> class with a name and a formula.
        /// </summary>
        public CustomFormula(string name, string formula)
			: this(name, formula, NoHeader, NoUnit, GeneralFormat, string.Empty)
        {            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomFormula"/> class with all parameters.
        /// </summary>
        /// <param name="name">The name of the column that will contain the results of the custom formula.</param>
        /// <param name="formula">The custom formula.</param>
        /// <param name="header">The string that should be displayed as the column header.</param>
        /// <param name="unit">The string that should be displayed as the column unit.</param>
        /// <param name="format">
        /// The format that should be used to display the results of the custom formula.
        /// </param>
        /// <param name="description">A description of the custom formula.</param>
        public CustomFormula(string name, 
                             string formula, 
                             string header, 
                             string unit, 
                             string format, 
                             string description)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException(Resources.CustomFormula_NameEmptyError, "name");
            }
            // The pattern requires a leading ASCII letter followed by word characters, so "Area2"
            // passes but "2Area" and "Peak Area" throw; \w also accepts Unicode letters and digits
            // after the first character.
            if (!Regex.Match(name, AlphaNumericPattern).Success)
            {
                throw new ArgumentException(Resources.CustomFormula_InvalidNameError, "name");
            }

            // Only the formula text must be non-empty; header, unit, format and description may be
            // null here.
            if (string.IsNullOrEmpty(formula))
            {
                throw new ArgumentException(Resources.CustomFormula_FormulaEmptyError, "formula");
            }
            
            Name = name;
            Formula = formula;
            // Null or empty header and unit become the placeholder constants through the property
            // setters, while format and description are stored as given.
            Header = header;
            Unit = unit;
            Format = format;
            Description = description;
            TemplateId = Guid.NewGuid();
        }

        private static readonly string GeneralFormat = "General";

        /// <summary>
        /// Initializes a copy of a custom formula object.
        /// </summary>
        /// <param name="other">The custom formula object to copy.</param>
        public CustomFormula(ICustomFormula other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }
            Name = other.Name;
            Formula = other.Formula;
            Header = other.Header;
            Unit = other.Unit;
            Format = other.Format;
            Description = other.Description;
            // The template ID is taken from the source so that the copy still refers to the same
            // template.
            TemplateId = new Guid(other.TemplateId.ToString());
        }

        /// <summary>
        /// The definition of the custom formula.
        /// </summary>
        [CmDataMember(MemberName = "Formula")]
        public string Formula { get; set; }

        /// <summary>
        /// The string that should be displayed as the column header.
        /// </summary>
        [CmDataMember(MemberName = "Header")]
        public string Header 
        { 
            get
            {
                return m_Header;
            }
            set
            {
                // Because null and empty both map to NoHeader, this getter never returns null or
                // empty, and an empty header compares equal to the placeholder.
                if (string.IsNullOrEmpty(value))
                {
                    m_Header = NoHeader;
                    return;
                }
                m_Header = value;
            }
        }

        /// <summary>
        /// The string that should be displayed as the column unit.
        /// </summary>
        [CmDataMember(MemberName = "Unit")]
        public string Unit 
        {
            get
            {
                return m_Unit;
            }
            set
            {
                // Same rule as Header: null or empty becomes NoUnit.
                if (string.IsNullOrEmpty(value))
                {
                    m_Unit = NoUnit;
                    return;
                }
                m_Unit = value;
            }
        }

        /// <summary>
        /// The string indicating the format that should be used to display the value.
        /// </summary>
        [CmDataMember(MemberName = "Format")]
        public string Format { get; set; }

        /// <summary>
        /// A description of the custom formula.
        /// </summary>
        [CmDataMember(MemberName = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// The ID of the custom formula template from which this formula was created.
        /// </summary>
        [CmDataMember(MemberName = "TemplateId")]
        public Guid TemplateId { get; private set; }


        /// <summary>
        /// Indicates whether some other <see cref="ICustomFormula"/> object is equal to this one.
        /// </summary>
        /// <param name="other">The other object.</param>
        /// <returns><c>true</c> if the objects are equal, or <c>false</c> if they are not equal.</returns>
        public bool Equals(ICustomFormula other)
        {
            if (other == null)
            {
                return false;
            }

            // All text fields compare case-insensitively, so "Area" and "AREA" are equal names.
            if (!string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.Equals(Formula, other.Formula, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.Equals(Header, other.Header, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.Equals(Unit, other.Unit, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.Equals(Format, other.Format, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // TemplateId takes no part in equality, so formulas created from different templates
            // can still be equal.
            if (!string.Equals(Description, other.Description, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Indicates whether some other object is equal to this custom formula object.
        /// </summary>
        /// <param name="obj">The other object.</param>
        /// <returns><c>true</c> if the objects are equal, or <c>false</c> if they are not equal.</returns>
        public override bool Equals(object obj)
        {
            var other = obj as ICustomFormula;
            return Equals(other);
        }

        /// <summary>
        /// Computes the hash code for this instance. The hash code reflects the current settings of this instance.
        /// </summary>
        /// <returns>A hash code.</returns>
        public override int GetHashCode()
        {
            // Each part of the hash uses the same case-insensitive comparer as Equals, so equal
            // objects always hash alike; TemplateId is left out for the same reason.
            return GetTextHashCode(Name) ^
                   GetTextHashCode(Formula) ^
                   GetTextHashCode(Header) ^
                   GetTextHashCode(Unit) ^
                   GetTextHashCode(Format) ^
                   GetTextHashCode(Description);
        }

        /// <summary>
        /// A null field hashes to 0 instead of throwing, which matters for Formula, Format and
        /// Description because these may be null.
        /// </summary>
        private static int GetTextHashCode(string text)
        {
            return text == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(text);
        }


        /// <summary>
        /// Writes output to the given target, that is the intended to be presented to users.
        /// </summary>
        /// <param name="target">The target to which output is written.</param>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Resources.CustomFormula_Name_DisplayName, Name);
            target.WriteProperty(Resources.CustomFormula_Formula_DisplayName, Formula);
            target.WriteProperty(Resources.CustomFormula_Header_DisplayName, Header);
            target.WriteProperty(Resources.CustomFormula_Unit_DisplayName, Unit);
            target.WriteProperty(Resources.CustomFormula_Format_DisplayName, Format);
            target.WriteProperty(Resources.CustomFormula_Description_DisplayName, Description);
        }
    }

}
