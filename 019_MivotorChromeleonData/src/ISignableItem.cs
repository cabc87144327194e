using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A data item that can carry an electronic signature.
	/// </summary>
	public interface ISignableItem : IDataItem, INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the electronic signature of the item.
		/// </summary>
		IElectronicSignature ElectronicSignature { get; }
	}
}
