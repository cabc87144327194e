using System.ComponentModel;
using System.Xml;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Provides access to an XML document and generation of a report.
	/// </summary>
	public interface IReportDefinition : IDataItem, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the xml data.
		/// </summary>
		/// <value>The xml data.</value>
		XmlDocument XmlData { get; }
	}
}
