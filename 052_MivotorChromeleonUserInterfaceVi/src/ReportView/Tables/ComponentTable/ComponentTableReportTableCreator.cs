using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.ComponentTable
{
    public class ComponentTableReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        /// <summary>
        /// Creates a report table and fills it with an initial number of column definitions
        /// </summary>
        /// <param name="environment">The <see cref="IDataPresentationEnvironment"/> which will be associated
        /// to the report table.</param>
        /// <param name="guid">The value of this <see cref="Guid"/> will be assigned to the
        /// property <see cref="IReportTableBase.TableGuid"/> of the resulting <see cref="IReportTable"/>.</param>
        /// <returns>A new <see cref="IReportTable"/> object.</returns>
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // Every new table from this creator starts as the default table with its preset
            // columns.
            return CreateDefaultTable(environment, guid);
        }

        /// <summary>
        /// Creates a default ComponentTable report table and fills it with the default column definitions
        /// </summary>
        /// <param name="environment">The <see cref="IDataPresentationEnvironment"/> which will be associated
        /// to the report table.</param>
        /// <param name="guid">The value of this <see cref="Guid"/> will be assigned to the
        /// property <see cref="IReportTableBase.TableGuid"/> of the resulting <see cref="IReportTable"/>.</param>
        /// <returns>A new <see cref="IReportTable"/> object.</returns>
        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            var rt = new ComponentTableReportTable
            {
                Environment = environment,
                TableGuid = guid
            };
            // The default table properties are set before the columns are loaded, so the columns
            // are built on top of them.
            rt.SetDefaultComponentTableProperties();
            // The preset columns come from the "ComponentTable/DefaultTableColumns" initialization
            // data and are evaluated in an integration context for this table; "component.number"
            // is passed along with them.
            ReportTableInitializationData.SetColumnsFromInitializationData(rt, "ComponentTable/DefaultTableColumns", new IntegrationReportTableContext(rt), "component.number");
            return rt;
        }
        string IObjectWithTypeId.ObjectTypeID
        {
            // This type id identifies the creator and has to match wherever "component_table" is
            // looked up.
            get { return "component_table"; }
        }
    }

}
