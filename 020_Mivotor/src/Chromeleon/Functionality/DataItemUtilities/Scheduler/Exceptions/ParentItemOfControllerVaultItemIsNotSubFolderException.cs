using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.Exceptions
{
	/// <summary>
	/// This exception will be thrown if the parent item of a Controller Vault item is not a subfolder of another controller vault folder
	/// </summary>
	internal class ParentItemOfControllerVaultItemIsNotSubFolderException : TaskInstanceErrorExceptionBase
	{
		/// <summary>
		/// The constructor of ParentItemOfControllerVaultItemIsNotSubFolderException
		/// </summary>
		/// <param name="message">The message of this exception</param>
		public ParentItemOfControllerVaultItemIsNotSubFolderException(string message) : base(message)
		{
		}

		/// <summary>
		/// The error code will be set to TaskInstanceErrorCode.FatalParentItemOfControllerVaultItemIsNotSubFolder
		/// </summary>
		public override ErrorCode ErrorCode
		{
			// A new ErrorCode carrying this exception's message is built on each read.
			get
			{
				return new ErrorCode() { Value = TaskInstanceErrorCode.FatalParentItemOfControllerVaultItemIsNotSubFolder, Message = Message };
			}
		}
	}
}
