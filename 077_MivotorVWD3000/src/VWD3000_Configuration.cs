/*
 * Reads driver settings from an XML configuration string held in memory, using XPath lookups for
 * each query. Uncached queries parse the string anew on every call. The detector flags and the
 * detector type are cached in nullable fields after their first read. Setting XML clears those
 * caches, so later queries read the new text. The 100 Hz and 200 Hz capabilities come from a
 * registry value. Its key is built from the USB address, or from a fixed demo name when the
 * emulator is needed.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using Mivotor.VWD3000;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Mivotor.VWD3000
{
	internal class VWD3000_Configuration
	{
		private string							m_configuration;
		/// <summary>
		/// Null means the flag has not yet been read from the current XML.
		/// </summary>
		private bool?							m_isDACBoardConfigured;
		private bool?							m_isVISLampConfigured;
		private bool?							m_isUVLampConfigured;
		private bool?							m_isAdditionalDebugInfoConfigured;
		private bool?							m_isVWD3100;

		internal VWD3000_Configuration(string xml)
		{
			SetXML(xml);
		}

		/// <summary>
		/// Resetting every cache before storing the text keeps later queries from returning answers
		/// taken from the previous XML.
		/// </summary>
		private void SetXML(string xml)
		{
			m_isDACBoardConfigured			= null;
			m_isVISLampConfigured			= null;
			m_isUVLampConfigured			= null;
			m_isAdditionalDebugInfoConfigured = null;
			m_isVWD3100						= null;

			m_configuration					= xml;
		}

		internal string XML
		{
			get { return m_configuration; }
			set { SetXML(value);  }
		}

		internal string DeviceName(string selector)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			// Matches any element whose id attribute equals selector, then takes its Name child;
			// that child is expected to exist.
			XmlNode node = doc.SelectSingleNode( "//*[@id=\"" + selector + "\"]/Name");
			return node.InnerText;
		}

		internal string SignalUnit(string selector, string defaultUnit)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			XmlNode node = doc.SelectSingleNode( "//*[@id=\"" + selector + "\"]/Unit");
			// A missing Unit element falls back to the caller's default rather than failing.
			if (node == null)
				return defaultUnit;
			
			return node.InnerText;
		}

		internal double SignalFactor(string selector)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			XmlNode node = doc.SelectSingleNode( "//*[@id=\"" + selector + "\"]/Factor");
			if (node == null)
				return 1.0;
			
			// Invariant culture makes "0.5" parse as 0.5 whatever the machine's decimal separator;
			// a missing Factor means no scaling, 1.0.
			return double.Parse( node.InnerText, CultureInfo.InvariantCulture);
		}

		internal bool IsDeviceEnabled(string selector)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			XmlNode node = doc.SelectSingleNode( "//*[@id=\"" + selector + "\"]/Enabled");
			// Only the exact text "True" enables the device; "true" or a missing element gives
			// false.
			return (node != null && node.InnerText == "True");
		}

		internal bool Allows100Hz()
		{
			try
			{
				// GetValue returns the default 0 when the value is absent, but null when the key
				// is absent; casting null or a non-integer value throws, and the catch turns that
				// into false.
				int val = (int) Registry.GetValue( RegKey(), RegValue(), 0 );
				// Bit 0 grants 100 Hz and bit 1 grants 200 Hz; for example, 3 allows both and 2
				// allows only 200 Hz.
				if ((val & 0x01) == 0x01)
					return true;
			}
			catch {}    // the key seems to be not present or value not configured...
			return false; 
		}
		internal bool Allows200Hz()
		{
			try
			{
				int val = (int) Registry.GetValue( RegKey(), RegValue(), 0 );
				if ((val & 0x02) == 0x02)
					return true;
			}
			catch {} // the key seems to be not present or value not configured...
			return false; 
		}

		internal string RegKey()
		{
			string address = UsbAddress;
			// In emulator mode the fixed demo key is used whatever the configured address is.
			if (NeedsEmulator)
				address = "VWD-Demo";
			return "HKEY_LOCAL_MACHINE\\Software\\Mivotor\\Chromeleon\\Drivers\\" + address;
		}
		internal string RegValue()
		{
			return "FeatureCapabilities";
		}

		internal bool IsDACBoardConfigured()
		{
			if (m_isDACBoardConfigured.HasValue)
				return m_isDACBoardConfigured.Value;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			// The path is absolute, so the root element must be Configuration and the DACBoard
			// element must exist.
			XmlNode node = doc.SelectSingleNode(@"Configuration/Driver/Detector/DACBoard");
			m_isDACBoardConfigured = (node.InnerText == "True");

			return m_isDACBoardConfigured.Value;
		}

		internal bool IsVISLampConfigured()
		{
			if (m_isVISLampConfigured.HasValue)
				return m_isVISLampConfigured.Value;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			XmlNode node = doc.SelectSingleNode(@"Configuration/Driver/Detector/VISLamp");
			m_isVISLampConfigured = (node.InnerText == "True");

			return m_isVISLampConfigured.Value;
		}

		internal bool IsUVLampConfigured()
		{
			if (m_isUVLampConfigured.HasValue)
				return m_isUVLampConfigured.Value;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			XmlNode node = doc.SelectSingleNode(@"Configuration/Driver/Detector/UVLamp");
			m_isUVLampConfigured = (node.InnerText == "True");

			return m_isUVLampConfigured.Value;
		}

		internal bool IsAdditionalDebugInfoConfigured()
		{
			if (m_isAdditionalDebugInfoConfigured.HasValue)
				return m_isAdditionalDebugInfoConfigured.Value;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			XmlNode node = doc.SelectSingleNode(@"Configuration/Driver/Detector/AdditionalDebugInfo");
			m_isAdditionalDebugInfoConfigured = (node.InnerText == "True");

			return m_isAdditionalDebugInfoConfigured.Value;
		}

		internal bool IsSensorExpansionBoardConfigured()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			// Unlike the detector flags, a missing SEBoard entry simply means no board.
			XmlNode node = doc.SelectSingleNode(@"Configuration/Driver/SEBoard/Available");

			if (node == null)
				return false;

			return (node.InnerText == "True");
		}

		internal bool IsVWD3100()
		{
			if (m_isVWD3100.HasValue)
				return m_isVWD3100.Value;

			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			XmlNode node = doc.SelectSingleNode(@"Configuration/Driver/Detector/Type");
			// A missing Type counts as VWD-3100; any other text makes the detector a VWD-3400.
			if (node == null || node.InnerText == "VWD-3100")//VWD-3100 is the default
			{
				m_isVWD3100 = true;
				return true;
			}

			m_isVWD3100 = false;
			return false;
		}

		internal bool IsVWD3400()
		{
			return !IsVWD3100();
		}

		internal string UsbAddress
		{
			get 
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(XML);
				XmlNode node = doc.SelectSingleNode( @"Configuration/Driver/General/Connection/Address");
				string usbAddress = node.InnerText;
				
				return usbAddress; 
			}
		}

		internal bool NeedsEmulator
		{
			get
			{
				// An empty address forces the emulator without consulting VirtualMode.
				if (String.IsNullOrEmpty(UsbAddress))
				{
					return true;
				}

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(XML);
				XmlNode node = doc.SelectSingleNode( @"Configuration/Driver/General/VirtualMode/State");
				// Only the exact state "read" selects virtual mode.
				bool bVirtualMode = (node.InnerText == "read");

				return bVirtualMode; 
			}
		}

		internal string DemoFilePath(string demoFileName)
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(XML);
			XmlNode node = doc.SelectSingleNode( @"Configuration/Driver/General/VirtualMode/FileName");
			string demofilePath = "";
			// An empty string is returned when FileName is missing or empty. The configured name
			// then only switches the demo file on.
			if (node !=null)
			{
				if (!String.IsNullOrEmpty( node.InnerText ))
				{
					string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					// A non-empty demoFileName overrides the configured name; both are resolved
					// against the directory of the executing assembly.
					if (String.IsNullOrEmpty(demoFileName))
					{
						demofilePath = Path.Combine(path, node.InnerText);
					}
					else
					{
						demofilePath = Path.Combine(path, demoFileName);
					}
				}
			}

			return demofilePath;
		}
	}
}
