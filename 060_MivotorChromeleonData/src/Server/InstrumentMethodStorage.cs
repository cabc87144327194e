using System;
using System.Collections.Generic;
using System.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class InstrumentMethodStorage : DataItemStorage
	{
		public InstrumentMethodStorage(CommandManager commandManager, GeneralStorages generalStorages, DataItemStorages itemStorages, SimpleItemStorages simpleItemStorages, VersionCompatibility compatibility) :
			base(commandManager, generalStorages, itemStorages, simpleItemStorages,
			compatibility)
		{
			// The second argument is the property name on the transfer data. The title column is
			// bound to "Comment".
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.InstrumentMethodInstrumentColumn, "Instrument"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.InstrumentMethodServerColumn, "Server"));
			VersionColumnBindings.Add(new SimpleColumnBinding(DatabaseSchema.InstrumentMethodTitleColumn, "Comment"));
		}

		public override ItemTypeId ItemType
		{
			get
			{
				return ItemTypeId.InstrumentMethod;
			}
		}

		protected override VersionTransferData CreateEmptyVersionTransferData()
		{
			return new InstrumentMethodTransferData();
		}

		protected override IEnumerable<DataColumn> GetVersionColumns(StatementTypes statementTypes, Version schemaVersion)
		{
			foreach(DataColumn column in base.GetVersionColumns(statementTypes, schemaVersion))
				yield return column;
			if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.InstrumentMethodXmlDataColumn, schemaVersion) )
				yield return DatabaseSchema.InstrumentMethodXmlDataColumn;
			// Column order must match GetVersionValues: base columns, XML data, then compressed
			// data.
			if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.InstrumentMethodCompDataColumn, schemaVersion))
				yield return DatabaseSchema.InstrumentMethodCompDataColumn;
		}

		protected override IEnumerable<object> GetVersionValues(VersionTransferData version, StatementTypes statementTypes, Version schemaVersion)
		{
			// Cast with 'as': any other transfer type gives null here, and BlobData is then read
			// from null.
			InstrumentMethodTransferData instrumentMethod = version as InstrumentMethodTransferData;
			foreach(object value in base.GetVersionValues(version, statementTypes, schemaVersion))
				yield return value;
			// Chooses what goes in the XML column from the item's TypeVersion, while the column
			// list is chosen by schemaVersion. The two can differ, so an XML value is yielded only
			// when the schema has an XML column.
			if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.InstrumentMethodXmlDataColumn, schemaVersion))
			{
				if(version.TypeVersion >= SchemaVersions.VersionWithCompressedColumns
					&& DatabaseSchema.IsUsedBySchema(DatabaseSchema.InstrumentMethodCompDataColumn, schemaVersion))
					yield return string.Empty;
				else
				{
					// Items older than the compressed-column version, or schemas without the CompData
					// column, store their method as uncompressed XML.
					string xmlData = XmlCompressor.Uncompress(instrumentMethod.BlobData);
					yield return xmlData;
				}
			}

			if (DatabaseSchema.IsUsedBySchema(DatabaseSchema.InstrumentMethodCompDataColumn, schemaVersion))
				yield return instrumentMethod.BlobData;

		}
	}
}
