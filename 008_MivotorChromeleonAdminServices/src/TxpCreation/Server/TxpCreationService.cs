/*
 * WCF service behind the TxP creation host, with one instance per client session whose calls may
 * run concurrently. The constructor makes sure the scheduler user is logged on and resolves the
 * task interpreter from the service locator. ExecuteCommand then passes each command straight to
 * that interpreter and returns its result.
 */
using System;
using Mivotor.Chromeleon.Common.TxpCreation.Data.Commands;
using Mivotor.Chromeleon.Common.TxpCreation.Services;
using log4net;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common;
using System.ServiceModel;


namespace Mivotor.Chromeleon.AdminServices.TxpCreation.Server
{
  /// <summary>
  /// This is the class for the TxP creation WCF service.
  /// </summary>
  [ServiceBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple, InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
  public class TxpCreationService : ITxpCreationService
  {

    #region fields
    private static readonly ILog s_Log = LogManager.GetLogger(typeof(TxpCreationService));
    private readonly ITxpCreationTaskInterpreter m_TxpCreationTaskInterpreter;
    #endregion fields

    #region construction

    #region TxpCreationService

    /// <summary>
    /// Creates a new instance of the TxpCreationService class.
    /// </summary>
    public TxpCreationService()
    {      
      // The logon is skipped once LogonData reports one. A failed logon is logged and rethrown, so
      // the service instance, and with it the session, is not created.
      if (!LogonData.IsLoggedOn)
      {
        try
        {
          LogonData.DoSchedulerLogon();
        }
        catch (Exception exc)
        {
          s_Log.Error("TxpCreationTaskInterpreter logon failed.", exc);
          throw;
        }
      }

      // Resolved only after a successful logon.
      m_TxpCreationTaskInterpreter = ServiceLocator.GetService<ITxpCreationTaskInterpreter>();
    }
    #endregion TxpCreationService

    #endregion

    #region methods

    #region ITxpCreationService

    public TxpCreationServiceResult ExecuteCommand(TxpCreationServiceCommand command)
    {
      var result = m_TxpCreationTaskInterpreter.ExecuteCommand(command);
      return result;
    }

    #endregion

    #endregion
  }
}
