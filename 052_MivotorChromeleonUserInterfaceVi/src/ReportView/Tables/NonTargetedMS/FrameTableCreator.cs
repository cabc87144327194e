namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.NonTargetedMS
{
    using System;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

    /// <summary>
    /// Creates frame tables for the report view; ObjectTypeID ties this creator to
    /// FrameTable.TableId.
    /// </summary>
    public class FrameTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        public FrameTableCreator()
        {
        }

        /// <summary>
        /// report view setup will call this method when loading the report definition
        /// </summary>
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // Loading a saved definition builds the same default table, so saved settings must be
            // applied to it after creation.
            return CreateDefaultTable(environment, guid);
        }

        /// <summary>
        /// report view setup will call this method when creating the first (default) report table
        /// </summary>
        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            var frameTable = new FrameTable(environment, guid);
            return frameTable;
        }

        public string ObjectTypeID => FrameTable.TableId;
    }
}
