/*
 * Maps five replication service interfaces to concrete types in the ServiceLocator when Initialize
 * is called. A StructureMap failure during registration is logged and then rethrown, as its inner
 * exception when there is one, otherwise as itself.
 */
#region Using Directives


using log4net;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Replication.DataAccess;
using Mivotor.Chromeleon.Data.Server.Replication;

#endregion

namespace Mivotor.Chromeleon.Data.RawFileServer.Server
{
    public class IoCReconfigurator : IIoCReconfigurator
    {
        public void Initialize()
        {
            try
            {
                ServiceLocator.AddService<IXVaultEngine>(typeof(XVaultEngine));
                ServiceLocator.AddService<ITxpServiceCache>(typeof(TxpServiceCache));
                ServiceLocator.AddService<IFinalUploadEngine>(typeof(FinalUploadEngine));
                ServiceLocator.AddService<IDownloadTxpEngine>(typeof(DownloadTxpEngine));
                ServiceLocator.AddService<ITxpExecutionFacade>(typeof(TxpExecutorFacade));
            }
            catch(StructureMap.StructureMapException ex)
            {
                s_Log.Error("IoC reconfiguration failed.", ex);

                // A bare throw keeps the original stack trace when there is nothing to unwrap.
                if(ex.InnerException == null) throw; 
                
                // Throwing the inner exception hands callers the underlying cause; its stack trace
                // starts again from here.
                throw ex.InnerException;
            }
        }
        private static readonly ILog s_Log = LogManager.GetLogger(Mivotor.Chromeleon.Data.Common.LogNames.ShortName<IoCReconfigurator>());
    }
}
