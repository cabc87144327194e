/*
 * Downloads an instrument method into an "Emergency Method" subfolder of the instrument's
 * scheduler folder and then gives the instrument queue an EmergencyMethod built from both the
 * original and the downloaded URL. These overrides fill in DownloadCommand hooks.
 * InitialiseTargetFolder sets TargetFolder, which TargetLocationProposal reads, so the folder must
 * be set first. A failed download ends in an InstrumentControllerSchedulerException.
 */
using Mivotor.InstrumentServerInterfaces;
using System;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Instruments.Server.Properties;
#pragma warning disable 0618 // type or member is obsolete

namespace Mivotor.Chromeleon.Instruments.Server
{
    internal class AssignEmergencyMethodCommand : DownloadCommand
    {
        public AssignEmergencyMethodCommand( Uri originalMethodUrl,
            InstrumentServerQueue queue,
            LogonUserData userData,
            string responsePipeId,
            string responseMessageType,
            bool isWanImprovedCmClient)
            : base(originalMethodUrl, queue, userData, responsePipeId, responseMessageType, isWanImprovedCmClient)
        {}

        public override bool IsReadyCheckCommand => true;

        protected override void InitialiseTargetFolder()
        {
            Uri schedulerFolderUrl = Queue.InstrumentData.SchedulerFolderUrl();
            // The emergency folder is a child of the scheduler folder, so its location follows
            // whatever SchedulerFolderUrl returns for this instrument.
            TargetFolder = UriExtensions.CreateChildUri(schedulerFolderUrl, "Emergency Method");
        }

        protected override Uri TargetLocationProposal(int index)
        {
            string itemName;
            // Index 0 keeps the original name and extension. Any other index adds a numeric suffix
            // and forces the "instmeth" extension, so index 2 gives "<name>_2.instmeth".
            if (index == 0)
            {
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
            var method = new EmergencyMethod(OriginalDataItemUrl, ControllerVaultDataItemUrl);

            RemoveSuccessfulDownloadInDispose = true; // download can not be removed anymore after this command is successfully put in the queue, because in a result, if the remote controller could not be accessed the local xvault file must not be deleted
            if (!ExecutingUnitTests)
            {
                // RemoveSuccessfulDownloadInDispose stays true while CheckAndSet runs. If
                // CheckAndSet throws, the next line is skipped and the flag remains true.
                Queue.CheckAndSet(method, UserData, ResponsePipeId);
            }

            // This line is reached only after CheckAndSet returns normally, or when unit tests
            // skip the queue call.
            RemoveSuccessfulDownloadInDispose = false;
        }

        protected override void TerminateAfterFailedDownload()
        {
            string error;

            // Uses the plain message when no detail text is available; otherwise it formats the
            // detail into the message.
            if (string.IsNullOrEmpty(ErrorDetail))
            {
                error = Resources.ErrorEmergencyMethodDownloadFailed;
            }
            else
            {
                error = string.Format(CultureInfo.CurrentCulture, 
                    Resources.ErrorEmergencyMethodDownloadFailedFormat, ErrorDetail);
            }
            
            throw new InstrumentControllerSchedulerException(error);
        }
    }
}
