/*
 * A switchable spectra filter whose formula and query model change together through Update.
 */
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface ICustomSpectraFilter : INotifyPropertyChanged
	{
		bool IsActive { get; set; }
		string ChromeleonFormula { get; }
		string QueryModel { get; }
		void Update(string formula, string queryModel);
	}
}
