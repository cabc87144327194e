using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Discovery.Client
{
	/// <summary>
	/// A procedure (eWorkflow) a data vault publishes in discovery: its URI, state, type and tags,
	/// and the instruments it is associated with.
	/// </summary>
	public class DiscoveryProcedureInfo
	{
		private readonly List<Uri> m_InstrumentUris = new List<Uri>();

		public DiscoveryProcedureInfo()
		{
			Tags = new List<string>();
		}

		public Uri ProcedureUri { get; set; }

		public string State { get; set; }

		public string Type { get; set; }

		public IList<string> Tags { get; set; }

		public IList<Uri> InstrumentUris
		{
			get { return m_InstrumentUris; }
		}
	}
}
