// Written from the callers in 038 (and 034).
using System;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ColumnManager
{
    /// <summary>
    /// One column of a column layout: the field it shows, its names, visibility, width, cell type,
    /// font, alignment, whether it is read-only and a custom variable's column, and the type
    /// definitions its field offers.
    /// </summary>
    [CmDataContract]
    public class ColumnInfo : IColumnVisibilityManagement, ICloneable
    {
        [CmDataMember(MemberName = "Name")]
        private string m_OriginalName;

        [CmDataMember(MemberName = "HeaderText", IsRequired = false)]
        private string m_HeaderText;

        [CmDataMember(MemberName = "Description", IsRequired = false)]
        private string m_Description;

        [CmDataMember(MemberName = "BindingName", IsRequired = false)]
        private string m_GridBindingName;

        [CmDataMember(MemberName = "Visible", IsRequired = false)]
        private bool m_Visible;

        [CmDataMember(MemberName = "Width", IsRequired = false)]
        private int m_Width;

        [CmDataMember(MemberName = "IsCustom", IsRequired = false)]
        private bool m_IsCustom;

        [CmDataMember(MemberName = "CellType", IsRequired = false)]
        private string m_CellType;

        [CmDataMember(MemberName = "ReadOnly", IsRequired = false)]
        private bool m_ReadOnly;

        [CmDataMember(MemberName = "MaxLength", IsRequired = false)]
        private int m_MaxLength;

        [CmDataMember(MemberName = "HorizontalAlignment", IsRequired = false)]
        private EnumSerializationAdapter<GridHorizontalAlignment> m_HorizontalAlignment =
            new EnumSerializationAdapter<GridHorizontalAlignment>(GridHorizontalAlignment.Left);

        private Collection<TypeInformation> m_Types = new Collection<TypeInformation>();

        /// <summary>For the reader.</summary>
        public ColumnInfo()
        {
        }

        /// <summary>The column of a custom variable: named after it, its long name as header.</summary>
        public ColumnInfo(ICustomField customField, bool visible, int maxLength, string cellType, string bindingSuffix)
            : this(customField, customField.LongName, customField.MappingName, customField.ShortName, visible, -1, true, cellType, null, GridHorizontalAlignment.Left, false)
        {
            m_MaxLength = maxLength;
            m_GridBindingName = customField.MappingName + (bindingSuffix ?? string.Empty);
        }

        /// <summary>The column of a field: named after its mapping name, its long name as header; a custom variable's column where the field is one.</summary>
        public ColumnInfo(IField field, bool visible, int width, string cellType, bool readOnly, string bindingSuffix)
            : this(field, field.LongName, field.MappingName, field.ShortName, visible, width, field is ICustomField, cellType, null, GridHorizontalAlignment.Left, readOnly)
        {
            m_GridBindingName = field.MappingName + (bindingSuffix ?? string.Empty);
        }

        /// <summary>The editable column of a field (see the constructor above).</summary>
        public ColumnInfo(IField field, bool visible, int width, string cellType, string bindingSuffix)
            : this(field, visible, width, cellType, false, bindingSuffix)
        {
        }

        /// <summary>A column that shows no field of the data (its cells are filled by the grid's owner).</summary>
        public ColumnInfo(string headerText, string name, string description, bool visible, int width, bool isCustom,
            string cellType, GridFontInfo cellFont, GridHorizontalAlignment horizontalAlignment, bool readOnly)
            : this(null, headerText, name, description, visible, width, isCustom, cellType, cellFont, horizontalAlignment, readOnly)
        {
        }

        public ColumnInfo(IField field, string headerText, string name, string description, bool visible, int width, bool isCustom,
            string cellType, GridFontInfo cellFont, GridHorizontalAlignment horizontalAlignment, bool readOnly)
        {
            Field = field;
            m_HeaderText = headerText;
            m_OriginalName = name;
            m_Description = description;
            m_GridBindingName = name;
            m_Visible = visible;
            m_Width = width;
            m_IsCustom = isCustom;
            m_CellType = cellType;
            CellFont = cellFont;
            m_HorizontalAlignment.Value = horizontalAlignment;
            m_ReadOnly = readOnly;
        }

        /// <summary>The field the column shows (not kept when the layout is stored).</summary>
        public IField Field { get; set; }

        public string OriginalName
        {
            get { return m_OriginalName; }
        }

        public string HeaderText
        {
            get { return m_HeaderText; }
            set { m_HeaderText = value; }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>The member of the grid's records the column binds to.</summary>
        public string GridBindingName
        {
            get { return m_GridBindingName; }
            set { m_GridBindingName = value; }
        }

        public bool Visible
        {
            get { return m_Visible; }
            set { m_Visible = value; }
        }

        public int Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public bool IsCustom
        {
            get { return m_IsCustom; }
        }

        public string CellType
        {
            get { return m_CellType; }
            set { m_CellType = value; }
        }

        public bool ReadOnly
        {
            get { return m_ReadOnly; }
            set { m_ReadOnly = value; }
        }

        public int MaxLength
        {
            get { return m_MaxLength; }
        }

        /// <summary>The font of the column's cells (null: the grid's).</summary>
        public GridFontInfo CellFont { get; set; }

        public GridHorizontalAlignment HorizontalAlignment
        {
            get { return m_HorizontalAlignment.Value; }
            set { m_HorizontalAlignment.Value = value; }
        }

        /// <summary>The type definitions the column's field offers.</summary>
        public Collection<TypeInformation> Types
        {
            get { return m_Types; }
            set { m_Types = value ?? new Collection<TypeInformation>(); }
        }

        public object Clone()
        {
            var clone = (ColumnInfo)MemberwiseClone();
            clone.m_HorizontalAlignment = new EnumSerializationAdapter<GridHorizontalAlignment>(HorizontalAlignment);
            clone.m_Types = new Collection<TypeInformation>(m_Types);
            return clone;
        }

        public override string ToString()
        {
            return m_OriginalName;
        }
    }
}
