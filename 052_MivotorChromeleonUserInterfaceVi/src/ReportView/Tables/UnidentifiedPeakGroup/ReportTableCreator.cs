/*
 * Creates unidentified peak group report tables and identifies itself by ReportTable.TableId.
 * CreateTable and CreateDefaultTable both return a fresh table with default properties and
 * columns; no stored state is read. The order of steps matters: the table gets its environment and
 * guid first, then a context, then default properties, and finally its columns from initialization
 * data.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UnidentifiedPeakGroup
{
    public class ReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        #region IReportTableCreator Members
        /// <summary>
        /// Ignores any saved state and builds the same default table as CreateDefaultTable.
        /// </summary>
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            return CreateDefaultTable(environment, guid);
        }

        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            var tab = new ReportTable {Environment = environment, TableGuid = guid};
            // The context is created before the defaults and columns are set, and is then handed
            // to the column setup.
            var context = new IntegrationReportTableContext(tab);
            tab.SetDefaultUnidentifiedPeakGroupTableProperties();

            // Loads columns from the "UnidentifiedPeakGroupTable/DefaultTableColumns" entry,
            // passing the context and "uiPeakGroup.name".
            ReportTableInitializationData.SetColumnsFromInitializationData(tab,
                "UnidentifiedPeakGroupTable/DefaultTableColumns", context, "uiPeakGroup.name");

            return tab;
        }
        #endregion
        #region IObjectWithTypeId Members

        public string ObjectTypeID
        {
            // Returns the same string as ReportTable.TableType, so the creator and the table share
            // one id.
            get { return ReportTable.TableId; }
        }

        #endregion
    }
}
