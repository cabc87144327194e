/*
 * A data item whose presentation layout is held as a settable XML document.
 */
using System.ComponentModel;
using System.Xml;

namespace Mivotor.Chromeleon.Data
{
	public interface IDataPresentationLayout : IDataItem, INotifyPropertyChanged
	{
		XmlDocument XmlData { get; set;	}
	}
}
