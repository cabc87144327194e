using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// This item is a part of a procedure. It defines the sequence, operation mode, and instruments that will be used.
	/// </summary>
	public interface ISequenceDefinition : IParentItem, INotificationItem
	{
		/// <summary>
		/// Free-text description carried into the created sequence.
		/// </summary>
		string Description
		{
			get; set;
		}

		/// <summary>
		/// Location where the sequence will be created.
		/// </summary>
		string SequenceLocation
		{
			get; set;
		}

		/// <summary>
		/// Name given to the created sequence.
		/// </summary>
		string SequenceName
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the preferred channel to be used.
		/// This has no effect if a non existing channel name is used,
		/// or if a processing method explicitly names the channel.
		/// This procedure setting may be overwritten by a sequence 
		/// or a channel setting in a processing method.
		/// </summary>
		string PreferredChannel
		{
			// Lowest-priority channel hint: both the sequence setting and a processing method
			// channel override it.
			get; set;
		}

		string PreferredReportDefinition
		{
			// Name of the report definition the procedure prefers; see
			// SaveLinkToPreferredReportDefinition for whether it is linked on injection.
			get; set;
		}

		/// <summary>
		/// true: When the sequence is injected, then the sequence is linked 
		/// with the procedures preferred report definition.
		/// false: The sequence retains the report definition that is defined in the sequence.
		/// </summary>
		bool SaveLinkToPreferredReportDefinition
		{
			// Decides whether PreferredReportDefinition replaces the sequence's own report
			// definition on injection.
			get; set;
		}

		string PreferredDataPresentationLayout
		{
			// Name of the preferred data presentation layout; linking on injection is controlled
			// by SaveLinkToPreferredDataPresentationLayout.
			get; set;
		}

		/// <summary>
		/// true: When the sequence is injected, then the sequence is linked with the procedures
		/// preferred data presentation layout.
		/// false: The sequence retains the data presentation layout that is defined in the sequence.
		/// </summary>
		bool SaveLinkToPreferredDataPresentationLayout
		{
			get; set;
		}

		/// <summary>
		/// Allow setting the different signature states for the different states
		/// of a sequence when it is published, first within the procedure object.
		/// </summary>
		SignatureStatus DesignatedSignatureStates
		{
			get; set;
		}

		ISingleInjection SingleInjection
		{
			// Options used when the procedure creates a single injection instead of a full
			// sequence.
			get;
		}

		/// <summary>
		/// Gets or sets a value indicating whether [enable smart startup].
		/// </summary>
		/// <value>
		/// <c>true</c> if [enable smart startup]; otherwise, <c>false</c>.
		/// </value>
		bool EnableSmartStartup { get; set; }

		IAssociatedInstrumentList AssociatedInstruments
		{
			// Instruments associated with the procedure.
			get;
		}

		IAssociatedFileList AssociatedFiles
		{
			// Files passed on to the created sequence.
			get;
		}

		/// <summary>
		/// Gets the associated process method list.
		/// Pass on a sequence. Preferred setting is the first in the list.
		/// </summary>
		/// <value>The associated process method list.</value>
		IExtendedBindingList<IAssociatedMethod<IProcessingMethod>> AssociatedProcessingMethods
		{
			get;
		}

		/// <summary>
		/// Gets the associated instrument method list.
		/// Set of methods of the same type, where there cannot be more than
		/// one preferred setting.
		/// </summary>
		/// <value>The associated instrument method list.</value>
		IExtendedBindingList<IAssociatedMethod<IInstrumentMethod>> AssociatedInstrumentMethods
		{
			get;
		}

		/// <summary>
		/// Gets the associated report definition list.
		/// </summary>
		/// <value>The associated report definition list.</value>
		IExtendedBindingList<IAssociatedMethod<IReportDefinition>> AssociatedReportDefinitions
		{
			get;
		}

		IExtendedBindingList<IAssociatedMethod<IDataPresentationLayout>> AssociatedDataPresentationLayouts
		{
			// Data presentation layouts offered for the created sequence.
			get;
		}

		IExtendedBindingList<IAssociatedMethod<ISpectraLibrary>> AssociatedSpectralLibraries
		{
			// Spectral libraries offered for the created sequence.
			get;
		}

		ISequenceLayout Layout
		{
			// Table layout and bracketing rules used to build the sequence.
			get;
		}

		ICustomFieldCollection CustomFields
		{
			// Custom field definitions for the created sequence.
			get;
		}

		ICustomFieldValueCollection CustomFieldValues
		{
			// Values of the custom fields for the created sequence.
			get;
		}

		/// <summary>
		/// Whether the sequence is stored in the default data vault.
		/// </summary>
		bool UseDefaultDataVault { get; set; }

		IList<ICustomFormula> CustomFormulas
		{
			// Custom formulas defined by the procedure.
			get;
		}
	}
}
