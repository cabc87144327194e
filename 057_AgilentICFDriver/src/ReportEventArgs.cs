/*
 * Event data holding one report line, set once at construction and exposed read-only.
 */
using System;

namespace Agilent.ICF.Driver
	{
	public class ReportEventArgs : EventArgs
		{
		private readonly string m_reportLine;

		public ReportEventArgs(string reportLine)
			{
			// Stored as given; null is not rejected.
			m_reportLine = reportLine;
			}

		/// <summary>
		/// Get the report line.
		/// </summary>
		public string ReportLine
			{
			get
				{
				return m_reportLine;
				}
			}
		}
	}
