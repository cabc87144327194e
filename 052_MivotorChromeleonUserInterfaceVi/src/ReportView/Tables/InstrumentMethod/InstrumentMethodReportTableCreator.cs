/*
 * Creates instrument method report tables for the report view, where a regular request and a
 * default request both return a fresh table bound to the given environment and GUID.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.InstrumentMethod {
    public class InstrumentMethodReportTableCreator : IReportTableCreator, IObjectWithTypeId {

        public IReportTable CreateTable( IDataPresentationEnvironment environment, Guid guid) {
            return CreateDefaultTable( environment, guid);
        }

        public IReportTable CreateDefaultTable( IDataPresentationEnvironment environment, Guid guid) {
            return new InstrumentMethodReportTable {
                                                       Environment = environment,
                                                       TableGuid = guid
                                                   };
        }

        /// <summary>
        /// The type ID is the table's own TableId, which ties this creator to the table type it
        /// builds.
        /// </summary>
        string IObjectWithTypeId.ObjectTypeID {
            get { return InstrumentMethodReportTable.TableId; }
        }
    }
}
