using System;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A reference to a spectral library used by library screening
	/// </summary>
	public interface IScreeningLibraryReference : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="IScreeningLibraryReference"/> is active.
		/// </summary>
		/// <value>
		/// 	<c>true</c> if active; otherwise, <c>false</c>.
		/// </value>
		bool IsActive { get; set; }
		
		/// <summary>
		/// Gets or sets the URL of the library.
		/// </summary>
		/// <value>URL</value>
		Uri Url { get; set; }
	}
}
