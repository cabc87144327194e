/*
 * A mutable holder for the throttling settings of one WCF host: the host name, a flag for separate
 * throttling settings, a maximum sessions value, and the configuration parameter names for
 * session, call and instance limits. It holds no logic, and every setter stores its value
 * unchanged, with no range or null check.
 */
namespace Mivotor.Chromeleon.Common.WcfHosts
{
	/// <summary>
	/// Default implementation of the interface <see cref="IWcfThrottleSetting"/>.
	/// </summary>
	internal sealed class WcfThrottleSetting : IWcfThrottleSetting
	{
		/// <summary>
		/// Defaults to 0 until set; zero or negative values are kept as given.
		/// </summary>
		private int m_MaxConcurrentSessionsConfigValue;
		/// <summary>
		/// The parameter name strings and the host name stay null until a caller sets them.
		/// </summary>
		private string m_ParamNameWcfThrottleMaxConcurrentSessions;
		private string m_WcfHostName;

		public WcfThrottleSetting()
		{
			// Matches the default for bool; a new instance starts without separate throttling
			// settings until a caller sets the flag.
			m_SupportsSeparateThrottlingSettings = false;
		}

		/// <summary />
		public string WcfHostName
		{
			get { return m_WcfHostName; }
			set { m_WcfHostName = value; }
		}

		private bool m_SupportsSeparateThrottlingSettings;

		/// <summary />
		public bool SupportsSeparateThrottlingSettings
		{
			get { return m_SupportsSeparateThrottlingSettings; }
			set { m_SupportsSeparateThrottlingSettings = value; }
		}

		/// <summary />
		public int MaxConcurrentSessionsConfigValue
		{
			get { return m_MaxConcurrentSessionsConfigValue; }
			set { m_MaxConcurrentSessionsConfigValue = value; }
		}

		/// <summary />
		public string ParamNameWcfThrottleMaxConcurrentSessions
		{
			get { return m_ParamNameWcfThrottleMaxConcurrentSessions; }
			set { m_ParamNameWcfThrottleMaxConcurrentSessions = value; }
		}

		private string m_ParamNameWcfThrottleMaxConcurrentCalls;

		/// <summary />
		public string ParamNameWcfThrottleMaxConcurrentCalls
		{
			get { return m_ParamNameWcfThrottleMaxConcurrentCalls; }
			set { m_ParamNameWcfThrottleMaxConcurrentCalls = value; }
		}

		private string m_ParamNameWcfThrottleMaxConcurrentInstances;

		/// <summary />
		public string ParamNameWcfThrottleMaxConcurrentInstances
		{
			get { return m_ParamNameWcfThrottleMaxConcurrentInstances; }
			set { m_ParamNameWcfThrottleMaxConcurrentInstances = value; }
		}
	}
}
