using System;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SystemSuitabilityTest
{
    [CmDataContract]
    internal class ReportTableProperties : ICmExtensibleDataObject, ICmFormattedSerializable
    {
        #region Public properties

        /// <summary>
        /// Defines, whether the results are grouped by test case or by injection
        /// </summary>
        public Grouping Grouping
        {
            get { return m_GroupingAdapter.Value; }
            set
            {
                var adapter = m_GroupingAdapter;
                if (adapter.Value != value)
                {
                    adapter.Value = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Defines, whether the not executed tests are added to the report
        /// </summary>
        public bool IncludeNotExecutedTests
        {
            get { return m_IncludeNotExecutedTests; }
            set { SetAndRaiseChange(ref m_IncludeNotExecutedTests, value); }
        }

        /// <summary>
        /// Defines, whether the detailed results are added to the report
        /// </summary>
        public bool IncludeDetailedResults
        {
            get { return m_IncludeDetailedResults; }
            set { SetAndRaiseChange(ref m_IncludeDetailedResults, value); }
        }

        /// <summary>
        /// Defines, whether successful, unsuccessful, or all cases are shown.
        /// </summary>
        public CaseTypesToShowEnum CaseTypesToShow
        {
            get { return m_caseTypesToShow.Value; }
            set
            {
                var adapter = m_caseTypesToShow;
                // The comparison is made against the adapter object rather than its Value, unlike
                // Grouping above.
                if (adapter.Equals(value) == false)
                {
                    adapter.Value = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Defines, whether the acquired data and/or the common groups is shown in two additional header rows
        /// </summary>
        public AdditionalHeaderRows VisibleAdditionalHeaderRows
        {
            get { return m_VisibleAdditionalHeaderRows.Value; }
            // Like the other setters, this one raises Changed only on a real change.
            set
            {
                var adapter = m_VisibleAdditionalHeaderRows;
                if (adapter.Value != value)
                {
                    adapter.Value = value;
                    OnChanged();
                }
            }
        }

        #endregion

        #region Change notification

        /// <summary>
        /// Called whenever any property has changed. Note that we cannot implement INotifyPropertyChanged,
        /// as the change of a single variable can (and does) affect other variables.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Notifies all subscribers that some property has changed.
        /// </summary>
        void OnChanged()
        {
            // Copies the delegate first so a subscriber leaving between the null check and the
            // call cannot cause a null reference.
            EventHandler eventHandler = Changed;
            if (eventHandler != null)
                eventHandler(this, EventArgs.Empty);
        }


        /// <summary>
        /// Convenience method to set a field or property value and raise the changed event (if changed).
        /// </summary>
        void SetAndRaiseChange<T>(ref T actual, T value)
        {
            // Returns without raising Changed when the value is equal, so subscribers are notified
            // only on a real change.
            if (actual.Equals(value))
                return;

            actual = value;
            OnChanged();
        }

        #endregion

        #region CM 6 legacy support

        /// <summary>
        /// Only grouping and the two include flags are read; the shown cases and the header rows
        /// keep their defaults.
        /// </summary>
        public void DeserializeCM6Data(System.Xml.XmlNode node)
        {
            // In the older format, 1 means by injection; any other value, including a missing one,
            // gives by test case.
            int grouping = ReadXmlUtilities.GetInt(node, "Grouping");
            if (1 == grouping)
                m_GroupingAdapter.Value = Grouping.ByInjection;
            else
                m_GroupingAdapter.Value = Grouping.ByTestCase;

            // Either of the two older attribute names turns off the not executed tests.
            m_IncludeNotExecutedTests = !IsAttributeSet(node, "SkipNotExecutedTests") && !IsAttributeSet(node, "SkipNotExecuted");
            m_IncludeDetailedResults = IsAttributeSet(node, "DetailedMode");
        }

        private static bool IsAttributeSet(System.Xml.XmlNode node, string attribute)
        {
            // Only the value 1 counts as set; 0, a missing attribute or any other number counts as
            // not set.
            return 1 == ReadXmlUtilities.GetInt(node, attribute);
        }

        #endregion

        /// <summary>
        /// MemberName keeps the stored name fixed even if the field is renamed.
        /// </summary>
        [CmDataMember(MemberName = "IncludeNotExecutedTests")]
        private bool m_IncludeNotExecutedTests = true;

        [CmDataMember(MemberName = "IncludeDetailedResults")]
        private bool m_IncludeDetailedResults = true;

        [CmDataMember(MemberName = "Grouping", Condition = "Summary")]
        private EnumSerializationAdapter<Grouping> m_GroupingAdapter =
                new EnumSerializationAdapter<Grouping>(Grouping.ByTestCase);

        [CmDataMember(MemberName = "VisibleAdditionalHeaderRows")]
        private EnumSerializationAdapter<AdditionalHeaderRows> m_VisibleAdditionalHeaderRows =
                new EnumSerializationAdapter<AdditionalHeaderRows>(AdditionalHeaderRows.None);

        /// <summary>
        /// The stored name differs from the property name and must stay as it is to read existing
        /// data.
        /// </summary>
        [CmDataMember(MemberName = "CasesTypesToShow")]
        private EnumSerializationAdapter<CaseTypesToShowEnum> m_caseTypesToShow =
                new EnumSerializationAdapter<CaseTypesToShowEnum>(CaseTypesToShowEnum.SSTCases);

        #region ICmExtensibleDataObject

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

        #endregion

        #region ICmFormattedSerializable

        /// <summary>
        /// Writes only detailed results, not executed tests and grouping; the shown cases and
        /// header rows are left out.
        /// </summary>
        void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteYesNo(Resources.FORMATTED_SST_DETAILED_RESULTS, m_IncludeDetailedResults);
            target.WriteYesNo(Resources.FORMATTED_SST_INCLUDE_NOT_EXECUTED_TESTS, m_IncludeNotExecutedTests);
            target.WriteProperty(Resources.FORMATTED_SST_GROUPING, GetLocalizedGroupingDisplayName());
        }

        private string GetLocalizedGroupingDisplayName()
        {
            Grouping g = m_GroupingAdapter.Value;
            // An unrecognized stored value is shown by its raw name rather than being passed off
            // as by test case.
            if (g == Grouping.UnknownEnumValue)
                return m_GroupingAdapter.ValueName;
            if (g == Grouping.ByInjection)
                return Resources.FORMATTED_SST_GROUPING_BY_INJECTION;
            return Resources.FORMATTED_SST_GROUPING_BY_TEST_CASE;
        }

        #endregion
    }
}
