namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
    /// <summary>
    /// This class creates a history report table.
    /// </summary>
    public class Cm6HistoryReportTableCreator : DataPresentation.ReportView.IReportTableCreator, DataPresentation.Frame.IObjectWithTypeId
    {
        /// <summary>
        /// Create the history table.
        /// </summary>
        public DataPresentation.ReportView.IReportTable CreateTable(DataPresentation.Frame.IDataPresentationEnvironment environment,
                                         System.Guid guid)
        {
            // CreateTable always hands back a default table; the caller cannot choose another
            // layout through this path.
            return CreateDefaultTable(environment, guid);
        }

        /// <summary>
        /// Create the default history table.
        /// </summary>
        /// <param name="environment">Data presentation environment reference.</param>
        /// <param name="guid">History table guid.</param>
        /// <returns>Returns new instance of a newly created history report table.</returns>
        public DataPresentation.ReportView.IReportTable CreateDefaultTable(DataPresentation.Frame.IDataPresentationEnvironment environment,
                                        System.Guid guid)
        {
            // Columns are set before the environment and identifier are assigned, so
            // SetDefaultColumns runs on a table that has neither yet.
            var table = new Cm6HistoryReportTable();
            table.SetDefaultColumns();
            table.Environment = environment;
            table.TableGuid = guid;
            return table;
        }

        /// <summary>
        /// The key "cm6history" is a fixed string returned on every call, so it stays the same for
        /// every instance of this creator.
        /// </summary>
        string DataPresentation.Frame.IObjectWithTypeId.ObjectTypeID
        {
            get { return "cm6history"; }
        }
    }
}
