/*
 * Maps procedure rows onto IProcedure items by binding the version comment, type, state and
 * description columns. ProcedureExtensibleData serves both as the fallback type for extensible
 * data and as its default instance. Child loading is passed unchanged to the base class's
 * LoadChildrenDataInternal.
 */
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;
using System;

namespace Mivotor.Chromeleon.Data
{
	internal class ProcedureMapper : CacheItemMapper
	{
		private const string TypeSystemValueExtension = ".Value";

		public ProcedureMapper(DbConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof(IProcedure))
		{
			this.ColumnBindings.Add(
				new SimpleColumnBinding(DatabaseSchema.VersionCommentColumn, "Description"));
			this.ColumnBindings.Add(
				new SimpleColumnBinding(DatabaseSchema.ProcedureTypeColumn, "Type.Value"));
			this.ColumnBindings.Add(
				new SimpleColumnBinding(DatabaseSchema.ProcedureStateColumn, "State"));
			this.ColumnBindings.Add(
				new SimpleColumnBinding(DatabaseSchema.ProcedureDescriptionColumn, "Description"));
		}

		protected override Type ExtensibleDataUnknownType
		{
			get
			{
				return typeof(ProcedureExtensibleData);
			}
		}

		protected override ExtensibleItemData CreateDefaultExtensibleData()
		{
			return new ProcedureExtensibleData();
		}

		public override void LoadChildrenData(IParentItem parent, System.Collections.Generic.IList<IDataItem> children, ParentChildRelationType relation)
		{
			this.LoadChildrenDataInternal(parent, children, relation);
		}
	}
}
