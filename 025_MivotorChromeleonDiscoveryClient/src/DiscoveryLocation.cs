using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Discovery.Interfaces;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// Where discovery is kept: a discovery server host (WcfBased), a shared folder (FileBased) or
	/// memory only, with the settings of the locator file. Two locations are equal when these
	/// settings are (the path ignoring case); the version is not compared.
	/// </summary>
	public class DiscoveryLocation : IEquatable<DiscoveryLocation>
	{
		private static readonly List<string> s_RecentPaths = new List<string>();

		/// <summary>
		/// The start argument of a service restarted because the computer's discovery domain changed
		/// (its services then publish anew, from their databases).
		/// </summary>
		public const string DomainChanged = "DomainChanged";

		/// <summary>The version of the locator settings this program writes.</summary>
		public static readonly Version MaxVersion = new Version(7, 3);

		/// <summary>The shortest polling interval a location may take.</summary>
		public static readonly TimeSpan MinimumPollingInterval = TimeSpan.FromSeconds(1);

		/// <summary>The longest polling interval a location may take.</summary>
		public static readonly TimeSpan MaximumPollingInterval = TimeSpan.FromMinutes(10);

		public DiscoveryLocation(FactoryType factoryType, string path)
			: this(factoryType, path, false, true, TimeSpan.FromSeconds(20), string.Empty)
		{
		}

		public DiscoveryLocation(FactoryType factoryType, string path, bool receivingPush, bool polling, TimeSpan pollingInterval, string defaultOrgUnit)
		{
			FactoryType = factoryType;
			Path = path;
			ReceivingPush = receivingPush;
			Polling = polling;
			PollingInterval = pollingInterval;
			DefaultOrgUnit = defaultOrgUnit ?? string.Empty;
			CertificateVersions = Addressing.CertificateVersions.Both;
			Version = new Version();
		}

		public DiscoveryLocation(DiscoveryLocation other)
			: this(other.FactoryType, other.Path, other.ReceivingPush, other.Polling, other.PollingInterval, other.DefaultOrgUnit)
		{
			DefaultOrgUnitId = other.DefaultOrgUnitId;
			CertificateVersions = other.CertificateVersions;
			Version = other.Version;
		}

		public FactoryType FactoryType { get; private set; }

		public string Path { get; private set; }

		public bool ReceivingPush { get; set; }

		public bool Polling { get; set; }

		public TimeSpan PollingInterval { get; set; }

		public string DefaultOrgUnit { get; set; }

		public Guid DefaultOrgUnitId { get; set; }

		public Addressing.CertificateVersions CertificateVersions { get; set; }

		public Version Version { get; set; }

		/// <summary>The discovery server host; null when discovery is not kept by a server.</summary>
		public string EndpointName
		{
			get { return FactoryType == FactoryType.WcfBased ? Path : null; }
		}

		/// <summary>The host of the discovery server; this computer when discovery is not kept by a server.</summary>
		public string HostName
		{
			get { return FactoryType == FactoryType.WcfBased ? UriHelper.GetDnsSafeHostName(Path) : UriHelper.NetworkAppropriateLocalHostName; }
		}

		/// <summary>The paths used before, most recent first.</summary>
		public static IEnumerable<string> RecentPaths
		{
			get
			{
				lock (s_RecentPaths)
					return s_RecentPaths.ToList();
			}
		}

		public static void AddRecentPath(string path)
		{
			if (string.IsNullOrEmpty(path))
				return;
			lock (s_RecentPaths)
			{
				s_RecentPaths.RemoveAll(item => string.Equals(item, path, StringComparison.OrdinalIgnoreCase));
				s_RecentPaths.Insert(0, path);
			}
		}

		public bool Equals(DiscoveryLocation other)
		{
			return !ReferenceEquals(other, null)
				&& FactoryType == other.FactoryType
				&& string.Equals(Path, other.Path, StringComparison.OrdinalIgnoreCase)
				&& ReceivingPush == other.ReceivingPush
				&& Polling == other.Polling
				&& PollingInterval == other.PollingInterval
				&& DefaultOrgUnit == other.DefaultOrgUnit
				&& DefaultOrgUnitId == other.DefaultOrgUnitId
				&& CertificateVersions == other.CertificateVersions;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as DiscoveryLocation);
		}

		public override int GetHashCode()
		{
			return FactoryType.GetHashCode() ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Path ?? string.Empty);
		}

		public static bool operator ==(DiscoveryLocation left, DiscoveryLocation right)
		{
			return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
		}

		public static bool operator !=(DiscoveryLocation left, DiscoveryLocation right)
		{
			return !(left == right);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} {1} (push={2}, polling={3}, interval={4}, org unit={5})",
				FactoryType, Path, ReceivingPush, Polling, PollingInterval, DefaultOrgUnit);
		}
	}

	/// <summary>
	/// The names of the properties <see cref="IDiscoveryAccess"/> reports changes of.
	/// </summary>
	public static class DiscoveryAccessPropertyNames
	{
		public const string Source = "Source";
	}
}
