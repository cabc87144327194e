using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Mivotor.Chromeleon.Common.Scheduler
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed class Scheduler : ApplicationSettingsBase
    {
        #region Class Implementation
        private static Scheduler defaultInstance = ((Scheduler)(SettingsBase.Synchronized(new Scheduler())));

        public static Scheduler Default
        {
            get
            {
                return defaultInstance;
            }
        }
        #endregion

        #region Application Settings Properties

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("2000")]
        public int MaxQueueItems
        {
            get
            {
                return (int)(this["MaxQueueItems"]);
            }
        }
        
        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("500")]
        public int HeartbeatTimeInterval
        {
            get
            {
                return (int)(this["HeartbeatTimeInterval"]);
            }
        }
        
        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("5000")]
        public int InstrumentsCleanupTimer
        {
            get
            {
                return (int)(this["InstrumentsCleanupTimer"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("3")]
        public int AuditTrailExpiryMonthsDefault
        {
            get
            {
                return (int)(this["AuditTrailExpiryMonthsDefault"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("120")]
        public int AuditTrailCleanUpFilesIntervalMinutes
        {
            get
            {
                return (int)(this["AuditTrailCleanUpFilesIntervalMinutes"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("60")]
        public int AuditTrailCleanUpInternalBuffersIntervalMinutes
        {
            get
            {
                return (int)(this["AuditTrailCleanUpInternalBuffersIntervalMinutes"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("01:00:00")]
        public TimeSpan AuditTrailInternalBuffersExpiry
        {
            get
            {
                return (TimeSpan)(this["AuditTrailInternalBuffersExpiry"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("30")]
        public int InstrumentsRestartInterval
        {
            get
            {
                return (int)(this["InstrumentsRestartInterval"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("1")]
        public int StartDownloadInSecondsDelay
        {
            get
            {
                return (int)(this["StartDownloadInSecondsDelay"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("0")]
        public int RestartCountUploadTasks
        {
            get
            {
                return (int)(this["RestartCountUploadTasks"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("0")]
        public int RestartCountDownloadTasks
        {
            get
            {
                return (int)(this["RestartCountDownloadTasks"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("0")]
        public int RestartCountSyncTasks
        {
            get
            {
                return (int)(this["RestartCountSyncTasks"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("-1")]
        public int RestartCountCustomSyncTasks
        {
            get
            {
                return (int)(this["RestartCountCustomSyncTasks"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("0")]
        public int DownloadRestartInterval
        {
            get
            {
                return (int)(this["DownloadRestartInterval"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("1")]
        public int StartSyncInSecondsDelay
        {
            get
            {
                return (int)(this["StartSyncInSecondsDelay"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("1")]
        public int StartUploadInSecondsDelay
        {
            get
            {
                return (int)(this["StartUploadInSecondsDelay"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("1")]
        public int StartInstrumentsInSecondsDelay
        {
            get
            {
                return (int)(this["StartInstrumentsInSecondsDelay"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("0")]
        public int UploadRestartInterval
        {
            get
            {
                return (int)(this["UploadRestartInterval"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("30")]
        public int MinRetryIntervalInSeconds
        {
            get
            {
                return (int)(this["MinRetryIntervalInSeconds"]);
            }
        }

        [ApplicationScopedSetting()]
        [DebuggerNonUserCode()]
        [DefaultSettingValue("0")]
        public int SyncRestartInterval
        {
            get
            {
                return (int)(this["SyncRestartInterval"]);
            }
        }
        #endregion
    }
}
