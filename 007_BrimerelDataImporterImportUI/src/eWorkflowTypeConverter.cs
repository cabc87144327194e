using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    ///     Converts every <see cref="ProcedureType" /> into a readable type which it can then return in the form
    ///     of a <see cref="StandardValuesCollection" />. These values act as the standard allowable form input for
    ///     the eWorkflow's type.
    /// </summary>
    internal class eWorkflowTypeConverter : StringConverter
    {
        /// <summary>
        /// The property grid shows a drop-down list for this property because standard values are
        /// supported.
        /// </summary>
        public override bool GetStandardValuesSupported(
            ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Exclusive values make the drop-down read-only, so only a ProcedureType name can be
        /// entered.
        /// </summary>
        public override bool GetStandardValuesExclusive(
            ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        ///     Gets the standard values collection from all of the <see cref="ProcedureType" />s in
        ///     its enumeration.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Each enum member's name becomes a list entry, in Enum.GetValues order.
            var readableProcTypes = (
                Enum.GetValues(typeof(ProcedureType))).Cast<ProcedureType>()
                .Select(type => type.ToString()).ToList();
            return new StandardValuesCollection(readableProcTypes);
        }
    }
}
