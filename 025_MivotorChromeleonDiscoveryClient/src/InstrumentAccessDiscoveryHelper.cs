using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Discovery.Interfaces;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// Reads what an instrument server publishes about its instruments in discovery.
	/// </summary>
	public static class InstrumentAccessDiscoveryHelper
	{
		/// <summary>The element of an instrument's service data that holds the running sequence's URL (escaped).</summary>
		public const string SequenceUriTag = "SequenceUri";

		/// <summary>The element of an instrument server's service data that holds how many instruments it has.</summary>
		public const string InstrumentCountTag = "InstrumentCount";

		/// <summary>The sequences the instrument runs; empty when it runs none.</summary>
		public static IEnumerable<Uri> RunningSequenceCollection(this ServiceInfo info)
		{
			return info.ServiceData.Elements(SequenceUriTag)
				.Select(element => element.Value)
				.Where(value => !string.IsNullOrEmpty(value))
				.Select(value => new Uri(Uri.UnescapeDataString(value)))
				.ToList();
		}
	}
}
