using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using Mivotor.Chromeleon.UserInterface.VisualComponents;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// This class implements the Injection list navigation view
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "VS2010")]
    public partial class InjectionListNavigationView : UserControl
    {
        /// <summary>
        /// Gets the current Console environment
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            // This is the environment given to the constructor; it is never replaced afterwards.
            get { return m_Environment; }
        }

        private IDataPresentationEnvironment m_Environment = null;

        private RichListBox m_NavigationList = null;
        private FileNavigatorCaptionItem m_ProcessingMethodItem = null;
        private FileNavigatorCaptionItem m_PresentationLayoutItem = null;
        private FileNavigatorCaptionItem m_InstrumentMethodItem = null;
        private FileNavigatorCaptionItem m_ReportDefinitionItem = null;
        private FileNavigatorCaptionItem m_SpectralLibraryItem = null;

        private Font m_CaptionFont;
        private Font m_ItemFont;
        private Font m_ExternalFileDataFont;

        #region Construction/Destruction

        /// <summary>
        /// This is the default constructor for the Injection list navigation view
        /// </summary>
        public InjectionListNavigationView(IDataPresentationEnvironment environment)
        {
            // Designer setup must run first, because it applies the resources that set the font
            // read below.
            InitializeComponent();

            // Cache the Environment object and set the current data to it
            m_Environment = environment;

            // Create navigation list and make it fit in the view.
            m_NavigationList = new RichListBox();
            // The list fills the whole control, so this view shows only the navigation list.
            m_NavigationList.Dock = DockStyle.Fill;            
            Controls.Add(m_NavigationList);

            // Create the fonts used in items and captions.
            m_ItemFont = Font;
            // The caption font is derived from the item font. It is owned here and disposed
            // together with the italic font.
            m_CaptionFont = OutlookStyleRichListBoxCaptionItem.MakeCaptionFontFromItemFont(m_ItemFont);
            // Italic marks items whose data comes from external files. The new Font is owned by
            // this control and freed in Dispose.
            m_ExternalFileDataFont = new Font(m_ItemFont, FontStyle.Italic);

            InitFromEnvironment();
        }

        /// <summary>
        /// Clean up any internal resources being used by the View.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the two fonts created here are disposed; m_ItemFont belongs to the
                // control's Font property.
                if (m_CaptionFont != null)
                    m_CaptionFont.Dispose();
                if (m_ExternalFileDataFont != null)
                    m_ExternalFileDataFont.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Updating the Navigation List

        /// <summary>
        /// Init method tables with values from environment.
        /// </summary>        
        private void InitProcessingMethodsFromEnvironment()
        {
            // Create item    
            m_ProcessingMethodItem = new FileNavigatorCaptionItem(m_Environment, FileNavigationMode.ProcessingMethods, true);

            // Assign fonts and add navigator item
            m_ProcessingMethodItem.Font = m_CaptionFont;
            m_ProcessingMethodItem.ItemFont = m_ItemFont;
            m_ProcessingMethodItem.ExternalFileDataFont = m_ExternalFileDataFont;            
            // The item is added to the list before its group is opened, so it is already in the
            // list when its group opens.
            m_NavigationList.Items.Add(m_ProcessingMethodItem);

            // Open method group and add methods
            m_ProcessingMethodItem.IsGroupOpen = true;
        }

        /// <summary>
        /// Init instrument methods table with values from environment.
        /// </summary>
        private void InitInstrumentMethodsFromEnvironment()
        {
            // Create item    
            m_InstrumentMethodItem = new FileNavigatorCaptionItem(m_Environment, FileNavigationMode.InstrumentMethods, true);

            // Assign fonts and add navigator item
            m_InstrumentMethodItem.Font = m_CaptionFont;
            m_InstrumentMethodItem.ItemFont = m_ItemFont;
            m_InstrumentMethodItem.ExternalFileDataFont = m_ExternalFileDataFont;
            m_NavigationList.Items.Add(m_InstrumentMethodItem);

            // Open method group and add methods
            m_InstrumentMethodItem.IsGroupOpen = true;
        }

        /// <summary>
        /// Init report definition table with values from environment.
        /// </summary>
        private void InitReportDefinitionsFromEnvironment()
        {
            // Create item    
            m_ReportDefinitionItem = new FileNavigatorCaptionItem(m_Environment, FileNavigationMode.ReportDefinitions, true);

            // Assign fonts and add navigator item
            m_ReportDefinitionItem.Font = m_CaptionFont;
            m_ReportDefinitionItem.ItemFont = m_ItemFont;
            m_ReportDefinitionItem.ExternalFileDataFont = m_ExternalFileDataFont;
            m_NavigationList.Items.Add(m_ReportDefinitionItem);

            // Open item list and add items
            m_ReportDefinitionItem.IsGroupOpen = true;
        }

        /// <summary>
        /// Init spectral library table with values from environment.
        /// </summary>
        private void InitSpectralLibrariesFromEnvironment()
        {
            // Create item    
            m_SpectralLibraryItem = new FileNavigatorCaptionItem(m_Environment, FileNavigationMode.SpectralLibraries, true);

            // Assign fonts and add navigator item
            m_SpectralLibraryItem.Font = m_CaptionFont;
            m_SpectralLibraryItem.ItemFont = m_ItemFont;
            m_SpectralLibraryItem.ExternalFileDataFont = m_ExternalFileDataFont;
            m_NavigationList.Items.Add(m_SpectralLibraryItem);

            // Open item list and add items
            m_SpectralLibraryItem.IsGroupOpen = true;
        }

        /// <summary>
        /// Init presentation layout table with values from environment.
        /// </summary>
        private void InitPresentationLayoutsFromEnvironment()
        {
            // Create item    
            m_PresentationLayoutItem = new FileNavigatorCaptionItem(m_Environment, FileNavigationMode.DataPresentationLayouts, true);

            // Assign fonts and add navigator item
            m_PresentationLayoutItem.Font = m_CaptionFont;
            m_PresentationLayoutItem.ItemFont = m_ItemFont;
            m_PresentationLayoutItem.ExternalFileDataFont = m_ExternalFileDataFont;
            m_NavigationList.Items.Add(m_PresentationLayoutItem);

            // Open item list and add items
            m_PresentationLayoutItem.IsGroupOpen = true;
        }

        /// <summary>
        /// Init navigation list with values from environment.
        /// </summary>
        private void InitFromEnvironment()
        {
            // Clear list so it will be rebuild from scratch
            m_NavigationList.Items.Clear();
            
            // This call order fixes the order of the groups in the list: processing methods,
            // instrument methods, reports, layouts, then spectral libraries.
            InitProcessingMethodsFromEnvironment();
            InitInstrumentMethodsFromEnvironment();
            InitReportDefinitionsFromEnvironment();
            InitPresentationLayoutsFromEnvironment();
            InitSpectralLibrariesFromEnvironment();
        }
        #endregion
    }
}
