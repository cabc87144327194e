/*
 * Builds parameter names from an index with the invariant culture, so 0 gives "P0" and 12 gives
 * "P12". Negative indexes throw ArgumentException.
 */
using System;
using System.Globalization;

namespace Mivotor.Chromeleon.Data.Server
{
	internal static class ParameterFormatter
	{
		private const string ParameterNameFormat = "P{0}";

		public static string FormatName(int parameterOffset)
		{
			if (parameterOffset < 0)
			{
				throw new ArgumentException();
			}

			return string.Format(CultureInfo.InvariantCulture, ParameterNameFormat, parameterOffset);
		}
	}
}
