using System.Data;

namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Handles expressions of the type: [column] = [value]
	/// </summary>
	internal class ColumnEqualsValueExpression : ColumnOperatorValueExpression
	{
		/// <summary>
		/// Uses no table alias, so the column name is qualified with an empty alias.
		/// </summary>
		public ColumnEqualsValueExpression(ConnectionMetadata metadata, DataColumn column, object value, int parameterOffset)
			: base(metadata, column, value, "=", parameterOffset)
		{}
	}
}
