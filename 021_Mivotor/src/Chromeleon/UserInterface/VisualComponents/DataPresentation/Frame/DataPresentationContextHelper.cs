namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.Data.Utilities;
	using Mivotor.Chromeleon.Functionality.DataItemUtilities;
	using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Environment;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
	using Mivotor.Common.LogicUtil.Commands;

	/// <summary>
	/// User helper class which implements additional context data properties or commands, which are not defined by the <see cref="IDataPresentationContext"/>.
	/// </summary>
	public class DataPresentationContextHelper : IChangeCommandTarget
	{
		#region ContextData

		#region Context

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="context">the context</param>
		public DataPresentationContextHelper(IDataPresentationContext	context)
		{
			m_Context = context;
		}

		/// <summary>
		/// Gets the context.
		/// </summary>
		/// <value>The context.</value>
		public	IDataPresentationContext	Context
		{
			get	{return m_Context;}
		}
		private readonly IDataPresentationContext m_Context;

		#endregion

		#region OtherContextData

		/// <summary>
		/// Data id of <see cref="CurrentInstrumentMethod"/>.
		/// </summary>
		public const string DATAID_INSTRUMENTMETHOD = "instrumentmethod";
		/// <summary>
		/// Data id of <see cref="CurrentSpectralLibrary"/>.
		/// </summary>
		public const string DATAID_SPECTRALLIBRARY = "spectrallibrary";
		/// <summary>
		/// Data id of <see cref="CurrentProcessingMethod"/>.
		/// </summary>
		public const string DATAID_PROCESSINGMETHOD = "processingmethod";
		/// <summary>
		/// Data id of <see cref="CurrentDataPresentationLayout"/>.
		/// </summary>
		public const string DATAID_DATAPRESENTATIONLAYOUT = "datapresentationlayout";
		/// <summary>
		/// Data id of <see cref="CurrentReportDefinition"/>.
		/// </summary>
		public const string DATAID_REPORTDEFINITION = "reportdefinition";
		/// <summary>
		/// Data id of <see cref="CurrentElectronicReport"/>.
		/// </summary>
		public const string DATAID_ELECTRONICREPORT = "electronicreport";
		/// <summary>
		/// Data id of <see cref="CurrentSequence"/>.
		/// </summary>
		public const string DATAID_SEQUENCE = "sequence";
		/// <summary>
		/// Data id of the <c>CurrentInjectionQuery</c>.
		/// </summary>
		public const string DATAID_INJECTIONQUERY = "injectionquery";
		/// <summary>
		/// Data id of the <c>CurrentChromatogramOverlays</c>.
		/// </summary>
		public const string DATAID_CHROMATOGRAMOVERLAYDATA = "ChromatogramOverlayData";
		/// <summary>
		/// Data id of the <c>CurrentChromatogramPrinterLayoutOverlays</c>.
		/// </summary>
		public const string DATAID_CHROMATOGRAMOVERLAYDATA_PRINTERLAYOUT = "ChromatogramOverlayDataPrinterLayout";
		/// <summary>
		/// Data id of the <c>CurrentChromatogramZoomArea</c>.
		/// </summary>
		public const string DATAID_CHROMATOGRAMZOOMAREADATA = "ChromatogramZoomAreaData";
		/// <summary>
		/// Data id of the <c>CurrentChromatogramMultiplePeakSelection</c>.
		/// </summary>
		public const string DATAID_MULTIPEAKSELECTIONDATA = "MultiPeakSelectionData";

		#region CurrentInstrumentMethod

		/// <summary>
		/// Gets / sets the current instrument method.
		/// </summary>
		public IInstrumentMethod CurrentInstrumentMethod
		{
			get { return GetOtherData(DATAID_INSTRUMENTMETHOD) as IInstrumentMethod;}
			set
			{
				// An unchanged value is not stored again, so no change notification is raised.
				if (value == CurrentInstrumentMethod)
				{
					return;
				}
				SetOtherData(DATAID_INSTRUMENTMETHOD, value);
			}
		}

		/// <summary>
		/// Event that is fired when the <see cref="CurrentInstrumentMethod"/> changed.
		/// </summary>
		public event EventHandler<OtherContextData.EventArgs> InstrumentMethodChanged
		{
			add
			{
				m_InstrumentMethodChanged	+=	 value;
				// As with every typed changed event, subscribing attaches the shared context
				// handler if it is not attached already.
				ConnectToOtherDataChangedEvent();
			}
			remove
			{
				m_InstrumentMethodChanged	-=	 value;
				// The shared handler is detached only once all six typed events have no
				// subscribers left.
				DisconnectFromOtherDataChangedEvent();
			}
		}
		private event EventHandler<OtherContextData.EventArgs> m_InstrumentMethodChanged;
			
		/// <summary>
		/// Finds the active instrument method in the current sequence or from the current sample.
		/// </summary>
		/// <returns>the active instrument method</returns>
		public IInstrumentMethod FindActiveInstrumentMethod()
		{
			IInstrumentMethod instrumentMethod = CurrentInstrumentMethod;
			if (instrumentMethod == null)
			{
				IInjection injection = CurrentSample;
				if (injection != null)
				{
					// The instrument method is taken only if the parent of the injection has a
					// child with the injection's method name; otherwise null is returned.
					if (injection.Parent.Children.Contains((string)injection.InstrumentMethodName, typeof(IInstrumentMethod), Chromeleon.Data.ParentChildRelationType.GeneralChild))
					{
						instrumentMethod = injection.InstrumentMethod;
					}
				}
			}
			return instrumentMethod;
		}

		#endregion

		#region CurrentSpectralLibrary

		/// <summary>
		/// Gets / sets the current spectral library.
		/// </summary>
		public ISpectraLibrary CurrentSpectralLibrary
		{
			get { return GetOtherData(DATAID_SPECTRALLIBRARY) as ISpectraLibrary;}
			set
			{
				if (value == CurrentSpectralLibrary)
				{
					return;
				}
				SetOtherData(DATAID_SPECTRALLIBRARY, value);
			}
		}

		/// <summary>
		/// Event that is fired when the <see cref="CurrentSpectralLibrary"/> changed.
		/// </summary>
		public event EventHandler<OtherContextData.EventArgs> SpectralLibraryChanged
		{
			add
			{
				m_SpectralLibraryChanged	+=	 value;
				ConnectToOtherDataChangedEvent();
			}
			remove
			{
				m_SpectralLibraryChanged	-=	 value;
				DisconnectFromOtherDataChangedEvent();
			}
		}
		private event EventHandler<OtherContextData.EventArgs> m_SpectralLibraryChanged;

		#endregion

		#region CurrentProcessingMethod

		/// <summary>
		/// Gets / sets the current processing method.
		/// </summary>
		public IProcessingMethod CurrentProcessingMethod
		{
			get { return GetOtherData(DATAID_PROCESSINGMETHOD) as IProcessingMethod;}
			set
			{
				if (value == CurrentProcessingMethod)
				{
					return;
				}
				SetOtherData(DATAID_PROCESSINGMETHOD, value);
			}
		}

		/// <summary>
		/// Event that is fired when the <see cref="CurrentProcessingMethod"/> changed.
		/// </summary>
		public event EventHandler<OtherContextData.EventArgs> ProcessingMethodChanged
		{
			add
			{
				m_ProcessingMethodChanged	+=	 value;
				ConnectToOtherDataChangedEvent();
			}
			remove
			{
				m_ProcessingMethodChanged	-=	 value;
				DisconnectFromOtherDataChangedEvent();
			}
		}
		private event EventHandler<OtherContextData.EventArgs> m_ProcessingMethodChanged;

		/// <summary>
		/// Finds the active processing method for the current sample or from the current sequence.
		/// </summary>
		/// <returns>the active processing method</returns>
		public IProcessingMethod FindActiveProcessingMethod()
		{
			IProcessingMethod processingMethod = CurrentProcessingMethod;
			if (processingMethod != null)
			{
				return	processingMethod;
			}
			IInjection injection = CurrentSample;
			if (injection != null)
			{
				// Without an explicit processing method, the one of the injection or its parent is
				// used.
				processingMethod = injection.TryGetProcessingMethodOrParent();
			}
			return	processingMethod;
		}

		#endregion

		#region CurrentDataPresentationLayout

		/// <summary>
		/// Gets / sets the current data presentation layout.
		/// </summary>
		public IDataPresentationLayout CurrentDataPresentationLayout
		{
			get { return GetOtherData(DATAID_DATAPRESENTATIONLAYOUT) as IDataPresentationLayout;}
			set
			{
				if (value == CurrentDataPresentationLayout)
				{
					return;
				}
				SetOtherData(DATAID_DATAPRESENTATIONLAYOUT, value);
			}
		}

		/// <summary>
		/// Event that is fired when the <see cref="CurrentDataPresentationLayout"/> changed.
		/// </summary>
		public event EventHandler<OtherContextData.EventArgs> DataPresentationLayoutChanged
		{
			add
			{
				m_DataPresentationLayoutChanged	+=	 value;
				ConnectToOtherDataChangedEvent();
			}
			remove
			{
				m_DataPresentationLayoutChanged	-=	 value;
				DisconnectFromOtherDataChangedEvent();
			}
		}
		private event EventHandler<OtherContextData.EventArgs> m_DataPresentationLayoutChanged;

		#endregion

		#region CurrentReportDefinition

		/// <summary>
		/// Gets / sets the current report definition.
		/// </summary>
		public IReportDefinition CurrentReportDefinition
		{
			get { return GetOtherData(DATAID_REPORTDEFINITION) as IReportDefinition;}
			set
			{
				if (value == CurrentReportDefinition)
				{
					return;
				}
				SetOtherData(DATAID_REPORTDEFINITION, value);
			}
		}

		/// <summary>
		/// Event that is fired when the <see cref="CurrentReportDefinition"/> changed.
		/// </summary>
		public event EventHandler<OtherContextData.EventArgs> ReportDefinitionChanged
		{
			add
			{
				m_ReportDefinitionChanged	+=	 value;
				ConnectToOtherDataChangedEvent();
			}
			remove
			{
				m_ReportDefinitionChanged	-=	 value;
				DisconnectFromOtherDataChangedEvent();
			}
		}
		private event EventHandler<OtherContextData.EventArgs> m_ReportDefinitionChanged;

		#endregion

		#region CurrentElectronicReport

		/// <summary>
		/// Gets / sets the current electronic report.
		/// </summary>
		public IElectronicReport CurrentElectronicReport
		{
			get { return GetOtherData(DATAID_ELECTRONICREPORT) as IElectronicReport;}
			set
			{
				if (value == CurrentElectronicReport)
				{
					return;
				}
				SetOtherData(DATAID_ELECTRONICREPORT, value);
			}
		}

		/// <summary>
		/// Event that is fired when the <see cref="CurrentElectronicReport"/> changed.
		/// </summary>
		public event EventHandler<OtherContextData.EventArgs> ElectronicReportChanged
		{
			add
			{
				m_ElectronicReportChanged	+=	 value;
				ConnectToOtherDataChangedEvent();
			}
			remove
			{
				m_ElectronicReportChanged	-=	 value;
				DisconnectFromOtherDataChangedEvent();
			}
		}
		private event EventHandler<OtherContextData.EventArgs> m_ElectronicReportChanged;

		#endregion

		#region CurrentEWorkflow

		/// <summary>
		/// Gets / sets the current electronic workflow.
		/// </summary>
		public ISequenceDefinition CurrentEWorkflow
		{
			get { return GetOtherData("eworkflow") as ISequenceDefinition;}
			set
			{
				if (value == CurrentEWorkflow)
				{
					return;
				}
				SetOtherData("eworkflow", value);
			}
		}

		#endregion

		#region CurrentSignalExtractionParameters

		/// <summary>
		/// Gets the current signal extraction parameters.
		/// </summary>
		/// <value>signal extraction parameters</value>
		public SignalExtractionParametersData	CurrentSignalExtractionParameters
		{
			get {return GetOtherData("SignalExtractionParametersData") as SignalExtractionParametersData;}
			set
			{
				SignalExtractionParametersData currentValue = GetOtherData("SignalExtractionParametersData") as SignalExtractionParametersData;
				if (value == currentValue)
				{
					return;
				}
				SetOtherData("SignalExtractionParametersData", value);
			}
		}

		#endregion

		/// <summary>
		/// Determines whether the given <see cref="ILinkTarget"/> has linking data.
		/// </summary>
		/// <param name="linkTarget">the link target</param>
		/// <returns>
		/// <b>true</b> if the link target has linking data; otherwise <b>false</b>
		/// </returns>
		public	bool	HasLinkingData(ILinkTarget	linkTarget)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			if (linkTarget.LinkSettingsCollection == null)
			{
				return false;
			}
			// Every link setting has to be active here, while HasLinkingDataChanged needs only one
			// active setting.
			if (linkTarget.LinkSettingsCollection.All(l => l.IsLinkingActivated) == false)
			{
				return false;
			}
			if (HasChromatogramOverlays(linkTarget))
			{
				return true;
			}
			if (HasChromatogramZoomArea(linkTarget))
			{
				return true;
			}
			if (this.HasMultipleSelectedPeaks(linkTarget))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether linking data from the given <see cref="ILinkTarget"/> has changed.
		/// </summary>
		/// <param name="linkTarget">the link target</param>
		/// <param name="e">additional data for a change event of a <see cref="OtherContextData"/> data object.</param>
		/// <returns>
		/// <b>true</b> if the link data has changed; otherwise <b>false</b>
		/// </returns>
		public	bool	HasLinkingDataChanged(ILinkTarget linkTarget, OtherContextData.EventArgs e)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}
			if (linkTarget.LinkSettingsCollection == null)
			{
				return false;
			}
			if (linkTarget.LinkSettingsCollection.Any(l => l.IsLinkingActivated) == false)
			{
				return false;
			}
			ChromatogramLinkSettings chmLinkSettings = linkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
			if (chmLinkSettings == null)
			{
				return false;
			}
			// The id decides which link flag applies. Interactive overlay changes count in the
			// data processing view, or when the target is linked to the source the overlay came
			// from.
			if (e.Id == DATAID_CHROMATOGRAMZOOMAREADATA)
			{
				return chmLinkSettings.LinkByChromatogramZoomArea;
			}
			else if (e.Id == DATAID_CHROMATOGRAMOVERLAYDATA)
			{
				if (chmLinkSettings.LinkByChromatogramOverlays && (linkTarget.Environment != null))
				{
					if (linkTarget.Environment.ActiveCategory is DataProcessingCategory)
					{
						return	true;
					}
					var linkSources = linkTarget.Environment.GetDataProcessingLinkSources(false);
					if ((linkSources != null) && (linkSources.FirstOrDefault(l => l.Id == chmLinkSettings.LinkedSourceId) != null))
					{
						return	true;
					}
				}
				return	false;
			}
			else if ((e.Id == DATAID_CHROMATOGRAMOVERLAYDATA_PRINTERLAYOUT) && (linkTarget.Environment != null) && !(linkTarget.Environment.ActiveCategory is DataProcessingCategory))
			{
				return chmLinkSettings.LinkByChromatogramOverlays;
			}
			else if (e.Id == DATAID_MULTIPEAKSELECTIONDATA)
			{
				return chmLinkSettings.LinkByMultiplePeakSelection;
			}
			return false;
		}

		/// <summary>
		/// Determines whether the <paramref name="linkTarget"/> is linked to any interactive link source.
		/// </summary>
		/// <param name="linkTarget">the link target</param>
		/// <returns>
		/// <b>true</b> if the <paramref name="linkTarget"/> is linked to any interactive link source; otherwise <b>false</b>
		/// </returns>
		internal	static	bool	IsLinkedToInteractiveLinkSource(ILinkTarget linkTarget)
		{
			// Environment and LinkSettingsCollection are used without null checks, so callers must
			// make sure both are set.
			var interactiveLinkSources = linkTarget.Environment.GetDataProcessingLinkSources(false);
			if (linkTarget.LinkSettingsCollection.Any(linkSettings => (interactiveLinkSources != null) && (interactiveLinkSources.FirstOrDefault(l => l.Id == linkSettings.LinkedSourceId) != null)))
			{
				return	true;
			}
			return	false;
		}


		#endregion

		#region ChromatogramOverlays

		/// <summary>
		/// Gets / sets the current chromatogram overlays.
		/// </summary>
		public ChromatogramOverlayData	CurrentChromatogramOverlays
		{
			get
			{
				ChromatogramOverlayData chromatogramOverlays = GetOtherData(DATAID_CHROMATOGRAMOVERLAYDATA) as ChromatogramOverlayData;
				if (chromatogramOverlays == null)
				{
					return	null;
				}
				// Overlay data holding nothing besides the current chromatogram is reported as no
				// overlays at all.
				if (chromatogramOverlays.ContainsOverlaysExceptCurrentChromatogram == false)
				{
					return	null;
				}
				return	chromatogramOverlays;
			}
			set
			{
				ChromatogramOverlayData currentValue = GetOtherData(DATAID_CHROMATOGRAMOVERLAYDATA) as ChromatogramOverlayData;
				if (value == currentValue)
				{
					return;
				}
				// Setting null over data that held nothing but the current chromatogram is
				// skipped, since the getter already reports null for it and nothing would change.
				if (value == null && currentValue != null)
				{
					if (currentValue.ContainsOverlaysExceptCurrentChromatogram == false)
					{
						return;
					}
				}
				else if (value != null && currentValue == null)
				{
					if (value.ContainsOverlaysExceptCurrentChromatogram == false)
					{
						return;
					}
				}
				SetOtherData(DATAID_CHROMATOGRAMOVERLAYDATA, value);
			}
		}

		/// <summary>
		/// Gets the current chromatogram overlays.
		/// </summary>
		public ChromatogramOverlayData	GetCurrentChromatogramOverlays(ILinkTarget linkTarget)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			if (linkTarget.LinkSettingsCollection == null)
			{
				return null;
			}
			ChromatogramLinkSettings chmLinkSettings = linkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
			if (chmLinkSettings == null)
			{
				return null;
			}
			if (chmLinkSettings.IsLinkingActivated == false)
			{
				return null;
			}
			if (chmLinkSettings.LinkByChromatogramOverlays == false)
			{
				return null;
			}
			if (linkTarget.Environment == null)
			{
				return null;
			}

			// The data processing view uses the single interactive overlay set; other views use
			// the per-source printer layout entry and fall back to the interactive set only if the
			// target is linked to an interactive source.
			if (linkTarget.Environment.ActiveCategory is DataProcessingCategory)
			{
				return	this.CurrentChromatogramOverlays;
			}	
			else
			{
				ChromatogramOverlayDataPrinterLayout overlaysPrinterLayout = this.CurrentChromatogramOverlaysPrinterLayout;
				ChromatogramOverlayData overlays = null;
				if (overlaysPrinterLayout != null)
				{
					overlays = overlaysPrinterLayout.GetChromatogramOverlayData(chmLinkSettings.LinkedSourceId);
				}

				if ((overlays == null) && IsLinkedToInteractiveLinkSource(linkTarget))
				{
					overlays = this.CurrentChromatogramOverlays;
				}

				// An overlay set holding exactly the current chromatogram and its fixed-channel
				// copy of the current injection adds nothing to show, so it is reported as no
				// overlays.
				if (	(overlays != null)
					&&	overlays.HasFixedChannelSpecified
					&&	(overlays.Items.Count()  == 2)
					&&	overlays.Items.Any(o	=>	o.OverlayItem.OverlayType == ChromatogramOverlayItemType.CurrentChromatogram)
					&&	overlays.Items.Any(o	=>	o.OverlayItem.OverlayType == ChromatogramOverlayItemType.FixedChannelCurrentInjection))
				{
					return	null;
				}
				return	overlays;
			}
		}
		
		/// <summary>
		/// Sets the current chromatogram overlays.
		/// </summary>
		public void	SetCurrentChromatogramOverlays(ILinkSource linkSourceObject, ChromatogramOverlayData overlays)
		{
			if (linkSourceObject == null)
			{
				throw new ArgumentNullException("linkSourceObject");
			}
			if (overlays == null)
			{
				throw new ArgumentNullException("overlays");
			}
			ChromatogramOverlayDataPrinterLayout overlaysPrinterLayout = this.CurrentChromatogramOverlaysPrinterLayout;
			if (overlaysPrinterLayout == null)
			{
				overlaysPrinterLayout = new ChromatogramOverlayDataPrinterLayout();
			}
			// The printer layout is stored again as the value returned by AddOrSet, so the context
			// receives a fresh object and raises a change only if that object differs.
			this.CurrentChromatogramOverlaysPrinterLayout = overlaysPrinterLayout.AddOrSetChromatogramOverlayData(linkSourceObject.Id, overlays);
		}

		/// <summary>
		/// Determines whether the given <see cref="ILinkTarget"/> has chromatogram overlays.
		/// </summary>
		/// <param name="linkTarget">the link target</param>
		/// <returns>
		/// <b>true</b> if the link target has chromatogram overlays; otherwise <b>false</b>
		/// </returns>
		public	bool	HasChromatogramOverlays(ILinkTarget linkTarget)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			var overlays = GetCurrentChromatogramOverlays(linkTarget);
			if (overlays != null)
			{
				return	true;
			}
			return	false;
		}

		/// <summary>
		/// Removes the given chromatogram overlays.
		/// </summary>
		public void	RemoveChromatogramOverlays(ILinkSource linkSourceObject)
		{
			if (linkSourceObject == null)
			{
				throw new ArgumentNullException("linkSourceObject");
			}
			ChromatogramOverlayDataPrinterLayout overlaysPrinterLayout = this.CurrentChromatogramOverlaysPrinterLayout;
			if (overlaysPrinterLayout != null)
			{
				this.CurrentChromatogramOverlaysPrinterLayout = overlaysPrinterLayout.RemoveChromatogramOverlayData(linkSourceObject.Id);
			}
		}
		
		/// <summary>
		/// Gets / sets the current chromatogram overlays for the printer layout environment.
		/// </summary>
		internal ChromatogramOverlayDataPrinterLayout	CurrentChromatogramOverlaysPrinterLayout
		{
			get	
			{
				ChromatogramOverlayDataPrinterLayout chromatogramOverlays = GetOtherData(DATAID_CHROMATOGRAMOVERLAYDATA_PRINTERLAYOUT) as ChromatogramOverlayDataPrinterLayout;
				return	chromatogramOverlays;
			}
			set
			{
				// Going through UpdateOtherData means assigning the same instance again raises no
				// change notification.
				this.UpdateOtherData(DATAID_CHROMATOGRAMOVERLAYDATA_PRINTERLAYOUT, value);
			}
		}

		#endregion


		#region ChromatogramZoomArea

		/// <summary>
		/// Gets the current chromatogram zoom area.
		/// </summary>
		public	ChromatogramZoomArea	GetCurrentChromatogramZoomArea(ILinkTarget linkTarget)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			if (linkTarget.LinkSettingsCollection == null)
			{
				return null;
			}
			ChromatogramLinkSettings chmLinkSettings = linkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
			if (chmLinkSettings == null)
			{
				return null;
			}
			if (chmLinkSettings.IsLinkingActivated == false)
			{
				return null;
			}
			if (chmLinkSettings.LinkByChromatogramZoomArea == false)
			{
				return null;
			}
			ChromatogramZoomAreaData zoomAreaData = this.CurrentChromatogramZoomArea;
			if (zoomAreaData == null)
			{
				return null;
			}
			return zoomAreaData.GetZoomArea(chmLinkSettings.LinkedSourceId);
		}
		
		/// <summary>
		/// Sets the current chromatogram zoom area.
		/// </summary>
		public void	SetCurrentChromatogramZoomArea(ILinkSource linkSourceObject, double retTimeStart, double retTimeEnd)
		{
			if (linkSourceObject == null)
			{
				throw new ArgumentNullException("linkSourceObject");
			}
			ChromatogramZoomAreaData zoomAreaData = this.CurrentChromatogramZoomArea;
			if (zoomAreaData == null)
			{
				zoomAreaData = new ChromatogramZoomAreaData();
			}
			ChromatogramZoomArea zoomArea = zoomAreaData.GetZoomArea(linkSourceObject.Id);
			// The zoom area is stored only when it is new or its bounds changed, so repeating the
			// same zoom raises no notification.
			if ((zoomArea == null) || (zoomArea.RetTimeStart != retTimeStart) || (zoomArea.RetTimeEnd != retTimeEnd))
			{
				this.CurrentChromatogramZoomArea = zoomAreaData.AddOrSetZoomArea(linkSourceObject.Id, new ChromatogramZoomArea(retTimeStart, retTimeEnd));
			}
		}
		
		/// <summary>
		/// Determines whether the given <see cref="ILinkTarget"/> has a chromatogram zoom area.
		/// </summary>
		/// <param name="linkTarget">the link target</param>
		/// <returns>
		/// <b>true</b> if the link target has a chromatogram zoom area; otherwise <b>false</b>
		/// </returns>
		public	bool	HasChromatogramZoomArea(ILinkTarget linkTarget)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			var zoomArea = GetCurrentChromatogramZoomArea(linkTarget);
			if (zoomArea != null)
			{
				return	true;
			}
			return	false;
		}
		
		/// <summary>
		/// Gets the peaks in the current chromatogram zoom area.
		/// </summary>
		public IEnumerable<IPeak>	GetPeaksInChromatogramZoomArea(IChromatogram chromatogram, ILinkTarget linkTarget)
		{
			if (chromatogram == null)
			{
				throw new ArgumentNullException("chromatogram");
			}
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			var zoomArea = GetCurrentChromatogramZoomArea(linkTarget);
			if (zoomArea == null)
			{
				return null;
			}
			var peaks = zoomArea.GetPeaks(chromatogram);
			return peaks;
		}
		
		/// <summary>
		/// Gets the components in the current chromatogram zoom area.
		/// </summary>
		public IEnumerable<IComponent>	GetComponentsInChromatogramZoomArea(IInjection injection, ILinkTarget linkTarget)
		{
			if (injection == null)
			{
				throw new System.ArgumentNullException("injection");
			}
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			IProcessingMethod pm = injection.TryGetProcessingMethod();
			if (pm == null)
			{
				return null;
			}
			var zoomArea = GetCurrentChromatogramZoomArea(linkTarget);
			if (zoomArea == null)
			{
				return null;
			}
			var components = zoomArea.GetComponents(pm);
			return components;
		}
		
		/// <summary>
		/// Gets a value indicating whether the given peak is shown in the current chromatogram zoom area.
		/// </summary>
		/// <returns>
		/// <b>false</b> - if peak is not null and outside of the zoom area<br/>
		/// <b>true</b> - if peak is not null and inside the zoom area<br/>
		/// <b>null</b> - if peak is null or if not zoom area is set at all
		/// </returns>
		public bool? IsPeakInCurrentChromatogramZoomArea(IPeak peak, ILinkTarget linkTarget)
		{
			if (peak == null)
			{
				throw new ArgumentNullException("peak");
			}
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			var zoomArea = GetCurrentChromatogramZoomArea(linkTarget);
			if (zoomArea == null)
			{
				return null;
			}
			return zoomArea.CheckPeak(peak);
		}

		/// <summary>
		/// Removes the given chromatogram zoom area.
		/// </summary>
		public void	RemoveChromatogramZoomArea(ILinkSource linkSourceObject)
		{
			if (linkSourceObject == null)
			{
				throw new ArgumentNullException("linkSourceObject");
			}
			ChromatogramZoomAreaData zoomAreaData = this.CurrentChromatogramZoomArea;
			if (zoomAreaData != null)
			{
				this.CurrentChromatogramZoomArea = zoomAreaData.RemoveZoomArea(linkSourceObject.Id);
			}
		}
		
		/// <summary>
		/// Gets / sets the current chromatogram zoom area.
		/// </summary>
		internal ChromatogramZoomAreaData	CurrentChromatogramZoomArea
		{
			get	
			{
				ChromatogramZoomAreaData area = GetOtherData(DATAID_CHROMATOGRAMZOOMAREADATA) as ChromatogramZoomAreaData;
				return	area;
			}
			set
			{
				this.UpdateOtherData(DATAID_CHROMATOGRAMZOOMAREADATA, value);
			}
		}

		#endregion

		#region MultiPeakSelection

		/// <summary>
		/// Gets / sets the current multi peak selection.
		/// </summary>
		public MultiPeakSelectionData	CurrentMultiPeakSelection
		{
			get
			{
				return	GetOtherData(DATAID_MULTIPEAKSELECTIONDATA) as MultiPeakSelectionData;
			}
			set
			{
				this.UpdateOtherData(DATAID_MULTIPEAKSELECTIONDATA, value);
			}
		}

		/// <summary>
		/// Determines whether the current chromatogram has multiple selected peaks.
		/// </summary>
		/// <returns>
		/// <b>true</b> if the chromatogram has any selected peaks; otherwise <b>false</b>
		/// </returns>
		public bool HasMultipleSelectedPeaks()
		{
			var data = CurrentMultiPeakSelection;
			return HasMultipleSelectedPeaks(data);
		}

		/// <summary>
		/// Gets all selected peaks from a chromatogram.
		/// </summary>
		public IEnumerable<IPeak> GetMultipleSelectedPeaks(IChromatogram chromatogram, bool includeCurrentPeak)
		{
			var data = CurrentMultiPeakSelection;
			return GetMultipleSelectedPeaks(data, chromatogram, includeCurrentPeak);
		}

		private IEnumerable<IPeak> GetMultipleSelectedPeaks(MultiPeakSelectionData multiplePeakSelectionData, IChromatogram chromatogram, bool includeCurrentPeak)
		{
			if (chromatogram == null)
			{
				throw new ArgumentNullException("chromatogram");
			}
			if (multiplePeakSelectionData == null)
			{
				return null;
			}
			var selection = multiplePeakSelectionData.GetSelectedPeaks(chromatogram);
			// An empty selection returns null, the same as no selection, so callers treat it as
			// "no filter".
			if ((selection == null) || selection.Any() == false)
			{
				return null;
			}
			if (includeCurrentPeak)
			{
				IPeak peak = CurrentPeak;
				if (peak != null)
				{
					// The current peak is added when missing, without duplicating it; the result
					// is ordered by apex x position, which is the retention time.
					if (selection.Contains(peak) == false)
					{
						selection.Add(peak);
					}
				}
			}
			return selection.OrderBy(peak => peak.ApexPoint.X);
		}

		/// <summary>
		/// Gets all selected components from an injection.
		/// </summary>
		public IEnumerable<IComponent> GetMultipleSelectedComponents(IInjection injection, bool includeCurrentComponent)
		{
			var data = CurrentMultiPeakSelection;
			return GetMultipleSelectedComponents(data, injection, includeCurrentComponent);
		}

		private IEnumerable<IComponent> GetMultipleSelectedComponents(MultiPeakSelectionData multiplePeakSelectionData, IInjection injection, bool includeCurrentComponent)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}
			IComponent currentComponent = null;
			List<IComponent> components = null;
			PeakContextData peakContext = this.Context.PeakContextData;
			if (peakContext != null)
			{
				if (includeCurrentComponent)
				{
					currentComponent = peakContext.FindComponentIn(injection);
				}
			}
			if ((multiplePeakSelectionData == null))
			{
				if (currentComponent != null)
				{
					components = new List<IComponent>();
					components.Add(currentComponent);
				}
			}
			else
			{
				// The current component is appended without duplicates, and the result is sorted
				// by absolute retention time.
				components = multiplePeakSelectionData.FindComponentsIn(injection).ToList();
				if (currentComponent != null)
				{
					if (components.Contains(currentComponent) == false)
					{
						components.Add(currentComponent);
					}
				}
				components.Sort(CompareComponentsByAbsoluteRetentionTime);
			}
			// Never returns null: if there is neither selection data nor a current component, an
			// empty list is returned.
			if (components == null)
			{
				components = new List<IComponent>();
			}
			return	components;
		}

		private static int CompareComponentsByAbsoluteRetentionTime(IComponent x, IComponent y)
		{
			// Nulls sort first, both for a missing component and for a missing absolute retention
			// time; two nulls compare as equal.
			if ((x == null) && (y == null))
			{
				return 0;
			}
			if ((x == null) && (y != null))
			{
				return -1;
			}
			if ((x != null) && (y == null))
			{
				return 1;
			}
			double? xAbsoluteRetTime = x.Retention.AbsoluteRetentionTime;
			double? yAbsoluteRetTime = y.Retention.AbsoluteRetentionTime;
			if ((xAbsoluteRetTime == null) && (yAbsoluteRetTime == null))
			{
				return 0;
			}
			if ((xAbsoluteRetTime == null) && (yAbsoluteRetTime != null))
			{
				return -1;
			}
			if ((xAbsoluteRetTime != null) && (yAbsoluteRetTime == null))
			{
				return 1;
			}
			return xAbsoluteRetTime.Value.CompareTo(yAbsoluteRetTime.Value);
		}

		private	static	bool	HasMultipleSelectedPeaks(MultiPeakSelectionData	data)
		{
			if (data == null)
			{
				return false;
			}
			return data.PeakSelectionList.Any();
		}

		
		/// <summary>
		/// Gets the current multiple peak selection.
		/// </summary>
		public MultiPeakSelectionData GetCurrentMultiplePeakSelection(ILinkTarget	linkTarget)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			if (linkTarget.LinkSettingsCollection == null)
			{
				return null;
			}
			ChromatogramLinkSettings chmLinkSettings = linkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
			if (chmLinkSettings == null)
			{
				return null;
			}
			if (chmLinkSettings.IsLinkingActivated == false)
			{
				return null;
			}
			if (chmLinkSettings.LinkByMultiplePeakSelection == false)
			{
				return null;
			}
			if (linkTarget.Environment == null)
			{
				return null;
			}

			MultiPeakSelectionData multiPeakSelectionData = null;
			if (linkTarget.Environment.ActiveCategory is DataProcessingCategory)
			{
				multiPeakSelectionData = this.CurrentMultiPeakSelection;
			}
			else 
			{
				MultiPeakSelectionDataPrinterLayout	multiPeakSelectionPrinterLayout = this.CurrentMultiplePeakSelectionPrinterLayout;
				if (multiPeakSelectionPrinterLayout != null)
				{
					multiPeakSelectionData = multiPeakSelectionPrinterLayout.GetMultiPeakSelectionData(chmLinkSettings.LinkedSourceId);
				}
				if ((multiPeakSelectionData == null) && IsLinkedToInteractiveLinkSource(linkTarget))
				{
					multiPeakSelectionData = this.CurrentMultiPeakSelection;
				}
			}
			return multiPeakSelectionData;
		}
		
		/// <summary>
		/// Sets the current multiple peak selection data.
		/// </summary>
		public void	SetCurrentMultiplePeakSelectionData(ILinkSource linkSourceObject, MultiPeakSelectionData multiPeakSelectionData)
		{
			if (linkSourceObject == null)
			{
				throw new ArgumentNullException("linkSourceObject");
			}
			if (multiPeakSelectionData == null)
			{
				throw new ArgumentNullException("multiPeakSelectionData");
			}
			MultiPeakSelectionDataPrinterLayout printerLayout = this.CurrentMultiplePeakSelectionPrinterLayout;
			if (printerLayout == null)
			{
				printerLayout = new MultiPeakSelectionDataPrinterLayout();
			}
			this.CurrentMultiplePeakSelectionPrinterLayout = printerLayout.AddOrSetMultiplePeakSelectionData(linkSourceObject.Id, multiPeakSelectionData);
		}
		
		/// <summary>
		/// Removes the given multiple peak selection data.
		/// </summary>
		public void	RemoveMultiplePeakSelectionData(ILinkSource linkSourceObject)
		{
			if (linkSourceObject == null)
			{
				throw new ArgumentNullException("linkSourceObject");
			}
			MultiPeakSelectionDataPrinterLayout printerLayout = this.CurrentMultiplePeakSelectionPrinterLayout;
			if (printerLayout != null)
			{
				this.CurrentMultiplePeakSelectionPrinterLayout = printerLayout.RemoveMultiplePeakSelectionData(linkSourceObject.Id);
			}
		}

		/// <summary>
		/// Gets all selected peaks from a chromatogram.
		/// </summary>
		public IEnumerable<IPeak> GetMultipleSelectedPeaks(IChromatogram chromatogram, ILinkTarget linkTarget, bool includeCurrentPeak)
		{
			if (chromatogram == null)
			{
				throw new ArgumentNullException("chromatogram");
			}
			var multiPeakSelectionData = GetCurrentMultiplePeakSelection(linkTarget);
			var peaks = GetMultipleSelectedPeaks(multiPeakSelectionData, chromatogram, includeCurrentPeak);
			return peaks;
		}

		/// <summary>
		/// Gets all selected components from an injection.
		/// </summary>
		public IEnumerable<IComponent> GetMultipleSelectedComponents(IInjection injection, ILinkTarget linkTarget, bool includeCurrentComponent)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}
			var multiPeakSelectionData = GetCurrentMultiplePeakSelection(linkTarget);
			// Returns null rather than an empty list when nothing is selected, so FilterComponents
			// can tell that no selection filter applies.
			if (HasMultipleSelectedPeaks(multiPeakSelectionData) == false)
			{
				return null;
			}
			var components = GetMultipleSelectedComponents(multiPeakSelectionData, injection, includeCurrentComponent);
			return components;
		}
		
		/// <summary>
		/// Determines if the chromatogram of the given <see cref="ILinkTarget"/> has any selected peaks.
		/// </summary>
		public bool HasMultipleSelectedPeaks(ILinkTarget linkTarget)
		{
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			var multiPeakSelectionData = GetCurrentMultiplePeakSelection(linkTarget);
			return HasMultipleSelectedPeaks(multiPeakSelectionData);
		}
		
		/// <summary>
		/// Gets the filtered peaks.
		/// </summary>
		/// <returns>a collection of peaks</returns>
		public	IEnumerable<IPeak>	FilterPeaks(IChromatogram chromatogram, ILinkTarget linkTarget)
		{
			if (chromatogram == null)
			{
				throw new ArgumentNullException("chromatogram");
			}
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			var selectedPeaks = this.GetMultipleSelectedPeaks(chromatogram, linkTarget, true);
			var zoomPeaks = this.GetPeaksInChromatogramZoomArea(chromatogram, linkTarget);
			// Each of the two filters is optional; with neither, all peaks are returned, and with
			// both, only peaks that pass both.
			if ((selectedPeaks == null) && (zoomPeaks == null))
			{
				return	chromatogram.Peaks;
			}
			else if (selectedPeaks == null)
			{
				return	zoomPeaks;
			}
			else if (zoomPeaks == null)
			{
				return	selectedPeaks;
			}
			else
			{
				return	selectedPeaks.Intersect(zoomPeaks);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the given peak is in the selected peaks or the peak zoom area.
		/// </summary>
		/// <returns>
		/// <b>true</b> if peak is in the selected peaks or the peak zoom area<br/>
		/// <b>false</b> otherwise
		/// </returns>
		public bool IsPeakFiltered(IPeak peak, ILinkTarget linkTarget, bool includeCurrentPeak)
		{
			if (peak == null)
			{
				throw new ArgumentNullException("peak");
			}
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			if (linkTarget.LinkSettingsCollection == null)
			{
				return false;
			}
			ChromatogramLinkSettings	chmLinkSettings = linkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
			if (chmLinkSettings == null)
			{
				return false;
			}
			// With linking off every peak passes. With linking on, a zoom area excludes peaks
			// outside it, and a non-empty selection excludes peaks not in it, except the current
			// peak when includeCurrentPeak is set.
			if (chmLinkSettings.IsLinkingActivated)
			{
				ChromatogramZoomArea zoomArea = this.GetCurrentChromatogramZoomArea(linkTarget);
				if ((zoomArea != null) && (zoomArea.CheckPeak(peak) == false))
				{
					return false;
				}
				if (chmLinkSettings.LinkByMultiplePeakSelection)
				{
					MultiPeakSelectionData selectionData = GetCurrentMultiplePeakSelection(linkTarget);
					if (HasMultipleSelectedPeaks(selectionData))
					{
						if (selectionData.IsPeakSelected(peak) == false)
						{
							if ((includeCurrentPeak == false) || (peak != this.CurrentPeak))
							{
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the filtered components.
		/// </summary>
		public IEnumerable<IComponent> FilterComponents(IInjection injection, ILinkTarget linkTarget)
		{
			if (injection == null)
			{
				throw new ArgumentNullException("injection");
			}
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			IProcessingMethod pm = injection.TryGetProcessingMethod();
			if (pm == null)
			{
				return null;
			}
			var multiPeakSelectionComponents = GetMultipleSelectedComponents(injection, linkTarget, true);
			var filteredComponents = this.GetComponentsInChromatogramZoomArea(injection, linkTarget);
			// Same combination rule as FilterPeaks: no filter returns all components of the
			// processing method, and two filters return their intersection.
			if ((multiPeakSelectionComponents == null) && (filteredComponents == null))
			{
				return	pm.Components;
			}
			else if (multiPeakSelectionComponents == null)
			{
				return	filteredComponents;
			}
			else if (filteredComponents == null)
			{
				return	multiPeakSelectionComponents;
			}
			else
			{
				return	multiPeakSelectionComponents.Intersect(filteredComponents);
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the given component is in the selected peaks or the filtered components.
		/// </summary>
		/// <returns>
		/// <b>true</b> if component is in the selected peaks or the component zoom area<br/>
		/// <b>false</b> otherwise
		/// </returns>
		public bool IsComponentFiltered(IComponent component, ILinkTarget linkTarget, bool includeCurrentComponent)
		{
			if (component == null)
			{
				throw new ArgumentNullException("component");
			}
			if (linkTarget == null)
			{
				throw new ArgumentNullException("linkTarget");
			}
			if (linkTarget.LinkSettingsCollection == null)
			{
				return false;
			}
			ChromatogramLinkSettings	chmLinkSettings = linkTarget.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
			if (chmLinkSettings == null)
			{
				return false;
			}
			// Same rules as IsPeakFiltered, applied to components and the current component.
			if (chmLinkSettings.IsLinkingActivated)
			{
				var zoomArea = this.GetCurrentChromatogramZoomArea(linkTarget);
				if ((zoomArea != null) && (zoomArea.CheckComponent(component) == false))
				{
					return false;
				}
				if (chmLinkSettings.LinkByMultiplePeakSelection)
				{
					var selectionData = GetCurrentMultiplePeakSelection(linkTarget);
					if (HasMultipleSelectedPeaks(selectionData))
					{
						if (selectionData.IsComponentSelected(component) == false)
						{
							if ((includeCurrentComponent == false) || (component != this.CurrentComponent))
							{
								return false;
							}
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Gets / sets the current multiple peak selection for the printer layout environment.
		/// </summary>
		internal MultiPeakSelectionDataPrinterLayout	CurrentMultiplePeakSelectionPrinterLayout
		{
			get	
			{
				MultiPeakSelectionDataPrinterLayout	selection = GetOtherData("MultiPeakSelectionDataPrinterLayout") as MultiPeakSelectionDataPrinterLayout;
				return	selection;
			}
			set
			{
				this.UpdateOtherData("MultiPeakSelectionDataPrinterLayout", value);
			}
		}

		#endregion
		
		#region CurrentInjectionNavigationGroup

		/// <summary>
		/// Gets the current injection navigation group.
		/// </summary>
		public InjectionNavigationGroup	CurrentInjectionNavigationGroup
		{
			get	{return	GetOtherData("InjectionNavigationGroup") as InjectionNavigationGroup;}
			set	
			{
				// The group is stored first; then the sample list is replaced by all injections of
				// the group, found recursively.
				SetOtherData("InjectionNavigationGroup", value);
				if ((value != null))
				{
					this.CurrentSampleList = value.RecursivelyGetAllInjections();
					// The current sample is kept if the new list contains it; otherwise the first
					// injection of the group becomes current. An empty list leaves the sample
					// untouched.
					if ((CurrentSampleList != null) && (CurrentSampleList.Count > 0) &&  CurrentSampleList.Contains(this.CurrentSample) == false)
					{
						this.CurrentSample = CurrentSampleList.First();
					}
				}
			}
		}

		#endregion
		
		#region CurrentCustomFormulaSourceManager

		/// <summary>
		/// Gets the current custom formula manager.
		/// </summary>
		public CustomFormulaSourceManager	CurrentCustomFormulaSourceManager
		{
			get	{return	GetOtherData("customFormulaData") as CustomFormulaSourceManager;}
		}

		#endregion

		#region other methods

		/// <summary>
		/// Sets the given <see cref="OtherContextData"/>.
		/// </summary>
		public void SetOtherData(OtherContextData data)
		{
			Context.SetOtherData(data);
		}

		/// <summary>
		/// Sets the other data object.
		/// </summary>
		public void	SetOtherData(string otherDataId, object dataObject)
		{
			this.SetOtherData(new OtherContextData(otherDataId, dataObject));
		}

		/// <summary>
		/// Gets the other data object.
		/// </summary>
		public	object	GetOtherData(string otherDataId)
		{
			// A missing entry and an entry holding null both read as null.
			OtherContextData oed = Context.GetOtherData(otherDataId);
			if (oed == null)
			{
				return null;
			}
			return	oed.DataObject;
		}
		
		/// <summary>
		/// Updates the value of the given data id.
		/// </summary>
		private void UpdateOtherData(string dataId, object newDataObject)
		{
			object currentDataObject = this.GetOtherData(dataId);
			if (currentDataObject != newDataObject)
			{
				this.SetOtherData(dataId, newDataObject);
			}
		}


		#endregion

		#endregion

		#region Current Channel

		/// <summary>
		/// Gets / sets the current channel name.
		/// </summary>
		public string CurrentChannelName
		{
			get
			{
				return this.Context.ChannelContextData.ChannelName;
			}
			set
			{
				// Selecting a channel by name replaces the channel context; the same name again is
				// ignored.
				if (value == this.Context.ChannelContextData.ChannelName)
				{
					return;
				}
				this.Context.ChannelContextData = new ChannelContextData(value);
			}
		}

		/// <summary>
		/// Gets / sets the current channel.
		/// </summary>
		public IChannel CurrentChannel
		{
			get
			{
				return this.Context.ChannelContextData.Channel;
			}
			set
			{
				if (value == this.Context.ChannelContextData.Channel)
				{
					return;
				}
				this.Context.ChannelContextData = new ChannelContextData(value);
			}
		}

		/// <summary>
		/// Gets / sets the current chromatogram.
		/// </summary>
		public IChromatogram CurrentChromatogram
		{
			get
			{
				IChannel channel = CurrentChannel;
				// CurrentSample is read without a null check here.
				return CurrentSample.TryGetChromatogram(channel);
			}
			set
			{
				if (value == null)
				{
					// Clearing the chromatogram selects the channel by an empty name.
					CurrentChannelName = string.Empty;
				}
				else
				{
					CurrentChannelName = value.Name;
				}
			}
		}

		/// <summary>
		/// Gets the list of channel names of the current injection.
		/// </summary>
		/// <returns>the channel name list</returns>
		public	IList<string> GetChannelNameListOfCurrentInjection()
		{
			ChannelDataInformation channelDataInformation = this.CachedChannelDataInformationOfCurrentInjection;
			if (channelDataInformation == null)
			{
				return	new List<string>();
			}
			return	channelDataInformation.ChannelDataList.Select(channelData=>channelData.Name).ToList();
		}
		
		/// <summary>
		/// Gets the list of channels of the current injection.
		/// </summary>
		/// <returns>the channel list</returns>
		public	IList<IChannel> GetChannelListOfCurrentInjection()
		{
			ChannelDataInformation channelDataInformation = this.CachedChannelDataInformationOfCurrentInjection;
			if (channelDataInformation == null)
			{
				return	new List<IChannel>();
			}
			return	channelDataInformation.ChannelDataList.Select(channelData=>channelData.Channel).ToList();
		}

		/// <summary>
		/// Gets all the channels and its name of the current injections.
		/// </summary>
		private	ChannelDataInformation	CachedChannelDataInformationOfCurrentInjection
		{
			get
			{
				IInjection injection = CurrentSample;
				if (Context.ChannelDataInformationOfCurrentInjection != null)
				{
					if (injection != Context.ChannelDataInformationOfCurrentInjection.Injection)
					{
						Context.ChannelDataInformationOfCurrentInjection = null;
					}
				}
				if (Context.ChannelDataInformationOfCurrentInjection == null)
				{
					if (injection != null)
					{
						// The channel list depends on the current signal extraction parameters
						// too, so a change there needs
						// ClearCachedChannelDataListOfCurrentInjection to rebuild it.
						Context.ChannelDataInformationOfCurrentInjection = ChannelDataInformation.GetChannelDataInformation(injection, CurrentSignalExtractionParameters);
					}
				}
				return	Context.ChannelDataInformationOfCurrentInjection;
			}
		}
		/// <summary>
		/// Forces the next read of the channel lists to rebuild the cache, for changes the
		/// injection check alone cannot detect.
		/// </summary>
		internal void	ClearCachedChannelDataListOfCurrentInjection()
		{
			Context.ChannelDataInformationOfCurrentInjection = null;
		}

		/// <summary>
		/// Gets a value indicating whether there is a next channel in the current sample.
		/// </summary>
		public bool HasNextChannel
		{
			get
			{
				IList<IChannel> channels = this.GetChannelListOfCurrentInjection();
				int curChannel = channels.IndexOfChannel(CurrentChannel);
				if (curChannel < 0)
				{
					return false;
				}
				return curChannel + 1 < channels.Count;
			}
		}

		/// <summary>
		/// Gets a value indicating whether there is a previous channel in the current sample.
		/// </summary>
		public bool HasPreviousChannel
		{
			get
			{
				IList<IChannel> channels = this.GetChannelListOfCurrentInjection();
				int curChannel = channels.IndexOfChannel(this.CurrentChannel);
				// When no channel is selected but channels exist, "previous" means wrapping to the
				// last channel, which is why this is true.
				if ((curChannel < 0) && (channels.Count > 0))
				{
					// return true if no channel is actually selected
					return true;
				}
				return curChannel > 0;
			}
		}

		#region NextChannel/PreviousChannel

		/// <summary>
		/// Gets the next <see cref="IChannel" /> of the current Channel.
		/// </summary>
		/// <returns>
		/// <c>IChannel</c>: The <see cref="IChannel" />; if the current Channel has no next Channel or can't find the Channel <c>null</c> is
		/// returned.
		/// </returns>
		public IChannel NextChannel
		{
			get
			{
				IList<IChannel> channels = this.GetChannelListOfCurrentInjection();
				int curChannel = channels.IndexOfChannel(CurrentChannel);
				// A channel that is not in the list, or the last channel, has no next channel;
				// unlike previous, there is no wrap when nothing is selected.
				if ((curChannel < 0) || (curChannel + 1 >= channels.Count))
				{
					return null;
				}
				return channels[curChannel + 1];
			}
		}

		/// <summary>
		/// Gets the previous <see cref="IChannel" /> of the current Channel.
		/// </summary>
		/// <returns>
		/// <c>IChannel</c>: The <see cref="IChannel" />; if the current Channel has no previous Channel or can't find the Channel <c>null</c> is
		/// returned.
		/// </returns>
		public IChannel PreviousChannel
		{
			get
			{
				IList<IChannel> channels = this.GetChannelListOfCurrentInjection();
				int curChannel = channels.IndexOfChannel(CurrentChannel);
				// Example: with 3 channels and none selected, the channel at index 2 is returned.
				if ((curChannel < 0) && (channels.Count > 0))
				{
					// if no channel is actually selected return last channel
					return channels[channels.Count - 1];
				}
				return curChannel > 0 ? channels[curChannel - 1] : null;
			}
		}

		#endregion

		/// <summary>
		/// Selects the next channel in the current injection in any <see cref="DataPresentationEnvironment"/>.
		/// </summary>
		/// <returns>
		/// <b>true</b> if a next channel exists; otherwise <b>false</b> 
		/// </returns>
		public bool GotoNextChannel()
		{
			IList<IChannel> channels = this.GetChannelListOfCurrentInjection();
			int curChannel = channels.IndexOfChannel(this.CurrentChannel);
			if ((curChannel < 0) || (curChannel + 1 >= channels.Count))
			{
				return false;
			}
			CurrentChannel = channels[curChannel + 1];
			return true;
		}

		/// <summary>
		/// Selects the previous channel in the current injection in any <see cref="DataPresentationEnvironment"/>.
		/// </summary>
		/// <returns>
		/// <b>true</b> if a previous channel exists; otherwise <b>false</b> 
		/// </returns>
		public bool GotoPreviousChannel()
		{
			IList<IChannel> channels = this.GetChannelListOfCurrentInjection();
			int curChannel = channels.IndexOfChannel(this.CurrentChannel);
			// Mirrors PreviousChannel: when no channel is selected, the last channel is selected.
			if ((curChannel < 0) && (channels.Count > 0))
			{
				CurrentChannel = channels[channels.Count-1];
				return	true;
			}
			if ((curChannel > 0) && (curChannel <= channels.Count))
			{
				CurrentChannel = channels[curChannel - 1];
				return true;
			}
			return false;
		}
		#endregion

		#region Current Sequence / Injection Query

		/// <summary>
		/// Gets / sets the current sequence.
		/// </summary>
		public ISequence CurrentSequence
		{
			get
			{
				return GetOtherData(DATAID_SEQUENCE) as ISequence;
			}
			set
			{
				// A sequence can only be set once: assigning a different sequence while one is set
				// throws, but setting the same one again is allowed.
				ISequence oldSequence = this.CurrentSequence;
				if ((oldSequence != null) && (oldSequence != value))
				{
					throw new InvalidOperationException();
				}
				this.SetOtherData(DATAID_SEQUENCE, value);
			}
		}

		/// <summary>
		/// Gets a value indicating whether the current sequence is reloading or not;
		/// </summary>
		public bool IsSequenceReloading
		{
			get
			{
				var seqReloadData = GetOtherData("OtherContextData.SequenceReloadData") as SequenceReloadData;
				return ((seqReloadData != null) && seqReloadData.IsReloading);
			}
		}

		/// <summary>
		/// Gets / sets the current asynchronously opened Injection Query.
		/// </summary>
		public IInjectionQueryDataItem CurrentInjectionQuery
		{
			get
			{
				return GetOtherData(DATAID_INJECTIONQUERY) as IInjectionQueryDataItem;
			}
			set
			{
				// The same set-once rule as CurrentSequence applies to the injection query.
				IInjectionQueryDataItem oldInjectionQuery = this.CurrentInjectionQuery;
				if ((oldInjectionQuery != null) && (oldInjectionQuery != value))
				{
					throw new InvalidOperationException();
				}
				this.SetOtherData(DATAID_INJECTIONQUERY,value);
			}
		}
		#endregion

		#region Current Sample List/Index/Sample/Navigation


		#region CurrentSampleList

		/// <summary>
		/// Lists count as equal when both are null, when they are the same instance, or when they
		/// hold the same injections by reference in the same order.
		/// </summary>
		private static bool IsDifferentInjectionList(IList<IInjection> list1, IList<IInjection> list2)
		{
			if ((list1 == null) && (list2 == null))
			{
				return false;
			}
			if ((list1 == null) || (list2 == null))
			{
				return true;
			}
			if (object.ReferenceEquals(list1, list2))
			{
				return false;
			}
			if (list1.Count != list2.Count)
			{
				return true;
			}
			for (int i = 0; i < list1.Count; i++)
			{
				if (list1[i] != list2[i])
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Gets / sets the current sample list.
		/// </summary>
		public IList<IInjection> CurrentSampleList
		{
			get { return Context.SampleListContextData == null ? null : Context.SampleListContextData.Samples; }
			set
			{
				// The context data is only replaced when the list really differs, which avoids
				// change notifications for an equal list.
				if (IsDifferentInjectionList(Context.SampleListContextData.Samples, value))
				{
					var newSampleListContextData = new SampleListContextData(value);
					Context.SampleListContextData = newSampleListContextData;
				}
			}
		}

		/// <summary>
		/// Gets the number of samples.
		/// </summary>
		public int SampleCount
		{
			get
			{
				IList<IInjection> sampleList = CurrentSampleList;
				if (sampleList == null)
				{
					return 0;
				}
				return sampleList.Count;
			}
		}
		#endregion

		#region CurrentSample


		/// <summary>
		/// Gets / sets the current sample.
		/// </summary>
		public IInjection CurrentSample
		{
			get { return (Context.SampleContextData == null) ? null : Context.SampleContextData.Sample; }
			set
			{
				// Unlike the getter, the setter reads SampleContextData without a null check.
				if (Context.SampleContextData.Sample == value)
					return;
				Context.SampleContextData = new SampleContextData(value);
			}
		}
		#endregion

		#region CurrentSampleIndex

		/// <summary>
		/// Gets the index of the given sample in the sample list.
		/// </summary>
		/// <param name="sample">IInjection The sample.</param>
		/// <returns>The index.</returns>
		public int GetSampleIndex(IInjection sample)
		{
			if (sample == null)
			{
				return -1;
			}
			IList<IInjection> sampleList = CurrentSampleList;
			if (sampleList == null)
			{
				return -1;
			}
			return sampleList.IndexOf(sample);
		}

		/// <summary>
		/// Determines whether a given index is valid inside the sample list.
		/// </summary>
		/// <param name="index">int The index.</param>
		/// <returns>true if the index is valid; otherwise false.</returns>
		public bool IsSampleIndexValid(int index)
		{
			if (index < 0)
			{
				return false;
			}
			return index < SampleCount;
		}

		/// <summary>
		/// Gets/ sets the index of the current sample.
		/// </summary>
		public int CurrentSampleIndex
		{
			get { return GetSampleIndex(CurrentSample); }
			set
			{
				// An index outside 0..SampleCount-1 throws, so callers check IsSampleIndexValid
				// first, as GotoNextSample and Execute do.
				if (IsSampleIndexValid(value) == false)
				{
					throw new IndexOutOfRangeException();
				}
				CurrentSample = CurrentSampleList[value];
			}
		}
		#endregion

		#region HasNextSample

		/// <summary>
		/// Gets a value indicating whether the next sample exists.
		/// </summary>
		public bool HasNextSample
		{
			// With no current sample the index is -1, so the next index is 0 and this is true
			// whenever the list is not empty.
			get { return IsSampleIndexValid(CurrentSampleIndex + 1); }
		}

		#endregion

		#region HasPreviousSample

		/// <summary>
		/// Gets a value indicating whether the previous sample exists.
		/// </summary>
		public bool HasPreviousSample
		{
			// With no current sample the index is -1 and -2 is never valid, so this is false.
			get { return IsSampleIndexValid(CurrentSampleIndex - 1); }
		}

		#endregion

		#region GotoNextSample

		/// <summary>
		/// Goes to the next sample, if it exists.
		/// </summary>
		/// <returns>true if next sample exists; oterhwise false.</returns>
		public bool GotoNextSample()
		{
			int sampleIndex = CurrentSampleIndex + 1;
			if (IsSampleIndexValid(sampleIndex) == false)
			{
				return false;
			}
			CurrentSampleIndex = sampleIndex;
			return true;
		}

		#endregion

		#region GotoPreviousSample

		/// <summary>
		/// Goes to the previous sample, if it exists.
		/// </summary>
		/// <returns>true - if the previous sample exists; otherwise false.</returns>
		public bool GotoPreviousSample()
		{
			int sampleIndex = CurrentSampleIndex - 1;
			if (IsSampleIndexValid(sampleIndex) == false)
			{
				return false;
			}
			CurrentSampleIndex = sampleIndex;

			return true;
		}
		#endregion

		#endregion

		#region MonitorContext
		// Provides an easier to way to monitor context changes.

		private void Context_OnChannelChanged(object sender, ChannelContextData.EventArgs e)
		{
			OnStatusChanged(StatusChangedEventArgs_Channel);
		}

		private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
		{
			OnStatusChanged(StatusChangedEventArgs_Sample);
		}

		/// <summary>
		/// A peak change can leave the selected fraction tube pointing elsewhere, so the fraction
		/// context is recomputed whenever it no longer matches the new peak.
		/// </summary>
		private void Context_OnPeakChanged(object sender, PeakContextData.EventArgs e)
		{
			OnStatusChanged(StatusChangedEventArgs_Peak);
			if (this.Context.FractionContextData.DoesMatchPeakContext(this.Context.PeakContextData) == false)
			{
				UpdateFractionContext(this.Context.PeakContextData, this.GetFractionCollectionInformationOfCurrentInjection());
			}
		}
		#region OtherDataChanged

		/// <summary>
		/// Routes one shared context notification to the typed event for its data id; ids not
		/// listed here raise nothing.
		/// </summary>
		private void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
		{
			switch (e.Id)
			{
				case DATAID_DATAPRESENTATIONLAYOUT:
					if (m_DataPresentationLayoutChanged != null) m_DataPresentationLayoutChanged(sender, e);
					break;
				case DATAID_INSTRUMENTMETHOD:
					if (m_InstrumentMethodChanged != null) m_InstrumentMethodChanged(sender, e);
					break;
				case DATAID_PROCESSINGMETHOD:
					if (m_ProcessingMethodChanged != null) m_ProcessingMethodChanged(sender, e);
					break;
				case DATAID_REPORTDEFINITION:
					if (m_ReportDefinitionChanged != null) m_ReportDefinitionChanged(sender, e);
					break;
				case DATAID_ELECTRONICREPORT:
					if (m_ElectronicReportChanged != null) m_ElectronicReportChanged(sender, e);
					break;
				case DATAID_SPECTRALLIBRARY:
					if (m_SpectralLibraryChanged != null) m_SpectralLibraryChanged(sender, e);
					break;
			}
		}

		/// <summary>
		/// The handler is attached at most once, no matter how many of the six typed changed events
		/// get subscribers.
		/// </summary>
		private void ConnectToOtherDataChangedEvent()
		{
			if (m_OtherDataChangedEventConnected)
			{
				return;
			}
			m_Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;
			m_OtherDataChangedEventConnected = true;
		}
		private void DisconnectFromOtherDataChangedEvent()
		{
			if (m_OtherDataChangedEventConnected == false)
			{
				return;
			}
			// The shared handler stays attached while any of the six typed events still has a
			// subscriber, so removing one subscriber does not silence the others.
			if (
				(m_DataPresentationLayoutChanged != null)
				|| (m_InstrumentMethodChanged != null)
				|| (m_ProcessingMethodChanged != null)
				|| (m_ReportDefinitionChanged != null)
				|| (m_ElectronicReportChanged != null)
				|| (m_SpectralLibraryChanged != null)
				)
			{
				return;
				}
			m_Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;
			m_OtherDataChangedEventConnected = false;
		}

		private bool m_OtherDataChangedEventConnected;

		#endregion

		/// <summary>
		/// The three context events are attached together when the first StatusChanged subscriber
		/// arrives, and the flag keeps them from being attached twice.
		/// </summary>
		private void ConnectToChannelAndSampleChangedEvent()
		{
			if (m_ChannelAndSampleChangedEventConnected)
			{
				return;
			}
			m_Context.OnPeakChanged += Context_OnPeakChanged;
			m_Context.OnSampleChanged += Context_OnSampleChanged;
			m_Context.OnChannelChanged += Context_OnChannelChanged;
			m_ChannelAndSampleChangedEventConnected = true;
		}

		private void DisconnectFromChannelAndSampleChangedEvent()
		{
			if (m_ChannelAndSampleChangedEventConnected == false)
			{
				return;
			}
			// The context events are detached only after the last StatusChanged subscriber is
			// gone.
			if (
				(m_StatusChanged != null)
				)
			{
				return;
			}
			m_Context.OnPeakChanged -= Context_OnPeakChanged;
			m_Context.OnSampleChanged -= Context_OnSampleChanged;
			m_Context.OnChannelChanged -= Context_OnChannelChanged;
			m_ChannelAndSampleChangedEventConnected = false;
		}

		private bool m_ChannelAndSampleChangedEventConnected;

		#endregion

		#region Current Peak / Component / PeakIdentification
		#region Current Peak/Component/PeakIdentification


		#region FindComponentPeak

		#region static methods

		/// <summary>
		/// Finds the peak of the given component inside the given chromatogram.
		/// </summary>
		/// <param name="chromatogram">The given chromatogram.</param>
		/// <param name="component">The given component.</param>
		/// <returns>The peak .</returns>
		public static IPeak FindComponentPeak(IChromatogram chromatogram, IComponent component)
		{
			if (chromatogram == null)
			{
				return null;
			}
			if (component == null)
			{
				return null;
			}
			// MS quantitation chromatograms take their peak from the component itself when the
			// component targets that channel or all channels; everything else is matched by
			// relative id.
			if (chromatogram.Channel.ChannelName == "MS_Quantitation")
			{
				if (((string)component.Channel == "MS_Quantitation") || ((string)component.Channel == "All_Channels"))
				{
					return component.GetMSQuantificationPeak(chromatogram.Injection);
				}
			}
			return FindComponentPeak(chromatogram, component.RelativeId);
		}

		/// <summary>
		/// Finds the peak of the given component id inside the given chromatogram.
		/// </summary>
		/// <param name="chromatogram">The given chromatogram.</param>
		/// <param name="componentId">The unique id of the component.</param>
		/// <returns>The peak.</returns>
		public static IPeak FindComponentPeak(IChromatogram chromatogram, int componentId)
		{
			return PeakContextData.FindComponentPeak(chromatogram, componentId);
		}



		#endregion

		/// <summary>
		/// Finds the peak of the given component id inside the current chromatogram.
		/// </summary>
		/// <param name="componentId">The unique id of the component.</param>
		/// <returns>The peak.</returns>
		public IPeak FindComponentPeak(int componentId)
		{
			return FindComponentPeak(CurrentChromatogram, componentId);
		}

		/// <summary>
		/// Finds the peak of the given component inside the current chromatogram.
		/// </summary>
		/// <param name="component">The given component.</param>
		/// <returns>The peak.</returns>
		public IPeak FindComponentPeak(IComponent component)
		{
			return FindComponentPeak(CurrentChromatogram, component);
		}

		#endregion

		#region UI peak groups

		#region FindUnidentifiedPeakGroupPeaks

		/// <summary>
		/// Gets a collection of Peaks found in the UI peak group of the specified peak group component id in the given chromatogram.
		/// </summary>
		/// <param name="chromatogram">The <see cref="IChromatogram"/> object to search in.</param>
		/// <param name="componentId">The unique component id of the unidentified peak group.</param>
		/// <returns>a enumerable set of peaks or null, if no group has the given id in the chromatogram.</returns>
		public static IList<IPeak> FindUnidentifiedPeakGroupPeaks(IChromatogram chromatogram, int componentId)
		{
			return PeakContextData.FindUnidentifiedPeakGroupPeaks(chromatogram, componentId);
		}

		#endregion

		#endregion

		/// <summary>
		/// Finds the current peak in the new chromatogram using the information from <see cref="DataPresentationContextHelper.CurrentPeakContextData"/>.
		/// </summary>
		public IPeak	FindCurrentPeakIn(IChromatogram chromatogram)
		{
			if (Context.PeakContextData == null)
			{
				return null;
			}
			return Context.PeakContextData.FindCurrentPeakIn(chromatogram);
		}

		#region Helper functions

		/// <summary>
		/// Determines whether 2 peak context object are identical.
		/// </summary>
		private bool IsIdentical(PeakContextData data1, PeakContextData data2)
		{
			// Two contexts without a selected peak are always identical; otherwise every field
			// that is valid must match.
			if ((data1.IsPeakSelected == false) && (data2.IsPeakSelected == false))
			{
				return true;
			}
			if (data1.IsRelativeComponentIdValid != data2.IsRelativeComponentIdValid)
			{
				return false;
			}
			if (data1.IsRelativeComponentIdValid)
			{
				if (data1.RelativeComponentId != data2.RelativeComponentId)
				{
					return false;
				}
			}
			if (data1.IsRelativeUnidentifiedPeakGroupIdValid != data2.IsRelativeUnidentifiedPeakGroupIdValid)
			{
				return false;
			}
			if (data1.IsRelativeUnidentifiedPeakGroupIdValid)
			{
				if (data1.RelativeUnidentifiedPeakGroupId != data2.RelativeUnidentifiedPeakGroupId)
				{
					return false;
				}
			}
			if (data1.PeakName != data2.PeakName)
			{
				return false;
			}
			if (data1.IsRetentionTimeValid != data2.IsRetentionTimeValid)
			{
				return false;
			}
			if (data1.IsRetentionTimeValid)
			{
				if (data1.RetentionTime != data2.RetentionTime)
				{
					return false;
				}
			}
			return true;
		}

		#endregion

		/// <summary>
		/// Gets / sets the current peak.
		/// </summary>
		public IPeak CurrentPeak
		{
			get
			{
				if (Context.PeakContextData == null)
				{
					return null;
				}
				return Context.PeakContextData.Peak;
			}
			set
			{
				if (CurrentPeak == value)
				{
					return;
				}
				Context.PeakContextData = new PeakContextData(value);
			}
		}

		/// <summary>
		/// Gets / sets the current component.
		/// </summary>
		public IComponent CurrentComponent
		{
			get
			{
				if (Context.PeakContextData == null)
				{
					return null;
				}
				return Context.PeakContextData.Component;
			}
			set
			{
				if (CurrentComponent == value)
				{
					return;
				}
				Context.PeakContextData = new PeakContextData(value);
			}
		}

		/// <summary>
		/// Gets / sets the current unidentified peak group.
		/// </summary>
		public IUnidentifiedPeakGroup CurrentUnidentifiedPeakGroup
		{
			get
			{
				if (Context.PeakContextData == null)
				{
					return null;
				}
				return Context.PeakContextData.UnidentifiedPeakGroup;
			}
			set
			{
				// This compares against CurrentComponent rather than CurrentUnidentifiedPeakGroup,
				// so the early return depends on that comparison.
				if (CurrentComponent == value)
				{
					return;
				}
				Context.PeakContextData = new PeakContextData(value);
				// Unlike CurrentPeak and CurrentComponent, this setter also brings the fraction
				// tube in line with the new selection.
				if (this.Context.FractionContextData.DoesMatchPeakContext(this.Context.PeakContextData) == false)
				{
					UpdateFractionContext(this.Context.PeakContextData, this.GetFractionCollectionInformationOfCurrentInjection());
				}
			}
		}

		/// <summary>
		/// Gets / sets the current peak identification.
		/// </summary>
		public IPeakIdentification CurrentPeakIdentification
		{
			get
			{
				if (Context.PeakContextData == null)
				{
					return null;
				}
				return Context.PeakContextData.PeakIdentification;
			}
			set
			{
				if (CurrentPeakIdentification == value)
				{
					return;
				}
				Context.PeakContextData = new PeakContextData(value);
				if (this.Context.FractionContextData.DoesMatchPeakContext(this.Context.PeakContextData) == false)
				{
					UpdateFractionContext(this.Context.PeakContextData, this.GetFractionCollectionInformationOfCurrentInjection());
				}
			}
		}

		public string CurrentPeakName
		{
			get
			{
				IPeak currentPeak = CurrentPeak;
				if (currentPeak != null)
				{
					return currentPeak.Name;
				}
				IComponent currentComponent = CurrentComponent;
				if (currentComponent != null)
				{
					return currentComponent.Name.Value;
				}
				return string.Empty;
			}
		}


		internal PeakContextData CurrentPeakContextData
		{
			set
			{
				Context.PeakContextData = value;
			}
			get
			{
				return Context.PeakContextData;
			}
		}

		#endregion

		#region NextComponent/PreviousComponent

		/// <summary>
		/// Gets the next <see cref="IComponent" /> of the current peak.
		/// </summary>
		/// <returns>
		/// <c>IComponent</c>: The <see cref="IComponent" />; if the current peak has no next component or can't find the component <c>null</c> is
		/// returned.
		/// </returns>
		public IComponent FindNextComponent()
		{
			IProcessingMethod processingMethod = FindActiveProcessingMethod();
			if (processingMethod == null)
			{
				return null;
			}
			// Components are ordered by retention. With no current component, or one that is not
			// found, the first component is returned; after the last one, null is returned.
			List<IComponent> components = processingMethod.Components.OrderBy(c => c.Retention).ToList();
			if (components.Count == 0)
			{
				return null;
			}
			var component = CurrentComponent;
			if (component == null)
			{
				return components[0];
			}
			int curComponent = components.IndexOf(component);
			if (curComponent < 0)
			{
				return components[0];
			}
			if (curComponent + 1 >= components.Count)
			{
				return null;
			}
			return components[curComponent + 1];
		}

		/// <summary>
		/// Gets the previous <see cref="IComponent" /> of the current peak.
		/// </summary>
		/// <returns>
		/// <c>IComponent</c>: The <see cref="IComponent" />; if the current peak has no previous component or can't find the component <c>null</c> is
		/// returned.
		/// </returns>
		public IComponent FindPreviousComponent()
		{
			IProcessingMethod processingMethod = FindActiveProcessingMethod();
			if (processingMethod == null)
			{
				return null;
			}
			// Mirrors FindNextComponent: the last component is the default, and the first
			// component has no previous one.
			List<IComponent> components = processingMethod.Components.OrderBy(c => c.Retention).ToList();
			if (components.Count == 0)
			{
				return null;
			}
			var component = CurrentComponent;
			if (component == null)
			{
				return components.Last();
			}
			int curComponent = components.IndexOf(component);
			if (curComponent < 0)
			{
				return components.Last();
			}
			if (curComponent == 0)
			{
				return null;
			}
			return components[curComponent - 1];
		}

		#endregion

		/// <summary>
		/// Gets a value indicating whether there is a next component in the current sample.
		/// </summary>
		public bool HasNextComponent
		{
			get
			{
				return FindNextComponent() != null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether there is a previous component in the current sample.
		/// </summary>
		public bool HasPreviousComponent
		{
			get
			{
				return  FindPreviousComponent() != null;
			}
		}


		#region HasNextPeak/HasPreviousPeak/NextPeak/PreviousPeak

		#region NextPeak/PreviousPeak

		/// <summary>
		/// Gets the next <see cref="IPeak" /> of the current peak.
		/// </summary>
		/// <returns>
		/// <c>IPeak</c>: The <see cref="IPeak" />; if the current peak has no next peak or can't find the peak <c>null</c> is
		/// returned.
		/// </returns>
		public IPeak FindNextPeak()
		{
			IChromatogram chromatogram = this.CurrentChromatogram;
			if (chromatogram == null)
			{
				return null;
			}

			IPeakList peaks = chromatogram.Peaks;
			if (!peaks.Any())
			{
				return null;
			}
			IPeak peak = CurrentPeak;
			if (peak == null)
			{
				// With no current peak, or one not in the list, navigation starts at the first
				// peak in list order.
				return peaks.First();
			}
			int curPeak = peaks.IndexOf(peak);
			if (curPeak < 0)
			{
				return peaks.First();
			}
			if (curPeak + 1 >= peaks.Count)
			{
				return null;
			}
			return peaks[curPeak + 1];
		}

		/// <summary>
		/// Gets the previous <see cref="IPeak" /> of the current peak.
		/// </summary>
		/// <returns>
		/// <c>IPeak</c>: The <see cref="IPeak" />; if the current peak has no previous peak or can't find the peak <c>null</c> is
		/// returned.
		/// </returns>
		public IPeak FindPreviousPeak()
		{
			IChromatogram chromatogram = this.CurrentChromatogram;
			if (chromatogram == null)
			{
				return null;
			}

			IPeakList peaks = chromatogram.Peaks;
			if (peaks.Any() == false)
			{
				return null;
			}
			IPeak peak = CurrentPeak;
			if (peak == null)
			{
				// With no current peak, or one not in the list, navigation starts at the last
				// peak.
				return peaks.Last();
			}
			int curPeak =  peaks.IndexOf(peak);
			if (curPeak < 0)
			{
				return peaks.Last();
			}
			if (curPeak == 0)
			{
				return null;
			}
			return peaks[curPeak - 1];
		}
		#endregion

		/// <summary>
		/// Gets a value indicating whether there is a next peak in the current sample.
		/// </summary>
		public bool HasNextPeak
		{
			get
			{
				return FindNextPeak() != null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether there is a previous peak in the current sample.
		/// </summary>
		public bool HasPreviousPeak
		{
			get
			{
				return FindPreviousPeak() != null;
			}
		}
		
		#endregion

		#endregion

		#region CurrentFractionTube

		/// <summary>
		/// Gets / sets the current fraction tube of the current injection.
		/// </summary>
		public FractionTubeInformation	CurrentFractionTube
		{
			get
			{
				return Context.FractionContextData.GetFractionTube(this.GetFractionCollectionInformationOfCurrentInjection());
			}
			set
			{
				if (this.Context.FractionContextData.IsThisFractionTubeSelected(value))
				{
					return;
				}
				// The peak context is moved to the tube first and the fraction context is stored
				// after, so the peak-change handler then finds the two matching and does not reset
				// the tube.
				var newFractionContext = new FractionContextData(value);
				if (newFractionContext.DoesMatchPeakContext(this.Context.PeakContextData) == false)
				{
					UpdatePeakContext(newFractionContext);
				}
				Context.FractionContextData = newFractionContext;
			}
		}
		
		/// <summary>
		/// Gets the fraction collection information of the given injection, if any.
		/// </summary>
		/// <returns>the fraction collection information</returns>
		public	FractionCollectionInformation	GetFractionCollectionInformationOfCurrentInjection()
		{
			IInjection injection = this.CurrentSample;
			if (injection == null)
			{
				return	null;
			}
			if (Context.FractionCollectionInformationOfCurrentInjection != null)
			{
				// The cache is keyed on both the injection and the channel name, and the name is
				// compared ignoring case, so "UV_VIS_1" and "uv_vis_1" reuse the same entry.
				if ((injection != Context.FractionCollectionInformationOfCurrentInjection.Injection) || (string.Equals(CurrentChannelName, Context.FractionCollectionInformationOfCurrentInjection.ChannelName, StringComparison.InvariantCultureIgnoreCase) == false))
				{
					Context.FractionCollectionInformationOfCurrentInjection = null;
				}
			}
			if (Context.FractionCollectionInformationOfCurrentInjection == null)
			{
				// Evaluated only when the cache is empty or stale, and the result is kept on the
				// context for later reads.
				Context.FractionCollectionInformationOfCurrentInjection = AuditTrailUtilities.EvaluateFractionCollectionInformation(injection, this.CurrentChannelName);
			}
			return Context.FractionCollectionInformationOfCurrentInjection;
		}
		
		/// <summary>
		/// Updates the peak context information of the given fraction context information.
		/// </summary>
		private void	UpdatePeakContext(FractionContextData fractionContext)
		{
			if (fractionContext == null)
			{
				return;
			}
			if (fractionContext.IsFractionTubeSelected == false)
			{
				return;
			}
			IChromatogram chromatogram = this.CurrentChromatogram;
			if (chromatogram != null)
			{
				Context.PeakContextData = this.CreatePeakContext(fractionContext, chromatogram);
			}
		}
		
		/// <summary>
		/// Creates the peak context of the given fraction context and chromatogram.
		/// </summary>
		private PeakContextData	CreatePeakContext(FractionContextData fractionContext, IChromatogram chromatogram)
		{
			// The peak is searched within half the tube's time width around its center time,
			// taking the nearest peak; if there is none, an empty peak context is returned.
			if (fractionContext.IsFractionTubeSelected && (chromatogram != null))
			{
				PeakWindow pw = new PeakWindow();
				pw.Interpretation = WindowInterpretation.Absolute;
				pw.PeakMatch = PeakMatch.Nearest;
				pw.Width = fractionContext.GetHalfTimeWidth;
				double retentionTime = fractionContext.GetCenterTime;
				IPeak peak = PeakSelection.FindPeakByRetentionTime(chromatogram.Peaks, retentionTime, pw);
				if (peak != null)
				{
					return	new PeakContextData(peak);
				}
			}
			return	new PeakContextData();
		}
		
		/// <summary>
		/// Updates the fraction context information of the given peak context information and fraction collection information.
		/// </summary>
		private void	UpdateFractionContext(PeakContextData peakContextData, FractionCollectionInformation fractionCollectionInformation)
		{
			// Without fraction information, or with no tubes, the fraction context is left exactly
			// as it is.
			if (fractionCollectionInformation == null)
			{
				return;
			}
			if (fractionCollectionInformation.HasAnyTubes == false)
			{
				return;
			}
			// Only a selected peak with a valid retention time can select a tube; the first tube
			// whose time range contains that time wins. Otherwise the fraction selection is
			// cleared.
			if (peakContextData.IsPeakSelected && peakContextData.IsRetentionTimeValid)
			{
				var tube = fractionCollectionInformation.TubeInformations.FirstOrDefault(tubeInfo=>tubeInfo.TimeRangeContains(peakContextData.RetentionTime));
				if (tube != null)
				{
					Context.FractionContextData = new FractionContextData(tube);
					return;
				}
			}
			Context.FractionContextData = new FractionContextData();
		}
		

		#endregion

		#region Command Interface

		#region Context Query Ids

		/// <summary>
		/// The context query id for checking whether there is a next sample.
		/// </summary>
		public const string QueryId_HasNextSample = "HasNextSample";

		/// <summary>
		/// The context query id for checking whether there is a previous sample.
		/// </summary>
		public const string QueryId_HasPreviousSample = "HasPreviousSample";

		/// <summary>
		/// The context query id for checking whether there is a next channel.
		/// </summary>
		public const string QueryId_HasNextChannel = "HasNextChannel";

		/// <summary>
		/// The context query id for checking whether there is a previous channel.
		/// </summary>
		public const string QueryId_HasPreviousChannel = "HasPreviousChannel";

		/// <summary>
		/// The context query id for getting the sample index.
		/// </summary>
		public const string QueryId_CurrentSampleIndex = "CurrentSampleIndex";

		/// <summary>
		/// The context query id for getting the channel.
		/// </summary>
		public const string QueryId_CurrentChannel = "CurrentChannel";
		/// <summary>
		/// The context query id for getting the next channel.
		/// </summary>
		public const string QueryId_NextChannel = "NextChannel";
		/// <summary>
		/// The context query id for getting the previous channel.
		/// </summary>
		public const string QueryId_PreviousChannel = "PreviousChannel";

		/// <summary>
		/// The context query id for getting a command that changes the <see cref="CurrentSampleIndex"/> to the previous index.
		/// </summary>
		public const string QueryId_PreviousSampleCommand = "PreviousSampleCommand";
		/// <summary>
		/// The context query id for getting a command that changes the <see cref="CurrentSampleIndex"/> to the next index.
		/// </summary>
		public const string QueryId_NextSampleCommand = "NextSampleCommand";


		/// <summary>
		/// The context query id for getting a command that changes the <see cref="CurrentChannel"/> to the previous channel.
		/// </summary>
		public const string QueryId_PreviousChannelCommand = "PreviousChannelCommand";
		/// <summary>
		/// The context query id for getting a command that changes the <see cref="CurrentChannel"/> to the next channel.
		/// </summary>
		public const string QueryId_NextChannelCommand = "NextChannelCommand";

		// PEAK/COMPONENTS/PEAKGROUP

		/// <summary>
		/// The context query id for checking whether there is a next peak.
		/// </summary>
		public const string QueryId_HasNextPeak = "HasNextPeak";

		/// <summary>
		/// The context query id for checking whether there is a previous peak.
		/// </summary>
		public const string QueryId_HasPreviousPeak = "HasPreviousPeak";

		/// <summary>
		/// The context query id for getting a command that changes the <see cref="CurrentPeak"/> to the previous peak.
		/// </summary>
		public const string QueryId_PreviousPeakCommand = "PreviousPeakCommand";
		/// <summary>
		/// The context query id for getting a command that changes the <see cref="CurrentPeak"/> to the next peak.
		/// </summary>
		public const string QueryId_NextPeakCommand = "NextPeakCommand";

		/// <summary>
		/// The context query id for checking whether the current processing method has a next component.
		/// </summary>
		public const string QueryId_HasNextComponent = "HasNextComponent";

		/// <summary>
		/// The context query id for checking whether the current processing method has a previous component.
		/// </summary>
		public const string QueryId_HasPreviousComponent = "HasPreviousComponent";

		/// <summary>
		/// The context query id for getting a command that changes the <see cref="CurrentPeak"/> or <see cref="CurrentComponent"/> to the previous component.
		/// </summary>
		public const string QueryId_PreviousComponentCommand = "PreviousComponentCommand";
		/// <summary>
		/// The context query id for getting a command that changes the <see cref="CurrentPeak"/> or <see cref="CurrentComponent"/> to the next component.
		/// </summary>
		public const string QueryId_NextComponentCommand = "NextComponentCommand";

		#endregion

		#region Context Command Ids

		/// <summary>
		/// The context command id for changing the <see cref="CurrentSampleIndex"/>.
		/// </summary>
		public const string CommandId_SelectSampleIndex = "SelectSampleIndex";

		/// <summary>
		/// The context command id for changing the <see cref="CurrentChannel"/>.
		/// </summary>
		public const string CommandId_SelectChannel = "SelectChannel";

		/// <summary>
		/// The context command id for changing the <see cref="CurrentPeak"/> or <see cref="CurrentComponent"/>.
		/// </summary>
		public const string CommandId_SelectPeak = "SelectPeak";

		#endregion

		#region Context StatusChanged Ids

		/// <summary>
		/// A status changed event is fired when the <see cref="CurrentSample"/> or <see cref="CurrentSampleIndex"/> is changed.
		/// </summary>
		public const string StatusChanged_ContextSample = "ContextSample";

		/// <summary>
		/// A status changed event is fired when the <see cref="CurrentChannel"/> is changed.
		/// </summary>
		public const string StatusChanged_ContextChannel = "ContextChannel";

		/// <summary>
		/// A status changed event is fired when the <see cref="CurrentPeak"/>, <see cref="CurrentComponent"/> or <see cref="CurrentPeakName"/> is changed.
		/// </summary>
		public const string StatusChanged_ContextPeak = "ContextPeak";

		#endregion


		private static StatusChangedEventArgs s_StatusChangedEventArgsChannel;
		private static StatusChangedEventArgs s_StatusChangedEventArgsSample;
		private static StatusChangedEventArgs s_StatusChangedEventArgsPeak;
		
		private static StatusChangedEventArgs StatusChangedEventArgs_Channel
		{
			get
			{
				// The three argument objects are created once and shared by every raise, so
				// handlers must not modify them.
				if (s_StatusChangedEventArgsChannel == null)
				{
					s_StatusChangedEventArgsChannel = new StatusChangedEventArgs(StatusChanged_ContextChannel);
				}
				return s_StatusChangedEventArgsChannel;
			}
		}

		private static StatusChangedEventArgs StatusChangedEventArgs_Sample
		{
			get
			{
				if (s_StatusChangedEventArgsSample == null)
				{
					s_StatusChangedEventArgsSample = new StatusChangedEventArgs(StatusChanged_ContextSample);
				}
				return s_StatusChangedEventArgsSample;
			}
		}

		private static StatusChangedEventArgs StatusChangedEventArgs_Peak
		{
			get
			{
				if (s_StatusChangedEventArgsPeak == null)
				{
					s_StatusChangedEventArgsPeak = new StatusChangedEventArgs(StatusChanged_ContextPeak);
				}
				return s_StatusChangedEventArgsPeak;
			}
		}

		private event EventHandler<StatusChangedEventArgs> m_StatusChanged;

		/// <summary>
		/// Determines whether the given id is a command interface context query id.
		/// </summary>
		/// <param name="id">the id</param>
		/// <returns>true - if the id is a command interface context query id; otherwise false.</returns>
		public static	bool	IsCommandInterfaceContextQueryId(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return	false;
			}
			switch (id)
			{
				case QueryId_HasNextSample:
				case QueryId_HasPreviousSample:
				case QueryId_HasNextChannel:
				case QueryId_HasPreviousChannel:
				case QueryId_CurrentSampleIndex:
				case QueryId_CurrentChannel:
				case QueryId_NextChannel:
				case QueryId_PreviousChannel:
				case QueryId_PreviousSampleCommand:
				case QueryId_NextSampleCommand:
				case QueryId_PreviousChannelCommand:
				case QueryId_NextChannelCommand:
				case QueryId_HasNextPeak:
				case QueryId_HasPreviousPeak:
				case QueryId_PreviousPeakCommand:
				case QueryId_NextPeakCommand:
				case QueryId_HasNextComponent:
				case QueryId_HasPreviousComponent:
				case QueryId_PreviousComponentCommand:
				case QueryId_NextComponentCommand:
					return	true;
			}
			return	false;
		}

		/// <summary>
		/// Determines whether the given id is a command interface command id.
		/// </summary>
		/// <param name="id">the id</param>
		/// <returns>true - if the id is a command interface command id; otherwise false.</returns>
		public static	bool	IsCommandInterfaceCommandId(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return	false;
			}
			switch (id)
			{
				case CommandId_SelectSampleIndex:
				case CommandId_SelectChannel:
				case CommandId_SelectPeak:
					return	true;
			}
			return	false;
		}

		/// <summary>
		/// Creates a change command to select a sample index.
		/// </summary>
		public IChangeCommand CreateSampleIndexCommand(int sampleIndex)
		{
			int oldSampleIndex = this.CurrentSampleIndex;
			// Labels are 1-based: index 0 is shown as "Select Sample #1". The old index is kept so
			// the command can be undone.
			return new ChangeCommand<int>(ChangeCommandType.Update, CommandId_SelectSampleIndex, CommandId_SelectSampleIndex, string.Format("Select Sample #{0}", sampleIndex + 1), string.Format("Select Sample #{0}", oldSampleIndex + 1), sampleIndex, oldSampleIndex);
		}

		/// <summary>
		/// Creates a change command to select a channel.
		/// </summary>
		public IChangeCommand CreateChannelCommand(IChannel channel)
		{
			IChannel oldChannel = this.CurrentChannel;
			// The current channel is dereferenced directly, so it must be set; a missing channel
			// argument is shown with an empty name.
			return new ChangeCommand<IChannel>(ChangeCommandType.Update, CommandId_SelectChannel, CommandId_SelectChannel, string.Format("Select Channel \"{0}\"", (channel != null) ? channel.ChannelName : string.Empty), string.Format("Select Channel \"{0}\"", oldChannel.ChannelName), channel, oldChannel);
		}

		/// <summary>
		/// Creates a change command to select a peak.
		/// </summary>
		public IChangeCommand CreatePeakCommand(IPeak peak)
		{
			PeakContextData oldPeak = this.Context.PeakContextData;
			PeakContextData newPeak = new PeakContextData(peak);
			return new ChangeCommand<PeakContextData>(ChangeCommandType.Update, CommandId_SelectPeak, CommandId_SelectPeak, "Select Peak", "Select Peak", newPeak, oldPeak);
		}

		/// <summary>
		/// Creates a change command to select a component.
		/// </summary>
		public IChangeCommand CreateComponentCommand(IComponent component)
		{
			PeakContextData oldPeak = this.Context.PeakContextData;
			PeakContextData newPeak = new PeakContextData(component);
			return new ChangeCommand<PeakContextData>(ChangeCommandType.Update, CommandId_SelectPeak, CommandId_SelectPeak, "Select Peak", "Select Peak", newPeak, oldPeak);
		}

		/// <summary>
		/// Determines whether a change command can be executed or not.
		/// </summary>
		/// <param name="command"><see cref="IChangeCommand" /> The command.</param>
		/// <returns><see cref="MayExecuteResult" /> Indicating whether the command may be executed or now.</returns>
		public MayExecuteResult MayExecute(IChangeCommand	command)
		{
			if (command == null)
			{
				return	MayExecuteResult.Hide;
			}
			switch (command.CommandId)
			{
				case CommandId_SelectSampleIndex:
				{
					ChangeCommand<int>	ccmd = command as ChangeCommand<int>;
					// A sample index command only runs when its index is valid; a command of the
					// wrong generic type cannot run.
					if ((ccmd != null) && this.IsSampleIndexValid(ccmd.Value))
					{
						return	MayExecuteResult.OK;
					}
					return	MayExecuteResult.ShowDisabled;
				}
				case CommandId_SelectChannel:
				{
					ChangeCommand<IChannel>	ccmd = command as ChangeCommand<IChannel>;
					if ((ccmd != null))
					{
						return	MayExecuteResult.OK;
					}
					return	MayExecuteResult.ShowDisabled;
				}
				case CommandId_SelectPeak:
				{
					ChangeCommand<PeakContextData>	ccmd = command as ChangeCommand<PeakContextData>;
					if ((ccmd != null))
					{
						return	MayExecuteResult.OK;
					}
					return	MayExecuteResult.ShowDisabled;
				}
			}
			return	MayExecuteResult.Hide;
		}

		/// <summary>
		/// Executes a change command.
		/// </summary>
		/// <param name="command"></param>
		public void Execute(IChangeCommand command)
		{
			if (command == null)
			{
				return;
			}
			switch (command.CommandId)
			{
				case CommandId_SelectSampleIndex :
				{
					ChangeCommand<int>	ccmd = command as ChangeCommand<int>;
					if ((ccmd != null) && this.IsSampleIndexValid(ccmd.Value))
					{
						// The index is checked again at execution, because the sample list may
						// have changed since MayExecute.
						this.CurrentSampleIndex = ccmd.Value;
					}
					break;
				}
				case CommandId_SelectChannel:
				{
					ChangeCommand<IChannel>	ccmd = command as ChangeCommand<IChannel>;
					if ((ccmd != null))
					{
						this.CurrentChannel = ccmd.Value;
					}
					break;
				}
				case CommandId_SelectPeak:
				{
					ChangeCommand<PeakContextData>	ccmd = command as ChangeCommand<PeakContextData>;
					if ((ccmd != null))
					{
						// The peak context data is replaced as a whole, so a command restores the
						// exact earlier selection.
						CurrentPeakContextData = ccmd.Value;
					}
					break;
				}
			}
		}
		
		/// <summary>
		/// Gets the data for a given id.
		/// </summary>
		/// <param name="statusId">the status id</param>
		/// <param name="parameter">additional context object</param>
		/// <returns> null if id does not exist<br/>
		/// otherwise the object with the given id
		/// </returns>
		public object QueryStatus(string statusId, object parameter = null)
		{
			if (string.IsNullOrEmpty(statusId))
			{
				// An empty id returns false while an unknown id returns null, so callers must
				// handle both kinds of value.
				return	false;
			}
			switch (statusId)
			{
				case QueryId_HasNextSample:
					return	this.HasNextSample;
				case QueryId_HasPreviousSample:
					return	this.HasPreviousSample;
				case QueryId_HasNextChannel:
					return	this.HasNextChannel;
				case QueryId_HasPreviousChannel:
					return	this.HasPreviousChannel;
				case QueryId_CurrentSampleIndex:
					return	this.CurrentSampleIndex;
				case QueryId_CurrentChannel:
					return	this.CurrentChannel;
				case QueryId_NextChannel:
					return	this.NextChannel;
				case QueryId_PreviousChannel:
					return	this.PreviousChannel;
				case QueryId_PreviousSampleCommand:
					// The command is created even at the list edges; MayExecute rejects an invalid
					// index.
					return	this.CreateSampleIndexCommand(this.CurrentSampleIndex - 1);
				case QueryId_NextSampleCommand:
					return	this.CreateSampleIndexCommand(this.CurrentSampleIndex + 1);
				case QueryId_PreviousChannelCommand:
					return	this.CreateChannelCommand(this.PreviousChannel);
				case QueryId_NextChannelCommand:
					return	this.CreateChannelCommand(this.NextChannel);
				case QueryId_HasNextPeak:
					return	this.HasNextPeak;
				case QueryId_HasPreviousPeak:
					return	this.HasPreviousPeak;
				case QueryId_PreviousPeakCommand:
					return	this.CreatePeakCommand(this.FindPreviousPeak());
				case QueryId_NextPeakCommand:
					return	this.CreatePeakCommand(this.FindNextPeak());
				case QueryId_HasNextComponent:
					return	this.HasNextComponent;
				case QueryId_HasPreviousComponent:
					return	this.HasPreviousComponent;
				case QueryId_PreviousComponentCommand:
					return	this.CreateComponentCommand(this.FindPreviousComponent());
				case QueryId_NextComponentCommand:
					return	this.CreateComponentCommand(this.FindNextComponent());
			}
			return	null;
		}


		/// <summary>
		/// Fires a StatusChanged event through the current event broker.
		/// </summary>
		protected virtual void OnStatusChanged(StatusChangedEventArgs e)
		{
			// The delegate is copied into a local first, so an unsubscribe happening at the same
			// time cannot null it between the check and the call.
			EventHandler<StatusChangedEventArgs> statusChanged = m_StatusChanged;
			if (statusChanged != null)
			{
				statusChanged(this, e);
			}
		}

		/// <summary>
		/// Event which is fired, when the status of a command target object changed.
		/// </summary>
		/// <seealso cref="OnStatusChanged"/>
		public event EventHandler<StatusChangedEventArgs> StatusChanged
		{
			add
			{
				m_StatusChanged += value;
				// The context events are attached only while someone listens, so the helper does
				// not stay subscribed to the context without listeners.
				ConnectToChannelAndSampleChangedEvent();
			}
			remove
			{
				m_StatusChanged -= value;
				DisconnectFromChannelAndSampleChangedEvent();
			}
		}

		#endregion
	}
}
