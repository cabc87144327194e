/*
 * Exposes the user management module over WCF. Each typed operation unwraps its XML-serialized
 * command, runs the matching module method through Run and Call, and wraps the result again.
 * Execute does the same for protobuf bytes, finding the module method by reflection from the
 * command's runtime type. Call is where the module is checked and where UserManagementException
 * becomes a CmUserServiceFault, so both paths report errors the same way. The service is a single
 * instance that takes concurrent calls, and it keeps no state but the static Module.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.ProtoBuf;

namespace Mivotor.Chromeleon.AdminServices.UserManagement
{
  /// <summary>
  /// The user service the WCF endpoint hosts: every operation hands its command to the user module the
  /// service runs (<see cref="Module"/>); a user management error goes back to the client as a
  /// <see cref="CmUserServiceFault"/> with the error's message and code.
  /// </summary>
  [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
  internal class CmUserServiceImplementation : ICmUserService
  {
    /// <summary>The module that executes the commands; set by the host before the endpoint opens.</summary>
    internal static ICmUserModule Module { get; set; }

    /// <summary>
    /// Unwraps the command's DataObject, runs execute through Call so that failures become faults,
    /// and wraps the result in a new adapter of the result type.
    /// </summary>
    private static XmlSerializationAdapter<R> Run<T, R>(XmlSerializationAdapter<T> command, Func<T, R> execute)
    {
      return new XmlSerializationAdapter<R>(Call(() => execute(command.DataObject)));
    }

    /// <summary>
    /// The module check comes before any work. Errors other than UserManagementException pass
    /// through unchanged, and the fault's reason text is the exception's message.
    /// </summary>
    private static R Call<R>(Func<R> execute)
    {
      if (Module == null)
        throw new FaultException<CmUserServiceFault>(new CmUserServiceFault(CmUserServiceFault.ERROR_NO_USER_MODE, "The user service is not running."));
      try
      {
        return execute();
      }
      catch (UserManagementException ex)
      {
        throw new FaultException<CmUserServiceFault>(new CmUserServiceFault(ex.ErrorCode, ex.Message), ex.Message);
      }
    }

    /// <summary>
    /// Module is read when each call is made, so every call uses the module that is set at that
    /// moment.
    /// </summary>
    public XmlSerializationAdapter<LogonResult> Logon(XmlSerializationAdapter<LogonCommand> command) { return Run(command, Module.Logon); }
    public XmlSerializationAdapter<GetCmUserDataResult> GetCmUserData(XmlSerializationAdapter<GetCmUserDataCommand> command) { return Run(command, Module.GetCmUserData); }
    public XmlSerializationAdapter<CreateUserResult> CreateUser(XmlSerializationAdapter<CreateUserCommand> command) { return Run(command, Module.CreateUser); }
    public XmlSerializationAdapter<DeleteUserResult> DeleteUser(XmlSerializationAdapter<DeleteUserCommand> command) { return Run(command, Module.DeleteUser); }
    public XmlSerializationAdapter<ChangeUserResult> ChangeUser(XmlSerializationAdapter<ChangeUserCommand> command) { return Run(command, Module.ChangeUser); }
    public XmlSerializationAdapter<ManageAccessGroupsResult> ManageAccessGroups(XmlSerializationAdapter<ManageAccessGroupsCommand> command) { return Run(command, Module.ManageAccessGroups); }
    public XmlSerializationAdapter<ManageRolesResult> ManageRoles(XmlSerializationAdapter<ManageRolesCommand> command) { return Run(command, Module.ManageRoles); }
    public XmlSerializationAdapter<ChangePoliciesResult> ChangePolicies(XmlSerializationAdapter<ChangePoliciesCommand> command) { return Run(command, Module.ChangePolicies); }
    public XmlSerializationAdapter<AddHistoryResult> AddHistory(XmlSerializationAdapter<AddHistoryCommand> command) { return Run(command, Module.AddHistory); }
    public XmlSerializationAdapter<VerifyLDAPResult> VerifyLDAP(XmlSerializationAdapter<VerifyLDAPCommand> command) { return Run(command, Module.VerifyLDAP); }
    public XmlSerializationAdapter<PasswordNotificationResult> PasswordNotification(XmlSerializationAdapter<PasswordNotificationCommand> command) { return Run(command, Module.PasswordNotification); }
    public XmlSerializationAdapter<ManageOrgUnitsResult> ManageOrgUnits(XmlSerializationAdapter<ManageOrgUnitsCommand> command) { return Run(command, Module.ManageOrgUnits); }
    public XmlSerializationAdapter<GetGlobalPoliciesResult> GetGlobalPolicies(XmlSerializationAdapter<GetGlobalPoliciesCommand> command) { return Run(command, Module.GetGlobalPolicies); }
    public XmlSerializationAdapter<SetGlobalPoliciesResult> SetGlobalPolicies(XmlSerializationAdapter<SetGlobalPoliciesCommand> command) { return Run(command, Module.SetGlobalPolicies); }
    public XmlSerializationAdapter<GetUserProfilesResult> GetUserProfiles(XmlSerializationAdapter<GetUserProfilesCommand> command) { return Run(command, Module.GetUserProfiles); }
    public XmlSerializationAdapter<ManageUserProfilesResult> ManageUserProfiles(XmlSerializationAdapter<ManageUserProfilesCommand> command) { return Run(command, Module.ManageUserProfiles); }
    public XmlSerializationAdapter<EmailNotificationResult> EmailNotification(XmlSerializationAdapter<EmailNotificationCommand> command) { return Run(command, Module.EmailNotification); }

    /// <summary>
    /// The protobuf form the client sends (<see cref="CmUserCommandBase"/> and its derived commands): the
    /// module operation taking the command's type executes it, and the result goes back the same way.
    /// </summary>
    public byte[] Execute(byte[] commandData)
    {
      // command.GetType() gives the derived command type that the data holds, and that type drives
      // the lookup below.
      CmUserCommandBase command = ProtoBufImpl.DeserializeFromMemory<CmUserCommandBase>(commandData);
      // Looks for a method declared on ICmUserModule with exactly one parameter whose type equals
      // the command's runtime type. A command of a type derived from an operation's parameter type
      // does not match, and when several methods match, the first is taken. For example, a
      // ManageRolesCommand selects ManageRoles.
      var operation = typeof(ICmUserModule).GetMethods().FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == command.GetType());
      // When no method matches, the fault carries ERROR_FEATURE_NOT_SUPPORTED and the name of the
      // command type.
      if (operation == null)
        throw new FaultException<CmUserServiceFault>(new CmUserServiceFault(CmUserServiceFault.ERROR_FEATURE_NOT_SUPPORTED, command.GetType().Name));
      CmUserResultBase result = Call(() =>
      {
        try
        {
          // The result is cast to CmUserResultBase, so each operation reached this way must return
          // a type derived from it.
          return (CmUserResultBase)operation.Invoke(Module, new object[] { command });
        }
        catch (System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
        {
          // Reflection wraps the module's exception in TargetInvocationException. Rethrowing the
          // inner exception with its stack trace kept lets Call's catch recognize a
          // UserManagementException and turn it into a fault.
          System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
          throw;
        }
      });
      // The reply is the result serialized with the same protobuf helper.
      return ProtoBufImpl.SerializeToMemory(result);
    }
  }
}
