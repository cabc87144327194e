using System;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Attribute to set the description of language dependent enums.
    /// Attention: You need to bind the enum on localized text.
    /// </summary>
    /// <seealso cref="System.ComponentModel.DescriptionAttribute" />
    [AttributeUsage( AttributeTargets.All )]
    public sealed class InjectionTypeResourceDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="System.ComponentModel.DescriptionAttribute" /> to be used for each member of a flags enum.
        /// <para>Automatically reads value from Resources</para>
        /// </summary>
        /// <param name="value">The value.</param>
        public InjectionTypeResourceDescriptionAttribute( SampleType value )
        {
            // The text is resolved once, when the attribute is built, so it uses the locale and
            // policy in effect at that time.
            DescriptionValue = value.ToLocalizedString();
        }
    }

    /// <summary>
    /// SampleType extension methods.
    /// </summary>
    public static class SampleTypeExtensions
    {
        /// <summary>
        /// Generates a localized string for a sample type.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// A localized string.
        /// </returns>
        public static string ToLocalizedString( this SampleType value )
        {
            // Other values fall through to the enum name.
            switch ( value )
            {
                case SampleType.Unknown:
                    return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.InjectionTypeUnknown;

                case SampleType.Blank:
                    return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.InjectionTypeBlank;

                case SampleType.Validation:
                    // The Validation label depends on a global logon policy, so the same value can
                    // show different text in different sessions.
                    if ( LogonData.GlobalPolicies.DisplayQCSample == false )
                        return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.InjectionTypeValidationCheckStandard;
                    else
                        return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.InjectionTypeValidationQCSample;

                case SampleType.Standard:
                    return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.InjectionTypeStandard;

                case SampleType.Matrix:
                    return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.InjectionTypeMatrix;

                case SampleType.Spiked:
                    return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.InjectionTypeSpiked;

                case SampleType.Unspiked:
                    return Mivotor.Chromeleon.Data.Interfaces.Resources.Enums.InjectionTypeUnspiked;

                default:
                    return value.ToString();
            }
        }
    }
}
