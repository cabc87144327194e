/*
 * Exception type with only a parameterless constructor.
 */
using System;
using System.Xml.Serialization;

namespace Mivotor.VWD3000
{
	internal class ConfigurationErrorException : Exception
	{
		public ConfigurationErrorException()
			: base()
		{
		}
	}
}
