/*
 * Configures DataItemStorage for injection-query items. It binds two version columns to the names
 * XmlData and PreferredChannel, reports ItemTypeId.InjectionQuery, creates
 * InjectionQueryTransferData as the empty version container, and marks the type as a link source.
 */
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class InjectionQueryStorage : DataItemStorage
	{
		public InjectionQueryStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility) : base(commandManager, generalStorages, itemStorages, simpleItemStorages, compatibility)
		{
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ItemQueryXmlDataColumn, "XmlData"));
			base.VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.ItemQueryPrefChannelColumn, "PreferredChannel"));
		}

		public override ItemTypeId ItemType
		{
			get
			{
				return ItemTypeId.InjectionQuery;
			}
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new InjectionQueryTransferData();
		}

		protected override bool IsLinkSource
		{
			get
			{
				return true;
			}
		}
	}
}
