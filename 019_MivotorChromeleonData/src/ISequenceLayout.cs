namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Layout information for allowing a sequence to be created out of a procedure.
	/// Allows control of bracketing and which fields are displayed in what order.
	/// </summary>
	public interface ISequenceLayout : IParentItem
	{
		/// <summary>
		/// layout name of the table layout used to present and edit samples
		/// </summary>
		string TableLayout
		{
			get; set;
		}

		bool UseBracketAfterSequenceHeader
		{
			// Read-only; whether a bracket follows the sequence header.
			get;
		}

		int MaxSamplesPerBracket
		{
			// Upper limit of samples placed in one bracket.
			get; set;
		}

		int MaxBrackets
		{
			// Upper limit of brackets in the created sequence.
			get; set;
		}

		int NumberOfAlternatingBrackets
		{
			// Number of bracket variants used in rotation.
			get; set;
		}

		IFieldCollection Fields
		{
			get;
		}

		ICustomFieldCollection CustomFields
		{
			get;
		}

		IProcedureSampleList Samples
		{
			// Sample rows used to fill the layout.
			get;
		}
	}
}
