/*
 * Evaluates the report-definition variables for one report definition, optionally pinned to one
 * sheet. It can be built from a report definition, in which case the sheet variables follow the
 * definition's current sheet. It can also be built from a sheet description, in which case the
 * definition is taken from that sheet's Parent. GetSpecializedCategoryValue maps the category's
 * identifiers to the sheet name, the 1-based sheet number, the sheet count or a version object,
 * and returns an error value for any other identifier. DataItem gives the base class the
 * definition's data item.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportCategory
{
    using System;
    using System.Globalization;

    using Mivotor.Chromeleon.Data;
    using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.DataItem;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.ReportFormula.Categories;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
    using Mivotor.Chromeleon.Evaluation.ReportCategories.VersionInfo;

    public class ReportDefinitionReportObject : DataItemReportObject
    {
        private readonly IReportDefinition m_ReportDefinition;
        private readonly ISheetDescription m_SheetDescription;

        public ReportDefinitionReportObject(IReportDefinition reportDefinition)
        {
            if (reportDefinition == null)
                throw new ArgumentNullException("reportDefinition");

            m_ReportDefinition = reportDefinition;
        }

        public ReportDefinitionReportObject(ISheetDescription sheetDescription)
        {
            if (sheetDescription == null)
                throw new ArgumentNullException("sheetDescription");

            // The report definition comes from the sheet's Parent; if that is null,
            // AssertValidInjection throws at evaluation time rather than here.
            m_ReportDefinition = sheetDescription.Parent;
            m_SheetDescription = sheetDescription;
        }

        public IReportDefinition ReportDefinition
        {
            get { return m_ReportDefinition; }
        }

        public ISheetDescription SheetDescription
        {
            get
            {
                // A pinned sheet takes precedence; otherwise the current sheet is read on every
                // access, so values follow later sheet changes.
                if (m_SheetDescription != null)
                    return m_SheetDescription;

                return ReportDefinition.CurrentSheet;
            }
        }

        /// <summary>
        /// Only the report definition is checked here; every specialized variable depends on it.
        /// </summary>
        private void AssertValidInjection()
        {
            if (m_ReportDefinition == null)
                throw new FormulaEvaluationException(Resources.ERR_NO_REPORTDEFINITION);
        }

        protected override IDataItem DataItem
        {
            get
            {
                if (ReportDefinition == null)
                    return null;

                return ReportDefinition.DataItem;
            }
        }

        public override IReportObjectDescription Description
        {
            get { return ReportDefinitionReportCategory.NeutralInstance; }
        }

        public override ReportValue GetDefaultValue()
        {
            // The default value is the data item's name.
            return new ReportValue(ReportDefinition.DataItem.Name);
        }

        protected override ReportValue GetSpecializedCategoryValue(string identifier, IReportVariableArguments arguments)
        {
            AssertValidInjection();

            switch (identifier)
            {
                case ReportDefinitionReportCategory.CurrentSheetNameId:
                    return new ReportValue(SheetDescription.Name);

                case ReportDefinitionReportCategory.CurrentSheetNumberId:
                    // IndexOf is zero-based, so one is added; e.g. the third sheet yields 3.
                    return new ReportValue(ReportDefinition.SheetCollection.IndexOf(SheetDescription) + 1);

                case ReportDefinitionReportCategory.NumberOfSheetsId:
                    return new ReportValue(ReportDefinition.SheetCollection.Count);

                case ReportDefinitionReportCategory.VersionId:
                    return ComputeVersion(arguments);
                
            }

            // Unknown identifiers produce an error report value with a localized message instead
            // of throwing.
            return ReportUtilities.Error(String.Format(CultureInfo.CurrentCulture, Resources.ERR_UNKNOWN_REPORTDEFINITION_VAR, identifier));
        }

        private ReportValue ComputeVersion(IReportVariableArguments arguments)
        {
            // The version variable accepts no arguments; any argument yields a value wrapping the
            // invalid-parameter-count exception instead of throwing.
            if (arguments.Count != 0) return new ReportValue(ReportUtilities.InvalidParameterCountException(0));
            // Returns a version-info object over the definition's data item, matching the
            // version-info category that ReportDefinitionReportCategory declares for this
            // variable.
            return new ReportValue(new VersionInfoReportObject(ReportDefinition.DataItem));
        }
    }
}
