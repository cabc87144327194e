// Written from its callers in 034 (SequenceGeneralCtrl binds the custom variables table to it).
using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// The custom variables of the eWorkflow's sequence definition as a list the table binds to:
    /// a variable added to or removed from the list is added to or removed from the definition.
    /// Clearing the list only empties the table's view, the definition keeps its variables.
    /// </summary>
    internal sealed class CustomFieldCollectionProxy : BindingList<ICustomField>
    {
        private readonly ICustomFieldCollection m_CustomFields;
        private bool m_Loading;

        public CustomFieldCollectionProxy(IProcedureEditorContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }
            m_CustomFields = context.Procedure.SequenceDefinition.CustomFields;
            m_Loading = true;
            try
            {
                foreach (var field in m_CustomFields.OfType<ICustomField>())
                {
                    Add(field);
                }
            }
            finally
            {
                m_Loading = false;
            }
        }

        protected override void InsertItem(int index, ICustomField item)
        {
            if (!m_Loading)
            {
                m_CustomFields.Add(item);
            }
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            m_CustomFields.Remove(this[index].MappingName);
            base.RemoveItem(index);
        }
    }
}
