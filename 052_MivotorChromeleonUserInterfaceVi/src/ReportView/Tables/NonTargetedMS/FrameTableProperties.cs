/*
 * Holds the serializable settings of a frame table, namely its frame query, the default-sort flag
 * and the sort formula, and raises PropertyChanged through a PropertyChangeManager when one of
 * them actually changes. Fields carry CmDataMember names for serialization, and the defaults true
 * and "frame.frameId" come from field initializers matching their DefaultValue attributes. The
 * copy constructor builds a new query model from the source's and keeps the default formula when
 * the source's is empty. Frame queries compare by their text, ignoring case under the current
 * culture. WriteTo renders the same values as labelled display properties.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using Mivotor.Chromeleon.Common.InjectionQuery.Sieve;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [CmDataContract]
    public class FrameTableProperties : ICmExtensibleDataObject, ICmFormattedSerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Used both as the property names in change events and as the key of the FrameQuery
        /// sub-object in WriteTo.
        /// </summary>
        public static class PropertyNames
        {
            public const string
                FrameQuery = "FrameQuery",
                UseDefaultSortOrder = "UseDefaultSortOrder",
                SortFormula = "SortFormula";
        }

        /// <summary>
        /// Not required, so stored data without a query leaves this null; the text helpers below
        /// map null to an empty string.
        /// </summary>
        [CmDataMember(MemberName = "FrameQuery", IsRequired = false)]
        private FrameQueryDataModel m_FrameQuery;

        [DefaultValue(true)]
        [CmDataMember(MemberName = "UseDefaultSortOrder")]
        private bool m_UseDefaultSortOrder = true;

        [CmDataMember(MemberName = "SortFormula")]
        [DefaultValue("frame.frameId")]
        private string m_SortFormula = "frame.frameId";

        /// <summary>
        /// Holds the PropertyChanged subscribers; it has no CmDataMember, so it is not serialized,
        /// and the copy constructor gives each copy its own empty manager.
        /// </summary>
        private readonly PropertyChangeManager m_PropertyChangedManager = new PropertyChangeManager();

        public FrameTableProperties()
        {
        }

        public FrameTableProperties(FrameTableProperties properties)
        {
            if (properties == null)
                throw new ArgumentNullException(nameof(properties));

            // A null source query stays null rather than being replaced with an empty model.
            if (properties.m_FrameQuery != null)
            {
                m_FrameQuery = new FrameQueryDataModel(properties.m_FrameQuery);
            }

            m_UseDefaultSortOrder = properties.m_UseDefaultSortOrder;

            // A null or empty source formula keeps the initializer value, so copying a source with
            // "" yields "frame.frameId".
            if (!string.IsNullOrEmpty(properties.m_SortFormula))
            {
                m_SortFormula = properties.m_SortFormula;
            }
        }

        public FrameQueryDataModel FrameQuery
        {
            [DebuggerStepThrough]
            get => m_FrameQuery;
            set
            {
                // Comparison is by text, so assigning another instance whose text matches ignoring
                // case keeps the old instance and raises no event.
                if (!IsSameFrameQueryText(m_FrameQuery, value))
                {
                    m_FrameQuery = value;
                    RaiseChangedEvent(PropertyNames.FrameQuery);
                }
            }
        }

        public string FrameQueryText => GetFrameQueryText(FrameQuery);

        public bool UseDefaultSortOrder
        {
            [DebuggerStepThrough]
            get => m_UseDefaultSortOrder;
            set
            {
                if (m_UseDefaultSortOrder != value)
                {
                    m_UseDefaultSortOrder = value;
                    RaiseChangedEvent(PropertyNames.UseDefaultSortOrder);
                }
            }
        }

        public string SortFormula
        {
            [DebuggerStepThrough]
            get => m_SortFormula;
            set
            {
                // Ordinal comparison; an equal value raises no event.
                if (m_SortFormula != value)
                {
                    m_SortFormula = value;
                    RaiseChangedEvent(PropertyNames.SortFormula);
                }
            }
        }

        public bool IgnoreCaseComparingTextResults // not applicable
        {
            [DebuggerStepThrough]
            get => false;
            set
            {
            }
        }

        public bool ReportOnlyLastRowOfGroup // not applicable
        {
            [DebuggerStepThrough]
            get => false;
            set
            {
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged
        {
            add => m_PropertyChangedManager.Add(value);
            remove => m_PropertyChangedManager.Remove(value);
        }
        #endregion

        #region ICmExtensibleDataObject Members
        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }
        #endregion

        #region ICmFormattedSerializable Members
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // The query is written as a sub-object holding its text, the flag as a yes/no value
            // and the formula as a plain property.
            var frameFilter = target.AddSubObject(FrameTableResource.FrameFilterDisplayName, PropertyNames.FrameQuery);
            frameFilter.WriteProperty(FrameTableResource.FrameQueryDisplayName, FrameQueryText);
            target.WriteYesNo(FrameTableResource.UseDefaultSortOrderDisplayName, UseDefaultSortOrder);
            target.WriteProperty(FrameTableResource.SortFormulaDisplayName, SortFormula);
        }
        #endregion

        #region Event handling

        /// <summary>
        /// The FrameQuery setter raises only when the text differs; this raises the FrameQuery
        /// event with no check at all.
        /// </summary>
        public void RaiseEventFrameQueryChanged()
        {
            RaiseChangedEvent(PropertyNames.FrameQuery);
        }

        private void RaiseChangedEvent(string propertyName)
        {
            m_PropertyChangedManager.RaiseEvent(propertyName, this);
        }

        #endregion

        #region Helper method to determine if two FrameQuery models are same or not

        public static bool IsSameFrameQueryText(FrameQueryDataModel frameQuery1, FrameQueryDataModel frameQuery2)
        {
            // Reference equality first, which also makes two nulls equal without building any
            // text.
            bool isSame = frameQuery1 == frameQuery2;
            if (!isSame)
            {
                var descriptionText1 = GetFrameQueryText(frameQuery1);
                var descriptionText2 = GetFrameQueryText(frameQuery2);
                // Null maps to empty text, so a null query and a query whose text is empty compare
                // as the same.
                isSame = string.Equals(descriptionText1, descriptionText2, StringComparison.CurrentCultureIgnoreCase);
            }
            return isSame;
        }

        private static string GetFrameQueryText(FrameQueryDataModel frameQuery)
        {
            // A null model and a null ToString result both come out as an empty string.
            var result = frameQuery?.ToString() ?? string.Empty;
            return result ?? string.Empty;
        }

        #endregion
    }
}
