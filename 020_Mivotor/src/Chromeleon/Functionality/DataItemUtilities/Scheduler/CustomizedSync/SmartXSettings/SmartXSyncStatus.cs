/*
 * Declares eight named states valued 0 to 7 in declaration order, from Initialized to Finished;
 * the SmartXSettings ICustomizedSyncStatus reports one through Name.
 */
using log4net;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
    public enum SmartXSyncStatus { Initialized,
                                   ItemTypeIdValidated,
                                   SourceValidated,
                                   SmartStartupBaseMethodLoaded,
                                   TargetValidated,
                                   UniqueTargetItemNameCreated,
                                   ItemCopied,
                                   Finished
    }
}
