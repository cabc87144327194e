using System;
using Mivotor.Common.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    /// <summary>
    /// status enumeration of a download task
    /// </summary>
    public enum InstrumentsItemSubStatus
    {
        /// <summary>
        /// Zero is reserved for values the reader does not recognize, so none of the real states is
        /// the default.
        /// </summary>
        UnknownEnumValue = 0,

        /// <summary>
        /// item is still pending
        /// </summary>
        Pending = 1,
        /// <summary>
        /// item finished downloading/uploading
        /// </summary>
        Done = 2,
        /// <summary>
        /// item failed downloading
        /// </summary>
        Failed = 3,
        /// <summary>
        /// the task with this identifier is not in the database
        /// </summary>
        TaskNotExists = 4,
        // A task that runs on (besides Pending) and a download the user cancelled.
        InProgress = 5,
        DownloadingCancelled = 6
    }

    /// <summary>
    /// defines credentials type
    /// </summary>
    public enum CredentialTypes
    {
        /// <summary>
        /// no credentials requested
        /// </summary>
        None,
        /// <summary>
        /// cm6 credentials are requested
        /// </summary>
        Chromeleon6,
        /// <summary>
        /// cm7 credentials are requested
        /// </summary>
        Chromeleon7,
        // The version 6 SDK logs on silently with the Chromeleon 6 credentials (013).
        SilentCmLogon = Chromeleon6
    }

    /// <summary>
    /// Processing state of a single object handle.
    /// </summary>
    public enum ObjectHandleStatus
    {
        Open,
        Started,
        Done,
        Failed
    }

    /// <summary>
    /// Kind of item a handle refers to; zero is kept for unrecognized values.
    /// </summary>
    public enum ObjectHandleType
    {
        UnknownEnumValue = 0,
        QueryItem = 1,
        QueryItemResult = 2,
        RedirectedItem = 3,
        RedirectedFolderItem = 4,
        RedirectedFolderItemResult = 5,
        CopyItem = 6,
        DiagnosticTestItem = 7
    }

    /// <summary>
    /// Explicit values; DoNotTransfer is the default, zero.
    /// </summary>
    public enum CopyOptions
    {
        DoNotTransfer = 0,
        Overwrite = 1,
        CopyIfNewer = 2
    }

    /// <summary>
    /// January is 0, one less than DateTime.Month, so convert before comparing.
    /// </summary>
    public enum MonthOfYear
    {
        January, February, March, April, May, June, July, August, September, October, November, December
    }


    /// <summary>
    /// Provides a mechanism to uniquely identify each task object.
    /// </summary>
    public interface IUniqueItem<T> : ICloneable
    {
        /// <summary>
        /// Key that makes an item unique; it has a setter, so keep it stable while the item sits in
        /// a keyed collection.
        /// </summary>
        T Identifier { get; set; }
    }

    /// <summary>
    /// Provides a mechanism to distinct an unknown Filter type.
    /// </summary>
    public interface IUnknownTaskFilter
    {
        /// <summary>
        /// Name of the filter type the reader could not map.
        /// </summary>
        string TaskFilterType { get; }
    }


    /// <summary>
    /// Defines actions which can be executed.
    /// Please note that the Ordinals are not allowed to be changed, due they are used in persisted data.
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// Unknown action.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Copy items from the xVault to another folder.
        /// </summary>
        Copy = 1,

        /// <summary>
        /// Move items from the xVault to another folder.
        /// </summary>
        Move = 2,

        /// <summary>
        /// Execute an external program.
        /// </summary>
        ExternalProgram = 3,

        /// <summary>
        /// Download Action
        /// </summary>
        Download = 4,

        /// <summary>
        /// Synchronization Action
        /// </summary>
        Synchronize = 5,

        /// <summary>
        /// Upload Action
        /// </summary>
        Upload = 6,

        /// <summary>
        /// CopySingleItem Action
        /// </summary>
        CopySingleItem = 7,

        /// <summary>
        /// CleanupDownload Action
        /// </summary>
        CleanupDownload = 8,

        /// <summary>
        /// CustomizedSynchronization Action
        /// </summary>
        CustomizedSynchronization = 9,

        /// <summary>
        /// CleanupDataVaults Action
        /// </summary>
        CleanupDataVaults = 10,

        /// <summary>
        /// DownloadBaseMethodFromEWorkflow Action
        /// </summary>
        DownloadBaseMethodFromEWorkflow = 11,

        /// <summary>
        /// CleanKeptRawData
        /// </summary>
        CleanKeptRawData = 12,

        /// <summary>
        /// DiagnosticTest Action
        /// </summary>
        DiagnosticTest = 13,

        // 020 treats errors of the maintenance actions as empty errors.
        MaintainCache = 14,

        SystemMaintenance = 15
    }

    /// <summary>
    /// defines the supported download modes
    /// </summary>
    public enum DownloadMode
    {
        /// <summary>
        /// uses the given url as download source
        /// </summary>
        Url,
        /// <summary>
        /// downloads the selected base method of the entire single set method
        /// </summary>
        BaseMethodFromEWorkflow
    }

    /// <summary>
    /// Defines the compatibility of a task.
    /// </summary>
    [CmDataContract]
    public enum TaskCompatibility
    {
        /// <summary>
        /// Unknown
        /// </summary>
        UnknownEnumValue = 0,

        /// <summary>
        /// Indicates that the task was created in version 1.
        /// </summary>
        V1 = 1,

    }
}
