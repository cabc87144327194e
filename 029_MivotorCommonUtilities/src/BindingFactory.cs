using System;
using System.ServiceModel.Channels;

namespace Mivotor.Common.Utilities
{
	/// <summary>
	/// All members are static; instances carry no state.
	/// </summary>
	public class BindingFactory
	{
		public BindingFactory()
		{
		}

		/// <summary>
		/// Creates the binding.
		/// </summary>
		/// <param name="address">The address.</param>
		/// <param name="serviceBindingSettings">The SRF server binding settings.</param>
		/// <returns></returns>
		public static Binding CreateBinding(string address, IServiceBindingSettings serviceBindingSettings = null)
		{
			//Use default binding settings in case of none is provided
			if (serviceBindingSettings == null)
			{
				// A missing settings object falls back to the defaults instead of failing.
				serviceBindingSettings = ServiceBindingSettings.CreateDefaultSettings();
			}

			//Determine Uri schema
			string uriSchema = GetUriSchemaOfAddressInLowerVariant(address);

			//Create factory type
			IBindingCreator factory = WcfBindingCreatorFactory.Create(uriSchema, serviceBindingSettings.UsePureNetTcpBinding);

			//Finally, do create the concrete binding
			Binding binding = factory.CreateBinding(serviceBindingSettings);

			return binding;
		}

		/// <summary>
		/// Gets the URI schema of address provided.
		/// </summary>
		/// <param name="address">The address.</param>
		/// <returns></returns>
		private static string GetUriSchemaOfAddressInLowerVariant(string address)
		{
			// Throws UriFormatException when the address is not absolute; a relative path such as
			// "svc/x" has no scheme.
			Uri uri = new Uri(address);
			return uri.Scheme.ToLowerInvariant();
		}
	}
}
