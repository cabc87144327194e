using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.Common.UserManagement.Data;

using ImportAPI=Brimerel.ImportFramework.BaseImportFramework;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Chromatogram of one channel, with its peaks, baselines and manual changes.
	/// </summary>
	public interface IChromatogram : IDataItem, INotifyPropertyChanged
	{
		/// <summary>
		/// When true, results are not recalculated from the processing method.
		/// </summary>
		bool HasFrozenResults { get; }

		/// <summary>
		/// True once peaks or baselines were edited by hand; ManipulationUser and
		/// ManipulationDateTime record who and when.
		/// </summary>
		bool Manipulated { get; }

		DateTimeOffset? ManipulationDateTime { get; }

		IIdentity ManipulationUser { get; }

		/// <summary>
		/// True when components were assigned to peaks by hand.
		/// </summary>
		bool ManuallyAssigned { get; }

		/// <summary>
		/// Imported results come from an external provider, with ImportType naming the kind.
		/// </summary>
		bool Imported { get; }

		string ImportType { get; }

		IPeakList Peaks { get; }

		/// <summary>
		/// True when the stored results must be rebuilt from the raw signal before use.
		/// </summary>
		bool RequiresRebuildUsingRawSignal { get; }

		IBaselineList Baselines { get; }

		ISignalReader SignalReader { get; }

		IProcessingMethod ProcessingMethod { get; }

		IInjection Injection { get; }

		IManualComponentAssignmentList ManualComponentAssignments { get; }

		/// <summary>
		/// Error from the last evaluation, or null when it succeeded.
		/// </summary>
		Exception Error { get; }

		/// <summary>
		/// IsEditable determines wether it generally makes sense to edit values and results of this chromatogram or not.
		/// In manipulations are in principle possible, the chromatogram is considered editable.
		/// The editability does not depend on the current state of the chromatogram.
		/// Note that you cannot edit while the chromatogram is busy, so you need to ensure the chromatogram is
		/// (no longer) busy before attempting that.
		/// </summary>
		bool IsEditable { get; }

		/// <summary>
		/// Gets the channel at which this chromatogram is found
		/// </summary>
		IChannel Channel
		{
			get;
		}

		/// <summary>
		/// Gets the Signal to tht this chromatogram belongs
		/// </summary>
		ISignal Signal
		{
			get;
		}

		/// <summary>
		/// Baseline under the given time, if one covers it.
		/// </summary>
		IBaseline GetBaseline(double time);

		/// <summary>
		/// For a rider peak, the main peak it sits on.
		/// </summary>
		IPeak GetMainPeak(IPeak riderPeak);

		/// <summary>
		/// Neighbouring main peaks; rider peaks are skipped.
		/// </summary>
		IPeak GetPreviousMainPeak(IPeak peak);

		IPeak GetNextMainPeak(IPeak peak);

		/// <summary>
		/// All edits go through an editor; nothing takes effect until the editor's Commit.
		/// </summary>
		IChromatogramEditor CreateEditor();

		/// <summary>
		/// Snapshot of the current state; pass the same object to RestoreFromMemento to undo.
		/// </summary>
		object CreateMemento();

		void RestoreFromMemento(object memento);

		/// <summary>
		/// Raised after results, assignments or the peak list change, so views can refresh.
		/// </summary>
		event EventHandler PrimaryResultsChanged;
		event EventHandler ComponentAssignmentsChanged;
		event EventHandler PeakListChanged;

		/// <summary>
		/// Indicates whether the chromatogram uses values that were imported
		/// by an external provider
		/// </summary>
		bool UsesImportedResults { get; }

		/// <summary>
		/// Gets the values that have been injected into the data system via the Data Import Interface.
		/// </summary>
		/// <param name="category">Only values belonging to this category will be returned, or NULL
		/// if all values are to be returned</param>
		IEnumerable<ImportAPI.Interfaces.IAdditionalValueMetaData> GetImportedVariablesMetaData(ImportAPI.ImportCategory category);
	}
}
