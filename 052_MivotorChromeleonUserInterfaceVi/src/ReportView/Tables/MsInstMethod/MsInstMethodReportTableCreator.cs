/*
 * Creates MsInstMethodReportTable instances for the report view and exposes that table's type ID,
 * so this creator can be matched to the table type. Both creation methods return the same freshly
 * built default table, bound to the given environment and GUID.
 */
#region

using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.MsInstMethod
{
    /// <summary>
    /// <see cref="IReportTableCreator"/>
    /// </summary>
    internal class MsInstMethodReportTableCreator : IReportTableCreator, IObjectWithTypeId
    {
        #region IReportTableCreator Members

        /// <summary>
        /// <see cref="IReportTableCreator.CreateTable(IDataPresentationEnvironment, Guid)" /></summary>
        public IReportTable CreateTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // No stored configuration is applied, so a normal creation is identical to a default
            // one.
            return CreateDefaultTable(environment, guid);
        }

        /// <summary>
        /// <see cref="IReportTableCreator.CreateDefaultTable(IDataPresentationEnvironment, Guid)" />
        /// </summary>
        public IReportTable CreateDefaultTable(IDataPresentationEnvironment environment, Guid guid)
        {
            // The environment and GUID are set through the object initializer right after
            // construction.
            return new MsInstMethodReportTable {Environment = environment, TableGuid = guid};
        }

        #endregion

        #region IObjectWithTypeId Members

        /// <summary>
        /// <see cref="IObjectWithTypeId" />
        /// </summary>
        public string ObjectTypeID => MsInstMethodReportTable.TableId;

        #endregion
    }
}
