/*
 * Stores associated-file items through the shared data-item storage base. It adds version column
 * bindings for the shortcut path and the content, reports its item type as associated file, and
 * supplies an empty associated-file transfer object.
 */
namespace Mivotor.Chromeleon.Data.Server
{
	using Mivotor.Chromeleon.Data.Common;

	internal class AssociatedFileStorage : DataItemStorage
	{
		public AssociatedFileStorage(
			CommandManager commandManager,
			GeneralStorages generalStorages,
			DataItemStorages itemStorages,
			SimpleItemStorages simpleItemStorages,
			VersionCompatibility compatibility)
			: base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
		{
			// Each binding pairs a database column with a property name given as a plain string,
			// so renaming that property means updating the string here.
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AssociatedFileShortcutPathColumn, "ShortcutPath"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.AssociatedFileContentColumn, "Content"));
		}

		public override ItemTypeId ItemType
		{
			get
			{
				return ItemTypeId.AssociatedFile;
			}
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new AssociatedFileTransferData();
		}
	}
}
