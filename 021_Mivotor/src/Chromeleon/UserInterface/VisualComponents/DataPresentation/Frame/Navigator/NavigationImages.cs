using System.Drawing;

using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
	{
	/// <summary>
	/// Collection of desired images to be stored in a cache
	/// </summary>
	internal static class NavigationImages
		{
		#region private members

		private static Image m_AddChannelOverlay;

		private static Image m_AddChannelOverlay_Disabled;

		private static Image m_RemoveChannelOverlay;

		private static Image m_Save;

		private static Image m_Save_Disabled;

		private static Image m_Save_Shadow;

		private static Image m_Save_Warning;

		private static Image m_Save_Shadow_Warning;

		private static Image m_InjectionBlank;

		private static Image m_InjectionMatrix;

		private static Image m_InjectionStandard;

		private static Image m_InjectionSpiked;

		private static Image m_InjectionUnknown;

		private static Image m_InjectionUnspiked;

		private static Image m_InjectionValidation;

		private static Image m_InjectionBlankLocked;

		private static Image m_InjectionMatrixLocked;

		private static Image m_InjectionStandardLocked;

		private static Image m_InjectionSpikedLocked;

		private static Image m_InjectionUnknownLocked;

		private static Image m_InjectionUnspikedLocked;

		private static Image m_InjectionValidationLocked;

		private static Image m_ProcessingMethod;

		private static Image m_ProcessingMethodLocked;

		private static Image m_InstrumentMethod;

		private static Image m_DataPresentationLayout;

		private static Image m_ReportDefinition;

		private static Image m_SpectraLibrary;

		private static Image m_ElectronicReport;

		private static Image m_NotAvailable;

		private static Image m_EvalChannel;

		private static Image m_GhostChannel;

		private static Image m_EvalChannel_Locked;

		private static Image m_NonEvalChannel;

		private static Image m_NonEvalChannel_Locked;

		private static Image m_Component;

		private static Image m_ComponentUnexpected;

		private static Image m_ComponentNotFound;

		private static Image m_ComponentFound;

		private static Image m_CompositeScoringFailed;

		private static Image m_ComponentUnconfirmed;

		private static Image m_ComponentConfirmed;

		#endregion private members

		#region public properties

		/// <summary>
		/// Gets the AddChannelOverlay image.
		/// </summary>
		/// <value>The AddChannelOverlay image.</value>
		public static Image AddChannelOverlay
			{
			// Each getter loads its resource once and then returns the same cached instance.
			// Resource designer getters build a new Image on every access, so the caching is what
			// lets callers compare images by reference.
			get
				{
				// The null check doubles as the "not loaded yet" flag. Nothing resets these
				// fields, so an image stays cached for the life of the process.
				if( m_AddChannelOverlay == null )
					m_AddChannelOverlay = Properties.Resources.Add_Overlay_Channel_Disabled_16x16;
				return m_AddChannelOverlay;
				}
			}

		/// <summary>
		/// Gets the disabled AddChannelOverlay image.
		/// </summary>
		/// <value>The disabled AddChannelOverlay image.</value>
		public static Image AddChannelOverlay_Disabled
			{
			get
				{
				if( m_AddChannelOverlay_Disabled == null )
					m_AddChannelOverlay_Disabled = Properties.Resources.Add_Overlay_Channel_Disabled_16x16;
				return m_AddChannelOverlay_Disabled;
				}
			}

		/// <summary>
		/// Gets the RemoveChannelOverlay image.
		/// </summary>
		/// <value>The RemoveChannelOverlay image.</value>
		public static Image RemoveChannelOverlay
			{
			get
				{
				if( m_RemoveChannelOverlay == null )
					m_RemoveChannelOverlay = Properties.Resources.Add_Overlay_Channel_16x16;
				return m_RemoveChannelOverlay;
				}
			}

		/// <summary>
		/// Gets the Save image.
		/// </summary>
		/// <value>The Save image.</value>
		public static Image Save
			{
			get
				{
				if( m_Save == null )
					m_Save = Properties.Resources.Save_16x16;
				return m_Save;
				}
			}

		/// <summary>
		/// Gets the Save image disabled.
		/// </summary>
		/// <value>The Save image disabled.</value>
		public static Image Save_Disabled
			{
			get
				{
				// The disabled save state deliberately maps to an empty 16x16 image, so the slot
				// keeps its size but shows nothing.
				if( m_Save_Disabled == null )
					m_Save_Disabled = Properties.Resources.EmptyImage_16x16;
				return m_Save_Disabled;
				}
			}

		/// <summary>
		/// Gets the Save shadow image.
		/// </summary>
		/// <value>The Save shadow image.</value>
		public static Image Save_Shadow
			{
			get
				{
				// The shadow variant takes the disabled save artwork; the disabled state itself is
				// shown as empty.
				if( m_Save_Shadow == null )
					m_Save_Shadow = Properties.Resources.Save_Disabled_16x16;
				return m_Save_Shadow;
				}
			}

		/// <summary>
		/// Gets the save warning image.
		/// </summary>
		/// <value>The save warning image.</value>
		public static Image Save_Warning
			{
			get
				{
				if( m_Save_Warning == null )
					m_Save_Warning = Properties.Resources.Save_Warning_16x16;
				return m_Save_Warning;
				}
			}

		/// <summary>
		/// Gets the save shadow warning image.
		/// </summary>
		/// <value>The save shadow warning image.</value>
		public static Image Save_Shadow_Warning
			{
			get
				{
				// This is the shadow counterpart of Save_Warning and, like Save_Shadow, it takes
				// its artwork from the disabled set.
				if( m_Save_Shadow_Warning == null )
					m_Save_Shadow_Warning = Properties.Resources.Save_Disabled_Warning_16x16;
				return m_Save_Shadow_Warning;
				}
			}

		/// <summary>
		/// Gets the Injection Blank image.
		/// </summary>
		/// <value>The Injection Blank image.</value>
		public static Image InjectionBlank
			{
			get
				{
				if( m_InjectionBlank == null )
					m_InjectionBlank = Properties.Resources.InjectionBlank_16x16;
				return m_InjectionBlank;
				}
			}

		/// <summary>
		/// Gets the Injection Blank Locked image.
		/// </summary>
		/// <value>The Injection Blank Locked image.</value>
		public static Image InjectionBlankLocked
			{
			get
				{
				if( m_InjectionBlankLocked == null )
					m_InjectionBlankLocked = Properties.Resources.InjectionBlank_Locked_16x16;
				return m_InjectionBlankLocked;
				}
			}

		/// <summary>
		/// Gets the Injection Matrix image.
		/// </summary>
		/// <value>The Injection Matrix image.</value>
		public static Image InjectionMatrix
			{
			get
				{
				if( m_InjectionMatrix == null )
					m_InjectionMatrix = Properties.Resources.InjectionMatrix_16x16;
				return m_InjectionMatrix;
				}
			}

		/// <summary>
		/// Gets the Injection Matrix Locked image.
		/// </summary>
		/// <value>The Injection Matrix Locked image.</value>
		public static Image InjectionMatrixLocked
			{
			get
				{
				if( m_InjectionMatrixLocked == null )
					m_InjectionMatrixLocked = Properties.Resources.InjectionMatrix_Locked_16x16;
				return m_InjectionMatrixLocked;
				}
			}

		/// <summary>
		/// Gets the Injection Standard image.
		/// </summary>
		/// <value>The Injection Standard image.</value>
		public static Image InjectionStandard
			{
			get
				{
				if( m_InjectionStandard == null )
					m_InjectionStandard = Properties.Resources.InjectionStandard_16x16;
				return m_InjectionStandard;
				}
			}

		/// <summary>
		/// Gets the Injection Standard Locked image.
		/// </summary>
		/// <value>The Injection Standard Locked image.</value>
		public static Image InjectionStandardLocked
			{
			get
				{
				if( m_InjectionStandardLocked == null )
					m_InjectionStandardLocked = Properties.Resources.InjectionStandard_Locked_16x16;
				return m_InjectionStandardLocked;
				}
			}

		/// <summary>
		/// Gets the Injection Spiked image.
		/// </summary>
		/// <value>The Injection Spiked image.</value>
		public static Image InjectionSpiked
			{
			get
				{
				if( m_InjectionSpiked == null )
					m_InjectionSpiked = Properties.Resources.InjectionSpiked_16x16;
				return m_InjectionSpiked;
				}
			}

		/// <summary>
		/// Gets the Injection Spiked Locked image.
		/// </summary>
		/// <value>The Injection Spiked Locked image.</value>
		public static Image InjectionSpikedLocked
			{
			get
				{
				if( m_InjectionSpikedLocked == null )
					m_InjectionSpikedLocked = Properties.Resources.InjectionSpiked_Locked_16x16;
				return m_InjectionSpikedLocked;
				}
			}

		/// <summary>
		/// Gets the Injection Unknown image.
		/// </summary>
		/// <value>The Injection Unknown image.</value>
		public static Image InjectionUnknown
			{
			get
				{
				if( m_InjectionUnknown == null )
					m_InjectionUnknown = Properties.Resources.InjectionUnknown_16x16;
				return m_InjectionUnknown;
				}
			}

		/// <summary>
		/// Gets the Injection Unknown Locked image.
		/// </summary>
		/// <value>The Injection Unknown Locked image.</value>
		public static Image InjectionUnknownLocked
			{
			get
				{
				if( m_InjectionUnknownLocked == null )
					m_InjectionUnknownLocked = Properties.Resources.InjectionUnknown_Locked_16x16;
				return m_InjectionUnknownLocked;
				}
			}

		/// <summary>
		/// Gets the Injection Unspiked image.
		/// </summary>
		/// <value>The Injection Unspiked image.</value>
		public static Image InjectionUnspiked
			{
			get
				{
				if( m_InjectionUnspiked == null )
					m_InjectionUnspiked = Properties.Resources.InjectionUnspiked_16x16;
				return m_InjectionUnspiked;
				}
			}

		/// <summary>
		/// Gets the Injection Unspiked Locked image.
		/// </summary>
		/// <value>The Injection Unspiked Locked image.</value>
		public static Image InjectionUnspikedLocked
			{
			get
				{
				if( m_InjectionUnspikedLocked == null )
					m_InjectionUnspikedLocked = Properties.Resources.InjectionUnspiked_Locked_16x16;
				return m_InjectionUnspikedLocked;
				}
			}

		/// <summary>
		/// Gets the Injection Validation image.
		/// </summary>
		/// <value>The Injection Validation image.</value>
		public static Image InjectionValidation
			{
			get
				{
				if( m_InjectionValidation == null )
					m_InjectionValidation = Properties.Resources.InjectionValidation_16x16;
				return m_InjectionValidation;
				}
			}

		/// <summary>
		/// Gets the Injection Validation Locked image.
		/// </summary>
		/// <value>The Injection Validation Locked image.</value>
		public static Image InjectionValidationLocked
			{
			get
				{
				if( m_InjectionValidationLocked == null )
					m_InjectionValidationLocked = Properties.Resources.InjectionValidation_Locked_16x16;
				return m_InjectionValidationLocked;
				}
			}

		/// <summary>
		/// Gets the  ProcessingMethod
		/// </summary>
		/// <value>The  ProcessingMethod</value>
		public static Image ProcessingMethod
			{
			get
				{
				if( m_ProcessingMethod == null )
					m_ProcessingMethod = Properties.Resources.ProcessingMethod_16x16;
				return m_ProcessingMethod;
				}
			}

		/// <summary>
		/// Gets the  ProcessingMethod Locked
		/// </summary>
		/// <value>The  ProcessingMethod Locked</value>
		public static Image ProcessingMethodLocked
			{
			get
				{
				if( m_ProcessingMethodLocked == null )
					m_ProcessingMethodLocked = Properties.Resources.ProcessingMethod_Locked_16x16;
				return m_ProcessingMethodLocked;
				}
			}

		/// <summary>
		/// Gets the  InstrumentMethod
		/// </summary>
		/// <value>The  InstrumentMethod</value>
		public static Image InstrumentMethod
			{
			get
				{
				if( m_InstrumentMethod == null )
					m_InstrumentMethod = Properties.Resources.InstrumentMethod_16x16;
				return m_InstrumentMethod;
				}
			}

		/// <summary>
		/// Gets the  Data Presentation Layout
		/// </summary>
		/// <value>The  Data Presentation Layout</value>
		public static Image DataPresentationLayout
			{
			get
				{
				if( m_DataPresentationLayout == null )
					m_DataPresentationLayout = Properties.Resources.Presentation_16x16;
				return m_DataPresentationLayout;
				}
			}

		/// <summary>
		/// Gets the  Report Definition
		/// </summary>
		/// <value>The  Report Definition</value>
		public static Image ReportDefinition
			{
			get
				{
				if( m_ReportDefinition == null )
					m_ReportDefinition = Properties.Resources.ReportDefinition_16x16;
				return m_ReportDefinition;
				}
			}
			
		/// <summary>
		/// Gets the  Electronic Report
		/// </summary>
		/// <value>The  Electronic Report</value>
		public static Image ElectronicReport
			{
			get
				{
				if( m_ElectronicReport == null )
					m_ElectronicReport = Properties.Resources.ElectronicReport_16x16;
				return m_ElectronicReport;
				}
			}

		/// <summary>
		/// Gets the  Spectra Library
		/// </summary>
		/// <value>The  Spectra Library</value>
		public static Image SpectraLibrary
			{
			get
				{
				if( m_SpectraLibrary == null )
					m_SpectraLibrary = Properties.Resources.SpectralLibrary_16x16;
				return m_SpectraLibrary;
				}
			}

		/// <summary>
		/// Gets the NotAvailable image from the resources or caches it.
		/// </summary>
		/// <value>The NotAvailable image.</value>
		public static Image NotAvailable
			{
			get
				{
				// Unlike the other entries, this resource name has no size suffix. It is exposed
				// through NavigationImageHelper.NotAvailableImage for callers outside this
				// internal class.
				if( m_NotAvailable == null )
					m_NotAvailable = Properties.Resources.NotAvailable;
				return m_NotAvailable;
				}
			}

		/// <summary>
		/// Gets the EvalChannel image.
		/// </summary>
		/// <value>The EvalChannel image.</value>
		public static Image EvalChannel
			{
			get
				{
				if( m_EvalChannel == null )
					m_EvalChannel = Properties.Resources.DataProcessing_EvalChannel_16x16;
				return m_EvalChannel;
				}
			}

		/// <summary>
		/// Gets the locked EvalChannel image.
		/// </summary>
		/// <value>The locked EvalChannel image.</value>
		public static Image EvalChannel_Locked
			{
			get
				{
				if( m_EvalChannel_Locked == null )
					m_EvalChannel_Locked = Properties.Resources.DataProcessing_EvalChannel_Locked_16x16;
				return m_EvalChannel_Locked;
				}
			}

		/// <summary>
		/// Gets the NonEvalChannel image.
		/// </summary>
		/// <value>The NonEvalChannel image.</value>
		public static Image NonEvalChannel
			{
			get
				{
				if( m_NonEvalChannel == null )
					m_NonEvalChannel = Properties.Resources.DataProcessing_NonEvalChannel_16x16;
				return m_NonEvalChannel;
				}
			}

		/// <summary>
		/// Gets the locked NonEvalChannel image.
		/// </summary>
		/// <value>The locked NonEvalChannel image.</value>
		public static Image NonEvalChannel_Locked
			{
			get
				{
				if( m_NonEvalChannel_Locked == null )
					m_NonEvalChannel_Locked = Properties.Resources.DataProcessing_NonEvalChannel_Locked_16x16;
				return m_NonEvalChannel_Locked;
				}
			}

		/// <summary>
		/// Gets the GhostChannel image.
		/// </summary>
		/// <value>The GhostChannel image.</value>
		public static Image GhostChannel
			{
			get
				{
				if( m_GhostChannel == null )
					m_GhostChannel = Properties.Resources.DataProcessing_GhostChannel_16x16;
				return m_GhostChannel;
				}
			}

		/// <summary>
		/// Gets the Component image.
		/// </summary>
		/// <value>The Component image.</value>
		public static Image Component
			{
			get
				{
				if( m_Component == null )
					m_Component = Properties.Resources.Component16x16;
				return m_Component;
				}
			}
		
		/// <summary>
		/// Gets the ComponentUnexpected image.
		/// </summary>
		/// <value>The ComponentUnexpected image.</value>
		public static Image ComponentUnexpected
			{
			get
				{
				if( m_ComponentUnexpected == null )
					m_ComponentUnexpected = Properties.Resources.ComponentUnexpected16x16;
				return m_ComponentUnexpected;
				}
			}

		/// <summary>
		/// Gets the ComponentNotFound image.
		/// </summary>
		/// <value>The ComponentNotFound image.</value>
		public static Image ComponentNotFound
			{
			get
				{
				if( m_ComponentNotFound == null )
					m_ComponentNotFound = Properties.Resources.ComponentNotFound16x16;
				return m_ComponentNotFound;
				}
			}

		/// <summary>
		/// Gets the ComponentFound image.
		/// </summary>
		/// <value>The ComponentFound image.</value>
		public static Image ComponentFound
			{
			get
				{
				if( m_ComponentFound == null )
					m_ComponentFound = Properties.Resources.ComponentFound16x16;
				return m_ComponentFound;
				}
			}
		
		/// <summary>
		/// Gets the  CompositeScoringFailed
		/// </summary>
		/// <value>The  CompositeScoringFailed</value>
		public static Image CompositeScoringFailed
			{
			get
				{
				if( m_CompositeScoringFailed == null )
					m_CompositeScoringFailed = Properties.Resources.CompositeScoringFailed16x16;
				return m_CompositeScoringFailed;
				}
			}

		/// <summary>
		/// Gets the ComponentUnconfirmed image.
		/// </summary>
		/// <value>The ComponentUnconfirmed image.</value>
		public static Image ComponentUnconfirmed
			{
			get
				{
				if( m_ComponentUnconfirmed == null )
					m_ComponentUnconfirmed = Properties.Resources.ComponentUnconfirmed16x16;
				return m_ComponentUnconfirmed;
				}
			}

		/// <summary>
		/// Gets the ComponentConfirmed image.
		/// </summary>
		/// <value>The ComponentConfirmed image.</value>
		public static Image ComponentConfirmed
			{
			get
				{
				if( m_ComponentConfirmed == null )
					m_ComponentConfirmed = Properties.Resources.ComponentConfirmed16x16;
				return m_ComponentConfirmed;
				}
			}

		#endregion public properties

		#region public methods

		/// <summary>
		/// Gets the image depending on the type and state.
		/// </summary>
		public static Image GetInjectionImage( IInjection injection )
			{
			// A null injection yields a null image instead of throwing, so callers must tolerate a
			// missing icon.
			if( injection == null )
				{
				return null;
				}

			double id;

			// The type is held as a nullable numeric value. An injection whose type is not set
			// gets no icon.
			if( injection.Type.Value != null )
				{
				// The type is compared as a double against each InjectionType cast to double. A
				// value that matches none of the seven members falls through to the final null.
				id = injection.Type.Value.Value;
				}
			else
				{
				return null;
				}

			// The lock state comes from the injection itself, not from any caller flag. Each type
			// therefore has a locked and an unlocked image that must stay paired.
			if( injection.SingleInjectionLocked )
				{
				// The locked branch and the unlocked branch must list the same InjectionType
				// members. Adding a type to only one of them makes that state return null.
				if( id == (double)InjectionType.Blank )
					{
					return InjectionBlankLocked;
					}
				else if( id == (double)InjectionType.Matrix )
					{
					return InjectionMatrixLocked;
					}
				else if( id == (double)InjectionType.Spiked )
					{
					return InjectionSpikedLocked;
					}
				else if( id == (double)InjectionType.Standard )
					{
					return InjectionStandardLocked;
					}
				else if( id == (double)InjectionType.Unknown )
					{
					return InjectionUnknownLocked;
					}
				else if( id == (double)InjectionType.Unspiked )
					{
					return InjectionUnspikedLocked;
					}
				else if( id == (double)InjectionType.Validation )
					{
					return InjectionValidationLocked;
					}
				}
			else
				{
				if( id == (double)InjectionType.Blank )
					{
					return InjectionBlank;
					}
				else if( id == (double)InjectionType.Matrix )
					{
					return InjectionMatrix;
					}
				else if( id == (double)InjectionType.Spiked )
					{
					return InjectionSpiked;
					}
				else if( id == (double)InjectionType.Standard )
					{
					return InjectionStandard;
					}
				else if( id == (double)InjectionType.Unknown )
					{
					return InjectionUnknown;
					}
				else if( id == (double)InjectionType.Unspiked )
					{
					return InjectionUnspiked;
					}
				else if( id == (double)InjectionType.Validation )
					{
					return InjectionValidation;
					}
				}
			// This is reached when the type value is not one of the handled InjectionType members.
			return null;
			}

		/// <summary>
		/// Gets the data item image.
		/// </summary>
		public static Image GetDataItemImage( IDataItem dataItem, bool isLocked )
			{
			// Injections are tested first and take their lock state from SingleInjectionLocked, so
			// isLocked is ignored for them. A null dataItem makes both the cast and every 'is'
			// test fail, which ends in null.
			IInjection injection = dataItem as IInjection;
			if( null != injection )
				{
				return GetInjectionImage( injection );
				}
			else if( dataItem is IProcessingMethod )
				{
				// Only processing methods have a locked variant here; the other item types ignore
				// isLocked.
				if( isLocked )
					return ProcessingMethodLocked;
				else
					return ProcessingMethod;
				}
			else if( dataItem is IInstrumentMethod )
				{
				return InstrumentMethod;
				}
			else if( dataItem is IDataPresentationLayout )
				{
				return DataPresentationLayout;
				}
			else if( dataItem is IReportDefinition )
				{
				return ReportDefinition;
				}
			else if( dataItem is IElectronicReport )
				{
				return ElectronicReport;
				}
			else if( dataItem is SpectraLibrary )
				{
				return SpectraLibrary;
				}
			// Item types without a mapping get no image, so callers must handle null.
			return null;
			}

		/// <summary>
		/// Gets the data item external type image.
		/// </summary>
		public static Image GetExternalDataItemImage( Data.Common.ItemTypeId itemType, bool isLocked )
			{
			// The base icon comes from the item type and is always requested with false for its
			// second argument, whatever isLocked holds. A 7x7 shortcut mark is then laid over it,
			// aligned to the bottom.
			Image image = Transactions.DataItemExtensions.GetItemTypeImage( itemType, false );

			// Create overlay for shortcut images
			return Mivotor.Common.Controls.ImageHelper.CreateImageOverlay( image,
				Properties.Resources.Shortcut_7x7,
				System.Windows.Forms.VisualStyles.VerticalAlignment.Bottom );
			}

		#endregion public methods
		}
	}
