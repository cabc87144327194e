/*
 * Declares an internal user management background task that runs through ExecuteTask and returns a
 * bool.
 */
namespace Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks
{
    internal interface IUserManagementBackgroundTask
    {
        bool ExecuteTask();
    }
}
