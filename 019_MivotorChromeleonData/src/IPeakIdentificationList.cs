/*
 * Non-generic, bindable, typed list of peak identifications, which also carries the list's
 * standard and custom field collections.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    [SuppressMessage ("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
    public interface IPeakIdentificationList : ITypedList, IBindingList, IList
    {
        /// <summary>
        /// Custom fields are kept apart from the standard fields in FieldCollection.
        /// </summary>
        ICustomFieldCollection CustomFieldCollection { get; }
        IFieldCollection FieldCollection { get; }
    }
}
