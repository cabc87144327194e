/*
 * Advances the SmartX settings sequence by one step at a time. Each status calls Transform with
 * itself when its work is done, and Transform picks the successor from that status's Name and
 * passes it to Machine.ChangeStatus. The order runs from Initialized through item type, source,
 * startup base method, target and unique name, then to ItemCopied and Finished.
 */
namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.CustomizedSync.SmartXSettings
{
	using TaskInterpreter;

	internal static class Workflow
	{
		/// <summary>
		/// Executes a <see cref="ICustomizedSyncStatus"/> and changes it when the status had been changed.
		/// </summary>
		internal static void Transform(ICustomizedSyncStatus customizedSyncStatus)
		{
			if (customizedSyncStatus == null)
				return;

			var newCustomizedSyncStatus = (ICustomizedSyncStatus)null;
			switch (customizedSyncStatus.Name)
			{
				case SmartXSyncStatus.Initialized:
					newCustomizedSyncStatus = new ItemTypeIdValidated();
					break;

				case SmartXSyncStatus.ItemTypeIdValidated:
					newCustomizedSyncStatus = new SourceValidated();
					break;

				case SmartXSyncStatus.SourceValidated:
					newCustomizedSyncStatus = new SmartStartupBaseMethodLoaded();
					break;

				case SmartXSyncStatus.SmartStartupBaseMethodLoaded:
					newCustomizedSyncStatus = new TargetValidated();
					break;

				case SmartXSyncStatus.TargetValidated:
					newCustomizedSyncStatus = new UniqueTargetItemNameCreated();
					break;

				case SmartXSyncStatus.UniqueTargetItemNameCreated:
						// An empty unique name logs the stop message and goes straight to
						// Finished, skipping ItemCopied.
						newCustomizedSyncStatus = string.IsNullOrEmpty(customizedSyncStatus.Machine.UniqueSmartXStartupBaseMethodName) ?
							LogStopMessageAndThrowExceptionOrGetFinishStatus("No unique name created.") : new ItemCopied();
					break;

				case SmartXSyncStatus.ItemCopied:
					newCustomizedSyncStatus = new Finished();
					break;
			}

			// A Name with no case above leaves the successor null, and null is passed to
			// ChangeStatus.
			customizedSyncStatus.Machine.ChangeStatus(newCustomizedSyncStatus);
		}

		private static ICustomizedSyncStatus LogStopMessageAndThrowExceptionOrGetFinishStatus(string stopMessage)
		{
			TaskInterpreterLogHelper.LogInfo(stopMessage);
			var finishSatus = new Finished();
			return finishSatus;
		}
	}
}
