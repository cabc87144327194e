/*
 * Reads the "CommandTimeout" application setting each time GetTimeout is called. It returns the
 * parsed integer, or 30 when the setting is missing or not an integer. Values such as negatives
 * are returned unchanged.
 */
using System.Configuration;

namespace Mivotor.Chromeleon.Data.Server
{
	internal class CommandTimeoutConfig : ICommandTimeoutConfig
	{
		private static readonly string CommandTimeoutAppSettingKey = "CommandTimeout";

		public CommandTimeoutConfig()
		{
		}

		public int GetTimeout()
		{
			var commandTimeoutSetting = ConfigurationManager.AppSettings[CommandTimeoutAppSettingKey];

			const int DefaultTimeout = 30;
			int timeout;
			if (!int.TryParse(commandTimeoutSetting, out timeout))
			{
				return DefaultTimeout; // default
			}

			return timeout;
		}
	}
}
