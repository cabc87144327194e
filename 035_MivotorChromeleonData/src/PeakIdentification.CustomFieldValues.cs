namespace Mivotor.Chromeleon.Data
{
    public abstract partial class PeakIdentification
    {
        /// <summary>
        /// Brings the custom field values in line with the list's custom fields: a field without a
        /// value gets its default value, a value whose field the list no longer has is removed, and
        /// a value kept is bound to the list's field.
        /// </summary>
        protected void InitializeCustomFieldValues(IPeakIdentificationList list)
        {
            if (list == null || list.CustomFieldCollection == null)
                return;
            foreach (ICustomField field in list.CustomFieldCollection)
            {
                if (m_CustomFieldValues.ContainsMappingName(field.MappingName))
                {
                    var value = m_CustomFieldValues[field.MappingName] as CustomFieldValue;
                    if (value != null)
                        value.CustomField = field;
                }
                else
                    m_CustomFieldValues.Add(new CustomFieldValue(field));
            }
            for (int index = m_CustomFieldValues.Count - 1; index >= 0; index--)
            {
                string mappingName = m_CustomFieldValues[index].CustomField?.MappingName;
                bool known = false;
                foreach (ICustomField field in list.CustomFieldCollection)
                {
                    if (field.MappingName == mappingName)
                    {
                        known = true;
                        break;
                    }
                }
                if (!known)
                    m_CustomFieldValues.RemoveAt(index);
            }
        }
    }
}
