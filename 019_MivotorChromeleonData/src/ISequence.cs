using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A sequence of injections queued for order, location, and index.
	/// </summary>
	public partial interface ISequence : ILockableItem, IParentItem, ISignableItem, INotificationItem
	{
		/// <summary>
		/// Name of the instrument the sequence is assigned to.
		/// </summary>
		string Instrument
		{
			get; set;
		}

		/// <summary>
		/// Name of the server hosting the instrument.
		/// </summary>
		string Server
		{
			get; set;
		}

		/// <summary>
		/// Address of the instrument; kept next to the Instrument and Server names.
		/// </summary>
		Uri InstrumentUri
		{
			get; set;
		}

		/// <summary>
		/// Display title of the sequence.
		/// </summary>
		string Title
		{
			get; set;
		}

		/// <summary>
		/// Gets or sets the preferred channel to be used.
		/// This has no effect if a non existing channel name is used,
		/// or if a processing method explicitly names the channel.
		/// This setting may also be overwritten by a channel setting
		/// in a processing method.
		/// </summary>
		string PreferredChannel
		{
			// Only a hint: a processing method naming a channel takes precedence, and an unknown
			// name is ignored rather than rejected.
			get; set;
		}

		/// <summary>
		/// Gets the injection list.
		/// </summary>
		/// <value>The injection list.</value>
		IInjectionList Injections
		{
			// The injection list is owned by the sequence and exposed read-only; edit its
			// contents, not the reference.
			get;
		}

		/// <summary>
		/// Gets the process method list.
		/// </summary>
		/// <value>The process method list.</value>
		IProcessingMethodList ProcessingMethods
		{
			// Processing methods stored with this sequence.
			get;
		}

		/// <summary>
		/// Gets the instrument method list.
		/// </summary>
		/// <value>The instrument method list.</value>
		IInstrumentMethodList InstrumentMethods
		{
			// Instrument methods stored with this sequence.
			get;
		}

		/// <summary>
		/// Gets the Report Definition List
		/// </summary>
		IReportDefinitionList ReportDefinitions
		{
			// Report definitions stored with this sequence; PreferredReportDefinitionName must
			// match one of these or setting it throws.
			get;
		}

		/// <summary>
		/// Gets the data presentation layout list.
		/// </summary>
		/// <value>The data presentation layout list.</value>
		IDataPresentationLayoutList DataPresentationLayouts
		{
			// Data presentation layouts stored with this sequence;
			// PreferredDataPresentationLayoutName must match one of these or setting it throws.
			get;
		}

		/// <summary>
		/// Gets the spectra library list.
		/// </summary>
		/// <value>The spectra library list.</value>
		ISpectraLibraryList SpectraLibraries
		{
			// Spectra libraries stored with this sequence.
			get;
		}

		/// <summary>
		/// Gets the associated files list.
		/// </summary>
		/// <value>The associated files list.</value>
		IAssociatedFileList AssociatedFiles
		{
			// Files attached to this sequence.
			get;
		}

		IElectronicReportList ElectronicReports
		{
			// Electronic reports stored with this sequence; the list is exposed read-only.
			get;
		}

		/// <summary>
		/// Gets or sets the preferred report definition name.
		/// </summary>
		/// <value>The preferred report definition name.</value>
		/// <exception cref="ArgumentException">Thrown if a report definition with the given
		/// name is not found.</exception>
		string PreferredReportDefinitionName { get; set; }

		/// <summary>
		/// Gets or sets the preferred report definition.
		/// </summary>
		/// <value>The preferred report definition.</value>
		/// <exception cref="ArgumentException">Thrown if a report definition with the given
		/// name of the value to be set is not found.</exception>
		IReportDefinition PreferredReportDefinition { get; set; }

		/// <summary>
		/// Gets or sets the preferred data presentation layout name.
		/// </summary>
		/// <value>The preferred data presentation layout name.</value>
		/// <exception cref="ArgumentException">Thrown if a data presentation layout with the given
		/// name is not found.</exception>
		string PreferredDataPresentationLayoutName { get; set; }
		
		/// <summary>
		/// Gets or sets a data presentation layout.
		/// </summary>
		/// <value>The preferred data presentation layout.</value>
		/// <exception cref="ArgumentException">Thrown if a data presentation layout with the given
		/// name of the value to be set is not found.</exception>
		IDataPresentationLayout PreferredDataPresentationLayout { get; set; }

		/// <summary>
		/// Gets the custom fields.
		/// </summary>
		/// <value>The custom fields.</value>
		ICustomFieldCollection CustomFields { get; }

		/// <summary>
		/// Gets the custom field values.
		/// </summary>
		/// <value>The custom field values.</value>
		ICustomFieldValueCollection CustomFieldValues { get; }

		/// <summary>
		/// When the procedure was started, this is the copy of the procedure
		/// that was submitted.
		/// </summary>
		IProcedure OriginalProcedure { get; }

		/// <summary>
		/// Name of the table layout used to present the sequence results and 
		/// to edit samples.
		/// </summary>
		string TableLayout { get; set; }

		/// <summary>
		/// Tells whether the table layout has been manually set or from the procedure.
		/// </summary>
		bool TableLayoutIsDefault { get; set; }

		/// <summary>
		/// Change the table layout atomically, setting both in one operation.
		/// </summary>
		void SetTableLayout(string layout, bool isDefault, bool implicitUpdate = false);

		/// <summary>
		/// Allow setting the different signature states for the different states
		/// of a sequence when it is published, first within the
		/// sequence object list.
		/// </summary>
		SignatureStatus DesignatedSignatureStates { get; set; }

		/// <summary>
		/// Used to revert to a previous version of a sequence table layout and injections.
		/// </summary>
		/// <remarks>All other changes to the sequence object such as a change in the report or
		/// a custom field value or additional documents are not affected by revert.</remarks>
		/// <param name="versionNumber">Minor version number will be decreased by one for 
		/// each step. Major version number remains untouched.</param>
		/// <param name="injectionsOnly">If true, then the sequence table layout is left unchaged.</param>
		/// <exception cref="System.InvalidOperationException">When the specified version number cannot 
		/// be reverted to.</exception>
		void Revert(int versionNumber, bool injectionsOnly);

		/// <summary>
		/// Replaces the entire sequence with the replacement but retains former raw data.
		/// </summary>
		/// <param name="replacedSequence">The replacement sequence to be drawn from.
		/// The replacement sequence should live in another data source as this current
		/// sequence that is injected at the location of the replaced sequence.</param>
		/// <param name="copyOptions">copy options.</param>
		/// <param name="progressCallback">A progress callback method.</param>
		/// <returns>The replacement sequence which is modified then.</returns>
		ISequence ReplaceKeepRawData(ISequence replacedSequence, CopyOptions copyOptions,
			CopyProgressCallback progressCallback);

		/// <summary>
		/// Gets or sets a value indicating whether the sequence has had data imported
		/// from another source.
		/// </summary>
		/// <value>True, when the sequence is was imported</value>
		bool Imported { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the sequence was created by a qualification run.
		/// </summary>
		/// <value>True, when the sequence was created by a qualification run</value>
		bool CreatedByQualificationRun { get; set; }
		
		/// <summary>
		/// Used to remove all the imported data from a sequence and convert it into a normal sequence.
		/// </summary>
		void RemoveAllImportedData();

		/// <summary>Gets or sets a value indicating whether this sequence presents imported results even if not imported.</summary>
		bool DisplayingImportedResults { get; set; }

		/// <summary>Use this property to communicate changes before publishing DisplayingImportedResults.</summary>
		bool HasChangedDisplayingImportedResults { get; set; }
	}
}
