using System;
using System.ServiceModel.Channels;

namespace Mivotor.Common.Utilities
{
	internal sealed class CustomNetTcpBindingCreator : IBindingCreator
	{
		/// <summary>
		/// Builds the plain binding that this creator then wraps and adjusts.
		/// </summary>
		private readonly IBindingCreator m_NetTcpBindingCreator;

		public CustomNetTcpBindingCreator(IBindingCreator netTcpBindingCreator)
		{
			if (netTcpBindingCreator == null)
				throw new ArgumentNullException(nameof(netTcpBindingCreator));

			m_NetTcpBindingCreator = netTcpBindingCreator;
		}

		/// <summary>
		/// The steps run in order: the inner binding is converted to a CustomBinding first because
		/// the helpers only act on the elements of a CustomBinding.
		/// </summary>
		public Binding CreateBinding(IServiceBindingSettings serviceBindingSettings)
		{
			//Fetches the default binding
			Binding binding = m_NetTcpBindingCreator.CreateBinding(serviceBindingSettings);
			//Converts to custom binding
			var customBinding = new CustomBinding(binding);

			//Configure custom settings to work around  CR_170

			//Prevent a time-sync issue when connecting from VM's
			customBinding.PreventClockSkewProblem();

			//Configure the binding bufer
			customBinding.SetConnectionBufferSize();

			//return custom binding
			return customBinding;
		}
	}
}
