using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// SingleInjection interface to allow setting SingleInjection Options from procedure code
	/// </summary>
	public interface ISingleInjection : INotifyPropertyChanged
	{
		/// <summary>
		/// If set, the SingleInjection will be added to the currently selected sequence.
		/// </summary>
		bool AppendToExistingSequence { get; set; }
		/// <summary>
		/// If set, a header block will be included in the new sequence to be created for the SingleInjection
		/// </summary>
		bool IncludeHeaderBlock { get; set; }
		/// <summary>
		/// If set, a bracket block will be included in the new sequence to be created for the SingleInjection
		/// </summary>
		bool IncludeBracketBlock { get; set; }
		/// <summary>
		/// If set, a footer block will be included in the new sequence to be created for the SingleInjection
		/// </summary>
		bool IncludeFooterBlock { get; set; }
	}
}
