/*
 * Shows and edits the chromatogram link settings held by an IChangeCommandTarget. Assigning
 * ChangeCommandTarget subscribes to its StatusChanged event and calls UpdateControls.
 * UpdateControls reads the current ChromatogramLinkSettings and the environment, then sets the
 * link-source list and the visibility, enabled and checked state of each control. User edits go
 * the other way: the handlers build change commands from the old and new values and run them
 * through the target. m_Initializing is raised during UpdateControls, so the handlers ignore the
 * control events that the refresh itself fires.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.DataProcessing;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
  public class ChromatogramLinkSettingsControl : UserControl
  {
    #region Public constants

    /// <summary>
    /// Specifies section descriptor name used in the xpf file.
    /// </summary>
    public const string ID = "LinkOptionsProperties";
    public static readonly string PageCaption = Properties.Resources.LinkOptionsPropertyPage_Caption;
    public static readonly Mivotor.Chromeleon.Help.HelpTopicId HelpTopicId_DataProcessing = Mivotor.Chromeleon.Help.HelpTopicId.ChromatogramLinking_Properties_LinkOptions;
    public static readonly Mivotor.Chromeleon.Help.HelpTopicId HelpTopicId_ReportDesigner = Mivotor.Chromeleon.Help.HelpTopicId.ChromatogramLinking_Properties_LinkOptions_ReportDesigner;
    #endregion

    #region Private constants

    /// <summary>
    /// A sub-panel name that is used when the grid card is in single-source state.
    /// </summary>
    private const string CardName_SingleSource = "CardSingleSource";

    /// <summary>
    /// A sub-panel name that is used when the grid card is in multi-source state.
    /// </summary>
    private const string CardName_MultiSource = "CardMultiSource";
    #endregion

    #region Construction

    /// <summary>
    /// Creates an instance of <see cref="ChromatogramLinkSettingsControl" />.
    /// </summary>
    public ChromatogramLinkSettingsControl()
    {
      InitializeComponent();
    }
    #endregion

    #region ChromatogramOptionsCard interface

    /// <summary>
    /// Gets or sets the associated <see cref="IChangeCommandTarget"/> object.
    /// </summary>
    /// <remarks>
    /// This property must be set in order for the properties grid card to function.
    /// </remarks>
    public virtual IChangeCommandTarget ChangeCommandTarget
    {
      get { return m_ChangeCommandTarget; }
      // The handler is removed from the previous target before the field is replaced, so the old
      // target can no longer refresh this control. The control is then refreshed at once from the
      // new target. With null, UpdateControls returns early and the controls keep their last
      // state.
      set
      {
        if (m_ChangeCommandTarget != null)
          m_ChangeCommandTarget.StatusChanged -= OnChangeCommandTarget_StatusChanged;

        m_ChangeCommandTarget = value;

        if (m_ChangeCommandTarget != null)
          m_ChangeCommandTarget.StatusChanged += OnChangeCommandTarget_StatusChanged;

        UpdateControls();
      }
    }

    private void OnChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      // Only these two status ids cause a refresh; every other status change is ignored.
      if (e.StatusId == "CommandTargetListChanged" || e.StatusId == "LinkSettingsChanged")
      {
        UpdateControls();
      }
    }

    /// <summary>
    /// Shared by the three option check boxes, and sender decides which command is built. The old
    /// value comes from the settings queried from the target, and the new value from the check box.
    /// A sender that matches none of the three leaves command null, so nothing runs.
    /// </summary>
    private void OnCheckedChanged(object sender, EventArgs e)
    {
      if (ChangeCommandTarget == null)
        return;

      // Skips the events raised while UpdateControls sets Checked in code; otherwise each refresh
      // would issue commands that echo the state it just read.
      if (m_Initializing)
        return;

      var linkSettings = ChangeCommandTarget.QueryStatus("LinkSettings", LinkSourceType.Chromatogram) as ChromatogramLinkSettings;
      if (linkSettings == null)
        return;

      IChangeCommand command = null;

      if (sender == checkBoxZoomArea)
      {
        command = ChromatogramLinkSettingsCommands.CreateChangeLinkByChromatogramZoomArea(linkSettings.LinkByChromatogramZoomArea, checkBoxZoomArea.Checked);
      }
      else if (sender == checkBoxMultiplePeakSelection)
      {
        command = ChromatogramLinkSettingsCommands.CreateChangeLinkByMultiplePeakSelection(linkSettings.LinkByMultiplePeakSelection, checkBoxMultiplePeakSelection.Checked);
      }
      else if (sender == checkBoxChromatogramOverlays)
      {
        command = ChromatogramLinkSettingsCommands.CreateChangeLinkByChromatogramOverlays(linkSettings.LinkByChromatogramOverlays, checkBoxChromatogramOverlays.Checked);
      }

      // The command runs only when the target approves it. Nothing here reverts the check box when
      // approval is refused; the next UpdateControls call sets it from the settings again.
      if ((command != null) && (ChangeCommandTarget.MayExecute(command) == MayExecuteResult.OK))
        ChangeCommandTarget.Execute(command);
    }


    private void OnSelectedIndexChanged(object sender, EventArgs e)
    {
      if (ChangeCommandTarget == null)
        return;

      if (m_Initializing)
        return;

      var linkSettings = ChangeCommandTarget.QueryStatus("LinkSettings", LinkSourceType.Chromatogram) as ChromatogramLinkSettings;
      if (linkSettings == null)
        return;

      // If the selected value is not a LinkSourceListItem, the empty id is used. This is the same
      // id as the NoLinkSource entry, so both cases ask for the same change.
      var item = comboBoxAdvLinkSource.SelectedValue as LinkSourceListItem;
      var linkSourceId = item == null ? string.Empty : item.LinkSource.Id;

      // The command carries both the currently linked id and the newly chosen id.
      var command = LinkSettingsCommands.CreateChangeLinkSourceCommand(LinkSourceType.Chromatogram, linkSettings.LinkedSourceId, linkSourceId);

      if (ChangeCommandTarget.MayExecute(command) == MayExecuteResult.OK)
        ChangeCommandTarget.Execute(command);
    }

    private void OnLinkWithChromatogramPlotCheckedChanged(object sender, CheckedChangedEventArgs e)
    {
      if (ChangeCommandTarget == null)
        return;

      if (m_Initializing)
        return;

      // Linking and unlinking are handed to the helper, which receives the box's new state and the
      // target that executes the change.
      LinkSettingsControlsHelper.ExecuteLinkButtonCheckedChanged(checkBoxAdvLinkWithChromatogramPlot.Checked, LinkSourceType.Chromatogram, ChangeCommandTarget);
    }

    /// <summary>
    /// Rebuilds every control from the target's current state. The try/finally resets
    /// m_Initializing even if a query throws, so later user events are not silently ignored.
    /// </summary>
    private void UpdateControls()
    {
      if (ChangeCommandTarget == null)
        return;

      try
      {
        m_Initializing = true;

        var linkSettings = ChangeCommandTarget.QueryStatus("LinkSettings", LinkSourceType.Chromatogram) as ChromatogramLinkSettings;

        bool isVisible = false;

        // Without chromatogram settings, the options panel is disabled. isVisible also stays
        // false, so the combo box and description are hidden and the single link check box is
        // shown.
        if (linkSettings != null)
        {
          panelLinkOptions.Enabled = true;

          var environment = ChangeCommandTarget.QueryStatus("Environment") as IDataPresentationEnvironment;
          if ((environment != null) && (environment.ActiveLinkSourceContainer != null))
          {
            // Only chromatogram-type sources from the active container are listed.
            // firstSelectedItem is the entry whose id equals the currently linked id, or null when
            // no entry matches.
            var chromatogramLinkSourcesEnumerable = environment.ActiveLinkSourceContainer.GetLinkSources(false).Cast<ILinkSource>().Where(linkSource => linkSource.LinkSourceType == LinkSourceType.Chromatogram).Select(linkSource => new LinkSourceListItem(linkSource));
            var chromatogramLinkSources = chromatogramLinkSourcesEnumerable.ToList();
            var firstSelectedItem = chromatogramLinkSources.FirstOrDefault(l => l.LinkSource.Id == linkSettings.LinkedSourceId);

            // Example: in a DataProcessingCategory with zero or one chromatogram source, the combo
            // box is hidden and the check box shows whether that source is linked. With two
            // sources, or with any count in another category, the combo box is shown.
            if ((chromatogramLinkSources.Count <= 1) && (environment.ActiveCategory is DataProcessingCategory))
            {
              // In DP add the link only in configurations where there is more than one chromatogram to link to.
              // In RD always allow changing the source.
              isVisible = false;
              checkBoxAdvLinkWithChromatogramPlot.Checked = firstSelectedItem != null;
            }
            else
            {
              isVisible = true;

              // The placeholder is inserted at index 0 after the search, so an unmatched linked id
              // falls back to it. The link check box is then checked only when a real source is
              // selected.
              var noLinkSourceItem = new LinkSourceListItem(m_NoLinkSourceItem);
              chromatogramLinkSources.Insert(0, noLinkSourceItem);

              comboBoxAdvLinkSource.DataSource = chromatogramLinkSources;

              if (firstSelectedItem == null)
                firstSelectedItem = noLinkSourceItem;
              comboBoxAdvLinkSource.SelectedItem = firstSelectedItem;

              checkBoxAdvLinkWithChromatogramPlot.Checked = firstSelectedItem != noLinkSourceItem;
            }

            // In the combo branch the list always contains the placeholder, so the box is enabled
            // there. In the other branch it is enabled only when exactly one source exists.
            checkBoxAdvLinkWithChromatogramPlot.Enabled = chromatogramLinkSources.Any();
          }
          else
          {
            checkBoxAdvLinkWithChromatogramPlot.Checked = false;
            checkBoxAdvLinkWithChromatogramPlot.Enabled = false;
          }

          // An option is visible only if its flag lies within SupportedLinkOptions. It is enabled
          // when the command that toggles its current value may execute. It is checked only when
          // the setting is true and the box is enabled, so a disabled box always shows unchecked.
          checkBoxZoomArea.Visible = linkSettings.IsLinkOptionSupported(ChromatogramLinkOptions.ChromatogramZoomArea);
          if (checkBoxZoomArea.Visible)
          {
            var command = ChromatogramLinkSettingsCommands.CreateChangeLinkByChromatogramZoomArea(linkSettings.LinkByChromatogramZoomArea, !linkSettings.LinkByChromatogramZoomArea);
            checkBoxZoomArea.Enabled = ChangeCommandTarget.MayExecute(command) == MayExecuteResult.OK;
            checkBoxZoomArea.Checked = linkSettings.LinkByChromatogramZoomArea && checkBoxZoomArea.Enabled;
          }

          checkBoxMultiplePeakSelection.Visible = linkSettings.IsLinkOptionSupported(ChromatogramLinkOptions.MultiplePeakSelection);
          if (checkBoxMultiplePeakSelection.Visible)
          {
            var command = ChromatogramLinkSettingsCommands.CreateChangeLinkByMultiplePeakSelection(linkSettings.LinkByMultiplePeakSelection, !linkSettings.LinkByMultiplePeakSelection);
            checkBoxMultiplePeakSelection.Enabled = ChangeCommandTarget.MayExecute(command) == MayExecuteResult.OK;
            checkBoxMultiplePeakSelection.Checked = linkSettings.LinkByMultiplePeakSelection && checkBoxMultiplePeakSelection.Enabled;
          }

          checkBoxChromatogramOverlays.Visible = linkSettings.IsLinkOptionSupported(ChromatogramLinkOptions.ChromatogramOverlays);
          if (checkBoxChromatogramOverlays.Visible)
          {
            var command = ChromatogramLinkSettingsCommands.CreateChangeLinkByChromatogramOverlays(linkSettings.LinkByChromatogramOverlays, !linkSettings.LinkByChromatogramOverlays);
            checkBoxChromatogramOverlays.Enabled = ChangeCommandTarget.MayExecute(command) == MayExecuteResult.OK;
            checkBoxChromatogramOverlays.Checked = linkSettings.LinkByChromatogramOverlays && checkBoxChromatogramOverlays.Enabled;
          }

          // This is set last and overrides the earlier enable, so the three options can be edited
          // only while a link is active.
          panelLinkOptions.Enabled = checkBoxAdvLinkWithChromatogramPlot.Checked;
        }
        else
        {
          panelLinkOptions.Enabled = false;
        }

        // The combo box with its description and the single link check box are shown in turn,
        // never together.
        comboBoxAdvLinkSource.Visible = isVisible;
        labelDescription.Visible = isVisible;

        checkBoxAdvLinkWithChromatogramPlot.Visible = !isVisible;
      }
      finally
      {
        m_Initializing = false;
      }
    }
    #endregion


    #region Public static methods

    /// <summary>
    /// Writes a link settings object to the target in a human-readable format.
    /// </summary>
    /// <param name="target"><see cref="ICmFormattedSerializationTarget"/> to which to serialize the settings.</param>
    /// <param name="linkSettings">The settings to write.</param>
    /// <param name="env">The <see cref="IDataPresentationEnvironment"/> provides the context to resolve device-specific serialization.</param>
    public static void WriteTo(ICmFormattedSerializationTarget target, ChromatogramLinkSettings linkSettings, IDataPresentationEnvironment env)
    {
      // All three arguments are checked here before the work is passed to the settings object's
      // own formatted WriteTo.
      if (target == null)
        throw new ArgumentNullException("target");

      if (linkSettings == null)
        throw new ArgumentNullException("linkSettings");

      if (env == null)
        throw new ArgumentNullException("env");

      linkSettings.WriteTo(target, env);
    }
    #endregion

    #region Windows Forms Designer generated code


    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// A placeholder source that stands for "no link" in the combo box. It has an empty Id, a
    /// localized name and the chromatogram type, so it can sit in the list next to real sources.
    /// </summary>
    private class NoLinkSource : ILinkSource
    {
      string ILinkSource.Id
      {
        get
        {
          return string.Empty;
        }
      }

      string ILinkSource.Name
      {
        get
        {
          return Properties.Resources.NoLinkSource;
        }
      }

      LinkSourceType ILinkSource.LinkSourceType
      {
        get
        {
          return LinkSourceType.Chromatogram;
        }
      }
    }

    /// <summary>
    /// Helper class used as an element of the combo box for a link source.
    /// </summary>
    private class LinkSourceListItem
    {
      public ILinkSource LinkSource { get; private set; }

      /// <summary>
      /// The combo box shows each entry by its source name through this override.
      /// </summary>
      public override string ToString()
      {
        return LinkSource.Name;
      }

      public LinkSourceListItem(ILinkSource linkSource)
      {
        LinkSource = linkSource;
      }
    }

    /// <summary>
    /// The three option check boxes share OnCheckedChanged and are placed inside panelLinkOptions,
    /// so disabling that panel disables all three at once.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChromatogramLinkSettingsControl));
      this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.checkBoxAdvLinkWithChromatogramPlot = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.comboBoxAdvLinkSource = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
      this.labelDescription = new System.Windows.Forms.Label();
      this.labelLinkOptions = new System.Windows.Forms.Label();
      this.panelLinkOptions = new System.Windows.Forms.FlowLayoutPanel();
      this.checkBoxChromatogramOverlays = new System.Windows.Forms.CheckBox();
      this.checkBoxMultiplePeakSelection = new System.Windows.Forms.CheckBox();
      this.checkBoxZoomArea = new System.Windows.Forms.CheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
      this.formBackgroundPanel1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvLinkWithChromatogramPlot)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvLinkSource)).BeginInit();
      this.panelLinkOptions.SuspendLayout();
      this.SuspendLayout();
      // 
      // formBackgroundPanel1
      // 
      resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
      this.formBackgroundPanel1.BackColor = System.Drawing.Color.Transparent;
      this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Horizontal, System.Drawing.Color.White, System.Drawing.Color.AliceBlue);
      this.formBackgroundPanel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.formBackgroundPanel1.Controls.Add(this.checkBoxAdvLinkWithChromatogramPlot);
      this.formBackgroundPanel1.Controls.Add(this.comboBoxAdvLinkSource);
      this.formBackgroundPanel1.Controls.Add(this.labelDescription);
      this.formBackgroundPanel1.Controls.Add(this.labelLinkOptions);
      this.formBackgroundPanel1.Controls.Add(this.panelLinkOptions);
      this.formBackgroundPanel1.Name = "formBackgroundPanel1";
      // 
      // checkBoxAdvLinkWithChromatogramPlot
      // 
      this.checkBoxAdvLinkWithChromatogramPlot.BackColor = System.Drawing.Color.Transparent;
      resources.ApplyResources(this.checkBoxAdvLinkWithChromatogramPlot, "checkBoxAdvLinkWithChromatogramPlot");
      this.checkBoxAdvLinkWithChromatogramPlot.MetroColor = System.Drawing.Color.Empty;
      this.checkBoxAdvLinkWithChromatogramPlot.Name = "checkBoxAdvLinkWithChromatogramPlot";
      this.checkBoxAdvLinkWithChromatogramPlot.ThemesEnabled = true;
      this.checkBoxAdvLinkWithChromatogramPlot.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnLinkWithChromatogramPlotCheckedChanged);
      // 
      // comboBoxAdvLinkSource
      // 
      resources.ApplyResources(this.comboBoxAdvLinkSource, "comboBoxAdvLinkSource");
      this.comboBoxAdvLinkSource.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
      this.comboBoxAdvLinkSource.DisplayMember = "DisplayName";
      this.comboBoxAdvLinkSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAdvLinkSource.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
      this.comboBoxAdvLinkSource.Name = "comboBoxAdvLinkSource";
      this.comboBoxAdvLinkSource.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
      this.comboBoxAdvLinkSource.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
      this.comboBoxAdvLinkSource.ValueMember = "LinkSourceObject";
      this.comboBoxAdvLinkSource.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
      // 
      // labelDescription
      // 
      resources.ApplyResources(this.labelDescription, "labelDescription");
      this.labelDescription.BackColor = System.Drawing.Color.Transparent;
      this.labelDescription.Name = "labelDescription";
      // 
      // labelLinkOptions
      // 
      resources.ApplyResources(this.labelLinkOptions, "labelLinkOptions");
      this.labelLinkOptions.BackColor = System.Drawing.Color.Transparent;
      this.labelLinkOptions.Name = "labelLinkOptions";
      // 
      // panelLinkOptions
      // 
      resources.ApplyResources(this.panelLinkOptions, "panelLinkOptions");
      this.panelLinkOptions.BackColor = System.Drawing.Color.Transparent;
      this.panelLinkOptions.Controls.Add(this.checkBoxChromatogramOverlays);
      this.panelLinkOptions.Controls.Add(this.checkBoxMultiplePeakSelection);
      this.panelLinkOptions.Controls.Add(this.checkBoxZoomArea);
      this.panelLinkOptions.Name = "panelLinkOptions";
      // 
      // checkBoxChromatogramOverlays
      // 
      resources.ApplyResources(this.checkBoxChromatogramOverlays, "checkBoxChromatogramOverlays");
      this.checkBoxChromatogramOverlays.BackColor = System.Drawing.Color.Transparent;
      this.checkBoxChromatogramOverlays.Name = "checkBoxChromatogramOverlays";
      this.checkBoxChromatogramOverlays.UseVisualStyleBackColor = false;
      this.checkBoxChromatogramOverlays.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
      // 
      // checkBoxMultiplePeakSelection
      // 
      resources.ApplyResources(this.checkBoxMultiplePeakSelection, "checkBoxMultiplePeakSelection");
      this.checkBoxMultiplePeakSelection.BackColor = System.Drawing.Color.Transparent;
      this.checkBoxMultiplePeakSelection.Name = "checkBoxMultiplePeakSelection";
      this.checkBoxMultiplePeakSelection.UseVisualStyleBackColor = false;
      this.checkBoxMultiplePeakSelection.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
      // 
      // checkBoxZoomArea
      // 
      resources.ApplyResources(this.checkBoxZoomArea, "checkBoxZoomArea");
      this.checkBoxZoomArea.BackColor = System.Drawing.Color.Transparent;
      this.checkBoxZoomArea.Name = "checkBoxZoomArea";
      this.checkBoxZoomArea.UseVisualStyleBackColor = false;
      this.checkBoxZoomArea.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
      // 
      // ChromatogramLinkSettingsControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.formBackgroundPanel1);
      this.Name = "ChromatogramLinkSettingsControl";
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
      this.formBackgroundPanel1.ResumeLayout(false);
      this.formBackgroundPanel1.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvLinkWithChromatogramPlot)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvLinkSource)).EndInit();
      this.panelLinkOptions.ResumeLayout(false);
      this.panelLinkOptions.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    #region Private fields

    private IChangeCommandTarget m_ChangeCommandTarget;
    /// <summary>
    /// A single placeholder instance is kept per control, and each refresh wraps it in a new list
    /// item.
    /// </summary>
    private NoLinkSource m_NoLinkSourceItem = new NoLinkSource();
    /// <summary>
    /// True only while UpdateControls runs; it suppresses the handlers for that time.
    /// </summary>
    private bool m_Initializing;

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelLinkOptions;
    private CheckBox checkBoxChromatogramOverlays;
    private CheckBox checkBoxMultiplePeakSelection;
    private CheckBox checkBoxZoomArea;
    private Label labelDescription;
    private ComboBoxAdv comboBoxAdvLinkSource;
    private FlowLayoutPanel panelLinkOptions;
    private CheckBoxAdv checkBoxAdvLinkWithChromatogramPlot;
    private GradientPanel formBackgroundPanel1;
    #endregion
  }
}
