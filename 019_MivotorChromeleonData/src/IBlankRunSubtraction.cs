/*
 * Holds a settable blank-run subtraction mode and a fixed injection.
 */
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface IBlankRunSubtraction : INotifyPropertyChanged
	{
		BlankRunSubtractionMode SubtractionMode { get; set; }
		IInjection FixedInjection { get; set; }
	}
}
