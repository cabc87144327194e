/*
 * Downloads an instrument method into a "Temporary" subfolder of the scheduler folder. It then
 * builds a SmartX base method of the requested type from the downloaded copy and starts it on the
 * instrument queue with the given real-time kernel command. The constructor rejects a null or
 * empty command. The target naming scheme matches the emergency method command: the original name
 * first, then numbered "instmeth" variants. A failed download ends in an
 * InstrumentControllerSchedulerException.
 */
using System;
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
    internal class StartSmartXCommand : DownloadCommand
    {
        private readonly SmartXMethodType m_SmartXType;
        private readonly string m_RealTimeKernelCommand;

        public StartSmartXCommand(Uri networkMethodUrl,
            SmartXMethodType smartXType,
            string realTimeKernelCommand,
            InstrumentServerQueue queue,
            LogonUserData userData,
            string responsePipeId,
            string responseMessageType,
            bool isWanImprovedCmClient)
            : base(networkMethodUrl, queue, userData, responsePipeId, responseMessageType, isWanImprovedCmClient)
        {
            // The check runs after the base constructor, so a bad command is rejected only once
            // the base initialisation has completed.
            if (string.IsNullOrEmpty(realTimeKernelCommand))
            {
                throw new StringArgumentNullOrEmptyException("realTimeKernelCommand");
            }

            m_SmartXType = smartXType;
            m_RealTimeKernelCommand = realTimeKernelCommand;
        }

        public override bool IsReadyCheckCommand => true;

        protected override void InitialiseTargetFolder()
        {
            Uri schedulerFolderUrl = Queue.InstrumentData.SchedulerFolderUrl();
            TargetFolder = UriExtensions.CreateChildUri(schedulerFolderUrl, "Temporary");
        }

        protected override Uri TargetLocationProposal(int index)
        {
            string itemName;
            if (index == 0)
            {
                // Index 0 keeps the original file name. Index n gives "<name>_n.instmeth", for
                // example "<name>_1.instmeth" for index 1.
                itemName = OriginalDataItemUrl.ItemNameWithExtension();
            }
            else
            {
                itemName = string.Format(CultureInfo.CurrentCulture, "{0}_{1}.{2}",
                    OriginalDataItemUrl.ItemName(), index, "instmeth");
            }
            Uri schedulerItemUrl = UriExtensions.CreateChildUri(TargetFolder, itemName);
            return schedulerItemUrl;
        }

        protected override void ExecuteMainCommandAfterDownload()
        {
            // During unit tests the method returns before reading the downloaded method or
            // touching the queue.
            if (ExecutingUnitTests)
            {
                return;
            }

            // The base method is read from the downloaded copy. OriginalDataItemUrl is passed
            // along so the queue also knows the source item.
            IInstrumentMethod instrumentMethod = SmartXServerUtilities.BaseMethod(ControllerVaultDataItemUrl, m_SmartXType);

            Queue.StartSmartX(m_SmartXType, instrumentMethod, OriginalDataItemUrl, UserData, m_RealTimeKernelCommand, ResponsePipeId);
        }

        protected override void TerminateAfterFailedDownload()
        {
            string error;

            // Uses the generic instrument method message when there is no detail; otherwise it
            // formats the detail into the message.
            if (string.IsNullOrEmpty(ErrorDetail))
            {
                error = Resources.ErrorInstrumentMethodDownloadFailed;
            }
            else
            {
                error = string.Format(CultureInfo.CurrentCulture,
                    Resources.ErrorInstrumentMethodDownloadFailedFormat, ErrorDetail);
            }

            throw new InstrumentControllerSchedulerException(error);
        }
    }
}
