/*
 * Holds the single required Name used when MS raw data is imported. The getter throws until Name
 * is set, and the setter rejects null or empty strings, the same pattern as MSRawCreationMetadata.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.RawData.Properties;

namespace Mivotor.Chromeleon.RawData
{
	public class MSRawImportMetadata
	{
		private string m_Name;

		public string Name
		{
			get
			{
				if (m_Name == null)
				{
					string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMSMetadataValueNotInitializedFormat, "Name");
					throw new InvalidOperationException(message);
				}
				return m_Name;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("value");
				}

				m_Name = value;
			}
		}
	}
}
