/*
 * Connects the ribbon main window to the data presentation frame, and adds the optional
 * third-party and service-mode menus. Interface calls for ribbon presence, tab activation and
 * navigation placement go straight to the tab group manager and the Outlook bar. Key accelerators
 * and the status bar manager are built on first use and cached in fields, so Environment must be
 * set before either is first read. Third-party tool commands become buttons in the Tools dropdown.
 * When clicked, they pass the Urls of the current context objects to the command. Service-mode
 * buttons are built once, and their Tag strings match the case labels that DoServiceFeature
 * switches on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;
using log4net;
using Syncfusion.Windows.Forms.Tools;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
  internal partial class DataPresentationRibbonForm : RibbonForm, IDataPresentationFrameControls
  {
    #region IDataPresentationFrameControls members

    /// <summary>
    /// Hides the ribbon tabs registered under this presence id; the tab group manager does the
    /// work.
    /// </summary>
    void IDataPresentationFrameControls.DeactivateRibbonPresence(string id)
    {
      RibbonTabGroupManager.DeactivateRibbonPresence( id );
    }

    /// <summary>
    /// Selects a tab item inside a ribbon item of the given presence, using the two indices as they
    /// are passed in.
    /// </summary>
    void IDataPresentationFrameControls.ActivateRibbonTabItem(string presenceId, int indexOfRibbonItem, int indexOfTabItem)
    {
      RibbonTabGroupManager.ActivateRibbonTabItem( presenceId, indexOfRibbonItem, indexOfTabItem );
    }

    /// <summary>
    /// This form always offers a navigation pane, so callers may always call
    /// PlaceNavigationControl.
    /// </summary>
    bool IDataPresentationFrameControls.HasNavigationPane => true;

    /// <summary>
    /// Navigation controls are hosted in the Outlook bar of this form.
    /// </summary>
    void IDataPresentationFrameControls.PlaceNavigationControl(Control navigationControl)
    {
      PlaceControlInOutlookBar( navigationControl );
    }

    /// <summary>
    /// Lazily builds one SuperAccelerator per environment category, keyed by the category's
    /// ObjectTypeID. Each one maps "F" to the ribbon's menu button and "1", "2", "3" to Undo, Redo
    /// and Save. While Environment is null it returns null without caching, so a later access tries
    /// again.
    /// </summary>
    private Dictionary<string, SuperAccelerator> KeyAccelerators
    {
      get
      {
        if (m_KeyAccelerators == null)
        {
          if (Environment == null)
            return null; //shouldn't "happen"
          // Category ObjectTypeIDs must be unique, because Dictionary.Add throws ArgumentException
          // on a duplicate key.
          m_KeyAccelerators = new Dictionary<string, SuperAccelerator>();
          SuperAccelerator superAccelerator;
          foreach (IDataPresentationCategory category in Environment.Categories)
          {
            superAccelerator = new SuperAccelerator( this );
            superAccelerator.SetMenuButtonAccelerator(
              ribbonControlAdv,
              "F" );
            superAccelerator.SetAccelerator( m_UndoButton, "1" );
            superAccelerator.SetAccelerator( m_RedoButton, "2" );
            superAccelerator.SetAccelerator( m_SaveButton, "3" );
            m_KeyAccelerators.Add( category.ObjectTypeID, superAccelerator );
          }
        }

        return m_KeyAccelerators;
      }
    }

    /// <summary>
    /// Returns the accelerator built for the category, or null when the category ID was not among
    /// the environment's categories at the time the cache was built.
    /// </summary>
    SuperAccelerator IDataPresentationFrameControls.GetKeyAccelerator(string categoryID)
    {
      SuperAccelerator superAccelerator;
      if (KeyAccelerators.TryGetValue( categoryID, out superAccelerator ))
        return superAccelerator;

      return null;
    }

    /// <summary>
    /// Creates the status bar manager on first access, bound to the environment and statusStripEx1,
    /// and returns the same instance afterwards; Environment is only checked on that first access.
    /// </summary>
    IDataPresentationStatusBar IDataPresentationFrameControls.StatusBar
    {
      get
      {
        if (m_StatusBarManager == null)
        {
          if (Environment == null)
          {
            string message = "No status bar available without valid environment.";
            // Throwing here rather than caching nothing means every access before Environment is
            // set fails the same way.
            throw new InvalidOperationException( message );
          }

          m_StatusBarManager = new StatusBarManager( Environment, statusStripEx1 );
        }

        return m_StatusBarManager;
      }
    }

    #endregion

    /// <summary>
    ///   Add third party features when main form is initialized
    /// </summary>
    private void InitializeThirdPartyFeatures()
    {
      try
      {
        // Get all tools extensions that should be added to
        // the ribbon UI
        var thirdPartyManager = Chromeleon.Common.ServiceLocator.GetService<IThirdPartyManager>();

        // Buttons are collected first so the code can decide whether to keep the Tools dropdown at
        // all once it knows how many commands there are.
        var commandButtons = new List<OfficeButton>();

        foreach (IMenuCommandInfo menuCommandInfo in thirdPartyManager.GetStudioToolsCommands())
        {
          // Each command is given the form's command context before its button is created, so it
          // is ready before any click can reach it.
          menuCommandInfo.AssignCommandContext( SimpleCommandContext );

          // Create button for command
          var commandButton = new OfficeButton
          {
            Text = menuCommandInfo.Name,
            Tag = menuCommandInfo,
            ToolTipText = menuCommandInfo.Description,
            HelpText = menuCommandInfo.Description,
            Image = menuCommandInfo.Image ?? Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NotAvailable,
            ImageAlign = ContentAlignment.MiddleLeft,
            ImageScaling = ToolStripItemImageScaling.None,
            TextAlign = ContentAlignment.MiddleLeft,
            DisplayStyle = ToolStripItemDisplayStyle.ImageAndText
            
          };
          // The Tag keeps the command info, and OnThirdPartyExtensionButtonClick reads it back
          // from there.
          commandButtons.Add( commandButton );
        }

        // Remove the OfficeDropDownButton from Tools if none of the tools commands were added
        if (commandButtons.Count == 0)
        {
          // With no third-party commands, the empty Tools dropdown is taken out of the application
          // menu.
          ribbonControlAdv.OfficeMenu.MainPanel.Items.Remove( officeDropDownButtonTools );
        }
        // Otherwise, add the buttons to the Tools drop down
        else
        {
          foreach (var toolsButton in commandButtons)
          {
            // The click handler is attached only to buttons that are actually placed in the
            // dropdown.
            toolsButton.Click += OnThirdPartyExtensionButtonClick;
            officeDropDownButtonTools.DropDownItems.Add( toolsButton );
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure, including one while querying the third-party manager, is logged and
        // swallowed, so form start-up goes on. If it happens before the add loop, no buttons are
        // added and the Tools dropdown stays as it was.
        s_Log.Error( ex );
      }
    }

    /// <summary>
    /// Gathers the Urls of the objects currently open in the context, in a fixed order. The order
    /// is sequence, sample, chromatogram, injection query, eWorkflow, processing method, layout,
    /// electronic report, instrument method, report definition, spectral library. Null entries are
    /// skipped, and the list is empty when ContextHelper is null.
    /// </summary>
    private IEnumerable<Uri> GetSelection()
    {
      var selection = new List<Uri>();

      if (ContextHelper != null)
      {
        if (ContextHelper.CurrentSequence != null)
        {
          selection.Add( ContextHelper.CurrentSequence.Url );
        }

        if (ContextHelper.CurrentSample != null)
        {
          selection.Add( ContextHelper.CurrentSample.Url );
        }

        if (ContextHelper.CurrentChromatogram != null)
        {
          selection.Add( ContextHelper.CurrentChromatogram.Url );
        }

        if (ContextHelper.CurrentInjectionQuery != null)
        {
          selection.Add( ContextHelper.CurrentInjectionQuery.Url );
        }


        if (ContextHelper.CurrentEWorkflow != null)
        {
          selection.Add( ContextHelper.CurrentEWorkflow.Url );
        }

        // FindActiveProcessingMethod is called once for the null check and again to read the Url.
        if (ContextHelper.FindActiveProcessingMethod() != null)
        {
          selection.Add( ContextHelper.FindActiveProcessingMethod().Url );
        }

        if (ContextHelper.CurrentDataPresentationLayout != null)
        {
          selection.Add( ContextHelper.CurrentDataPresentationLayout.Url );
        }

        if (ContextHelper.CurrentElectronicReport != null)
        {
          selection.Add( ContextHelper.CurrentElectronicReport.Url );
        }

        // As with the processing method, FindActiveInstrumentMethod is called once for the check
        // and once for the Url.
        if (ContextHelper.FindActiveInstrumentMethod() != null)
        {
          selection.Add( ContextHelper.FindActiveInstrumentMethod().Url );
        }

        if (ContextHelper.CurrentReportDefinition != null)
        {
          selection.Add( ContextHelper.CurrentReportDefinition.Url );
        }

        if (ContextHelper.CurrentSpectralLibrary != null)
        {
          selection.Add( ContextHelper.CurrentSpectralLibrary.Url );
        }
      }

      return selection;
    }

    /// <summary>
    /// Runs a third-party command on the current selection. Senders that are not OfficeButtons are
    /// ignored, and a button whose Tag holds no IMenuCommandInfo does nothing.
    /// </summary>
    private void OnThirdPartyExtensionButtonClick(object sender, EventArgs e)
    {
      try
      {
        var button = sender as OfficeButton;
        if (button != null)
        {
          // The selection is gathered before the Tag is checked, so it is built even when no
          // command ends up running.
          IEnumerable<Uri> selection = GetSelection();

          if (button.Tag is IMenuCommandInfo menuCommandInfo)
          {
            menuCommandInfo.Instance.Execute( selection );
          }
        }
      }
      catch (Exception ex)
      {
        // Errors raised by the extension are both logged and shown to the user through the central
        // exception handler.
        s_Log.Error( ex );
        ChromeleonExceptionHandler.ReportError( ex );
      }
    }


    /// <summary>
    /// Adds or removes the service-mode dropdown in the application menu, filling it from the
    /// cached ServiceModeEntries. The else branch runs both when service mode is off and when the
    /// entries were already added. In either case it clears the items, removes the dropdown and
    /// resets the flag.
    /// </summary>
    private void InitializeApplicationMenuServiceModeFeatures()
    {
      if (UserProfiles.ServiceMode && !m_ServiceModeAdded)
      {
        // The flag is set before items are added so that the next call takes the removal branch.
        m_ServiceModeAdded = true;
        // The Contains check keeps the dropdown from being added to the main panel twice.
        if (!ribbonControlAdv.OfficeMenu.MainPanel.Items.Contains( officeDropDownButtonServiceMode ))
        {
          ribbonControlAdv.OfficeMenu.MainPanel.Items.Add( officeDropDownButtonServiceMode );
        }

        // The same cached ToolStripItem instances are added each time, so their Click handlers are
        // not attached again.
        officeDropDownButtonServiceMode.DropDownItems.AddRange( ServiceModeEntries.ToArray() );
      }
      else
      {
        m_ServiceModeAdded = false;
        officeDropDownButtonServiceMode.DropDownItems.Clear();

        ribbonControlAdv.OfficeMenu.MainPanel.Items.Remove( officeDropDownButtonServiceMode );
      }
    }

    /// <summary>
    ///   Called when a service mode menu entry was clicked
    ///   The parametr passed is taken from the menuitem.tag
    /// </summary>
    /// <param name="serviceFeatureId"></param>
    private void DoServiceFeature(string serviceFeatureId)
    {
      // The case labels are the Tag strings set in ServiceModeEntries; an id matching no case does
      // nothing.
      switch (serviceFeatureId)
      {
        case "Formatted Serialization":
          // Formatted serialization needs a loaded layout; without one the user is told and
          // nothing is written.
          if (ContextHelper.CurrentDataPresentationLayout == null)
          {
            MessageBox.Show( @"No view settings loaded." );
            return;
          }

          // A SavingItem notification naming the active object and the layout is sent before the
          // layout is serialized.
          Environment.SendNotification(
            new FrameNotification(
              FrameNotification.NotificationType.SavingItem,
              Environment.ActiveObject,
              ContextHelper.CurrentDataPresentationLayout ) );

          //create formatted writer (interface towards serialization mechanism)
          ICmFormattedDataWriter formattedDataWriter = CmFormattedDataWriterFactory.GetFormattedDataWriter();

          //store the view settings
          var formattedSerializationConverter =
            new FormattedSerializationConverter( ContextHelper.CurrentDataPresentationLayout );

          //write the serialized view settings item into the writer
          formattedDataWriter.Target.WriteObject(
            ContextHelper.CurrentDataPresentationLayout.Name,
            formattedSerializationConverter, // the generic class - not calling serialize - so no serialization version involved ...
            DataItemExtensions.GetItemTypeName( ContextHelper.CurrentDataPresentationLayout ),
            "TestFormattedSerialization" );

          // write it to a file
          //handle the save statement/file save to disc 
          using (var saveFileDialog = new SaveFileDialog())
          {
            // Only the XML produced by the formatted writer is saved; the filter merely suggests
            // the .xml extension.
            saveFileDialog.Filter = @"XML Files|*.xml|All Files|*";
            saveFileDialog.CheckPathExists = true;

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
              return;

            XmlDocument xmlDocument = formattedDataWriter.GetXmlDocument();
            xmlDocument.Save( saveFileDialog.FileName );
          }

          break;

        case "Export Default Layout":
          // variant: savefiledialog to store layout
          using (var saveFileDialog = new SaveFileDialog())
          {
            // Unlike formatted serialization, the dialog comes first here, and the visualization
            // is only serialized after the user confirms a file.
            saveFileDialog.Filter = @"Studio Layout Files|*.StudioLayout|All Files|*";
            saveFileDialog.CheckPathExists = true;

            if (saveFileDialog.ShowDialog() != DialogResult.OK)
              return;

            var writer = new CmDataWriter();

            // The environment's visualization data writes itself into the writer target, and the
            // writer's XmlDocument is then saved unchanged.
            this.Environment.VisualizationData.SaveVisualization( writer.Target );

            var xmlDocument = writer.XmlDocument;
            xmlDocument.Save( saveFileDialog.FileName );
          }

          break;

        case "Export Current Report Template":
          // Export only happens when the active category's ObjectTypeID is "printerlayout" and a
          // report definition is current; otherwise the case ends without any message.
          if (this.Environment.ActiveObject.ObjectTypeID == "printerlayout"
            && ContextHelper.CurrentReportDefinition != null)
          {
            IDataPresentationObject activeObject = this.Environment.ActiveObject;

            // The SavingItem notification is sent before the definition's XmlData is read for
            // export.
            this.Environment.SendNotification(
              new FrameNotification(
                FrameNotification.NotificationType.SavingItem,
                activeObject,
                ContextHelper.CurrentReportDefinition ) );

            using (var saveFileDialog = new SaveFileDialog())
            {
              saveFileDialog.Filter = @"Report Templates|*.xml|All Files|*";
              saveFileDialog.CheckPathExists = true;
              // The report definition's name is suggested as the file name.
              saveFileDialog.FileName = ContextHelper.CurrentReportDefinition.Name;

              // The dialog is owned by this form, so it stays modal to the main window.
              if (saveFileDialog.ShowDialog( this ) != DialogResult.OK)
                return;

              ContextHelper.CurrentReportDefinition.XmlData.Save( saveFileDialog.FileName );
            }
          }

          break;

        case "Import Report Template":
          // The new template goes under the current report definition's parent, or under the
          // current sequence when no report definition is open.
          IParentItem parentItem = null;
          if (ContextHelper.CurrentReportDefinition != null)
          {
            parentItem = ContextHelper.CurrentReportDefinition.Parent;
          }
          else if (ContextHelper.CurrentSequence != null)
          {
            parentItem = ContextHelper.CurrentSequence;
          }

          // Import needs the "printerlayout" category and a parent item; otherwise nothing
          // happens.
          if (this.Environment.ActiveObject.ObjectTypeID == "printerlayout"
            && parentItem != null)
          {
            using (var openFileDialog = new OpenFileDialog())
            {
              openFileDialog.Filter = @"Report Templates|*.xml|All Files|*";
              openFileDialog.CheckPathExists = true;

              if (openFileDialog.ShowDialog( this ) == DialogResult.OK)
              {
                var reader = new StreamReader( openFileDialog.FileName );
                var doc = new XmlDocument();
                // A null XmlResolver stops XmlDocument from resolving external resources
                // referenced in the loaded file.
                doc.XmlResolver = null;
                doc.Load( reader );
                reader.Close();

                // Add the report definition to data location
                var name = Path.GetFileNameWithoutExtension( openFileDialog.FileName );
                // Names must be unique among the parent's report definitions; a clash only shows a
                // message and creates nothing.
                if (!parentItem.Children.ReportDefinitions.ContainsKey( name ))
                {
                  var newReportDefinition = new ReportDefinition( name, doc, parentItem );

                  // The imported definition becomes the current report definition.
                  ContextHelper.CurrentReportDefinition = newReportDefinition;
                }
                else
                {
                  MessageBox.Show( $@"'{name}' already exists" );
                }
              }
            }
          }

          break;

        case "Export Current SST Table":

          // SST export needs the processing method editor category; any other category gets a
          // "Wrong category" message.
          if (this.Environment.ActiveObject.ObjectTypeID == "processingmethodeditor")
          {
            IProcessingMethod procMeth = ContextHelper.FindActiveProcessingMethod();

            if (procMeth != null)
            {
              ISystemSuitabilityTestList testList = procMeth.SystemSuitabilityTests;

              // An empty test list is reported and the case returns before any dialog opens.
              if (testList.Count == 0)
              {
                MessageBox.Show(
                  @"No tests defined in the current processing method - Nothing to save!",
                  @"Nothing to save" );
                return;
              }

              using (var saveFileDialog = new SaveFileDialog())
              {
                saveFileDialog.Filter = @"XML files (*.xml)|*.xml|All files (*.*)|*.*";
                saveFileDialog.CheckPathExists = true;

                if (saveFileDialog.ShowDialog( this ) == DialogResult.OK)
                {
                  var writer = new CmDataWriter();
                  // The whole test list is written as one object named "SystemSuitabilityTests"
                  // into a fresh writer, and that writer's XmlDocument is saved.
                  writer.Target.WriteObject( "SystemSuitabilityTests", testList );
                  writer.XmlDocument.Save( saveFileDialog.FileName );
                }
              }
            }
            else
            {
              MessageBox.Show( @"No processing method available", @"Nothing to save" );
            }
          }
          else
          {
            MessageBox.Show( @"Please select the processing method category", @"Wrong category" );
          }

          break;

        case "Object Explorer":
          // Root objects for the explorer: the environment, its four context data objects, every
          // entry of the context object table, and the item cache's transaction context.
          var services = new List<ObjectExplorer.ExplorableObject>();

          services.Add( new ObjectExplorer.ExplorableObject( "Environment", Environment ) );
          services.Add(
            new ObjectExplorer.ExplorableObject( "Context.SampleList", Environment.Context.SampleListContextData ) );
          services.Add(
            new ObjectExplorer.ExplorableObject( "Context.Sample", Environment.Context.SampleContextData ) );
          services.Add(
            new ObjectExplorer.ExplorableObject( "Context.Channel", Environment.Context.ChannelContextData ) );
          services.Add(
            new ObjectExplorer.ExplorableObject( "Context.Peak", Environment.Context.PeakContextData ) );

          // The extra context objects are only listed when the context is a
          // DataPresentationContext.
          var context = Environment.Context as DataPresentationContext;
          if (context != null)
          {
            Hashtable contextObjectTable = context.ContextObjectList;
            foreach (DictionaryEntry contextObject in contextObjectTable)
            {
              // Keys that are not strings become a null name through the as-cast; entries follow
              // the Hashtable's enumeration order.
              services.Add( new ObjectExplorer.ExplorableObject( contextObject.Key as string, contextObject.Value ) );
            }
          }

          services.Add(
            new ObjectExplorer.ExplorableObject( "ItemCache.TransactionContext", ItemCache.TransactionContext ) );

          using (var explorer = new ObjectExplorer())
          {
            explorer.RootObjects = services;
            explorer.ShowDialog();
          }

          break;

        case "Transaction Context":
          var frameTransactionContextInfoDialog = new FrameTransactionContextInfoDialog();
          using (frameTransactionContextInfoDialog)
          {
            // The dialog shows this form's m_TransactionContext.
            frameTransactionContextInfoDialog.Context = m_TransactionContext;

            frameTransactionContextInfoDialog.ShowDialog();
          }

          break;
      }
    }

    /// <summary>
    /// Builds the seven service-mode buttons once and caches them in m_ServiceModeItems. Each has a
    /// resource text and help text, the NotAvailable image, a 138 by 32 size and
    /// OnServiceButtonClick as its Click handler. Each Tag equals a case label in DoServiceFeature,
    /// so changing one string means changing its matching case too.
    /// </summary>
    private IEnumerable<ToolStripItem> ServiceModeEntries
    {
      get
      {
        if (m_ServiceModeItems == null)
        {
          var serviceEntries = new List<ToolStripItem>();

          #region formatted serialization

          var formattedSerializationOfficeMenuItem = new OfficeButton();
          formattedSerializationOfficeMenuItem.Text =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeFormattedSerializationText;
          // This Tag must match the "Formatted Serialization" case label in DoServiceFeature.
          formattedSerializationOfficeMenuItem.Tag = "Formatted Serialization";
          formattedSerializationOfficeMenuItem.HelpText =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeFormattedSerializationHelpText;
          formattedSerializationOfficeMenuItem.Image =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NotAvailable;
          formattedSerializationOfficeMenuItem.ImageAlign = ContentAlignment.MiddleLeft;
          formattedSerializationOfficeMenuItem.ImageScaling = ToolStripItemImageScaling.None;

          // Magenta in the image is drawn as transparent.
          formattedSerializationOfficeMenuItem.ImageTransparentColor = Color.Magenta;
          formattedSerializationOfficeMenuItem.Size = new Size( 138, 32 );
          formattedSerializationOfficeMenuItem.TextAlign = ContentAlignment.MiddleLeft;
          formattedSerializationOfficeMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
          formattedSerializationOfficeMenuItem.Click += OnServiceButtonClick;
          serviceEntries.Add( formattedSerializationOfficeMenuItem );

          #endregion //formatted serialization

          #region export layout

          // export layout
          var exportLayoutOfficeMenuItem = new OfficeButton();
          exportLayoutOfficeMenuItem.Text =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeExportDefaultLayoutText;
          // Matches the "Export Default Layout" case label.
          exportLayoutOfficeMenuItem.Tag = "Export Default Layout";
          exportLayoutOfficeMenuItem.HelpText =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeExportDefaultLayoutHelpText;
          exportLayoutOfficeMenuItem.Image =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NotAvailable;
          exportLayoutOfficeMenuItem.ImageAlign = ContentAlignment.MiddleLeft;
          exportLayoutOfficeMenuItem.ImageScaling = ToolStripItemImageScaling.None;

          exportLayoutOfficeMenuItem.ImageTransparentColor = Color.Magenta;
          exportLayoutOfficeMenuItem.Size = new Size( 138, 32 );
          exportLayoutOfficeMenuItem.TextAlign = ContentAlignment.MiddleLeft;
          exportLayoutOfficeMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
          exportLayoutOfficeMenuItem.Click += OnServiceButtonClick;
          serviceEntries.Add( exportLayoutOfficeMenuItem );

          // export report template current
          var exportReportTemplateOfficeMenuItem = new OfficeButton();
          exportReportTemplateOfficeMenuItem.Text =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeExportCurrentReportTemplateText;
          // Matches the "Export Current Report Template" case label.
          exportReportTemplateOfficeMenuItem.Tag = "Export Current Report Template";
          exportReportTemplateOfficeMenuItem.HelpText =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeExportCurrentReportTemplateHelpText;
          exportReportTemplateOfficeMenuItem.Image =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NotAvailable;
          exportReportTemplateOfficeMenuItem.ImageAlign = ContentAlignment.MiddleLeft;
          exportReportTemplateOfficeMenuItem.ImageScaling = ToolStripItemImageScaling.None;

          exportReportTemplateOfficeMenuItem.ImageTransparentColor = Color.Magenta;
          exportReportTemplateOfficeMenuItem.Size = new Size( 138, 32 );
          exportReportTemplateOfficeMenuItem.TextAlign = ContentAlignment.MiddleLeft;
          exportReportTemplateOfficeMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
          exportReportTemplateOfficeMenuItem.Click += OnServiceButtonClick;
          serviceEntries.Add( exportReportTemplateOfficeMenuItem );

          // import report template
          var importReportTemplateOfficeMenuItem = new OfficeButton();
          importReportTemplateOfficeMenuItem.Text =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeImportReportTemplateText;
          // Matches the "Import Report Template" case label.
          importReportTemplateOfficeMenuItem.Tag = "Import Report Template";
          importReportTemplateOfficeMenuItem.HelpText =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeImportReportTemplateText;
          importReportTemplateOfficeMenuItem.Image =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NotAvailable;
          importReportTemplateOfficeMenuItem.ImageAlign = ContentAlignment.MiddleLeft;
          importReportTemplateOfficeMenuItem.ImageScaling = ToolStripItemImageScaling.None;

          importReportTemplateOfficeMenuItem.ImageTransparentColor = Color.Magenta;
          importReportTemplateOfficeMenuItem.Size = new Size( 138, 32 );
          importReportTemplateOfficeMenuItem.TextAlign = ContentAlignment.MiddleLeft;
          importReportTemplateOfficeMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
          importReportTemplateOfficeMenuItem.Click += OnServiceButtonClick;
          serviceEntries.Add( importReportTemplateOfficeMenuItem );

          // export sst tables
          var exportSSTTableOfficeMenuItem = new OfficeButton();
          exportSSTTableOfficeMenuItem.Text =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeExportCurrentSstTableText;
          // Matches the "Export Current SST Table" case label.
          exportSSTTableOfficeMenuItem.Tag = "Export Current SST Table";
          exportSSTTableOfficeMenuItem.HelpText =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeExportCurrentSstTableHelpText;
          exportSSTTableOfficeMenuItem.Image =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NotAvailable;
          exportSSTTableOfficeMenuItem.ImageAlign = ContentAlignment.MiddleLeft;
          exportSSTTableOfficeMenuItem.ImageScaling = ToolStripItemImageScaling.None;

          exportSSTTableOfficeMenuItem.ImageTransparentColor = Color.Magenta;
          exportSSTTableOfficeMenuItem.Size = new Size( 138, 32 );
          exportSSTTableOfficeMenuItem.TextAlign = ContentAlignment.MiddleLeft;
          exportSSTTableOfficeMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
          exportSSTTableOfficeMenuItem.Click += OnServiceButtonClick;
          serviceEntries.Add( exportSSTTableOfficeMenuItem );

          // object explorer
          var explorerOfficeMenuItem = new OfficeButton();
          explorerOfficeMenuItem.Text =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeObjectExplorerText;
          // Matches the "Object Explorer" case label.
          explorerOfficeMenuItem.Tag = "Object Explorer";
          explorerOfficeMenuItem.HelpText =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeObjectExplorerHelpText;
          explorerOfficeMenuItem.Image =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NotAvailable;
          explorerOfficeMenuItem.ImageAlign = ContentAlignment.MiddleLeft;
          explorerOfficeMenuItem.ImageScaling = ToolStripItemImageScaling.None;

          explorerOfficeMenuItem.ImageTransparentColor = Color.Magenta;
          explorerOfficeMenuItem.Size = new Size( 138, 32 );
          explorerOfficeMenuItem.TextAlign = ContentAlignment.MiddleLeft;
          explorerOfficeMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
          explorerOfficeMenuItem.Click += OnServiceButtonClick;
          serviceEntries.Add( explorerOfficeMenuItem );

          // transaction context
          var transactionContextOfficeMenuItem = new OfficeButton();
          transactionContextOfficeMenuItem.Text =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeTransactionContextText;
          // Matches the "Transaction Context" case label.
          transactionContextOfficeMenuItem.Tag = "Transaction Context";
          transactionContextOfficeMenuItem.HelpText =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ServiceModeTransactionContextHelpText;
          transactionContextOfficeMenuItem.Image =
            Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.NotAvailable;
          transactionContextOfficeMenuItem.ImageAlign = ContentAlignment.MiddleLeft;
          transactionContextOfficeMenuItem.ImageScaling = ToolStripItemImageScaling.None;

          transactionContextOfficeMenuItem.ImageTransparentColor = Color.Magenta;
          transactionContextOfficeMenuItem.Size = new Size( 138, 32 );
          transactionContextOfficeMenuItem.TextAlign = ContentAlignment.MiddleLeft;
          transactionContextOfficeMenuItem.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
          transactionContextOfficeMenuItem.Click += OnServiceButtonClick;
          serviceEntries.Add( transactionContextOfficeMenuItem );

          #endregion //export layout

          // Caching keeps the same item instances across repeated service-mode toggles, so each
          // Click handler is attached exactly once.
          m_ServiceModeItems = serviceEntries;
        }

        return m_ServiceModeItems;
      }
    }
  }
}
