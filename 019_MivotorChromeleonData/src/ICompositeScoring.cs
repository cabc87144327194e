using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	public interface ICompositeScoring : INotifyPropertyChanged
	{
		/// <summary>
		/// Indexer for the inner scoring methods
		/// </summary>
		/// <param name="type">Specifies the scoring type</param>
		/// <returns>The required inner scoring method</returns>
		IScoringMethod this[ScoringType type] { get; }

		/// <summary>
		/// Gets the settings required for the selected inner scoring methods
		/// </summary>
		IEnumerable<IScoringMethod> RequiredMethods { get; }

		/// <summary>
		/// Gets the pass threshold
		/// </summary>
		Mivotor.Chromeleon.Common.DataTypes.INumericValue PassThreshold { get; }
		/// <summary>
		/// Gets the fail threshold
		/// </summary>
		Mivotor.Chromeleon.Common.DataTypes.INumericValue FailThreshold { get; }
	}
}
