namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Store of custom formulas, looked up by name.
	/// </summary>
	public interface ICustomFormulaSource
	{
		/// <summary>
		/// Gets a short name for the source to help identify it by the user.
		/// </summary>
		string SourceName { get; }

		/// <summary>
		/// Gets an extension to be used when writing formulae to file.
		/// </summary>
		string SourceExtension { get; }

		/// <summary>
		/// Adds a custom formula to this source.
		/// </summary>
		/// <param name="formula">The formula to add.</param>
		/// <returns>True if the formula was sucessfuly added.</returns>
		bool AddCustomFormula(ICustomFormula formula);

		/// <summary>
		/// Removes the custom formula from this source.
		/// </summary>
		/// <param name="name">The name of the formula to remove.</param>
		/// <returns>True if the formula was sucessfuly removed.</returns>
		bool RemoveCustomFormula(string name);

		/// <summary>
		/// Updates a custom formula in this source.
		/// </summary>
		/// <param name="formula">The formula to update.</param>
		/// <returns>True if the formula was sucessfuly updated.</returns>
		bool UpdateCustomFormula(ICustomFormula formula);

		/// <summary>
		/// Gets a specific formula.
		/// </summary>
		/// <param name="name">The name of formula to retrieve.</param>
		/// <returns>A custom formula.</returns>
		ICustomFormula GetCustomFormula(string name);

		/// <summary>
		/// Gets a selection of the available formulae.
		/// </summary>
		/// <returns>An enumeration of the selected custom formulae.</returns>
		System.Collections.Generic.IEnumerable<ICustomFormula> GetCustomFormulas();

		/// <summary>
		/// Notifies that something has externally changed the source.
		/// </summary>
		event CustomFormulaSourceChangedEventHandler SourceChanged;
	}
}
