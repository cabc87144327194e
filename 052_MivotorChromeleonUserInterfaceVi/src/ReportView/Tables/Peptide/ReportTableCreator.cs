/*
 * Creates peptide report tables under the type id ReportTable.TableId and defines the peptide row
 * comparer. Both creation entry points build a fresh table: they set the environment and GUID,
 * apply the default properties, then load the columns from the PeptideTable/DefaultTableColumns
 * initialization data through an integration table context. The comparer orders rows by sort
 * result, then by identification group name.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Peptide
{
    using System;
    using Mivotor.Common.ReportFormula;
    using Integration;
    using UserInterface.VisualComponents.DataPresentation.Frame;
    using SharedClasses;

    public class ReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        /// <summary>
        /// Delegates to CreateDefaultTable, so there is no separate path for loading an existing
        /// table here.
        /// </summary>
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return CreateDefaultTable(environment, guid);
        }

        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            var table = new ReportTable();
            table.Environment = environment;
            table.TableGuid = guid;
            // Defaults are applied before the columns are loaded, and the initialization data
            // receives a context that wraps this table.
            table.SetDefaultProperties();
            IReportObject context = new IntegrationReportTableContext(table);
            ReportTableInitializationData.SetColumnsFromInitializationData(table, "PeptideTable/DefaultTableColumns", context, null);
            return table;
        }

        public string ObjectTypeID
        {
            get
            {
                return ReportTable.TableId;
            }
        }
    }

    #region comparer

    internal class ReportTableRowComparer : IntegrationReportTableRowComparer
    {
        public ReportTableRowComparer(IntegrationReportTableProperties properties) 
        : base(properties) {}

        /// <summary>
        /// Replaces the base logic entirely, with no fraction-row check and no peak-number
        /// ordering. Ties are broken by group name using StringComparer.CurrentCulture, under which
        /// a row without an identification (null group) sorts before any named group.
        /// </summary>
        public override int Compare(IntegrationReportTableRow x, IntegrationReportTableRow y)
        {
            var r = CompareSortResults(x, y);
            if (r == 0)
            {
                var xGroup = x.PeakIdentification == null ? null : x.PeakIdentification.Group.Value;
                var yGroup = y.PeakIdentification == null ? null : y.PeakIdentification.Group.Value;
                r = StringComparer.CurrentCulture.Compare(xGroup, yGroup);
            }
            return r;
        }
    }

    #endregion
}
