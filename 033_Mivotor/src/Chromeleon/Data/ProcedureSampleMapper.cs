/*
 * Extends the shared sample mapping for IProcedureSample items with one more column, bound through
 * the dotted path NumberOfInjections.Value.
 */
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
	internal class ProcedureSampleMapper : SampleMapperBase
	{
		public ProcedureSampleMapper(DbConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof(IProcedureSample))
		{
			this.ColumnBindings.Add(
				new SimpleColumnBinding(DatabaseSchema.ProcedureSampleNumberOfInjectionsColumn, "NumberOfInjections.Value")
				);
		}
	}
}
