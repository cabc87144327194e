using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler.ActionList
{
	/// <summary>
	/// The extended Signature of any target item that is the same as any item that already exists in the target folder.
	/// This Signature will be used for data transfer objects of the communication between scheduler and database.
	/// </summary>
	public class ItemSignature
	{
		/// <summary>
		/// Fields are readonly, so a signature cannot change after construction.
		/// </summary>
		private readonly string m_DuplicateItemName;
		private readonly ItemType m_DuplicateItemTypeId;

		/// <summary>
		/// The constructor sets the extended Signature of any target item that has the same name and type as any item that already exists in the target folder.
		/// </summary>
		/// <param name="duplicateItemName">Name of the duplicate item</param>
		/// <param name="duplicateItemTypeId">The type of the duplicate item</param>
		public ItemSignature(string duplicateItemName, ItemType duplicateItemTypeId)
		{
			m_DuplicateItemName = duplicateItemName;
			m_DuplicateItemTypeId = duplicateItemTypeId;
		}
		/// <summary>
		/// The name of the duplicate item that already exists.
		/// </summary>
		public string DuplicateItemName
		{
			get
			{
				return m_DuplicateItemName;
			}
		}
		/// <summary>
		/// The type of th duplicate item that already exists.
		/// </summary>
		public ItemType DuplicateItemTypeId
		{
			get
			{
				return m_DuplicateItemTypeId;
			}
		}
        }
}
