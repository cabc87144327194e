/*
 * Starts a SmartX run whose base method comes from an eWorkflow. The download runs in
 * DownloadMode.BaseMethodFromEWorkflow, and TargetFolder, TargetLocation and every location
 * proposal all resolve to the same "Temporary" folder under the scheduler folder. When the
 * download status reports Done, UpdateDownloadStatus replaces both item URLs with the ones in the
 * response. ExecuteMainCommandAfterDownload then builds the base method from those replaced URLs
 * and starts it on the queue with the real-time kernel command.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Instruments.Server.Properties;
using Mivotor.Chromeleon.InstrumentMethod.Interfaces.SmartX;
#pragma warning disable 0618 // type or member is obsolete

namespace Mivotor.Chromeleon.Instruments.Server
{
    internal class StartSmartXOfEWorkflowCommand : DownloadCommand
    {
        private readonly SmartXMethodType m_SmartXType;
        private readonly string m_RealTimeKernelCommand;

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", Justification = "The name eWorkflow is the correct CM7 name.")]
        public StartSmartXOfEWorkflowCommand(Uri eWorkflowUrl,
            SmartXMethodType smartXType,
            string realTimeKernelCommand,
            InstrumentServerQueue queue,
            LogonUserData userData,
            string responsePipeId,
            string responseMessageType,
            bool isWanImprovedCmClient)
            : base(eWorkflowUrl, queue, userData, responsePipeId, responseMessageType, isWanImprovedCmClient)
        {
            // A null or empty kernel command is rejected, because it is passed unchanged to
            // StartSmartX.
            if (string.IsNullOrEmpty(realTimeKernelCommand))
            {
                throw new StringArgumentNullOrEmptyException("realTimeKernelCommand");
            }

            m_SmartXType = smartXType;
            m_RealTimeKernelCommand = realTimeKernelCommand;
        }

        /// <summary>
        /// This is the same value as ControllerVaultDataItemUrl, so after a Done status it holds
        /// the XVaultUrl from the response.
        /// </summary>
        internal Uri LocalBaseMethodUrl => ControllerVaultDataItemUrl;

        public override bool IsReadyCheckCommand => true;

        /// <summary>
        /// The target is the folder itself rather than an item inside it.
        /// </summary>
        public override Uri TargetLocation => TargetFolder;

        protected override void InitialiseTargetFolder()
        {
            TargetFolder = LocalTargetFolderUrl();
        }

        protected override void InitialiseTargetLocation()
        {
            // The folder is set up only when missing, so a folder that is already set is kept.
            if (TargetFolder == null)
            {
                InitialiseTargetFolder();
            }
        }

        protected override Uri TargetLocationProposal(int index)
        {
            // Every index proposes the same folder, so the proposal never varies with the index.
            return TargetFolder;
        }

        protected override void UpdateTaskParametersBeforeStart(DownloadParams parameters)
        {
            parameters.Mode = DownloadMode.BaseMethodFromEWorkflow;
        }

        protected override TaskStatusResponse UpdateDownloadStatus()
        {
            TaskStatusResponse response = base.UpdateDownloadStatus();
            // URLs are replaced only on Done; for any other status the previous URLs stay in
            // place.
            if (response.TaskStatus == InstrumentsItemSubStatus.Done)
            {
                // use the URLs from the CM server for the eWorkflow resources
                ControllerVaultDataItemUrl = response.XVaultUrl;
                OriginalDataItemUrl = response.OriginalUrl;
            }

            return response;
        }

        protected override void ExecuteMainCommandAfterDownload()
        {
            // Unit tests stop here, before the base method is loaded or the queue is called.
            if (ExecutingUnitTests)
            {
                return;
            }

            // Loads the base method from the URL set in UpdateDownloadStatus, and passes the
            // original URL reported there to the queue.
            IInstrumentMethod instrumentMethod = SmartXServerUtilities.BaseMethod(LocalBaseMethodUrl, m_SmartXType);

            Queue.StartSmartX(m_SmartXType, instrumentMethod, OriginalDataItemUrl, UserData, m_RealTimeKernelCommand, ResponsePipeId);
        }

        protected override void TerminateAfterFailedDownload()
        {
            string error;
            // Uses the base method message, with the detail formatted in when one is available.
            if (string.IsNullOrEmpty(ErrorDetail))
            {
                error = Resources.ErrorBaseMethodDownloadFailed;
            }
            else
            {
                error = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorBaseMethodDownloadFailedFormat, ErrorDetail);
            }

            throw new InstrumentControllerSchedulerException(error);
        }

        // The download is done to a temporary folder located in the same folder as the methods downloaded normally (= SchedulerFolderUrl)
        private Uri LocalTargetFolderUrl()
        {
            string schedulerFolderName = "Temporary";
            Uri schedulerFolderUrl = Queue.InstrumentData.SchedulerFolderUrl();

            // This is the same "Temporary" child folder that StartSmartXCommand uses as its
            // target.
            return UriExtensions.CreateChildUri(schedulerFolderUrl, schedulerFolderName);
        }
    }
}
