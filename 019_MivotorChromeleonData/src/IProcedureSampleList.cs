/*
 * Keyed, bindable list of procedure samples that also carries its standard and custom field
 * collections.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// A list of injections.
    /// </summary>
    [SuppressMessage ("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
    public interface IProcedureSampleList : IItemList<IProcedureSample>
    {
        /// <summary>
        /// Standard field definitions, kept apart from the user-defined ones in CustomFields.
        /// </summary>
        IFieldCollection Fields { get; }
        ICustomFieldCollection CustomFields { get; }
    }
}
