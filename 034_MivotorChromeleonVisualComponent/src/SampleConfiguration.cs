using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.TrayLayout;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Windows.Forms.Tools.Enums;
using Syncfusion.Windows.Forms.Tools.Events;

using FixedPanel = Syncfusion.Windows.Forms.Tools.Enums.FixedPanel;
using Mivotor.Chromeleon.UserInterface.VisualComponents.RackView;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
  /// <summary>
  /// Steers the user in setting up a sequence to create
  /// </summary>
  public class SampleConfiguration : WizardControlBase, IProcedureWizardControl
  {
    #region Fields

    /// <summary>
    /// Maximum of samples that can be created at once
    /// </summary>
    public const int MaximumNumberOfSamples = 100;

    /// <summary>
    /// Name of the column management mapping
    /// </summary>
    public const string ColumnManagementId = "SequenceLayoutColumnManagement";

    /// <summary>
    /// Offset to be added to autoscrollminsize in order to reduce the unnecessary scroll bars
    /// </summary>
    private const int AutoScrollMinSizeOffset = 10;

    /// <summary>
    /// Indicates whether the expand/collapse button was pushed or the preview panel 
    /// was resized by the drag operation
    /// </summary>
    private bool m_PreviewExpandCollapsedClicked;

    /// <summary>
    /// Represents the last known distance of the horizontal splitter between the rack view and the sequence editor
    /// </summary>
    private int m_HorizontalSplitterDistance;

    /// <summary>
    /// Indicates whether the expand/collapse button was pushed or the rack view panel 
    /// was resized by the drag operation
    /// </summary>
    private bool m_RackViewExpandCollapsedClicked;

    /// <summary>
    /// Represents the last known distance of the vertical splitter between the rack view and the sample configuration panel
    /// </summary>
    private int m_VerticalSplitterDistance;
    
    /// <summary>
    /// Indicates whether the vial positions selection can be altered
    /// </summary>
    private bool m_PositionsAvailable = true;

    /// <summary>
    /// List containing the copied ids of the old sequence.
    /// </summary>
    private readonly IList<KeyValuePair<Guid, string>> m_FinishedOrInterruptedInjections = new List<KeyValuePair<Guid, string>>();

    /// <summary>
    /// Procedure being processed.
    /// </summary>
    private IProcedureRunContext m_Context;

    /// <summary>
    /// Logically defines a sample position
    /// </summary>
    private ITypeNumeric m_SamplerPositionsType;

    /// <summary>
    /// Stores the current, logical sample position
    /// </summary>
    private IEnumerable<RackPosition> m_RackEnumerable;

    /// <summary>
    /// Column Management
    /// </summary>
    private SequenceLayoutColumnManagement m_ColumnManagement;

    /// <summary>
    /// Contains the number of existing injections in the original sequence.
    /// </summary>
    private int m_NumberOfExisitngInjections;

    /// <summary>
    /// The sequence containing the new created samples.  Used for display purposes only.
    /// </summary>
    private ISequence m_NewRackViewSequence;

    /// <summary>
    /// The sequence containing the new created samples.  Used for display purposes only.
    /// </summary>
    private ISequence m_NewSequenceEditorViewSequence;

    /// <summary>
    /// Stores whether we need to show the option to end the procedure or not.
    /// This dependes on having qualitative samples in the CR file.
    /// </summary>
    private bool m_ShowNumberOfSamples;

    /// <summary>
    /// Stores the available positions at the selected device.
    /// </summary>
    private IList<string> m_AvailablePositions;

    /// <summary>
    /// Stores whether we need start positions at all.
    /// </summary>
    private bool m_NeedsStartPositions;

    #endregion

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="SampleConfiguration"/> class.
    /// </summary>
    public SampleConfiguration()
    {
      // The designer-created controls must exist before the lines below attach tool tips and
      // handlers to them.
      InitializeComponent();

      // Set Tool Tip for the Sampler Start Position
      ToolTipInfo info = new ToolTipInfo();
      // The tool tip body explaining the sampler start position comes from the resource strings.
      info.Body.Text = Properties.Resources.SamplerStartPositionInfo;

      // The tool tip goes on the combo box's inner TextBox rather than on the combo itself.
      m_SuperToolTip.SetToolTip(m_StartPosition.TextBox, info);

      // This numeric type accepts positions from 1 to 99999. OnStartPositionValidating uses it to
      // check typed text when no rack enumerable exists, and OnInjectDeviceChanged recreates it
      // with the same range when the device is cleared.
      m_SamplerPositionsType = new TypeNumeric(new Range<double>(1, 99999), 1, 0, string.Empty);

      // The mouse-click handler is wired up in InitializeComponent. Together with this focus
      // handler, the whole number is selected both when tabbing in and when clicking.
      m_NumberOfSamples.GotFocus += OnNumberOfSamplesGotFocus;

      // WantTabKey lets Tab reach the grid's key-down handler, which then moves focus to the
      // neighbouring wizard controls instead of from cell to cell.
      m_SequenceEditorViewControl.GroupingGrid.WantTabKey = true;
      m_SequenceEditorViewControl.GroupingGrid.TableControlCurrentCellKeyDown += OnSequenceEditroGroupingGridTableControlCurrentCellKeyDown;
      // Both add-new-record rows are switched off so that the preview grid shows only the
      // generated injections.
      m_SequenceEditorViewControl.GroupingGrid.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = false;
      m_SequenceEditorViewControl.GroupingGrid.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
      // This handler tints the rows of newly added injections when samples are appended to an
      // existing sequence.
      m_SequenceEditorViewControl.GroupingGrid.QueryCellStyleInfo += OnPreviewGridQueryCellStyleInfo;
      // Every paint scrolls the grid so the boundary between existing and new injections stays in
      // view.
      m_SequenceEditorViewControl.Paint += OnSequenceEditorViewControlPaint;
      // The center panel's AutoScrollMinSize follows the layout panel's size, with the same offset
      // that Initialize applies.
      m_SampleConfigLayoutPanel.SizeChanged += OnSampleConfigLayoutPanelSizeChanged;
    }

    #endregion

    #region Overrides

    /// <summary>
    /// When overridden in a derived class, the <see cref="E:Load"></see> event.
    /// </summary>
    /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
    protected override void OnLoad(EventArgs e)
    {
      // The base Load runs first, then the vertical rack view caption is rendered as an image
      // sized to its text.
      base.OnLoad(e);
      DrawRackViewLabel();
    }

    /// <summary>
    /// Each time the page becomes visible, the preview sequences and the rack view are rebuilt.
    /// This requires that Initialize has already set m_Context, because InitializeRackView reads it
    /// without a null check.
    /// </summary>
    protected override void OnVisibleChanged(EventArgs e)
    {
      base.OnVisibleChanged(e);

      if(Visible)
      {
        // Scrolling is enabled on the center panel so the settings stay reachable when the page is
        // smaller than the layout panel.
        m_SampleConfigCenterPanel.AutoScroll = true;
        // This must run before InitializeRackView, because that method ends in UpdateViews, which
        // reads both preview sequences that GetExistingSequence assigns.
        GetExistingSequence();
        InitializeRackView();
      }
    }

    /// <summary>
    /// Gets the title of the page.
    /// </summary>
    public override string Title
    {
      get
      {
        // The page title is a localized resource string.
        return Properties.Resources.SampleConfigurationTitle;
      }
    }

    /// <summary>
    /// Gets the description of the page.
    /// </summary>
    public override string Description
    {
      get
      {
        // This static description is what the page reports. UpdateWizardDescription can replace
        // the parent page's text with a variant that leaves out the number of samples.
        return Properties.Resources.SampleConfigurationDescription;
      }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Draws the rack view label.
    /// </summary>
    private void DrawRackViewLabel()
    {
      // This first bitmap only provides a Graphics object, so the caption can be measured in the
      // preview label's font before the real image is created.
      Image image = new Bitmap(m_VerticalToolStrip.Width, m_VerticalToolStrip.Height);
      Graphics graph = Graphics.FromImage(image);

      // Compute Width of the request Text
      SizeF size = graph.MeasureString(Properties.Resources.RackViewLabelText, m_PreviewToolStripLabel.Font);

      // Create new image with the right width and height
      image = new Bitmap((int)size.Height, (int)size.Width);
      graph = Graphics.FromImage(image);

      // High-quality smoothing and antialiased text keep the rotated caption readable at the small
      // size.
      graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
      graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

      Brush brush = new SolidBrush(Color.MidnightBlue);
      StringFormat format = new StringFormat();
      // DirectionVertical makes DrawString run the text top to bottom, which fits the swapped
      // bitmap dimensions.
      format.FormatFlags = StringFormatFlags.DirectionVertical;

      // The preview tool strip label's font is used so the vertical caption matches the horizontal
      // one.
      graph.DrawString(Properties.Resources.RackViewLabelText,
          m_PreviewToolStripLabel.Font, brush, 0, 0, format);

      // Overlay places the image over the label. ImageScaling None keeps the bitmap at its
      // measured size instead of stretching it to the strip.
      m_RackViewToolStripLabel.Image = image;
      m_RackViewToolStripLabel.TextImageRelation = TextImageRelation.Overlay;
      m_RackViewToolStripLabel.ImageScaling = ToolStripItemImageScaling.None;
    }

    /// <summary>
    /// Gets existing sequence.
    /// </summary>
    private void GetExistingSequence()
    {
      // The lookup reloads a folder from the item cache, so it runs under a wait cursor.
      this.PerformWaitCursorOperation(()=>
        {
          // An existing sequence is only loaded when a context is present and the procedure's
          // single-injection settings ask to append to an existing sequence.
          if (m_Context != null && m_Context.Procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence)
          {
            // When the definition names no sequence, the name already held by the context is used.
            // Otherwise the procedure resolves the name for the selected instrument, and the
            // success flag of that call is not checked.
            string sequenceName;
            if (string.IsNullOrEmpty(m_Context.Procedure.SequenceDefinition.SequenceName))
            {
              sequenceName = m_Context.SequenceName;
            }
            else
            {
              m_Context.Procedure.TryGetSequenceName(m_Context.SelectedInstrument, out sequenceName);
            }

            // The folder location is chosen the same way: the context's location when the
            // definition has none, otherwise the procedure's resolved location string.
            string locationUriString;
            if (string.IsNullOrEmpty(m_Context.Procedure.SequenceDefinition.SequenceLocation))
            {
              locationUriString = m_Context.SequenceLocation;
            }
            else
            {
              m_Context.Procedure.TryGetLocationUriString(m_Context.SelectedInstrument, out locationUriString);
            }

            IDataItem location;
            // The cache lookup result is only used if it is a parent item, so a location that
            // resolves to nothing or to a non-folder falls through to the empty-sequence branch
            // below.
            ItemCache.TryGetItem(new Uri(locationUriString), out location);
            IParentItem parentItem = location as IParentItem;
            if (parentItem != null)
            {
              // The folder is reloaded before its children are read, so the sequence list reflects
              // the folder's current content rather than an older cached state.
              ItemCache.Reload(parentItem.Url, ItemReloadOptions.None);
              ISequenceList sequenceList = parentItem.Children.Sequences;
              // The match uses string.Equals on the name, which is ordinal and case-sensitive. The
              // first sequence with that exact name wins.
              ISequence sequence = sequenceList.FirstOrDefault(seq => seq.Name.Equals(sequenceName));
              if (sequence != null)
              {
                // Two separate sequence objects are built from the found sequence, one for the
                // rack view and one for the editor grid, because UpdateViews removes and
                // regenerates injections in each list independently.
                m_NewRackViewSequence = new Data.Sequence(sequence, "", null);
                m_NewSequenceEditorViewSequence = new Data.Sequence(sequence, "", null);

                // Finished and interrupted injections in the rack-view sequence are recorded by
                // CopiedId and position, then reset to Idle. UpdateViews later uses the recorded
                // pairs to paint those tubes dark gray.
                for (int i = 0; i < m_NewRackViewSequence.Injections.Count; i++)
                {
                  if (m_NewRackViewSequence.Injections[i].Status.Value == (double)InjectionStatus.Finished
                    || m_NewRackViewSequence.Injections[i].Status.Value == (double)InjectionStatus.Interrupted )
                  {
                    //we remember the copiedId so that we can set their background to grey afterwards
                    m_FinishedOrInterruptedInjections.Add(
                      new KeyValuePair<Guid, string>(m_NewRackViewSequence.Injections[i].CopiedId, m_NewRackViewSequence.Injections[i].Position.Value));

                    // Set the finished or interrupted injection to Pending
                    m_NewRackViewSequence.Injections[i].Status.Value = (double)InjectionStatus.Idle;
                  }
                }

                // This count marks where existing injections end and generated ones begin.
                // UpdateViews, the paint handler and the cell-style handler all rely on it; for
                // example, with 3 existing injections, index 3 onward is new.
                m_NumberOfExisitngInjections = sequence.Injections.Count;
              }
            }
          }

          // Create a new sequence if there's no original sequences or it could not be found in the instrument,
          // or the procedure doesn't append to an existing sequence
          if (m_NewRackViewSequence == null)
          {
            // When no existing sequence was loaded and no earlier visit left one, both previews
            // start empty and there are no existing injections. If a previous visit already
            // assigned the previews, they are kept.
            m_NewRackViewSequence = new Data.Sequence();
            m_NewSequenceEditorViewSequence = new Data.Sequence();
            m_NumberOfExisitngInjections = 0;
          }
        });
    }

    /// <summary>
    /// Deserializes the column management.
    /// </summary>
    /// <param name="layout">The layout being processed.</param>
    /// <returns> the column management </returns>
    private SequenceLayoutColumnManagement DeserializeColumnManagement(ISequenceLayout layout)
    {
      // Every failure path returns null: an empty TableLayout, ReadObject reporting false, or any
      // exception from parsing or reading, which is logged. Initialize replaces a null result with
      // a default instance.
      try
      {
        if (!string.IsNullOrEmpty(layout.TableLayout))
        {
          // A fresh default instance is passed to ReadObject as the starting value to read into.
          SequenceLayoutColumnManagement columnManagement = new SequenceLayoutColumnManagement(null);
          var xmlContent = new System.Xml.XmlDocument();
          // LoadXml throws on malformed layout XML, and the catch block below turns that into a
          // logged error and a null result.
          xmlContent.LoadXml(layout.TableLayout);
          // The reader is given SequenceLayoutColumnManagement as its only known type for
          // deserialization.
          var reader = 
            new Mivotor.Common.Serialization.CmDataReader(
              xmlContent, 
              new[] { typeof(SequenceLayoutColumnManagement) });

          // The object is read from the entry named by ColumnManagementId. The result comes back
          // through the out parameter, which replaces the local instance.
          if (reader.Source.ReadObject(
                ColumnManagementId,
                columnManagement,
                false,
                out columnManagement))
          {
            return columnManagement;
          }
        }
      }
      catch (Exception ex)
      {
        // Logging goes through m_Context, which Initialize assigns before calling this method.
        m_Context.Log.Error("Failed to read the column management", ex);
      }

      // Null tells Initialize to fall back to a new default column management.
      return null;
    }

    /// <summary>
    /// Select all text of nudControl
    /// </summary>
    /// <param name="nudControl">NumericUpDown control</param>
    private static void SelectAllText(NumericUpDown nudControl)
    {
      // Selecting from index 0 over the full text length highlights the whole value, so typing
      // replaces it.
      nudControl.Select(0, nudControl.Text.Length);
    }

    /// <summary>
    /// Updates the controls based on the currently selected 
    /// values on the page.
    /// </summary>
    private void UpdateControls()
    {
      // This snapshot of the count decides below whether the range label and a default start
      // position are set. Null is counted as zero positions.
      int numberOfStartPositions = m_AvailablePositions == null ? 0 : m_AvailablePositions.Count();

      // Default fresh settings of the controls just to be safe
      // All controls active
      m_StartPosition.Enabled = true;
      // All position and count controls are re-enabled first, so the branches below only need to
      // switch off what does not apply.
      m_StartPositionNumeric.Enabled = true;
      m_NumberOfSamples.Enabled = true;
      m_PositionsAvailable = true;

      // The combo's items are rebuilt on every call from either the default numeric positions or
      // the device's available positions.
      m_StartPosition.Items.Clear();

      // With no available positions, the numeric spinner is shown instead of the combo. The range
      // shows "[]", and the stored start position in the context is cleared.
      if ((m_AvailablePositions == null || !m_AvailablePositions.Any()))
      {
        m_StartPositionNumeric.Visible = true;
        m_StartPosition.Visible = false;
        m_StartPosition.Enabled = false;
        m_StartPositionRange.Text = "[]";
        m_Context.SampleStartPosition = string.Empty;
        m_StartPosition.Text = string.Empty;
        m_StartPositionNumeric.Enabled = false;
        m_ErrorProvider.SetError(m_PositionContainer, string.Empty);

        // If the layout still needs start positions, an error is shown and the sample count is
        // locked to exactly one.
        if (m_NeedsStartPositions)
        {
          m_ErrorProvider.SetError(m_PositionContainer, Properties.Resources.NoMoreSamplerPositionsAvailable);
          m_NumberOfSamples.Enabled = false;
          m_NumberOfSamplesRange.Text = "[1...1]";
          m_NumberOfSamples.Minimum = 1;
          m_NumberOfSamples.Maximum = 1;
        }
      }

      // Without an inject device, the numeric spinner is used, and the combo is still filled with
      // default positions from 1 up to 99999. This lets OnRackViewControlClickedOnTube and the
      // item lookup below find numeric positions.
      if (m_Context.SelectedInjectDevice == null)
      {
        int pos = 1;
        m_StartPositionNumeric.Visible = true;
        m_StartPosition.Visible = false;

        IEnumerator<RackPosition> rackPosEnumerator = PositionHelper.GetDefaultPositionEnumerator(pos, 99999);
        while (rackPosEnumerator.MoveNext())
        {
          m_StartPosition.Items.Add(rackPosEnumerator.Current.ToString());
        }

        // A previously stored start position is parsed and mirrored into the spinner and both text
        // properties.
        if (m_Context.SampleStartPosition != null && m_Context.SampleStartPosition != string.Empty)
        {
          int.TryParse(m_Context.SampleStartPosition, out pos);          
          m_StartPositionNumeric.Value = pos;
          m_StartPosition.Text = pos.ToString();
          m_StartPositionNumeric.Text = pos.ToString();         
        }
      }
      else if (m_AvailablePositions != null)
      {
        m_StartPositionNumeric.Visible = false;
        m_StartPosition.Visible = true;

        foreach (string pos in m_AvailablePositions)
        {
          m_StartPosition.Items.Add(pos);
        }
      }

      // Set the last known start position
      if (m_Context.SampleStartPosition != null
        && m_StartPosition.Items.Contains(m_Context.SampleStartPosition))
      {
        // The stored start position is restored only if it is one of the combo's current items, so
        // a position that is no longer offered is not shown.
        m_StartPosition.Text = m_Context.SampleStartPosition;
        m_StartPositionNumeric.Text = m_Context.SampleStartPosition;
      }

      // Make sure that the range text is up to date when there are vial positions
      if (numberOfStartPositions > 0)
      {
        // With positions available, the range label shows the first and last of them. For the list
        // "1", "2", "3", it reads "[1...3]".
        m_ErrorProvider.SetError(m_StartPosition, string.Empty);
        m_StartPositionRange.Text = string.Format("[{0}...{1}]", m_AvailablePositions.First(), m_AvailablePositions.Last());

        // Set the correct start position
        if (string.IsNullOrEmpty(m_StartPosition.Text))
        {
          // When nothing is selected yet, the first available position becomes the default in both
          // controls.
          m_StartPosition.Text = m_AvailablePositions.First();
          m_StartPositionNumeric.Text = m_AvailablePositions.First();
        }
      }

      // Both position controls are enabled again here, which overrides the disabling in the
      // no-positions branch above. The checks that follow then decide the final state.
      m_StartPosition.Enabled = true;
      m_StartPositionNumeric.Enabled = true;

      // No error until now
      m_ErrorProvider.SetError(m_PositionContainer, string.Empty);

      // However, if we do not need start positions ever, do not show the error at all
      if (!m_NeedsStartPositions)
      {
        // When the layout never needs a start position, both controls stay disabled and no error
        // is shown.
        m_StartPosition.Enabled = false;
        m_StartPositionNumeric.Enabled = false;
      }
      else if (numberOfStartPositions <= 0)
      {
        // The error set in the no-positions branch was cleared just above, so it is raised again
        // here when positions are needed but none exist.
        m_ErrorProvider.SetError(m_PositionContainer, Properties.Resources.NoMoreSamplerPositionsAvailable);
      }

      // BEGIN number of samples initialization 
      int maxPossibleRepeats = m_Context.Procedure.GetNumberOfPossibleSampleBlocks(m_Context.RackPositions, true);

      // If no sample block fits the rack positions, the count is clamped to 1, Next is disabled
      // and an error is shown. The range label then reads "[1...1]".
      if(maxPossibleRepeats <= 0)
      {
        maxPossibleRepeats = 1;
        NextEnabled = false;
        m_NumberOfSamples.Enabled = false;
        m_ErrorProvider.SetError(m_NumberOfSamples, Properties.Resources.NoMoreSamplerPositionsAvailable);
        m_NumberOfSamplesRange.Text = "[1..." + maxPossibleRepeats + "]";
        m_NumberOfSamples.Minimum = 1;
        m_NumberOfSamples.Maximum = maxPossibleRepeats;
      }
      else
      {
        // Otherwise Next is enabled and the spinner allows 1 up to the computed maximum. For
        // example, 12 possible blocks gives "[1...12]" and Maximum 12.
        NextEnabled = true;
        m_ErrorProvider.SetError(m_NumberOfSamples, string.Empty);
        m_NumberOfSamplesRange.Text = "[1..." + maxPossibleRepeats + "]";
        m_NumberOfSamples.Minimum = 1;
        m_NumberOfSamples.Maximum = maxPossibleRepeats;
      }
      // END number of samples initialization
    }

    /// <summary>
    /// Validates the Page.
    /// </summary>
    /// <param name="e">CancelEventArguments</param>
    private void ValidatePage(CancelEventArgs e)
    {
      // Validation only applies while this page is the selected wizard page, so validation events
      // raised for other pages do not block navigation.
      if (m_Context.WizardControl.SelectedWizardPage == WizardPage)
      {
        // Only visible child controls are validated. A failure cancels the navigation through the
        // event arguments.
        if (!ValidateChildren(ValidationConstraints.Visible))
        {
          e.Cancel = true;
        }
      }
    }

    /// <summary>
    /// Updates the views of grid and rack view to represent the current selection
    /// </summary>
    private void UpdateViews()
    {
      // Nothing is rebuilt while the page is hidden. OnVisibleChanged rebuilds everything when the
      // page is shown again.
      if(Visible)
      {
        // The previous cursor is saved and restored in the finally block, even if regeneration
        // throws.
        Cursor originalCursor = Cursor;
        try
        {
          Cursor = Cursors.WaitCursor;
          if (m_Context != null)
          {
            // Injections beyond the existing ones are removed from the end of both sequences. For
            // example, with 3 existing and 8 in the editor, i runs from 8 down to 4 and removes
            // indices 7 to 3. Each list's length is checked separately because the two lists can
            // differ.
            for (int i = m_NewSequenceEditorViewSequence.Injections.Count; i > m_NumberOfExisitngInjections; i--)
            {
              if (m_NewRackViewSequence.Injections.Count >= i)
              {
                m_NewRackViewSequence.Injections.RemoveAt(i - 1);
              }

              if (m_NewSequenceEditorViewSequence.Injections.Count >= i)
              {
                m_NewSequenceEditorViewSequence.Injections.RemoveAt(i - 1);
              }
            }

            // An empty editor sequence means nothing is being appended to, and this flag is passed
            // to both CreateInjectionList calls as their clear-list argument.
            bool clearList = m_NewSequenceEditorViewSequence.Injections.Count == 0;

            // The available start positions and the need for them are recomputed from the layout
            // and rack positions on each rebuild. UpdateControls, called at the end, depends on
            // these fresh values.
            m_AvailablePositions = 
              ProcedureExtensions.GetAvailableStartPositions(
                m_Context.Procedure.SequenceDefinition.Layout, 
                m_Context.RackPositions);
            m_NeedsStartPositions =
              ProcedureExtensions.NeedsStartPositions(
                m_Context.Procedure.SequenceDefinition.Layout,
                m_Context.RackPositions);

            // The spinner's value is used when the spinner is visible and positive; otherwise the
            // combo text is used. The same string then seeds the injection lists for both the rack
            // view and the editor.
            string startPositionString;
            if (m_StartPositionNumeric.Visible && m_StartPositionNumeric.Value > 0)
            {
              startPositionString = m_StartPositionNumeric.Value.ToString();
            }
            else
            {
              startPositionString = m_StartPosition.Text;
            }

            // Generate new injections for the new rack view sequence
            m_Context.Procedure.CreateInjectionList(
              m_NewRackViewSequence,
              (int)m_NumberOfSamples.Value,
              m_Context.RackPositions,
              startPositionString,
              clearList);

            // The new sequence editor has to contain the custom fields from te Procedure definition in its injections
            for (int i = m_NewSequenceEditorViewSequence.Injections.CustomFields.Count() - 1; i >= 0; i--)
            {
              // Custom fields are removed from the last index down to 0, so Skip(i).First() always
              // addresses an element that still exists while the collection shrinks.
              m_NewSequenceEditorViewSequence.Injections.CustomFields.Remove(
                m_NewSequenceEditorViewSequence.Injections.CustomFields.Skip(i).First().MappingName);
            }

            // The layout's custom fields are then added in their defined order, so the editor's
            // injections have the same custom columns as the procedure before injections are
            // generated.
            for (int i = 0; i < m_Context.Procedure.SequenceDefinition.Layout.CustomFields.Count(); i++)
            {
              m_NewSequenceEditorViewSequence.Injections.CustomFields.Add
                ( // Add a corresponding custom field to the sequence editor!
                  m_Context.Procedure.SequenceDefinition.Layout.CustomFields.Skip(i).First());
            }

            // Generate new injections for the new sequence editor sequence
            m_Context.Procedure.CreateInjectionList(
              m_NewSequenceEditorViewSequence,
              (int)m_NumberOfSamples.Value,
              m_Context.RackPositions,
              startPositionString,
              clearList);

            // Process finished injections: Set color, make them empty
            for (int i = m_NumberOfExisitngInjections; i < m_NewRackViewSequence.Injections.Count; i++)
            {
              // In the rack-view copy, only injections from the existing count onward get the
              // Finished status, while the existing ones were reset to Idle earlier. This status
              // difference separates new from existing injections when FormatTubes formats the
              // tubes.
              m_NewRackViewSequence.Injections[i].Status.Value = (double)InjectionStatus.Finished;
            }

            // Formatting is reset first so that tubes from a previous start position or count do
            // not keep their old styling.
            m_RackViewControl.ResetAllTubesFormatting();
            m_RackViewControl.FormatTubes(m_NewRackViewSequence);
            foreach (var keyValuePair in m_FinishedOrInterruptedInjections)
            {
              // Each recorded position is split into the two parts that FindFormattedTube expects,
              // together with the injection's CopiedId. A tube that cannot be found is skipped.
              string[] posValue = RackViewCustomControl.SplitPosition(keyValuePair.Value);

              var tube = m_RackViewControl.FindFormattedTube(posValue[0], posValue[1], keyValuePair.Key);
              if (tube != null)
              {
                tube.Style.BackgroundBrushColor = Color.DarkGray;
              }
            }
            // A single Plot call redraws the rack after all tube formatting changes have been
            // applied.
            m_RackViewControl.Plot();

            // The table layout is flagged as non-default before the generated column layout is
            // assigned on the next lines.
            m_NewSequenceEditorViewSequence.TableLayoutIsDefault = false;

            // Update Column management
            m_ColumnManagement.ColumnVisibilityManagement[0].GridBindingName = m_ColumnManagement.ColumnVisibilityManagement[0].HeaderText;
            // Before the layout is generated, the first column's binding name is set to its header
            // text, and the editor receives a layout built from the column management.
            m_NewSequenceEditorViewSequence.TableLayout = m_ColumnManagement.CreateSequenceEditorColumnManagement(0, 0);

            // The sequence is assigned before the instrument and the refresh, so the grid redraws
            // with the newly generated injections.
            m_SequenceEditorViewControl.Sequence = m_NewSequenceEditorViewSequence;
            m_SequenceEditorViewControl.Instrument = m_Context.SelectedInstrument;
            m_SequenceEditorViewControl.Refresh();
          }
        }
        finally
        {
          // This restores whatever cursor was active before, including when an exception left the
          // try block.
          Cursor = originalCursor;
        }

        // This runs after the rebuild because it uses m_AvailablePositions and
        // m_NeedsStartPositions, which were refreshed above.
        UpdateControls();
      }
    }

    /// <summary>
    /// Initializes the rack view.
    /// </summary>
    private void InitializeRackView()
    {
      // The description is cleared before the device's tray is applied. The click handler is
      // detached before it is attached, as this method runs every time the page becomes visible.
      m_RackViewControl.SetRackDescription(string.Empty, true);
      // Without an inject device, the definition stays empty and the rack view gets no tray
      // layout.
      string rackDefinition = string.Empty;
      if (m_Context.SelectedInjectDevice != null)
      {
        // The success flag is not checked; whatever the out parameter holds is passed on to the
        // rack view.
        DeviceHelper.TryGetTrayDefinition(m_Context.SelectedInjectDevice, out rackDefinition);
      }
      m_RackViewControl.SetRackDescription(rackDefinition, true);
      // These settings override the designer defaults, which have physical names, scaling,
      // rotation and tool tips switched off, for the preview.
      m_RackViewControl.ShowRackCaption = false;
      m_RackViewControl.ShowLogicalNames = false;
      m_RackViewControl.ShowPhysicalNames = true;
      m_RackViewControl.ShowTrayNames = false;
      m_RackViewControl.Light = true;
      m_RackViewControl.PlotAllTrays = true;
      m_RackViewControl.EnableScaling = true;
      m_RackViewControl.EnableRotation = true;
      m_RackViewControl.ShowToolTip = true;
      // Tube tool tips use the rack view control's default template.
      m_RackViewControl.ToolTipInformation = RackViewCustomControl.GetDefaultToolTipTemplate();
      m_RackViewControl.ClickedOnTube -= OnRackViewControlClickedOnTube;
      m_RackViewControl.ClickedOnTube += OnRackViewControlClickedOnTube;

      // The plot area is drawn without a border.
      DrawStyle rackStyle = new PlotAreaStyle();
      rackStyle.DrawBorder = false;
      m_RackViewControl.SetRackViewStyle(rackStyle);

      // Once the rack is configured, the tubes are formatted and the controls refreshed from the
      // current selection.
      UpdateViews();
    }

    /// <summary>
    /// Zoom-event handler for rackView
    /// </summary>
    /// <param name="zoomIn">zoom in when true otherwise zoom out</param>
    private void Zoom(bool zoomIn)
    {
      // The zoom direction picks EnlargePlot or ShrinkPlot. Plot then redraws at the new scale.
      if (zoomIn)
      {
        m_RackViewControl.EnlargePlot(0);
      }
      else
      {
        m_RackViewControl.ShrinkPlot(0);
      }

      m_RackViewControl.Plot();
    }

    /// <summary>
    /// Handles the Change of Checked of the Run Sequence Checkbox.
    /// </summary>
    private void UpdateWizardDescription()
    {
      // The description can only be changed when this control sits directly inside a
      // WizardControlPage; otherwise nothing happens.
      WizardControlPage parentPage = this.Parent as WizardControlPage;

      if (parentPage != null)
      {
        // The alternative description text is used when the layout has no sample block, which is
        // also when Initialize removes the number-of-samples row.
        string description = m_ShowNumberOfSamples
          ? Properties.Resources.SampleConfigurationDescription
          : Properties.Resources.SampleConfigurationDescriptionWithoutNumbers;

        parentPage.Description = description;
      }
    }

    #endregion

    #region IProcedureWizardControl Implementation
    /// <summary>
    /// Called by the wizard before the page is shown. It stores the context that every other member
    /// reads, prepares the column layout and trims the layout rows to what the procedure needs.
    /// </summary>
    void IProcedureWizardControl.Initialize(IProcedureRunContext context)
    {
      m_Context = context;

      // The stored layout's column settings are used when they can be read; otherwise a default
      // instance is used, so UpdateViews always finds a column management.
      m_ColumnManagement = DeserializeColumnManagement(m_Context.Procedure.SequenceDefinition.Layout);

      if (m_ColumnManagement == null)
      {
        m_ColumnManagement = new SequenceLayoutColumnManagement(null);
      }

      bool isLastPage = false;
      // Any layout sample whose category text matches the SampleBlock enum name, ignoring case,
      // means the user can choose a sample count. The loop stops at the first match.
      foreach (var sample in m_Context.Procedure.SequenceDefinition.Layout.Samples)
      {
        if (string.Equals(sample.Category.Value, SampleCategory.SampleBlock.ToString(), StringComparison.InvariantCultureIgnoreCase))
        {
          m_ShowNumberOfSamples = true;
          break;
        }
      }

      // Wizard page validation is hooked here. A page with no NextPage is the last one, and only
      // that page offers running the sequence after creation.
      if (WizardPage != null)
      {
        WizardPage.ValidatePage += OnWizardPageValidate;
        isLastPage = WizardPage.NextPage == null;
      }

      // Without a sample block, the row holding the count spinner and the row holding its label
      // are removed. Each row is looked up again because removing the first row can shift the
      // second.
      if(!m_ShowNumberOfSamples)
      {
        // Hide number of samples controls
        int pos = m_SampleConfigLayoutPanel.GetRow(m_NumberOfSamples);
        if (pos >= 0)
        {
          m_SampleConfigLayoutPanel.RemoveRow(pos);
        }

        pos = m_SampleConfigLayoutPanel.GetRow(m_NumberOfSamplesLabel);
        if (pos >= 0)
        {
          m_SampleConfigLayoutPanel.RemoveRow(pos);
        }
      }

      // On any page except the last, the run-after-creation checkbox row is removed.
      if (!isLastPage)
      {
        // Hide run sequence controls
        int pos = m_SampleConfigLayoutPanel.GetRow(m_RunSequenceAfterCreation);
        if (pos >= 0)
        {
          m_SampleConfigLayoutPanel.RemoveRow(pos);
        }
      }

      // Device changes rebuild the position list and the rack. UpdateControls runs once now so the
      // controls reflect the context before the page is first shown.
      m_Context.InjectDeviceChanged += OnInjectDeviceChanged;
      UpdateControls();

      UpdateWizardDescription();
      // The layout panel's size plus a 10-pixel margin becomes the minimum scroll area. For
      // example, a 300 by 200 panel gives 310 by 210.
      m_SampleConfigCenterPanel.AutoScrollMinSize = new Size(m_SampleConfigLayoutPanel.Width + AutoScrollMinSizeOffset, m_SampleConfigLayoutPanel.Height + AutoScrollMinSizeOffset);
    }

    HelpTopicId IProcedureWizardControl.HelpId
    {
      get
      {
        // This help topic covers creating the sample sequence in the sequence creation wizard.
        return HelpTopicId.NextGenSequenceCreationWizardCreateSampleSequence;
      }
    }
    #endregion

    #region Event Handler

    /// <summary>
    /// Handles the SizeChanged event of the SampleConfigLayoutPanel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnSampleConfigLayoutPanelSizeChanged(object sender, EventArgs e)
    {
      // This keeps the scroll area in step with the layout panel whenever rows are removed or the
      // panel resizes, using the same 10-pixel margin as Initialize.
      m_SampleConfigCenterPanel.AutoScrollMinSize = new Size(m_SampleConfigLayoutPanel.Width + AutoScrollMinSizeOffset, m_SampleConfigLayoutPanel.Height + AutoScrollMinSizeOffset);
    }

    /// <summary>
    /// Fires after the sequence editor has been painted. Makes sure the sequence editor is scrolled down
    /// correctly, if a sequence is loaded.
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="e">Event arguments</param>
    private void OnSequenceEditorViewControlPaint(object sender, EventArgs e)
    {
      // The current cell moves to the first row after the existing injections. As the inline note
      // says, this adds an offset of 2; with 3 existing injections, that is row 5.
      m_SequenceEditorViewControl.GroupingGrid.TableControl.CurrentCell.MoveTo(m_NumberOfExisitngInjections + 2, 0); // + (0 header + 1 addnewrow)
      // Two rows are subtracted from the visible row count before the target row is computed.
      int visibleRows = m_SequenceEditorViewControl.GroupingGrid.TableControl.ViewLayout.VisibleRows - 2;
      // The target row shows the existing injections at the top of the view together with a
      // screenful of new ones. For example, 3 existing and 10 usable rows give row 12.
      int lastInjectionRow = m_NumberOfExisitngInjections + visibleRows - 1;

      // Scrolling only happens for a non-negative row, which can fail to hold when very few rows
      // are visible and nothing exists yet.
      if (lastInjectionRow >= 0)
      {
        m_SequenceEditorViewControl.GroupingGrid.TableControl.ScrollCellInView(lastInjectionRow, 0);
      }
    }

    /// <summary>
    /// Removes the focus from the previewgrid and steers it back to the wizardpage
    /// </summary>
    /// <param name="sender">Sender object</param>
    /// <param name="e">EventArguments</param>
    private void OnSequenceEditroGroupingGridTableControlCurrentCellKeyDown(object sender, GridTableControlKeyEventArgs e)
    {
      // Shift+Tab moves focus to the control before the editor, and Tab to the one after it. The
      // search runs within the wizard page's grandparent, stops only at tab stops, includes nested
      // controls and wraps around.
      if (e.Inner.KeyCode == Keys.Tab && e.Inner.Shift)
      {
        WizardPage.Parent.Parent.SelectNextControl(m_SequenceEditorViewControl, false, true, true, true);
      }
      else if (e.Inner.KeyCode == Keys.Tab)
      {
        WizardPage.Parent.Parent.SelectNextControl(m_SequenceEditorViewControl, true, true, true, true);
      }
    }

    /// <summary>
    /// Highlight added vials color
    /// </summary>
    /// <param name="sender"> Event sender</param>
    /// <param name="e">EventArgs</param>
    private void OnPreviewGridQueryCellStyleInfo(object sender, GridTableCellStyleInfoEventArgs e)
    {
      // Highlighting only applies when appending, meaning at least one injection came from the
      // existing sequence.
      if (m_NumberOfExisitngInjections > 0)
      {
        // Only rows whose index minus 1 exceeds the existing count are tinted. With 3 existing
        // injections, that is row 5 onward.
        if (e.TableCellIdentity.RowIndex - 1 > m_NumberOfExisitngInjections)
        {
          if (e.TableCellIdentity != null
            && e.TableCellIdentity.DisplayElement.Kind == DisplayElementKind.Record)
          {
            var record = e.TableCellIdentity.DisplayElement.GetRecord();
            if (record != null)
            {
              var inj = record.GetData() as IInjection;
              if (inj != null)
              {
                // Only record rows backed by an injection are tinted, with light sky blue at half
                // alpha so the cell text stays readable.
                e.Style.BackColor = Color.FromArgb(128, Color.LightSkyBlue);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Handles the <see cref="RackViewCustomControl"/>'s ClickedOnTube event
    /// </summary>
    /// <param name="sender">rack view which sends the event</param>
    /// <param name="e">Account information such as the tube the position that was clicked</param>
    private void OnRackViewControlClickedOnTube(object sender, ClickedOnTubeEventArgs e)
    {
      // The clicked tube's prefix and physical name are joined in the same position format the
      // combo items use.
      string fullPosition = RackViewCustomControl.ConcatPosition(e.PositionPrefix, e.PhysicalName);

      // Only positions the combo offers can become the start position. Any other tube shows a
      // warning that names the position and leaves the selection unchanged.
      if (m_StartPosition.Items.Contains(fullPosition))
      {
        m_StartPosition.Text = fullPosition;
      }
      else
      {
        string msg = string.Format(Properties.Resources.PositionIsPredefined, fullPosition);
        MessageBox.Show(msg, Properties.Resources.PositionIsPredefinedCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }

      // The views are rebuilt even when the click was rejected.
      UpdateViews();
    }

    /// <summary>
    /// Key event handler for the rack view
    /// </summary>
    /// <param name="sender">object that sends the event</param>
    /// <param name="e">KeyEvent information</param>
    private void OnRackViewKeyDown(object sender, KeyEventArgs e)
    {
      // Ctrl with plus or minus zooms the rack in or out, and Home scales it back to full size.
      // All other keys are ignored.
      switch (e.KeyCode)
      {
        case Keys.Oemplus:
        {
          if (e.Control)
          {
            Zoom(true);
          }

          break;
        }

        case Keys.OemMinus:
        {
          if (e.Control)
          {
            Zoom(false);
          }

          break;
        }

        // original size
        case Keys.Home:
        {
          m_RackViewControl.ScaleToFullSize();
          break;
        }

        default:
        {
          // Nop
          break;
        }
      }
    }

    /// <summary>
    /// Fires when a mouse is clicked on the <see cref="NumericUpDown"/> control of the number of samples.
    /// Selects the whole content of the <see cref="NumericUpDown"/> control.
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void OnNumberOfSamplesMouseClick(object sender, MouseEventArgs e)
    {
      // Only a left click selects the whole value; other buttons leave the text selection alone.
      if (e.Button == MouseButtons.Left)
      {
        SelectAllText(m_NumberOfSamples);
      }
    }

    /// <summary>
    /// Fires when the focus hits the <see cref="NumericUpDown"/> control of the number of samples.
    /// Selects the whole content of the <see cref="NumericUpDown"/> control.
    /// </summary>
    /// <param name="sender">Event sender</param>
    /// <param name="e">Event arguments</param>
    private void OnNumberOfSamplesGotFocus(object sender, EventArgs e)
    {
      // Selecting on focus lets a user who tabs into the spinner type a new count directly.
      SelectAllText(m_NumberOfSamples);
    }

    /// <summary>
    /// Handles the ValidatePage event of the WizardPage control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    private void OnWizardPageValidate(object sender, CancelEventArgs e)
    {
      // Checks run only when this page is the selected page. Child control validation comes first
      // and can already cancel.
      if (m_Context.WizardControl.SelectedWizardPage == WizardPage)
      {
        ValidatePage(e);

        // The sampler capacity check below runs only when a device has set m_RackEnumerable and a
        // start position has been stored in the context.
        if (!e.Cancel && m_RackEnumerable != null && m_Context != null
          && !string.IsNullOrEmpty(m_Context.SampleStartPosition))
        {
          // Missing rack positions block leaving the page with a warning.
          if (m_Context.RackPositions == null)
          {
            MessageBox.Show(
              Properties.Resources.NoSamplerPositionsAvailable,
              Properties.Resources.NoSamplerPositionsAvailableCaption,
              MessageBoxButtons.OK,
              MessageBoxIcon.Warning);

            e.Cancel = true;
          }
          else
          {
            // The `as` cast also yields null when the positions come back as anything other than a
            // List<string>, and that case gets the same warning and cancellation.
            var availablePositions = m_Context.Procedure.SequenceDefinition.Layout.GetAvailableStartPositions(m_Context.RackPositions) as List<string>;
            if (availablePositions == null)
            {
              MessageBox.Show(
                Properties.Resources.NoSamplerPositionsAvailable,
                Properties.Resources.NoSamplerPositionsAvailableCaption,
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);

              e.Cancel = true;
            }
            else
            {
              // Remove all used positions
              int occurrence = availablePositions.IndexOf(m_Context.SampleStartPosition);
              // Positions before the start position are dropped. For example, with positions 1 to
              // 10 and start "4" at index 3, GetRange(3, 7) keeps 4 to 10. A start at index 0, or
              // one not found (-1), keeps the whole list.
              if (occurrence > 0)
              {
                availablePositions = availablePositions.GetRange(occurrence, availablePositions.Count - occurrence);
              }

              // The required count is based on the number of samples stored in the context.
              int requiredSamplerPositions = m_Context.Procedure.CountRequiredSamplerPositions(m_Context.NumberOfSamples, true);
              int samplesInSampler = availablePositions.Count;

              // A positive requirement larger than the remaining positions cancels with a message
              // that names both numbers. For example, 7 remaining against 9 required blocks the
              // step.
              if (requiredSamplerPositions > 0 && samplesInSampler < requiredSamplerPositions)
              {
                string msg = string.Format(Properties.Resources.TooFewSamplerPositions, samplesInSampler, requiredSamplerPositions);

                MessageBox.Show(
                  msg,
                  Properties.Resources.TooFewSamplerPositionsCaption,
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Warning);

                e.Cancel = true;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Handles the OnStartPositionNumericValidated event
    /// </summary>
    /// <param name="sender">UI sending the event</param>
    /// <param name="e">Event data</param>
    private void OnStartPositionNumericValidated(object sender, EventArgs e)
    {
      // No error until now
      m_ErrorProvider.SetError(m_PositionContainer, string.Empty);
      // The spinner's decimal value is stored as a string, the same form UpdateControls later
      // parses back with int.TryParse.
      m_Context.SampleStartPosition = m_StartPositionNumeric.Value.ToString();
    }

    /// <summary>
    /// Handles the OnNumberOfSamples event
    /// </summary>
    /// <param name="sender">UI sending the event</param>
    /// <param name="e">Event data</param>
    private void OnNumberOfSamplesValueChanged(object sender, EventArgs e)
    {
      // The context receives the new count first, because UpdateViews reads the spinner directly
      // while validation and procedure code read the context.
      m_Context.NumberOfSamples = (int)m_NumberOfSamples.Value;
      UpdateViews();
    }

    /// <summary>
    /// Handles the OnStartPositionSelectedValueChanged event
    /// </summary>
    /// <param name="sender">UI sending the event</param>
    /// <param name="e">Event data</param>
    private void OnStartPositionSelectedValueChanged(object sender, EventArgs e)
    {
      // The views are rebuilt only for non-empty text that differs, by ordinal comparison, from
      // the stored position. Text equal to the stored value, such as the one UpdateControls writes
      // back, causes no rebuild.
      if (!string.IsNullOrEmpty(m_StartPosition.Text) &&
        string.Compare(m_StartPosition.Text, m_Context.SampleStartPosition, StringComparison.Ordinal) != 0)
      {
        m_Context.SampleStartPosition = m_StartPosition.Text;
        UpdateViews();
      }
    }

    /// <summary>
    /// Handles the Validating event of the OnStartPositionValidating control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    private void OnStartPositionValidating(object sender, CancelEventArgs e)
    {
      // Validation is skipped entirely when m_PositionsAvailable is false. UpdateControls sets it
      // to true on every call.
      if (m_PositionsAvailable)
      {
        string currPos = m_StartPosition.Text;

        // With a device's rack enumerable, the text is valid when it matches a combo item ignoring
        // case, or when the layout needs no start position at all.
        if (m_RackEnumerable != null)
        {
          // Dont waste cpu time with regexes, if there is nothing entered yet
          bool isAtCombo = false;
          if (!string.IsNullOrEmpty(currPos))
          {
            // The case-insensitive search returns the item as it is spelled in the list, which is
            // then confirmed with Contains.
            string item = m_StartPosition.Items.Cast<string>().FirstOrDefault(pos => string.Equals(pos, currPos, StringComparison.InvariantCultureIgnoreCase));
            if (!string.IsNullOrEmpty(item) && m_StartPosition.Items.Contains(item))
            {
              isAtCombo = true;
            }
          }

          // Check if there is any position in the combobox OR if we do not need start positions at all
          if (isAtCombo || !m_NeedsStartPositions)
          {
            // No error! The position is valid!
            m_ErrorProvider.SetError(m_PositionContainer, string.Empty);
            return;
          }
          else
          {
            // The error text tells the user whether there are no positions left at all or the
            // typed one is simply not offered.
            if (m_AvailablePositions == null || !m_AvailablePositions.Any())
            {
              m_ErrorProvider.SetError(m_PositionContainer, Properties.Resources.NoMoreSamplerPositionsAvailable);
            }
            else
            {
              m_ErrorProvider.SetError(m_PositionContainer, Properties.Resources.InvalidVialPosition);
            }
          }

          // Cancelling keeps focus on the combo, because the control uses EnableAllowFocusChange
          // validation.
          e.Cancel = true;
          return;
        }

        // Without a rack enumerable, the text is checked by the numeric position type with range 1
        // to 99999. A failed parse shows the parser's message and cancels.
        ParseResult parseResult = m_SamplerPositionsType.Validate(currPos, FormatInfo.DefaultFormat, false);
        if (!parseResult.Success)
        {
          m_ErrorProvider.SetError(m_PositionContainer, parseResult.Message);
          e.Cancel = true;
        }
      }
    }

    /// <summary>
    /// Handles the OnStartPositionValidated event
    /// </summary>
    /// <param name="sender">UI sending the event</param>
    /// <param name="e">Event data</param>
    private void OnStartPositionValidated(object sender, EventArgs e)
    {
      // After successful validation, the error is cleared and the text is stored as the start
      // position without rebuilding the views.
      m_ErrorProvider.SetError(m_PositionContainer, string.Empty);
      m_Context.SampleStartPosition = m_StartPosition.Text;
    }

    /// <summary>
    /// Inject device changed event handler of the context
    /// </summary>
    /// <param name="sender">sender of the event</param>
    /// <param name="e">event arguments</param>
    private void OnInjectDeviceChanged(object sender, EventArgs e)
    {
      // The device decides the rack enumerable: a tray definition when the device provides one,
      // otherwise the sampler positions reported for the device. Without a device, it is cleared.
      IDevice device = m_Context.SelectedInjectDevice;
      string rackDefinition = null;

      if (device != null)
      {
        if (DeviceHelper.TryGetTrayDefinition(device, out rackDefinition))
        {
          m_RackEnumerable = new RackDescription(rackDefinition);
        }
        else
        {
          PositionHelper helper = new PositionHelper(device);
          m_RackEnumerable = helper.SamplerPositions();
        }
      }
      else
      {
        m_RackEnumerable = null;
        // With no device, validation falls back to the numeric 1 to 99999 position type, as set in
        // the constructor.
        m_SamplerPositionsType = new TypeNumeric(new Range<double>(1, 99999), 1, 0, string.Empty);
      }

      if (m_RackViewControl != null)
      {
        // The description is cleared before the new one is applied, the same order
        // InitializeRackView uses. UpdateViews does nothing while the page is hidden.
        m_RackViewControl.SetRackDescription(string.Empty, true);
        m_RackViewControl.SetRackDescription(rackDefinition, true);
      
        UpdateViews();
      }

      // The controls are refreshed even when the page is hidden, so the position list matches the
      // new device before the page is shown.
      UpdateControls();
    }

    /// <summary>
    /// Handles the CheckedChanged event of the RunSequenceAfterCreation control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnRunSequenceAfterCreationCheckedChanged(object sender, EventArgs e)
    {
      // The checkbox can change before Initialize has supplied a context, so the value is only
      // stored once a context exists.
      if (m_Context != null)
      {
        m_Context.RunSequenceAfterCreation = m_RunSequenceAfterCreation.Checked;
      }
    }

    /// <summary>
    /// Handles the OnPreviewToolStripCollapsExpandClick event
    /// </summary>
    /// <param name="sender">UI sending the event</param>
    /// <param name="e">Event data</param>
    private void OnPreviewToolStripCollapsExpandClick(object sender, EventArgs e)
    {
      // The flag is set while the splitter is moved by code, so OnPreviewPanelResize does not
      // treat the resize as a user drag. The finally block clears it even if sizing throws.
      try
      {
        m_PreviewExpandCollapsedClicked = true;

        // An expanded preview is collapsed by moving the splitter to the control height minus the
        // tool strip height and splitter width. For example, 600 - 25 - 4 gives 571, leaving only
        // the tool strip visible.
        if (m_PreviewPanel.Height > 0)
        {
          int offset = Height - m_HorizontalToolStrip.Height - m_HorizontalSplitContainer.SplitterWidth;
          // The fixed panel is released while the splitter distance is set and then fixed to
          // Panel2 again, so later resizes of the page keep the preview height.
          m_HorizontalSplitContainer.FixedPanel = FixedPanel.None;
          m_HorizontalSplitContainer.SplitterDistance = offset;

          m_HorizontalSplitContainer.FixedPanel = FixedPanel.Panel2;
          m_HorizontalSplitContainer.Panel2.Height = m_HorizontalSplitContainer.Panel2MinSize;
          m_PreviewPanel.Height = 0;
          m_PreviewToolStripButton.Image = Properties.Resources.Expand;
        }
        else
        {
          // Collapsed previews are restored to the splitter distance last remembered by
          // OnPreviewPanelResize.
          m_HorizontalSplitContainer.FixedPanel = FixedPanel.None;
          m_HorizontalSplitContainer.SplitterDistance = m_HorizontalSplitterDistance;
          m_HorizontalSplitContainer.FixedPanel = FixedPanel.Panel2;
          m_PreviewToolStripButton.Image = Properties.Resources.Collapse;
        }
      }
      finally
      {
        m_PreviewExpandCollapsedClicked = false;
      }
    }

    /// <summary>
    /// Handles the Resize event of the PreviewPanel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnPreviewPanelResize(object sender, EventArgs e)
    {
      // Only user-driven resizes are handled. A height of 0 shows the expand icon; any other
      // height shows the collapse icon and remembers the splitter distance for a later restore.
      if (!m_PreviewExpandCollapsedClicked)
      {
        if (m_PreviewPanel.Height == 0)
        {
          m_PreviewToolStripButton.Image = Properties.Resources.Expand;
        }
        else
        {
          m_PreviewToolStripButton.Image = Properties.Resources.Collapse;
          m_HorizontalSplitterDistance = m_HorizontalSplitContainer.SplitterDistance;
        }
      }
    }

    /// <summary>
    /// Handles the SplitterMoving event of the HorizontalSplitContainer control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventArgs"/> instance containing the event data.</param>
    private void OnHorizontalSplitContainerSplitterMoving(object sender, SplitterMoveEventArgs e)
    {
      // The fixed panel is released during a drag so the splitter can move freely.
      if(m_HorizontalSplitContainer.FixedPanel != FixedPanel.None)
      {
        m_HorizontalSplitContainer.FixedPanel = FixedPanel.None;
      }
    }

    /// <summary>
    /// Handles the SplitterMoved event of the HorizontalSplitContainer control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventArgs"/> instance containing the event data.</param>
    private void OnHorizontalSplitContainerSplitterMoved(object sender, SplitterMoveEventArgs e)
    {
      // Panel2 is fixed again after the drag, so resizing the page changes the rack area rather
      // than the preview.
      if (m_HorizontalSplitContainer.FixedPanel != FixedPanel.Panel2)
      {
        m_HorizontalSplitContainer.FixedPanel = FixedPanel.Panel2;
      }
    }
    /// <summary>
    /// Handles the OnRackViewToolStripCollapsExpandClick event
    /// </summary>
    /// <param name="sender">UI sending the event</param>
    /// <param name="e">Event data</param>
    private void OnRackViewToolStripCollapsExpandClick(object sender, EventArgs e)
    {
      // Collapsing or expanding the rack view follows the same pattern as the preview. The flag
      // stops OnRackViewPanelResize from remembering the distance set here.
      try
      {
        m_RackViewExpandCollapsedClicked = true;

        // A width of 1 marks the collapsed state. Collapsing moves the splitter to 0, shrinks
        // Panel1 to its minimum and hides the rack control.
        if (m_RackViewPanel.Width > 1)
        {
          m_VerticalSplitContainer.FixedPanel = FixedPanel.None;
          m_VerticalSplitContainer.SplitterDistance = 0;
          m_VerticalSplitContainer.FixedPanel = FixedPanel.Panel1;
          m_VerticalSplitContainer.Panel1.Width = m_VerticalSplitContainer.Panel1MinSize;
          m_RackViewPanel.Width = 1;
          m_RackViewToolStripButton.Image = Properties.Resources.Expand_Horizontal_16x16;
          m_RackViewControl.Visible = false;
        }
        else
        {
          // Expanding restores the remembered vertical splitter distance and shows the rack
          // control again.
          m_VerticalSplitContainer.FixedPanel = FixedPanel.None;
          m_VerticalSplitContainer.SplitterDistance = m_VerticalSplitterDistance;
          m_VerticalSplitContainer.FixedPanel = FixedPanel.Panel1;
          m_RackViewToolStripButton.Image = Properties.Resources.Collapse_Horizontal_16x16;
          m_RackViewControl.Visible = true;
        }
      }
      finally
      {
        m_RackViewExpandCollapsedClicked = false;
      }
    }

    /// <summary>
    /// Handles the Resize event of the RackViewPanel control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnRackViewPanelResize(object sender, EventArgs e)
    {
      // For user drags, a width of 1 or less counts as collapsed. Any wider panel shows the
      // collapse icon and records the distance that the expand button restores.
      if (!m_RackViewExpandCollapsedClicked)
      {
        if (m_RackViewPanel.Width <= 1)
        {
          m_RackViewToolStripButton.Image = Properties.Resources.Expand_Horizontal_16x16;
        }
        else
        {
          m_RackViewToolStripButton.Image = Properties.Resources.Collapse_Horizontal_16x16;
          m_VerticalSplitterDistance = m_VerticalSplitContainer.SplitterDistance;
        }
      }
    }

    /// <summary>
    /// Handles the SplitterMoving event of the VerticalSplitContainer control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventArgs"/> instance containing the event data.</param>
    private void OnVerticalSplitContainerSplitterMoving(object sender, SplitterMoveEventArgs e)
    {
      // The fixed panel is released during a drag of the vertical splitter.
      if (m_VerticalSplitContainer.FixedPanel != FixedPanel.None)
      {
        m_VerticalSplitContainer.FixedPanel = FixedPanel.None;
      }
    }

    /// <summary>
    /// Handles the SplitterMoved event of the VerticalSplitContainer control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventArgs"/> instance containing the event data.</param>
    private void OnVerticalSplitContainerSplitterMoved(object sender, SplitterMoveEventArgs e)
    {
      // A drag after a collapse makes the hidden rack control visible again, and Panel1 is fixed
      // once more so page resizes go to the settings side.
      if (!m_RackViewControl.Visible)
      {
        m_RackViewControl.Visible = true;
      }

      if (m_VerticalSplitContainer.FixedPanel != FixedPanel.Panel1)
      {
        m_VerticalSplitContainer.FixedPanel = FixedPanel.Panel1;
      }
    }

    /// <summary>
    /// Handles the ValueChanged event of the StartPositionNumeric control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnStartPositionNumericValueChanged(object sender, EventArgs e)
    {
      // Every value change is stored in the context and rebuilds the preview. The Validated
      // handler stores the same value again.
      m_Context.SampleStartPosition = m_StartPositionNumeric.Value.ToString();
      UpdateViews();
    }

    #endregion

    #region Windows Form Designer generated code
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// This tool tip shows the sampler start position explanation on the combo's text box.
    /// </summary>
    private Syncfusion.Windows.Forms.Tools.SuperToolTip m_SuperToolTip;
    /// <summary>
    /// Errors for the position container and the sample count spinner are shown through this
    /// provider.
    /// </summary>
    private System.Windows.Forms.ErrorProvider m_ErrorProvider;
    private Mivotor.Common.Controls.SimpleBackgroundPanel m_SampleConfigBackgroundPanel;
    /// <summary>
    /// This rack view shows the trays with tube formatting and raises ClickedOnTube for choosing
    /// the start position.
    /// </summary>
    private Mivotor.Chromeleon.UserInterface.VisualComponents.RackView.InjectionRackViewControl m_RackViewControl;
    private Syncfusion.Windows.Forms.Tools.SplitContainerAdv m_HorizontalSplitContainer;
    private Syncfusion.Windows.Forms.Tools.SplitContainerAdv m_VerticalSplitContainer;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx m_VerticalToolStrip;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx m_HorizontalToolStrip;
    private System.Windows.Forms.ToolStripButton m_PreviewToolStripButton;
    private System.Windows.Forms.ToolStripLabel m_PreviewToolStripLabel;
    private System.Windows.Forms.ToolStripButton m_RackViewToolStripButton;
    private System.Windows.Forms.Panel m_RackViewPanel;
    private System.Windows.Forms.Panel m_PreviewPanel;
    /// <summary>
    /// The sequence editor control previews the existing and generated injections in a grouping
    /// grid.
    /// </summary>
    private Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorViewControl m_SequenceEditorViewControl;
    private Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentOnlineNotifier instrumentOnlineNotifier1;
    private System.Windows.Forms.ToolStripLabel m_RackViewToolStripLabel;
    private Mivotor.Common.Controls.CustomTableLayoutPanel m_SampleConfigLayoutPanel;
    private System.Windows.Forms.Label m_NumberOfSamplesLabel;
    private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_NumberOfSamples;
    private Mivotor.Common.Controls.DoubleBufferedPanel m_PositionContainer;
    /// <summary>
    /// The combo box shows named positions when a device supplies them. UpdateControls makes either
    /// it or m_StartPositionNumeric visible.
    /// </summary>
    private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_StartPosition;
    /// <summary>
    /// The numeric spinner is used for the start position when no inject device is selected or no
    /// position list exists.
    /// </summary>
    private Syncfusion.Windows.Forms.Tools.NumericUpDownExt m_StartPositionNumeric;
    /// <summary>
    /// The run-after-creation checkbox remains only on the wizard's last page, and its state goes
    /// to the context.
    /// </summary>
    private System.Windows.Forms.CheckBox m_RunSequenceAfterCreation;
    private System.Windows.Forms.Label m_SamplerStartPositionLabel;
    /// <summary>
    /// This label shows the start position range, such as "[1...3]", or "[]" when there are none.
    /// </summary>
    private System.Windows.Forms.Label m_StartPositionRange;
    /// <summary>
    /// This label shows the allowed sample count range computed in UpdateControls.
    /// </summary>
    private System.Windows.Forms.Label m_NumberOfSamplesRange;
    /// <summary>
    /// The center panel scrolls, and its minimum scroll size follows the layout panel plus
    /// AutoScrollMinSizeOffset.
    /// </summary>
    private Mivotor.Common.Controls.CustomTableLayoutPanel m_SampleConfigCenterPanel;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only the designer's component container is disposed here. Controls added to Controls are
      // disposed by the base class.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() 
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SampleConfiguration));
        this.m_VerticalSplitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
        this.m_RackViewPanel = new System.Windows.Forms.Panel();
        this.m_RackViewControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.RackView.InjectionRackViewControl();
        this.m_VerticalToolStrip = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
        this.m_RackViewToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.m_RackViewToolStripLabel = new System.Windows.Forms.ToolStripLabel();
        this.m_SampleConfigBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
        this.m_SampleConfigCenterPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
        this.m_SampleConfigLayoutPanel = new Mivotor.Common.Controls.CustomTableLayoutPanel();
        this.m_NumberOfSamplesLabel = new System.Windows.Forms.Label();
        this.m_NumberOfSamples = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
        this.m_PositionContainer = new Mivotor.Common.Controls.DoubleBufferedPanel();
        this.m_StartPosition = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
        this.m_StartPositionNumeric = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
        this.m_RunSequenceAfterCreation = new System.Windows.Forms.CheckBox();
        this.m_SamplerStartPositionLabel = new System.Windows.Forms.Label();
        this.m_StartPositionRange = new System.Windows.Forms.Label();
        this.m_NumberOfSamplesRange = new System.Windows.Forms.Label();
        this.m_SuperToolTip = new Syncfusion.Windows.Forms.Tools.SuperToolTip(this);
        this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.m_HorizontalSplitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
        this.m_PreviewPanel = new System.Windows.Forms.Panel();
        this.m_SequenceEditorViewControl = new Mivotor.Chromeleon.SequenceEditorControl.SequenceEditorViewControl();
        this.m_HorizontalToolStrip = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
        this.m_PreviewToolStripLabel = new System.Windows.Forms.ToolStripLabel();
        this.m_PreviewToolStripButton = new System.Windows.Forms.ToolStripButton();
        this.instrumentOnlineNotifier1 = new Mivotor.Chromeleon.UserInterface.InstrumentControls.InstrumentOnlineNotifier(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.m_VerticalSplitContainer)).BeginInit();
        this.m_VerticalSplitContainer.Panel1.SuspendLayout();
        this.m_VerticalSplitContainer.Panel2.SuspendLayout();
        this.m_VerticalSplitContainer.SuspendLayout();
        this.m_RackViewPanel.SuspendLayout();
        this.m_VerticalToolStrip.SuspendLayout();
        this.m_SampleConfigBackgroundPanel.SuspendLayout();
        this.m_SampleConfigCenterPanel.SuspendLayout();
        this.m_SampleConfigLayoutPanel.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_NumberOfSamples)).BeginInit();
        this.m_PositionContainer.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_StartPosition)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_StartPositionNumeric)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_HorizontalSplitContainer)).BeginInit();
        this.m_HorizontalSplitContainer.Panel1.SuspendLayout();
        this.m_HorizontalSplitContainer.Panel2.SuspendLayout();
        this.m_HorizontalSplitContainer.SuspendLayout();
        this.m_PreviewPanel.SuspendLayout();
        this.m_HorizontalToolStrip.SuspendLayout();
        this.SuspendLayout();
        // 
        // m_VerticalSplitContainer
        // 
        resources.ApplyResources(this.m_VerticalSplitContainer, "m_VerticalSplitContainer");
        this.m_VerticalSplitContainer.Name = "m_VerticalSplitContainer";
        // 
        // m_VerticalSplitContainer.Panel1
        // 
        this.m_VerticalSplitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))))
    , System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255))))));
        this.m_VerticalSplitContainer.Panel1.Controls.Add(this.m_RackViewPanel);
        this.m_VerticalSplitContainer.Panel1.Controls.Add(this.m_VerticalToolStrip);
        // 
        // m_VerticalSplitContainer.Panel2
        // 
        this.m_VerticalSplitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))))
    , System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255))))));
        this.m_VerticalSplitContainer.Panel2.Controls.Add(this.m_SampleConfigBackgroundPanel);
        this.m_VerticalSplitContainer.SplitterDistance = 407;
        this.m_VerticalSplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Metro;
        this.m_VerticalSplitContainer.TabStop = false;
        this.m_VerticalSplitContainer.SplitterMoved += new Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventHandler(this.OnVerticalSplitContainerSplitterMoved);
        this.m_VerticalSplitContainer.SplitterMoving += new Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventHandler(this.OnVerticalSplitContainerSplitterMoving);
        // 
        // m_RackViewPanel
        // 
        this.m_RackViewPanel.Controls.Add(this.m_RackViewControl);
        resources.ApplyResources(this.m_RackViewPanel, "m_RackViewPanel");
        this.m_RackViewPanel.Name = "m_RackViewPanel";
        this.m_RackViewPanel.Resize += new System.EventHandler(this.OnRackViewPanelResize);
        // 
        // m_RackViewControl
        // 
        this.m_RackViewControl.ActiveTrays = null;
        this.m_RackViewControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.m_RackViewControl.DataEnvironment = null;
        this.m_RackViewControl.DebugMode = false;
        resources.ApplyResources(this.m_RackViewControl, "m_RackViewControl");
        this.m_RackViewControl.EnableRotation = false;
        this.m_RackViewControl.EnableScaling = false;
        this.m_RackViewControl.HideUnusedTrays = false;
        this.m_RackViewControl.Light = true;
        this.m_RackViewControl.Name = "m_RackViewControl";
        this.m_RackViewControl.PlotAllTrays = true;
        this.m_RackViewControl.PlotGrid = false;
        this.m_RackViewControl.ShowLogicalNames = false;
        this.m_RackViewControl.ShowOverview = true;
        this.m_RackViewControl.ShowPhysicalNames = false;
        this.m_RackViewControl.ShowRackCaption = false;
        this.m_RackViewControl.ShowToolTip = false;
        this.m_RackViewControl.ShowTrayNames = false;
        this.m_RackViewControl.TabStop = false;
        this.m_RackViewControl.ToolTipInformation = null;
        this.m_RackViewControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnRackViewKeyDown);
        // 
        // m_VerticalToolStrip
        // 
        resources.ApplyResources(this.m_VerticalToolStrip, "m_VerticalToolStrip");
        this.m_VerticalToolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
        this.m_VerticalToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.m_VerticalToolStrip.Image = null;
        this.m_VerticalToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_RackViewToolStripButton,
            this.m_RackViewToolStripLabel});
        this.m_VerticalToolStrip.Name = "m_VerticalToolStrip";
        this.m_VerticalToolStrip.ShowCaption = false;
        this.m_VerticalToolStrip.ShowLauncher = false;
        // 
        // m_RackViewToolStripButton
        // 
        this.m_RackViewToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        this.m_RackViewToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.m_RackViewToolStripButton.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Collapse_Horizontal_16x16;
        resources.ApplyResources(this.m_RackViewToolStripButton, "m_RackViewToolStripButton");
        this.m_RackViewToolStripButton.Name = "m_RackViewToolStripButton";
        this.m_RackViewToolStripButton.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical90;
        this.m_RackViewToolStripButton.Click += new System.EventHandler(this.OnRackViewToolStripCollapsExpandClick);
        // 
        // m_RackViewToolStripLabel
        // 
        this.m_RackViewToolStripLabel.Name = "m_RackViewToolStripLabel";
        resources.ApplyResources(this.m_RackViewToolStripLabel, "m_RackViewToolStripLabel");
        // 
        // m_SampleConfigBackgroundPanel
        // 
        this.m_SampleConfigBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
        this.m_SampleConfigBackgroundPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        this.m_SampleConfigBackgroundPanel.Controls.Add(this.m_SampleConfigCenterPanel);
        resources.ApplyResources(this.m_SampleConfigBackgroundPanel, "m_SampleConfigBackgroundPanel");
        this.m_SampleConfigBackgroundPanel.Name = "m_SampleConfigBackgroundPanel";
        this.m_SampleConfigBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
        // 
        // m_SampleConfigCenterPanel
        // 
        resources.ApplyResources(this.m_SampleConfigCenterPanel, "m_SampleConfigCenterPanel");
        this.m_SampleConfigCenterPanel.Controls.Add(this.m_SampleConfigLayoutPanel, 0, 0);
        this.m_SampleConfigCenterPanel.Name = "m_SampleConfigCenterPanel";
        // 
        // m_SampleConfigLayoutPanel
        // 
        resources.ApplyResources(this.m_SampleConfigLayoutPanel, "m_SampleConfigLayoutPanel");
        this.m_SampleConfigLayoutPanel.Controls.Add(this.m_NumberOfSamplesLabel, 1, 0);
        this.m_SampleConfigLayoutPanel.Controls.Add(this.m_NumberOfSamples, 1, 1);
        this.m_SampleConfigLayoutPanel.Controls.Add(this.m_PositionContainer, 1, 3);
        this.m_SampleConfigLayoutPanel.Controls.Add(this.m_RunSequenceAfterCreation, 1, 4);
        this.m_SampleConfigLayoutPanel.Controls.Add(this.m_SamplerStartPositionLabel, 1, 2);
        this.m_SampleConfigLayoutPanel.Controls.Add(this.m_StartPositionRange, 2, 3);
        this.m_SampleConfigLayoutPanel.Controls.Add(this.m_NumberOfSamplesRange, 2, 1);
        this.m_SampleConfigLayoutPanel.Name = "m_SampleConfigLayoutPanel";
        // 
        // m_NumberOfSamplesLabel
        // 
        this.m_NumberOfSamplesLabel.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.m_NumberOfSamplesLabel, "m_NumberOfSamplesLabel");
        this.m_SampleConfigLayoutPanel.SetColumnSpan(this.m_NumberOfSamplesLabel, 2);
        this.m_NumberOfSamplesLabel.Name = "m_NumberOfSamplesLabel";
        // 
        // m_NumberOfSamples
        // 
        this.m_NumberOfSamples.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
        this.m_NumberOfSamples.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
        this.m_NumberOfSamples.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
        this.m_ErrorProvider.SetIconAlignment(this.m_NumberOfSamples, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_NumberOfSamples.IconAlignment"))));
        this.m_NumberOfSamples.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
        resources.ApplyResources(this.m_NumberOfSamples, "m_NumberOfSamples");
        this.m_NumberOfSamples.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
        this.m_NumberOfSamples.Name = "m_NumberOfSamples";
        this.m_NumberOfSamples.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
        this.m_NumberOfSamples.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
        this.m_NumberOfSamples.ValueChanged += new System.EventHandler(this.OnNumberOfSamplesValueChanged);
        this.m_NumberOfSamples.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnNumberOfSamplesMouseClick);
        // 
        // m_PositionContainer
        // 
        resources.ApplyResources(this.m_PositionContainer, "m_PositionContainer");
        this.m_PositionContainer.Controls.Add(this.m_StartPosition);
        this.m_PositionContainer.Controls.Add(this.m_StartPositionNumeric);
        this.m_ErrorProvider.SetIconAlignment(this.m_PositionContainer, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_PositionContainer.IconAlignment"))));
        this.m_PositionContainer.Name = "m_PositionContainer";
        // 
        // m_StartPosition
        // 
        this.m_StartPosition.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
        this.m_ErrorProvider.SetIconAlignment(this.m_StartPosition, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_StartPosition.IconAlignment"))));
        resources.ApplyResources(this.m_StartPosition, "m_StartPosition");
        this.m_StartPosition.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
        this.m_StartPosition.Name = "m_StartPosition";
        this.m_StartPosition.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
        this.m_StartPosition.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
        this.m_StartPosition.SelectedValueChanged += new System.EventHandler(this.OnStartPositionSelectedValueChanged);
        this.m_StartPosition.Validating += new System.ComponentModel.CancelEventHandler(this.OnStartPositionValidating);
        this.m_StartPosition.Validated += new System.EventHandler(this.OnStartPositionValidated);
        // 
        // m_StartPositionNumeric
        // 
        this.m_StartPositionNumeric.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
        this.m_StartPositionNumeric.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
        this.m_ErrorProvider.SetIconAlignment(this.m_StartPositionNumeric, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_StartPositionNumeric.IconAlignment"))));
        resources.ApplyResources(this.m_StartPositionNumeric, "m_StartPositionNumeric");
        this.m_StartPositionNumeric.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
        this.m_StartPositionNumeric.Name = "m_StartPositionNumeric";
        this.m_StartPositionNumeric.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
        this.m_StartPositionNumeric.ValueChanged += new System.EventHandler(this.OnStartPositionNumericValueChanged);
        this.m_StartPositionNumeric.Validated += new System.EventHandler(this.OnStartPositionNumericValidated);
        // 
        // m_RunSequenceAfterCreation
        // 
        this.m_RunSequenceAfterCreation.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.m_RunSequenceAfterCreation, "m_RunSequenceAfterCreation");
        this.m_SampleConfigLayoutPanel.SetColumnSpan(this.m_RunSequenceAfterCreation, 2);
        this.m_RunSequenceAfterCreation.Name = "m_RunSequenceAfterCreation";
        this.m_RunSequenceAfterCreation.UseVisualStyleBackColor = false;
        this.m_RunSequenceAfterCreation.CheckedChanged += new System.EventHandler(this.OnRunSequenceAfterCreationCheckedChanged);
        // 
        // m_SamplerStartPositionLabel
        // 
        this.m_SamplerStartPositionLabel.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.m_SamplerStartPositionLabel, "m_SamplerStartPositionLabel");
        this.m_SampleConfigLayoutPanel.SetColumnSpan(this.m_SamplerStartPositionLabel, 2);
        this.m_SamplerStartPositionLabel.Name = "m_SamplerStartPositionLabel";
        // 
        // m_StartPositionRange
        // 
        this.m_StartPositionRange.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.m_StartPositionRange, "m_StartPositionRange");
        this.m_StartPositionRange.Name = "m_StartPositionRange";
        // 
        // m_NumberOfSamplesRange
        // 
        this.m_NumberOfSamplesRange.BackColor = System.Drawing.Color.Transparent;
        resources.ApplyResources(this.m_NumberOfSamplesRange, "m_NumberOfSamplesRange");
        this.m_NumberOfSamplesRange.Name = "m_NumberOfSamplesRange";
        // 
        // m_SuperToolTip
        // 
        this.m_SuperToolTip.MetroColor = System.Drawing.Color.Empty;
        // 
        // m_ErrorProvider
        // 
        this.m_ErrorProvider.ContainerControl = this;
        // 
        // m_HorizontalSplitContainer
        // 
        this.m_HorizontalSplitContainer.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(227)))), ((int)(((byte)(239)))), ((int)(((byte)(255))))), 
    System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(147)))), ((int)(((byte)(207))))));
        resources.ApplyResources(this.m_HorizontalSplitContainer, "m_HorizontalSplitContainer");
        this.m_HorizontalSplitContainer.HotBackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.FromArgb(((int)(((byte)(252)))), ((int)(((byte)(151)))), ((int)(((byte)(61)))))
    , System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(184)))), ((int)(((byte)(94))))));
        this.m_HorizontalSplitContainer.Name = "m_HorizontalSplitContainer";
        this.m_HorizontalSplitContainer.Orientation = System.Windows.Forms.Orientation.Vertical;
        // 
        // m_HorizontalSplitContainer.Panel1
        // 
        this.m_HorizontalSplitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))))
    , System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255))))));
        this.m_HorizontalSplitContainer.Panel1.Controls.Add(this.m_VerticalSplitContainer);
        // 
        // m_HorizontalSplitContainer.Panel2
        // 
        this.m_HorizontalSplitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(179)))), ((int)(((byte)(209)))), ((int)(((byte)(252)))))
    , System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(242)))), ((int)(((byte)(255))))));
        this.m_HorizontalSplitContainer.Panel2.Controls.Add(this.m_PreviewPanel);
        this.m_HorizontalSplitContainer.Panel2.Controls.Add(this.m_HorizontalToolStrip);
        this.m_HorizontalSplitContainer.SplitterDistance = 270;
        this.m_HorizontalSplitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Metro;
        this.m_HorizontalSplitContainer.TabStop = false;
        this.m_HorizontalSplitContainer.SplitterMoved += new Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventHandler(this.OnHorizontalSplitContainerSplitterMoved);
        this.m_HorizontalSplitContainer.SplitterMoving += new Syncfusion.Windows.Forms.Tools.Events.SplitterMoveEventHandler(this.OnHorizontalSplitContainerSplitterMoving);
        // 
        // m_PreviewPanel
        // 
        this.m_PreviewPanel.Controls.Add(this.m_SequenceEditorViewControl);
        resources.ApplyResources(this.m_PreviewPanel, "m_PreviewPanel");
        this.m_PreviewPanel.Name = "m_PreviewPanel";
        this.m_PreviewPanel.Resize += new System.EventHandler(this.OnPreviewPanelResize);
        // 
        // m_SequenceEditorViewControl
        // 
        this.m_SequenceEditorViewControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.m_SequenceEditorViewControl.CausesValidation = false;
        resources.ApplyResources(this.m_SequenceEditorViewControl, "m_SequenceEditorViewControl");
        this.m_SequenceEditorViewControl.Name = "m_SequenceEditorViewControl";
        this.m_SequenceEditorViewControl.ReadOnlyAlways = false;
        // 
        // m_HorizontalToolStrip
        // 
        this.m_HorizontalToolStrip.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Right;
        this.m_HorizontalToolStrip.CaptionStyle = Syncfusion.Windows.Forms.Tools.CaptionStyle.Caption;
        this.m_HorizontalToolStrip.CaptionTextStyle = Syncfusion.Windows.Forms.Tools.CaptionTextStyle.Center;
        this.m_HorizontalToolStrip.ForeColor = System.Drawing.Color.MidnightBlue;
        this.m_HorizontalToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
        this.m_HorizontalToolStrip.Image = null;
        this.m_HorizontalToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_PreviewToolStripLabel,
            this.m_PreviewToolStripButton});
        resources.ApplyResources(this.m_HorizontalToolStrip, "m_HorizontalToolStrip");
        this.m_HorizontalToolStrip.Name = "m_HorizontalToolStrip";
        this.m_HorizontalToolStrip.ShowCaption = false;
        this.m_HorizontalToolStrip.ShowLauncher = false;
        // 
        // m_PreviewToolStripLabel
        // 
        this.m_PreviewToolStripLabel.Name = "m_PreviewToolStripLabel";
        resources.ApplyResources(this.m_PreviewToolStripLabel, "m_PreviewToolStripLabel");
        // 
        // m_PreviewToolStripButton
        // 
        this.m_PreviewToolStripButton.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
        this.m_PreviewToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
        this.m_PreviewToolStripButton.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Collapse;
        resources.ApplyResources(this.m_PreviewToolStripButton, "m_PreviewToolStripButton");
        this.m_PreviewToolStripButton.Name = "m_PreviewToolStripButton";
        this.m_PreviewToolStripButton.Click += new System.EventHandler(this.OnPreviewToolStripCollapsExpandClick);
        // 
        // instrumentOnlineNotifier1
        // 
        this.instrumentOnlineNotifier1.Instrument = null;
        this.instrumentOnlineNotifier1.Selector = null;
        // 
        // SampleConfiguration
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
        this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
        this.Controls.Add(this.m_HorizontalSplitContainer);
        this.DoubleBuffered = true;
        this.Name = "SampleConfiguration";
        this.m_VerticalSplitContainer.Panel1.ResumeLayout(false);
        this.m_VerticalSplitContainer.Panel1.PerformLayout();
        this.m_VerticalSplitContainer.Panel2.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_VerticalSplitContainer)).EndInit();
        this.m_VerticalSplitContainer.ResumeLayout(false);
        this.m_RackViewPanel.ResumeLayout(false);
        this.m_VerticalToolStrip.ResumeLayout(false);
        this.m_VerticalToolStrip.PerformLayout();
        this.m_SampleConfigBackgroundPanel.ResumeLayout(false);
        this.m_SampleConfigCenterPanel.ResumeLayout(false);
        this.m_SampleConfigCenterPanel.PerformLayout();
        this.m_SampleConfigLayoutPanel.ResumeLayout(false);
        this.m_SampleConfigLayoutPanel.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_NumberOfSamples)).EndInit();
        this.m_PositionContainer.ResumeLayout(false);
        ((System.ComponentModel.ISupportInitialize)(this.m_StartPosition)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_StartPositionNumeric)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
        this.m_HorizontalSplitContainer.Panel1.ResumeLayout(false);
        this.m_HorizontalSplitContainer.Panel2.ResumeLayout(false);
        this.m_HorizontalSplitContainer.Panel2.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_HorizontalSplitContainer)).EndInit();
        this.m_HorizontalSplitContainer.ResumeLayout(false);
        this.m_PreviewPanel.ResumeLayout(false);
        this.m_HorizontalToolStrip.ResumeLayout(false);
        this.m_HorizontalToolStrip.PerformLayout();
        this.ResumeLayout(false);

    }
    #endregion


    #endregion
  }
}
