/*
 * Holds how a report table picks its injections: a mode that chooses either the selected injection
 * or summary injections, plus one include flag per sample type and optional custom query
 * conditions. Outside ReadFrom, changes go through WithCustomConditions and WithInjectionType,
 * which copy the instance and alter only the copy. GetSummaryChromatograms hands the instance to
 * an InjectionSelector and expands each returned injection into chromatogram references, one per
 * channel. WriteTo(ICmFormattedSerializationTarget) writes localized, readable properties.
 * ReadFrom and WriteTo(ICmSerializationTarget) store the state under the fixed Id keys. All three
 * touch the flags and custom conditions only in summary mode.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary;
using JetBrains.Annotations;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

#endregion 

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
    /// <summary>
    /// Persisted state is handled by the explicit ReadFrom and WriteTo members below, keyed by the
    /// Id constants.
    /// </summary>
    [CmDataContract(SerializeDataMember = false)]
    internal class TableInjectionSelection : IInjectionFilterProperties, ICmFormattedSerializable, ICmSerializable
    {
        /// <summary>
        /// These keys name the values in the persisted form. ShowMatrix stores the matrix-blank
        /// flag and ShowBlank stores the blank-run flag. Renaming a key means ReadFrom no longer
        /// finds values stored under the old name, so it keeps the default.
        /// </summary>
        private const string ModeId = "Mode";
        private const string ShowUnknownId = "ShowUnknown";
        private const string ShowStandardId = "ShowStandard";
        private const string ShowValidationId = "ShowValidation";
        private const string ShowMatrixId = "ShowMatrix";
        private const string ShowBlankId = "ShowBlank";
        private const string ShowSpikedId = "ShowSpiked";
        private const string ShowUnspikedId = "ShowUnspiked";
        private const string CustomConditionsId = "CustomConditions";

        #region Construction, Copy, Clone

        /// <summary>
        /// Starts in selected-injection mode with every sample type included and no custom
        /// conditions.
        /// </summary>
        public TableInjectionSelection()
            : this(TableInjectionSelectionMode.SelectedInjection)
        {
        }

        /// <summary>
        /// The mode sits in an adapter so it can be written and read as an object. The adapter also
        /// supplies ValueName, the fallback text for modes that have no localized name.
        /// </summary>
        private readonly EnumSerializationAdapter<TableInjectionSelectionMode> m_Mode = new EnumSerializationAdapter<TableInjectionSelectionMode>();
        /// <summary>
        /// Every flag starts true, so each sample type is included until turned off. ReadFrom keeps
        /// this default when a key is absent.
        /// </summary>
        private bool m_IncludeUnknownInjections = true;
        private bool m_IncludeStandardInjections = true;
        private bool m_IncludeValidationInjections = true;
        private bool m_IncludeMatrixBlankInjections = true;
        private bool m_IncludeBlankRunInjections = true;
        private bool m_IncludeSpikedInjections = true;
        private bool m_IncludeUnspikedInjections = true;
        /// <summary>
        /// Null means no custom conditions; the formatted output then skips the custom-conditions
        /// line.
        /// </summary>
        private IInjectionQueryDataModel m_CustomConditions;

        public TableInjectionSelection(TableInjectionSelectionMode mode)
        {
            m_Mode.Value = mode;
        }

        /// <summary>
        /// Copies every field. The custom-conditions object is assigned by reference, so the copy
        /// and the source share it.
        /// </summary>
        private TableInjectionSelection(TableInjectionSelection source)
        {
            m_Mode.Value = source.Mode;
            m_IncludeUnknownInjections = source.IncludeUnknownInjections;
            m_IncludeStandardInjections = source.IncludeStandardInjections;
            m_IncludeValidationInjections = source.IncludeValidationInjections;
            m_IncludeMatrixBlankInjections = source.IncludeMatrixBlankInjections;
            m_IncludeBlankRunInjections = source.IncludeBlankRunInjections;
            m_IncludeSpikedInjections = source.IncludeSpikedInjections;
            m_IncludeUnspikedInjections = source.IncludeUnspikedInjections;
            m_CustomConditions = source.CustomConditions;
        }
        #endregion

        [JetBrains.Annotations.PublicAPI]
        public TableInjectionSelectionMode Mode
        {
            get
            {
                return m_Mode.Value;
            }
        }

        public bool IncludeUnknownInjections
        {
            get { return m_IncludeUnknownInjections; }
        }

        public bool IncludeStandardInjections
        {
            get { return m_IncludeStandardInjections; }
        }

        public bool IncludeValidationInjections
        {
            get { return m_IncludeValidationInjections; }
        }

        public bool IncludeMatrixBlankInjections
        {
            get { return m_IncludeMatrixBlankInjections; }
        }

        public bool IncludeBlankRunInjections
        {
            get { return m_IncludeBlankRunInjections; }
        }

        public bool IncludeSpikedInjections
        {
            get { return m_IncludeSpikedInjections; }
        }

        public bool IncludeUnspikedInjections
        {
            get { return m_IncludeUnspikedInjections; }
        }

        /// <summary>
        /// Gives localized text for the two known modes. Any other enum value falls back to the
        /// adapter's ValueName.
        /// </summary>
        public string LocalizedModeName
        {
            get
            {
                switch (Mode)
                {
                    case TableInjectionSelectionMode.SelectedInjection:
                        return Resources.FORMATTED_INJECTION_SELECTION_MODE_SELECTED_INJECTION;
                    case TableInjectionSelectionMode.SummaryInjections:
                        return Resources.FORMATTED_INJECTION_SELECTION_MODE_SUMMARY_INJECTIONS;
                    default:
                        return m_Mode.ValueName;
                }
            }
        }


        #region Functions

        /// <summary>
        /// Maps a sample type to its include flag. Types not listed here return true, so this
        /// object never excludes them.
        /// </summary>
        [JetBrains.Annotations.PublicAPI]
        public bool GetIncludeInjectionType(SampleType sampleType)
        {
            switch (sampleType)
            {
                case SampleType.Unknown:
                    return IncludeUnknownInjections;
                case SampleType.Standard:
                    return IncludeStandardInjections;
                case SampleType.Validation:
                    return IncludeValidationInjections;
                case SampleType.MatrixBlank:
                    return IncludeMatrixBlankInjections;
                case SampleType.Blank:
                    return IncludeBlankRunInjections;
                case SampleType.Spiked:
                    return IncludeSpikedInjections;
                case SampleType.Unspiked:
                    return IncludeUnspikedInjections;
                default:
                    return true;
            }
        }

        public IInjectionQueryDataModel CustomConditions
        {
            get { return m_CustomConditions; }
        }


        /// <summary>
        /// The object initializer can set the private field because it runs inside the same class.
        /// The receiver keeps its old conditions.
        /// </summary>
        public TableInjectionSelection WithCustomConditions(IInjectionQueryDataModel customCondition)
        {
            return new TableInjectionSelection(this)
            {
                m_CustomConditions = customCondition
            };
        }

        /// <summary>
        /// Copies first and then changes only the copy. For a type that SetIncludeInjectionType
        /// does not handle, the result matches the original.
        /// </summary>
        public TableInjectionSelection WithInjectionType(SampleType type, bool enabled)
        {
            TableInjectionSelection result = new TableInjectionSelection(this);
            result.SetIncludeInjectionType(type, enabled);
            return result;
        }

        /// <summary>
        /// Types without a case are ignored silently and leave every flag unchanged.
        /// </summary>
        private void SetIncludeInjectionType(SampleType type, bool include)
        {
            switch (type)
            {
                case SampleType.Unknown:
                    m_IncludeUnknownInjections = include;
                    break;
                case SampleType.Standard:
                    m_IncludeStandardInjections = include;
                    break;
                case SampleType.Validation:
                    m_IncludeValidationInjections = include;
                    break;
                case SampleType.MatrixBlank:
                    m_IncludeMatrixBlankInjections = include;
                    break;
                case SampleType.Blank:
                    m_IncludeBlankRunInjections = include;
                    break;
                case SampleType.Spiked:
                    m_IncludeSpikedInjections = include;
                    break;
                case SampleType.Unspiked:
                    m_IncludeUnspikedInjections = include;
                    break;
            }
        }

        /// <summary>
        /// This is an iterator, so the mode check and the creation of the selector are deferred
        /// until the caller starts enumerating.
        /// </summary>
        [NotNull]
        public IEnumerable<Pair<int, ChromatogramReference>> GetSummaryChromatograms(
            [NotNull] IDataPresentationEnvironment environment,
            [NotNull] ILinkTarget linkTarget,
            [NotNull] string defaultChannel)
        {
            // In selected-injection mode the sequence is empty rather than null, which keeps the
            // NotNull contract.
            if (Mode != TableInjectionSelectionMode.SummaryInjections)
            {
                yield break;
            }
            // The selector receives this instance, so it has access to the flags and custom
            // conditions set here.
            var selector = new InjectionSelector(environment, this, linkTarget);
            var summaryInjections = selector.GetSummaryInjections();
            foreach (var injectionChannels in summaryInjections)
            {
                var injection = injectionChannels.Injection;
                var defaultSortOrderIndex = injectionChannels.DefaultSortOrderIndex;
                foreach (var channel in injectionChannels.Channels)
                {
                    // A null channel is replaced by defaultChannel. Each pair carries the
                    // injection's sort index, so all channels of one injection share it. For
                    // example, with index 3, channels null and "A", and default "D", the pairs
                    // yielded are (3, injection/D) and then (3, injection/A).
                    yield return channel == null
                        ? Pair.Create(defaultSortOrderIndex, new ChromatogramReference(injection, defaultChannel))
                        : Pair.Create(defaultSortOrderIndex, new ChromatogramReference(injection, channel));
                }
            }
        }

        #endregion

        /// <summary>
        /// The label comes from a localized format string filled with the sample type's localized
        /// name, and the flag is written as yes or no.
        /// </summary>
        void WriteIncludeInjectionType([NotNull] ICmFormattedSerializationTarget target, SampleType sampleType)
        {
            string propertyName = String.Format(Resources.FORMATTED_INCLUDE_INJECTION_TYPE_1, sampleType.ToLocalizedString());
            target.WriteYesNo(propertyName, GetIncludeInjectionType(sampleType));
        }


        /// <summary>
        /// The mode is always written. The seven flags follow only in summary mode, with Blank
        /// listed before MatrixBlank here, unlike the persisted order. Custom conditions appear as
        /// their ToString text, and only when set.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Resources.FORMATTED_INJECTION_SELECTION_MODE, LocalizedModeName);
            if (Mode == TableInjectionSelectionMode.SummaryInjections)
            {
                WriteIncludeInjectionType(target, SampleType.Unknown);
                WriteIncludeInjectionType(target, SampleType.Standard);
                WriteIncludeInjectionType(target, SampleType.Validation);
                WriteIncludeInjectionType(target, SampleType.Blank);
                WriteIncludeInjectionType(target, SampleType.MatrixBlank);
                WriteIncludeInjectionType(target, SampleType.Spiked);
                WriteIncludeInjectionType(target, SampleType.Unspiked);
                if (CustomConditions != null)
                {
                    target.WriteProperty(Resources.FORMATTED_INJECTION_SELECTION_CUSTOM_CONDITIONS, CustomConditions.ToString());
                }
            }
        }

        /// <summary>
        /// The mode is read first because it decides whether anything else is read. In
        /// selected-injection mode the flags and conditions keep their current values.
        /// </summary>
        public void ReadFrom(ICmSerializationSource source)
        {
            source.ReadObject(ModeId, m_Mode, true);
            if (Mode == TableInjectionSelectionMode.SummaryInjections)
            {
                ReadOptionalBoolean(source, ShowUnknownId, ref m_IncludeUnknownInjections);
                ReadOptionalBoolean(source, ShowStandardId, ref m_IncludeStandardInjections);
                ReadOptionalBoolean(source, ShowValidationId, ref m_IncludeValidationInjections);
                ReadOptionalBoolean(source, ShowMatrixId, ref m_IncludeMatrixBlankInjections);
                ReadOptionalBoolean(source, ShowBlankId, ref m_IncludeBlankRunInjections);
                ReadOptionalBoolean(source, ShowSpikedId, ref m_IncludeSpikedInjections);
                ReadOptionalBoolean(source, ShowUnspikedId, ref m_IncludeUnspikedInjections);
                // In summary mode this assigns the read result unconditionally, replacing any
                // existing conditions. The value is then passed to
                // CustomConditionsHelper.EnsureAllowFormulaValues before the method returns.
                m_CustomConditions = source.ReadKnownObject<InjectionQueryDataModel>(CustomConditionsId, false);
                CustomConditionsHelper.EnsureAllowFormulaValues(m_CustomConditions);
            }
        }

        /// <summary>
        /// Assigns only when ReadBoolean reports success. Otherwise the field keeps its prior
        /// value, so a missing key leaves the default true in place.
        /// </summary>
        private static void ReadOptionalBoolean(ICmSerializationSource source, string name, ref bool field)
        {
            bool value;
            if (source.ReadBoolean(name, out value, false))
            {
                field = value;
            }
        }

        /// <summary>
        /// Mirrors ReadFrom, with the same keys, order and mode guard, so anything written here can
        /// be read back there. Custom conditions are written in summary mode even when they are
        /// null.
        /// </summary>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject(ModeId, m_Mode);
            if (Mode == TableInjectionSelectionMode.SummaryInjections)
            {
                target.WriteBoolean(ShowUnknownId, m_IncludeUnknownInjections);
                target.WriteBoolean(ShowStandardId, m_IncludeStandardInjections);
                target.WriteBoolean(ShowValidationId, m_IncludeValidationInjections);
                target.WriteBoolean(ShowMatrixId, m_IncludeMatrixBlankInjections);
                target.WriteBoolean(ShowBlankId, m_IncludeBlankRunInjections);
                target.WriteBoolean(ShowSpikedId, m_IncludeSpikedInjections);
                target.WriteBoolean(ShowUnspikedId, m_IncludeUnspikedInjections);
                target.WriteObject(CustomConditionsId, CustomConditions);
            }
        }
    }
}
