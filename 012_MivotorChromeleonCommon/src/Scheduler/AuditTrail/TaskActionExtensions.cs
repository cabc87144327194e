/*
 * Turns a task action's ActionType into the fixed action key string used for audit trail entries,
 * through one switch with no shared state. Nine listed types each get their own key;
 * CleanKeptRawData, Unknown and any unlisted type all fall back to "ActionGeneric".
 */
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    internal static class TaskActionExtensions
    {
        /// <summary>
        /// Reads taskAction.ActionType directly, so calling this on a null reference throws
        /// NullReferenceException.
        /// </summary>
        internal static string ToAuditTrailAction(this TaskAction taskAction)
        {
            string actionString;

            switch (taskAction.ActionType)
            {
                    case ActionType.Copy:
                        actionString = "ActionCopy";
                        break;

                    case ActionType.Move:
                        actionString = "ActionMove";
                        break;

                    case ActionType.ExternalProgram:
                        actionString = "ActionExternalProgram";
                        break;

                    case ActionType.CleanupDownload:
                        actionString = "ActionCleanupDownload";
                        break;

                    case ActionType.CopySingleItem:
                        actionString = "ActionCopySingleItem";
                        break;
                
                    case ActionType.CustomizedSynchronization:
                        actionString = "ActionCustomizedSynchronization";
                        break;
                
                    case ActionType.Download:
                        actionString = "ActionDownload";
                        break;
                
                    case ActionType.Synchronize:
                        actionString = "ActionSynchronize";
                        break;
                
                    case ActionType.Upload:
                        actionString = "ActionUpload";
                        break;
                
                    // CleanKeptRawData has no key of its own and shares the generic one.
                    case ActionType.CleanKeptRawData:
                        actionString = "ActionGeneric";
                        break;
                
                    case ActionType.Unknown:
                        actionString = "ActionGeneric";
                        break;

                    // Catches enum values with no case, for example ActionType.CleanupDataVaults
                    // or ActionType.DownloadBaseMethodFromEWorkflow, which both map to
                    // "ActionGeneric".
                    default:
                        actionString = "ActionGeneric";
                        break;
            }

            return actionString;
        }
    }
}
