/*
 * Holds the current and next injection for one injector/device pair. Driver code edits them as
 * MyInjection, while the framework reads them through IICInjectionInfo2.
 */
using Agilent.InstrumentControl.Interface;

namespace Agilent.ICF.Driver
{
	internal class MyInjectionInfo : IICInjectionInfo2
	{
		private MyInjection m_injection;
		private MyInjection m_nextInjection;
		private string m_injectorID;
		private string m_deviceID;

		public MyInjectionInfo(string injectorID, string deviceID)
		{
			m_injectorID = injectorID;
			m_deviceID = deviceID;
		}

		public MyInjection Injection
		{
			get { return m_injection; }
			set { m_injection = value; }
		}

		public MyInjection NextInjection
		{
			get { return m_nextInjection; }
			set { m_nextInjection = value; }
		}

		public string DeviceID
		{
			get { return m_deviceID; }
		}

		/// <summary>
		/// This explicit implementation returns the same object as the public Injection property,
		/// typed as IICInjection.
		/// </summary>
		IICInjection IICInjectionInfo2.Injection
		{
			get { return m_injection; }
		}

		public string InjectorID
		{
			get { return m_injectorID; }
		}

		IICInjection IICInjectionInfo2.NextInjection
		{
			get { return m_nextInjection; }
		}

		/// <summary>
		/// Deep copy: the injections are cloned rather than shared, so edits to the clone's
		/// injections leave the original untouched. Null injections stay null.
		/// </summary>
		public MyInjectionInfo Clone()
		{
			MyInjectionInfo clone = new MyInjectionInfo(m_injectorID, m_deviceID);
			if (m_injection != null)
				clone.m_injection = m_injection.Clone();
			if (m_nextInjection != null)
				clone.m_nextInjection = m_nextInjection.Clone();
			return clone;
		}

		public void Copy(MyInjectionInfo source)
		{
			m_injectorID = source.m_injectorID;
			m_deviceID = source.m_deviceID;
			// Copy also clones the source's injections, so this object never shares them with the
			// source.
			m_injection = source.m_injection != null ? source.m_injection.Clone() : null;
			m_nextInjection = source.m_nextInjection != null ? source.m_nextInjection.Clone() : null;
		}
	}
}
