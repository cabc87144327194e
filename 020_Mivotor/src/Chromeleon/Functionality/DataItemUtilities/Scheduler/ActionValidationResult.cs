/*
 * Declares an enum of eleven named outcomes with implicit values 0 to 10, from
 * UnknownTaskInstanceType through WrongActionDefinitionForCopyItems; it is not a flags enum.
 */
using log4net;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList.RedirectedItems;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.Properties;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// Values follow declaration order, so reordering or inserting members changes the numbers of
    /// every member after it.
    /// </summary>
    internal enum ActionValidationResult { UnknownTaskInstanceType, RunActionsForNoSourceItems, RunActionsForQueryItems, RunActionsForRedirectedItems, RunActionsForCopyItems, NotSupportedTaskObjectHandle, WrongActionDefinitionForRedirectedItems, WrongActionDefinitionForQueryItems, WrongActionDefinitionOrderForQueryItems, WrongActionDefinitionForForNoSourceItems, WrongActionDefinitionForCopyItems }
}
