/*
 * Supplies the unmanaged ODP reflection helper to the shared Oracle converter mapping.
 */
namespace Mivotor.Chromeleon.Data.Server
{
	/// <summary>
	/// Converter factory for unmanaged ODP
	/// </summary>
	internal class UnmanagedOracleCommandTypeConverterFactory : OracleCommandTypeConverterFactory
	{
		protected override OracleReflectionHelper Helper
		{
			get
			{ return OracleReflectionHelpers.GetUnmanagedHelper(); }
		}

		/// <summary>
		/// Strings need a provider-specific converter, so it is built with that same unmanaged
		/// helper.
		/// </summary>
		protected override ICommandTypeConverter CreateStringConverter()
		{
			return new CommandTypeUnmanagedOracleStringConverter(
				OracleReflectionHelpers.GetUnmanagedHelper()
			);
		}
	}
}
