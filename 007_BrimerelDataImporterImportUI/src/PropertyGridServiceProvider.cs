using System;
using Brimerel.DataImporter.Properties;


namespace Brimerel.DataImporter.ImportUI
{
	/// <summary>
	/// Service provider to be set as property on the grid control.
	/// </summary>
	internal class PropertyGridServiceProvider : IServiceProvider
	{
		#region Construction

		internal PropertyGridServiceProvider(System.Windows.Forms.PropertyGrid grid)
		{
			// One UI service is created per grid and shared by every request made through this
			// provider.
			m_Service = new PropertyGridUiService(grid);
		}

		#endregion Construction

		#region IServiceProvider interface

		/// <summary>
		/// Gets the requested service.
		/// </summary>
		/// <param name="serviceType">the type of service.</param>
		/// <returns>the service.</returns>
		public object GetService(Type serviceType)
		{
			// Only the UI service is offered; any other service type yields null, so the grid
			// falls back to its own default behaviour.
			if (serviceType == typeof(System.Windows.Forms.Design.IUIService))
			{
				return m_Service;
			}
			else
			{
				return null;
			}
		}

		#endregion IServiceProvider interface

		#region Members

		private readonly PropertyGridUiService m_Service;

		#endregion Members
	}
}
