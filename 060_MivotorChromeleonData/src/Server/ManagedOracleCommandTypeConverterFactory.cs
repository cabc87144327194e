/*
 * Supplies the managed ODP reflection helper to the shared Oracle converter mapping.
 */
namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Command converter factory for managed ODP
	/// </summary>
	internal class ManagedOracleCommandTypeConverterFactory : OracleCommandTypeConverterFactory
	{
		protected override OracleReflectionHelper Helper
		{
			get
			{ return OracleReflectionHelpers.GetManagedHelper(); }
		}

		/// <summary>
		/// Strings need a provider-specific converter, so it is built with that same managed
		/// helper.
		/// </summary>
		protected override ICommandTypeConverter CreateStringConverter()
		{
			return new CommandTypeManagedOracleStringConverter(
				OracleReflectionHelpers.GetManagedHelper()
			);
		}
	}
}
