/*
 * Stores the settings of a sequence layout as serializable item data: the table layout text, three
 * bracket limits, a flag, and two field collections. The public constructor starts from a clone of
 * the layout's default fields and an empty custom field collection. Copy goes through the copy
 * constructor, which clones both collections so a copy and its source never share them. AddToHash
 * writes the bracket settings and both collections but not the table layout, so two layouts that
 * differ only in that text hash alike.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Holds the data of a sequence layout: its bracket settings and the fields of its samples.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class SequenceLayoutData : ItemData, IHashable
    {
        /// <summary>
        /// GetKnownTypes, which the data contract attribute names, returns this list so the
        /// contract knows the concrete collection types behind the two interface-typed members.
        /// </summary>
        private static readonly List<Type> s_KnownTypeList = new List<Type>
        {
            typeof(FieldCollection),
            typeof(CustomFieldCollection)
        };

        /// <summary>
        /// The MemberName values, not the field names, are the keys the data contract uses. They
        /// must stay as they are for existing data to map back onto these fields.
        /// </summary>
        [CmDataMember(MemberName = "TableLayout")]
        private string m_TableLayout = string.Empty;

        [CmDataMember(MemberName = "UseBracketAfterSequenceHeader")]
        private bool m_UseBracketAfterSequenceHeader;

        [CmDataMember(MemberName = "MaxSamplesPerBracket")]
        private int m_MaxSamplesPerBracket;

        [CmDataMember(MemberName = "MaxBrackets")]
        private int m_MaxBrackets;

        [CmDataMember(MemberName = "NumberOfAlternatingBrackets")]
        private int m_NumberOfAlternatingBrackets;

        [CmDataMember(MemberName = "Fields")]
        private IFieldCollection m_Fields;

        [CmDataMember(MemberName = "CustomFields")]
        private ICustomFieldCollection m_CustomFields;

        public SequenceLayoutData(DataItem item)
            : base(item)
        {
            // The sample fields start as a copy of the layout's defaults, so editing them leaves
            // the defaults unchanged.
            m_Fields = (IFieldCollection)SequenceLayout.OriginalDefaultFieldCollection.Clone();
            m_CustomFields = new CustomFieldCollection();
        }

        internal SequenceLayoutData(SequenceLayoutData other, DataItem item)
            : base(other, item)
        {
            m_TableLayout = other.m_TableLayout;
            m_UseBracketAfterSequenceHeader = other.m_UseBracketAfterSequenceHeader;
            m_MaxSamplesPerBracket = other.m_MaxSamplesPerBracket;
            m_MaxBrackets = other.m_MaxBrackets;
            m_NumberOfAlternatingBrackets = other.m_NumberOfAlternatingBrackets;
            // The collections are cloned rather than shared, so edits to the copy's fields leave
            // the source's fields unchanged.
            m_Fields = (IFieldCollection)other.m_Fields.Clone();
            m_CustomFields = (ICustomFieldCollection)other.m_CustomFields.Clone();
        }

        internal string TableLayout
        {
            get { return m_TableLayout; }
            set { m_TableLayout = value; }
        }

        internal bool UseBracketAfterSequenceHeader
        {
            get { return m_UseBracketAfterSequenceHeader; }
            set { m_UseBracketAfterSequenceHeader = value; }
        }

        internal int MaxSamplesPerBracket
        {
            get { return m_MaxSamplesPerBracket; }
            set { m_MaxSamplesPerBracket = value; }
        }

        internal int MaxBrackets
        {
            get { return m_MaxBrackets; }
            set { m_MaxBrackets = value; }
        }

        internal int NumberOfAlternatingBrackets
        {
            get { return m_NumberOfAlternatingBrackets; }
            set { m_NumberOfAlternatingBrackets = value; }
        }

        internal IFieldCollection Fields
        {
            get { return m_Fields; }
        }

        internal ICustomFieldCollection CustomFields
        {
            get { return m_CustomFields; }
        }

        /// <summary>
        /// The order of the writes is part of the hash: reordering these calls changes the hash of
        /// every layout.
        /// </summary>
        public void AddToHash(IHashWriter writer)
        {
            writer.WriteBool(UseBracketAfterSequenceHeader);
            writer.WriteInt(MaxSamplesPerBracket);
            writer.WriteInt(MaxBrackets);
            writer.WriteInt(NumberOfAlternatingBrackets);
            writer.WriteObject(Fields);
            writer.WriteObject(CustomFields);
        }

        /// <summary>
        /// This gives another data item its own copy of these settings through the copy
        /// constructor.
        /// </summary>
        internal override ItemData Copy(DataItem newItem)
        {
            return new SequenceLayoutData(this, newItem);
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            return s_KnownTypeList;
        }
    }
}
