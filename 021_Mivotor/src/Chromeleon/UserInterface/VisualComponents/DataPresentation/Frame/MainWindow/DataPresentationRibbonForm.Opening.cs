/*
 * Opens the data presentation form on a sequence, a query, a workflow item or a standalone method,
 * library or report, and tears all of that down again in Dispose. After its argument checks, each
 * Open method calls InitializeFor, restricts the navigator's categories, then fills the shared
 * ContextHelper with the current sample, channel, layout, report or method; most also publish a
 * CustomFormulaBroker in the environment context under the key "customFormulaData". Sequence and
 * query opening choose each selection through a chain of fallbacks. Dispose reverses the setup: it
 * unhooks events, closes or detaches the transaction context, releases chromatogram caches and
 * disposes owned parts, swallowing each failure so the rest of the teardown still runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;
using Mivotor.Chromeleon.Evaluation.ReportCategories.CompositeScoring;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using ISignal = Mivotor.Chromeleon.Data.ISignal;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
	internal partial class DataPresentationRibbonForm : RibbonForm, IDataPresentationFrameControls
	{
		#region Constructor & Destructor

		/// <summary>
		/// Only the managed branch does work; every owned part is disposed through TryDispose, so
		/// one part throwing does not stop the others from being released before base.Dispose runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The user profile and maintenance window events live on a static class and a
				// singleton, so they are unhooked first; otherwise those publishers would keep a
				// reference to this form after it closes.
				Mivotor.Chromeleon.Common.UserProfiles.UserProfiles.PropertyChanged -= new PropertyChangedEventHandler(OnUserProfilesPropertyChanged);
				Mivotor.Chromeleon.CommonControls.MaintenanceWindow.MaintenanceWindowMonitor.Instance.MaintenanceWindowChanged -= new EventHandler(OnMaintenanceWindowStatusChanged);
				// The broker field is cleared after disposal so a repeated Dispose call skips it.
				if (m_CustomFormulaBroker != null)
				{
					TryDispose(m_CustomFormulaBroker);
					m_CustomFormulaBroker = null;
				}
				if (m_InstrumentConnectionManager != null)
				{
					if (m_InstrumentConnectionManager.SelectedInstrument != null)
					{
						m_InstrumentConnectionManager.SelectedInstrument.SequenceTransitStateChanged -= new EventHandler<SequenceTransitEventArgs>(OnInstrumentSequenceTransitStateChanged);
					}
					// The instrument URI is cleared before the manager is disposed, after the
					// sequence transit handler has been removed from the selected instrument.
					m_InstrumentConnectionManager.Uri = null;
					TryDispose(m_InstrumentConnectionManager);
				}
				//Verify if this is the origin of the transaction context.  If not, close the 
				//original context 
				if (m_LocalContext)
				{
					// With a local context, the sub context is only detached from the shared
					// multi-transaction context held by the item cache; in the other case the
					// context is closed outright with this form as the closing owner.
					MultiTransactionContext item = ItemCache.TransactionContext as MultiTransactionContext;
					if (item != null)
					{
						item.RemoveSubTransactionContext(m_TransactionContext);
					}
				}
				else if (m_TransactionContext != null)
				{
					DataTransactionContext.CloseContext(m_TransactionContext, this);
				}
				TryDispose(m_PropertyWindow);
				TryDispose(m_RibbonTabGroupManager);
				// The frame control is taken out of the form's Controls collection before disposal
				// and the field is nulled, so a repeated call skips it.
				if (m_FrameControl != null)
				{
					base.Controls.Remove(m_FrameControl);
					TryDispose(m_FrameControl);
					m_FrameControl = null;
				}

				if (components != null)
				{
					TryDispose(components);
				}

				if (m_EnvironmentManager != null)
				{
					TryDispose(m_EnvironmentManager);
				}
				//Unregister Cache For current Sequence if applicable
				Mivotor.Chromeleon.Data.ISequence currentSequence = this.ContextHelper.CurrentSequence;
				// The current sequence is read here, while the environment is still alive, because
				// m_Environment is disposed last; cache unregistration uses the sequence Id as its
				// key.
				if (currentSequence != null)
				{
					((INotifyPropertyChanged)currentSequence.ElectronicSignature).PropertyChanged -= new PropertyChangedEventHandler(OnElectronicSignature_PropertyChanged);
					currentSequence.PropertyChanged -= new PropertyChangedEventHandler(OnSequence_PropertyChanged);
					try
					{
						ChromatogramCacheManager.ClearCacheMode(currentSequence);
						CompositeScoringResultCache.UnregisterCache(currentSequence.Id.ToString());
					}
					catch
					{
					}
				}
				// Obsolete chromatogram bindings are released even when no sequence is current,
				// and any exception from this step or from the memory-threshold flush is ignored.
				try
				{
					ChromatogramCacheManager.ReleaseObsoleteChromatogramBindings(currentSequence);
					Mivotor.Chromeleon.Data.CacheUtilities.FlushItemCacheIfMemoryExceedsThreshold();
				}
				catch
				{
				}
				//Dispose viz cache manager
				TryDispose(m_VisualizationDataCacheManager);

				//Dispose the instance of DataPresentationDataItemsManager that was created for this form.
				TryDispose(m_GlobalDataItemsManager);

				//deregister events
				m_Environment.Notify -= new EventHandler<FrameNotification.EventArgs>(Environment_Notify);
				m_Environment.DataItems.SaveableStateUpdated -= new EventHandler<SaveableStateUpdatedEventArgs>(DataItems_SaveableStateUpdated);

				//Dispose the environment
				TryDispose(m_Environment);
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Any exception from Dispose is swallowed, including the NullReferenceException a null
		/// argument causes, so passing a field that was never created is harmless.
		/// </summary>
		private static void TryDispose(IDisposable disposable)
		{
			try
			{
				disposable.Dispose();
			}
			catch
			{
			}
		}
		#endregion

		/// <summary>
		/// Returns silently on a null sequence. Sample, channel, component and layout are chosen in
		/// that order, because channel lookup needs the sample; the report, environment manager,
		/// instrument connection and maintenance monitoring follow.
		/// </summary>
		internal void OpenSequence(ISequence sequence, IInjection injection, string channelName, IDataPresentationLayout layout, FrameTransactionContext transactionContext)
		{
			if (sequence == null)
			{
				return;
			}

			InitializeFor(sequence, transactionContext);

			this.m_Navigator.SetSingleCategory(null);

			IInjectionList injections = sequence.Injections;

			// The sample list is a copy of the sequence's injections taken at opening time.
			ContextHelper.CurrentSequence = sequence;
			ContextHelper.CurrentSampleList = new List<IInjection>(injections);

			// With no injection given, the first injection of the sequence is used; an empty
			// sequence leaves the current sample null.
			if ((injection == null) && (injections.Count > 0))
			{
				injection = injections[0];
			}
			ContextHelper.CurrentSample = injection;

			IChannel selectedChannel = null;

			// A requested channel name is looked up on the chosen injection only; if the lookup
			// fails, channelName is overwritten by the sequence's preferred channel below.
			if (!String.IsNullOrEmpty(channelName) && (injection != null))
			{
				selectedChannel = ChannelHelpers.TryGetChannel(injection, channelName);
			}

			if (selectedChannel == null)
			{
				// If a preferred channel name exists, the existing current channel is not reused
				// even when that name is not found on the injection; the chain then falls through
				// to the sorted lists below.
				channelName = sequence.GetResolvedPreferredChannel();
				if (!String.IsNullOrEmpty(channelName) && (injection != null))
				{
					selectedChannel = ChannelHelpers.TryGetChannel(injection, channelName);
				}
				else if (ContextHelper.CurrentChannel != null && (!String.IsNullOrEmpty(ContextHelper.CurrentChannel.ChannelName)))
				{
					selectedChannel = ContextHelper.CurrentChannel;
				}
			}

			// Example: evaluation channels "UV_2" and "UV_1" sort to "UV_1", which is chosen; only
			// if there are no evaluation channels is the full channel list tried the same way.
			if ((selectedChannel == null) && (injection != null))
			{
				List<IChannel> evaluationChannels = new List<IChannel>(ChannelHelpers.GetAvailableEvaluationChannels(injection));

				evaluationChannels.Sort(delegate(IChannel a, IChannel b) { return a.ChannelName.CompareTo(b.ChannelName); });
				selectedChannel = evaluationChannels.FirstOrDefault();
			}

			if ((selectedChannel == null) && (injection != null))
			{
				List<IChannel> allChannels = new List<IChannel>(ChannelHelpers.GetAvailableChannels(injection));

				allChannels.Sort(delegate(IChannel a, IChannel b) { return a.ChannelName.CompareTo(b.ChannelName); });
				selectedChannel = allChannels.FirstOrDefault();
			}

			// If no channel object was found, only the name is stored; that name is the sequence's
			// preferred channel, not the requested one.
			if (selectedChannel != null)
			{
				ContextHelper.CurrentChannel = selectedChannel;
			}
			else if (!String.IsNullOrEmpty(channelName))
			{
				ContextHelper.CurrentChannelName = channelName;
			}

			// The component is chosen only once sample and channel are set.
			ContextHelper.CurrentComponent = ContextHelper.FindNextComponent();
			
			SequenceSelectLayout(sequence, layout);

			//Set custom formula broker into "other" context to become visible to all custom chart commands
			ContextData.OtherContextData customFormulaBrokerData = new ContextData.OtherContextData("customFormulaData");
			// The broker is built over the whole sequence and shares the environment's undo/redo
			// stack.
			m_CustomFormulaBroker = new CustomFormulaBroker(sequence, m_Environment.UndoRedo);
			customFormulaBrokerData.DataObject = m_CustomFormulaBroker;

			Environment.Context.SetOtherData(customFormulaBrokerData);

			// Falls back to the first report definition; a sequence without any leaves the current
			// report null.
			IReportDefinition reportDefinition = sequence.PreferredReportDefinition;
			if ((reportDefinition == null) && (sequence.ReportDefinitions.Count > 0))
			{
				reportDefinition = sequence.ReportDefinitions[0];
			}
			ContextHelper.CurrentReportDefinition = reportDefinition;

			// The environment manager is created per opened sequence and disposed in Dispose.
			m_EnvironmentManager = new Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment.EnvironmentManager(this, sequence);

			// An instrument connection is made only for sequences that carry an instrument URI.
			Uri instrumentUri = sequence.InstrumentUri;
			if (instrumentUri != null)
			{
				this.ConnectInstrument(sequence.InstrumentUri);
			}

			this.StartMaintenanceWindowStatusMonitoring();
		}


		/// <summary>
		/// Tries layouts in order, with the specified or preferred one first. Example: layouts A,
		/// B, C with preferred B give the order B, A, C; if B throws, A is tried. If all fail, the
		/// default layout file from the helper is loaded.
		/// </summary>
		private void SequenceSelectLayout(ISequence sequence, IDataPresentationLayout specifiedLayout)
		{
			// A copy of the sequence's layouts is taken so reordering does not touch the sequence.
			List<IDataPresentationLayout> possibleLayouts = new List<IDataPresentationLayout>(sequence.DataPresentationLayouts);
			if (specifiedLayout == null)
			{
				specifiedLayout = sequence.PreferredDataPresentationLayout;
				if (specifiedLayout == null)
				{
					if (sequence.DataPresentationLayouts.Count > 0)
					{
						specifiedLayout = sequence.DataPresentationLayouts[0];
					}
				}
			}
			// Remove then Insert keeps the chosen layout from appearing twice and puts it first
			// even if it is not in the sequence's list.
			if (specifiedLayout != null)
			{
				possibleLayouts.Remove(specifiedLayout);
				possibleLayouts.Insert(0, specifiedLayout);
			}

			bool appliedLayout = false;
			DataAdapterException lastBadLayoutException = null;
			foreach (IDataPresentationLayout possibleLayout in possibleLayouts)
			{
				try
				{
					ContextHelper.CurrentDataPresentationLayout = possibleLayout;
					appliedLayout = true;

					break;
				}
				catch (DataAdapterException dae)
				{
					lastBadLayoutException = dae;
					// A layout whose activation throws DataAdapterException is cleared before the
					// next candidate is tried.
					ContextHelper.CurrentDataPresentationLayout = null;
				}
			}

			// Only the last failure is logged, and it is logged even when a later candidate
			// succeeded.
			if (lastBadLayoutException != null)
			{
				s_Log.Warn("could not activate view settings:", lastBadLayoutException);
			}

			if (!appliedLayout)
			{
				LoadLayoutFromFile(Utilities.DefaultStudioLayoutHelper.GetDefaultLayout(ContextHelper));
			}

		}

		/// <summary>
		/// Query views allow only the DataProcessing and PrinterLayout navigator categories.
		/// </summary>
		private void SetQueryCategoryFilter()
		{
			List<string> categories = new List<string>();
			categories.Add("DataProcessing");
			categories.Add("PrinterLayout");

			m_Navigator.SetAllowedCategories(categories);
		}

		/// <summary>
		/// A null injection falls back to the first entry of the current sample list; if that list
		/// is null or empty, the current sample is left unchanged.
		/// </summary>
		private void SetCurrentQueryInjection(IInjection injection)
		{
			if (injection == null)
			{
				IList<IInjection> injections = ContextHelper.CurrentSampleList;
				if ((injections != null) && (injections.Count > 0))
				{
					injection = injections[0];
				}
			}

			if (injection != null)
			{
				ContextHelper.CurrentSample = injection;
			}
		}

		/// <summary>
		/// Channel order: the argument, the query's preferred channel, the current channel name,
		/// then the alphabetically first signal name. If all are empty, the current channel name is
		/// not changed.
		/// </summary>
		private void QuerySelectChannel(IInjectionQueryDataItem query, string channel)
		{
			if (string.IsNullOrEmpty(channel))
			{
				channel = query.PreferredChannel;
				if (string.IsNullOrEmpty(channel))
				{
					channel = ContextHelper.CurrentChannelName;
				}

				//default to the first channel if available
				if (string.IsNullOrEmpty(channel))
				{
					IInjection injection = ContextHelper.CurrentSample;
					if ((injection != null) && (injection.Signals.Count) > 0)
					{
						List<String> channelNames;
						// Evaluated signals win when any exist. Example: "UV_B" evaluated and
						// "UV_A" not gives "UV_B"; with neither evaluated, "UV_A" is chosen.
						if (injection.Signals.Any<ISignal>(signal => (signal.Metadata.IsEvaluated)))
						{
							channelNames = (from ISignal signal in injection.Signals
											where (signal.Metadata.IsEvaluated)
											select signal.Name).ToList();
						}
						else
						{
							channelNames = (from ISignal signal in injection.Signals
											select signal.Name).ToList();
						}

						channelNames.Sort();

						channel = channelNames[0];
					}
				}
			}

			if (!string.IsNullOrEmpty(channel))
			{
				ContextHelper.CurrentChannelName = channel;
			}
		}

		/// <summary>
		/// Same candidate order and failure handling as the sequence case, except there is no
		/// first-layout fallback step and the fallback file is "Query.StudioLayout".
		/// </summary>
		private void QuerySelectLayout(IInjectionQueryDataItem query, IDataPresentationLayout specifiedLayout)
		{
			List<IDataPresentationLayout> possibleLayouts = new List<IDataPresentationLayout>(query.DataPresentationLayouts);

			if (specifiedLayout == null)
			{
				specifiedLayout = query.PreferredDataPresentationLayout;
			}
			if (specifiedLayout != null)
			{
				possibleLayouts.Remove(specifiedLayout);
				possibleLayouts.Insert(0, specifiedLayout);
			}

			bool appliedLayout = false;
			DataAdapterException lastBadLayoutException = null;
			foreach (IDataPresentationLayout possibleLayout in possibleLayouts)
			{
				try
				{
					ContextHelper.CurrentDataPresentationLayout = possibleLayout;
					appliedLayout = true;

					break;
				}
				catch (DataAdapterException dae)
				{
					lastBadLayoutException = dae;
					ContextHelper.CurrentDataPresentationLayout = null;
				}
			}

			if (lastBadLayoutException != null)
			{
				s_Log.Warn("could not activate view settings:", lastBadLayoutException);
			}

			if (!appliedLayout)
			{
				LoadLayoutFromFile("Query.StudioLayout");
			}
		}

		/// <summary>
		/// Preferred report first, then the query's first report; the current report is set to null
		/// if the query has none.
		/// </summary>
		private void QuerySelectReport(IInjectionQueryDataItem query)
		{
			IReportDefinition reportDefinition = query.PreferredReportDefinition;
			if ((reportDefinition == null) && (query.ReportDefinitions.Count > 0))
			{
				reportDefinition = query.ReportDefinitions[0];
			}
			ContextHelper.CurrentReportDefinition = reportDefinition;
		}

		/// <summary>
		/// This overrride is used by the query page that has already been run.
		/// </summary>
		/// <param name="query">Query to populate sample page</param>
		/// <param name="injections">Already executed query that the result page will use.  The results view page 
		/// can access the injections directly.</param>
		/// <param name="injection">Currently selected injection (or null to select the first injection)</param>
		/// <param name="channel">Currently selected channel (or null to select the first channel)</param>
		/// <param name="layout">Currentl selected layout (or null to select the first layout)</param>
		/// <param name="transactionContext">open transaction context for items affected by the studio</param>
		internal void OpenQuery(IInjectionQueryDataItem query, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator.InjectionNavigationGroup injections, IInjection injection, string channel, IDataPresentationLayout layout, FrameTransactionContext transactionContext)
		{
			// Both the query and the navigation group are required; missing either returns before
			// any initialization.
			if (query == null)
			{
				return;
			}

			if (injections == null)
			{
				return;
			}

			InitializeFor(query, transactionContext);

			//Set custom formula broker into "other" context to become visible to all custom chart commands
			ContextData.OtherContextData customFormulaBrokerData = new ContextData.OtherContextData("customFormulaData");
			m_CustomFormulaBroker = new CustomFormulaBroker(query, m_Environment.UndoRedo);
			customFormulaBrokerData.DataObject = m_CustomFormulaBroker;

			Environment.Context.SetOtherData(customFormulaBrokerData);

			//for the sample, only one filter is allowed: query.
			SetQueryCategoryFilter();

			// The query and group are stored before the sample is chosen. The fallback in
			// SetCurrentQueryInjection reads the current sample list, which this overload does not
			// assign itself.
			ContextHelper.CurrentInjectionQuery = query;
			ContextHelper.CurrentInjectionNavigationGroup = injections;

			SetCurrentQueryInjection(injection);
			// The channel step reads the current sample, so the sample must be set first.
			QuerySelectChannel(query, channel);
			QuerySelectLayout(query, layout);
			QuerySelectReport(query);
		}

		/// <summary>
		/// Without a supplied injection list the query is executed here; if that yields null, an
		/// empty sample list is stored. Unlike the other overload, the current sample is assigned
		/// even when it is null.
		/// </summary>
		internal void OpenQuery(IInjectionQueryDataItem query, IEnumerable<IInjection> injections, IInjection injection, string channel, IDataPresentationLayout layout, FrameTransactionContext transactionContext)
		{
			if (query == null)
			{
				return;
			}

			InitializeFor(query, transactionContext);

			//Set custom formula broker into "other" context to become visible to all custom chart commands
			ContextData.OtherContextData customFormulaBrokerData = new ContextData.OtherContextData("customFormulaData");
			m_CustomFormulaBroker = new CustomFormulaBroker(query, m_Environment.UndoRedo);
			customFormulaBrokerData.DataObject = m_CustomFormulaBroker;

			Environment.Context.SetOtherData(customFormulaBrokerData);

			//for the sample, only one filter is allowed: query.
			List<string> categories = new List<string>();
			categories.Add("DataProcessing");
			categories.Add("PrinterLayout");

			m_Navigator.SetAllowedCategories(categories);

			ContextHelper.CurrentInjectionQuery = query;
			if (injections == null)
			{
				injections = ExecuteQuery(query);
			}
			if (injections != null)
			{
				List<IInjection> l = new List<IInjection>(injections);
				ContextHelper.CurrentSampleList = l;
				if ((injection == null) && (l.Count > 0))
				{
					injection = l[0];
				}
			}
			else
			{
				ContextHelper.CurrentSampleList = new List<IInjection>();
			}
			ContextHelper.CurrentSample = injection;

			QuerySelectChannel(query, channel);
			QuerySelectLayout(query, layout);
			QuerySelectReport(query);
		}

		/// <summary>
		/// Returns null for missing XML, a missing data source, or any exception; exceptions are
		/// shown to the user and not rethrown.
		/// </summary>
		private IEnumerable<IInjection> ExecuteQuery(IInjectionQueryDataItem query)
		{
			try
			{
				string xmlQuery = query.XmlData;
				if (string.IsNullOrEmpty(xmlQuery))
				{
					return null;
				}

				IDataSource dataSource = query.DataSource;
				if (dataSource == null)
				{
					return null;
				}

				// Both access checks run before execution, so a failing check ends in the catch
				// block with null returned.
				AccessCheck.CheckPrivilege(query, "ExecuteQuery"); 
				AccessCheck.CheckAccess(dataSource);

				InjectionQuery actualQuery = new InjectionQuery();
				// The result is copied into a list so the query is enumerated once, inside the try
				// block.
				IEnumerable<IInjection> injectionList = new List<IInjection>(actualQuery.Execute(query, dataSource));

				return injectionList;
			}

			catch (Exception e)
			{
				ChromeleonExceptionHandler.ReportError(e, ErrorReportMode.Display);
			}

			return null;
		}

		/// <summary>
		/// Opens without a transaction context. The item's type selects the navigator category; the
		/// first matching cast wins in the order processing method, instrument method, spectral
		/// library, layout, report.
		/// </summary>
		internal void OpenWorkflow(ISequenceDefinition workflow, IDataItem item)
		{
			if (workflow == null || item == null)
			{
				return;
			}

			InitializeFor(item, StudioTransactionMode.NoTransactionContext, null);

			IProcessingMethod method = item as IProcessingMethod;
			IInstrumentMethod instrumentMethod = item as IInstrumentMethod;
			ISpectraLibrary spectralLibrary = item as ISpectraLibrary;
			IDataPresentationLayout layout = item as IDataPresentationLayout;
			IReportDefinition reportDefinition = item as IReportDefinition;
			// The broker has no sequence; only processing methods, layouts and reports register as
			// formula sources.
			m_CustomFormulaBroker = new CustomFormulaBroker((ISequence)null, m_Environment.UndoRedo);
			List<string> categories = new List<string>();
			if (method != null)
			{
				categories.Add("DataProcessing");
				m_CustomFormulaBroker.RegisterSource(method as ICustomFormulaSource);
			}
			else if (instrumentMethod != null)
			{
				categories.Add("InstrumentMethod");
			}
			else if (spectralLibrary != null)
			{
				categories.Add("SpectralLibrary");
			}
			else if (layout != null)
			{
				categories.Add("DataProcessing");
				m_CustomFormulaBroker.RegisterSource(layout as ICustomFormulaSource);
			}
			else if (reportDefinition != null)
			{
				categories.Add("PrinterLayout");
				m_CustomFormulaBroker.RegisterSource(reportDefinition as ICustomFormulaSource);
			}
			else
			{
				// The exception is thrown after InitializeFor has already run and the broker has
				// been created.
				string message = "Item type of " + item.Url.ToString() + " not supported.";
				throw new NotSupportedException(message);
			}
			m_Navigator.SetAllowedCategories(categories);

			// All six context properties are assigned, so each type that did not match clears its
			// slot to null.
			this.ContextHelper.CurrentEWorkflow = workflow;
			this.ContextHelper.CurrentProcessingMethod = method;
			this.ContextHelper.CurrentInstrumentMethod = instrumentMethod;
			this.ContextHelper.CurrentSpectralLibrary = spectralLibrary;
			this.ContextHelper.CurrentDataPresentationLayout = layout;
			this.ContextHelper.CurrentReportDefinition = reportDefinition;

			// The broker is published only after the context properties are set.
			ContextData.OtherContextData customFormulaBrokerData = new ContextData.OtherContextData("customFormulaData");
			customFormulaBrokerData.DataObject = m_CustomFormulaBroker;

			Environment.Context.SetOtherData(customFormulaBrokerData);
		}

		/// <summary>
		/// This method is used to open a standalone instrument method (not part of a
		/// Sequence).  
		/// </summary>
		/// <param name="method">The method to open</param>
		/// <param name="mode">indicates if the form is hosted in a dialog or not</param>
		/// <param name="transactionContext">when hosted in a dialog, the transaction context to use</param>
		internal void OpenStandaloneInstrumentMethod(IInstrumentMethod method, StudioTransactionMode mode, FrameTransactionContext transactionContext)
		{
			// Items whose parent is a sequence are rejected with InvalidOperationException; this
			// applies to every standalone opener below.
			if (method == null)
			{
				throw new ArgumentNullException("method");
			}

			//Smart device methods need a sequence for context
			if (method.Parent is ISequence)
			{
				throw new InvalidOperationException();
			}

			InitializeFor(method, mode, transactionContext);

			// The navigator is locked to the single InstrumentMethod category.
			m_Navigator.SetSingleCategory("InstrumentMethod");

			this.ContextHelper.CurrentInstrumentMethod = method;
			// Of the standalone openers, only this one starts maintenance window monitoring.
			this.StartMaintenanceWindowStatusMonitoring();
		}


		/// <summary>
		/// Sets no custom formula broker, unlike the processing method and report openers.
		/// </summary>
		internal void OpenStandaloneSpectralLibrary(ISpectraLibrary library, FrameTransactionContext transactionContext)
		{
			if (library == null)
			{
				throw new ArgumentNullException("library");
			}

			if (library.Parent is ISequence)
			{
				throw new InvalidOperationException();
			}

			InitializeFor(library, transactionContext);

			m_Navigator.SetSingleCategory("SpectralLibrary");

			this.ContextHelper.CurrentSpectralLibrary = library;

		}

		/// <summary>
		/// The broker has no sequence and registers the method as its only formula source.
		/// </summary>
		internal void OpenStandaloneProcessingMethod(IProcessingMethod method, FrameTransactionContext transactionContext)
		{
			if (method == null)
			{
				throw new ArgumentNullException("method");
			}

			if (method.Parent is ISequence)
			{
				throw new InvalidOperationException();
			}

			InitializeFor(method, transactionContext);

			m_Navigator.SetSingleCategory("DataProcessing");

			this.ContextHelper.CurrentProcessingMethod = method;

			ContextData.OtherContextData customFormulaBrokerData = new ContextData.OtherContextData("customFormulaData");
			m_CustomFormulaBroker = new CustomFormulaBroker((ISequence)null, m_Environment.UndoRedo);
			m_CustomFormulaBroker.RegisterSource(method as ICustomFormulaSource);
			customFormulaBrokerData.DataObject = m_CustomFormulaBroker;

			Environment.Context.SetOtherData(customFormulaBrokerData);
		}

		/// <summary>
		/// Same pattern as the processing method opener, with the PrinterLayout category and the
		/// report as the formula source.
		/// </summary>
		internal void OpenStandaloneReportDefinition(IReportDefinition report, FrameTransactionContext transactionContext)
		{
			if (report == null)
			{
				throw new ArgumentNullException("report");
			}

			//Report definitions need a sequence for context
			if (report.Parent is ISequence)
			{
				throw new InvalidOperationException();
			}

			InitializeFor(report, transactionContext);


			m_Navigator.SetSingleCategory("PrinterLayout");

			this.ContextHelper.CurrentReportDefinition = report;


			ContextData.OtherContextData customFormulaBrokerData = new ContextData.OtherContextData("customFormulaData");
			m_CustomFormulaBroker = new CustomFormulaBroker((ISequence)null, m_Environment.UndoRedo);
			m_CustomFormulaBroker.RegisterSource(report as ICustomFormulaSource);
			customFormulaBrokerData.DataObject = m_CustomFormulaBroker;

			Environment.Context.SetOtherData(customFormulaBrokerData);
		}

		/// <summary>
		/// Sets only the category and the current electronic report; no formula broker is created.
		/// </summary>
		internal void OpenStandaloneElectronicReport(IElectronicReport electronicReport, FrameTransactionContext transactionContext)
		{
			if (electronicReport == null)
			{
				throw new ArgumentNullException("electronicReport");
			}

			//ElectronicReport needs a sequence for context
			if (electronicReport.Parent is ISequence)
			{
				throw new InvalidOperationException();
			}

			InitializeFor(electronicReport, transactionContext);


			m_Navigator.SetSingleCategory("ElectronicReport");

			this.ContextHelper.CurrentElectronicReport = electronicReport;
		}
	}
}
