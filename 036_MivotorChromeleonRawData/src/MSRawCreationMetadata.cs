/*
 * Holds the three required strings used when MS raw data is created. Each getter throws
 * InvalidOperationException, with a resource message naming the property, until its value has been
 * set. Each setter rejects null or empty input, so a successful read never returns null or an
 * empty string.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.RawData.Properties;

namespace Mivotor.Chromeleon.RawData
{
	public class MSRawCreationMetadata
	{
		private string m_Name;
		private string m_DetectorDevice;
		private string m_DriverId;

		public string Name
		{
			get
			{
				// A null field means the setter was never called, because the setter cannot store
				// null.
				if (m_Name == null)
				{
					string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMSMetadataValueNotInitializedFormat, "Name");
					throw new InvalidOperationException(message);
				}
				return m_Name;
			}            
			set
			{
				// The exception's message is the literal "value", not a parameter name.
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("value");
				}

				m_Name = value;
			}
		}

		public string DetectorDevice
		{
			get
			{
				if (m_DetectorDevice == null)
				{
					string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMSMetadataValueNotInitializedFormat, "DetectorDevice");
					throw new InvalidOperationException(message);
				}
				
				return m_DetectorDevice;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("value");
				}

				m_DetectorDevice = value;
			}
		}

		public string DriverId
		{
			get
			{
				if (m_DriverId == null)
				{
					string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMSMetadataValueNotInitializedFormat, "DriverId");
					throw new InvalidOperationException(message);
				}
				return m_DriverId;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException("value");
				}

				m_DriverId = value;
			}
		}
	}
}
