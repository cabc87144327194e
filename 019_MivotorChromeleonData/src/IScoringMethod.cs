using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The scoring method,liked to a spectra library definition.
	/// </summary>
	public interface IScoringMethod : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="IScoringMethod"/> required.
		/// </summary>
		/// <value>
		/// <c>true</c> if required; otherwise, <c>false</c>.
		/// </value>
		bool Required { get; set; }

		/// <summary>
		/// Gets the type of the scoring.
		/// </summary>
		/// <value>The type of the scoring.</value>
		ScoringType ScoringType { get; }

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <value>The parameters.</value>
		IEnumerable<Mivotor.Chromeleon.Common.DataTypes.IValue> Parameters { get; }
	}
}
