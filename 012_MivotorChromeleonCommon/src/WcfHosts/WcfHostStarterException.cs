/*
 * An exception for a failure while starting a WCF host service. It builds its message from a
 * resource with the service name, keeps the original error as InnerException, and exposes the name
 * through ServiceName.
 */
#region Using Statements

using System;
using JetBrains.Annotations;
using Mivotor.Chromeleon.Common.Properties;

#endregion //Using Statements

namespace Mivotor.Chromeleon.Common.WcfHosts
{
	/// <summary>
	/// An exception that can be thrown by the wcf host starter.
	/// </summary>
	internal sealed class WcfHostStarterException : Exception
	{
		private readonly string m_ServiceName;

		public WcfHostStarterException(string serviceName, Exception innerException)
			: base(string.Format(Resources.WcfHostStarterException_Error_on_startup_of_service___0__, serviceName), innerException)
		{
			m_ServiceName = serviceName;
		}

		/// <summary>
		/// The JetBrains attribute tells code analysis that this property is used even though no
		/// code references it directly.
		/// </summary>
		[UsedImplicitly]
		public string ServiceName
		{
			get { return m_ServiceName; }
		}
	}
}
