using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// The unit of a <see cref="TimeRange"/>; Unlimited stands for a range without end.
    /// </summary>
    [CmDataContract]
    public enum TimeRangeType
    {
        UnknownEnumValue = 0,
        Milliseconds,
        Seconds,
        Minutes,
        Hours,
        Days,
        Weeks,
        Months,
        Years,
        Unlimited,
        /// <summary>No change interval of its own (the built-in users): the password does not expire, as Unlimited.</summary>
        Ignore = Unlimited
    }

    /// <summary>
    /// What to do with the algorithm version of processing data when an action creates a sequence.
    /// </summary>
    [CmDataContract]
    public enum AlgorithmVersionResult
    {
        StayOnCurrent,
        UseLatest
    }

    /// <summary>
    /// The ways a sequence can be created, each with its own algorithm version policy.
    /// </summary>
    [CmDataContract]
    public enum ProcessingAction
    {
        CreateSequenceViaEworkflow,
        CreateSequenceViaWizard,
        CreateSequenceViaSaveAs,
        CreateSequenceFromWorklist
    }

    /// <summary>
    /// Which user name the logon dialog shows first.
    /// </summary>
    [CmDataContract]
    public enum LogonUserNameDefault
    {
        Blank,
        MostRecentUser,
        WindowsUser,
        ForceWindowsUser
    }

    /// <summary>
    /// The state from which a sequence counts as ready for a LIMS.
    /// </summary>
    [CmDataContract]
    public enum LIMSReadyType
    {
        Never,
        Submitted,
        Reviewed,
        Approved,
        ReportSaved
    }
}
