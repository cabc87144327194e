/*
 * Presents the display options of an InjectionRackViewConsoleIntegration as check boxes and a
 * radio pair, and writes each user change straight back to that object. OnLoad first copies the
 * object's current settings into the controls while IsLoading is true. The change handlers fire
 * even when Checked is set in code, so this flag keeps them from writing values back or replotting
 * during that copy. After loading, each handler sets one property and then calls
 * UpdateIntegrationControl, which replots and flags the settings as modified. Changes take effect
 * at once, and pressing Escape closes the form.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.RackView;
using System.Windows.Forms;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.SequenceEditorControl.RackView
{
  /// <summary>
  /// Form to edit RackView properties
  /// </summary>
  internal class RackViewPropertiesForm : Form
  {
    #region Data members

    /// <summary>
    /// The caller passes this object in and keeps ownership of it. Every handler writes to it, and
    /// Dispose never releases it.
    /// </summary>
    private readonly InjectionRackViewConsoleIntegration m_RackViewIntegrationControl;

    #endregion Data members

    #region Constructors and Destructor

    /// <summary>
    /// Initializes a new instance of the RackViewPropertiesForm class.
    /// </summary>
    public RackViewPropertiesForm(InjectionRackViewConsoleIntegration rackViewIntegrationControl)
    {
      // Stored before InitializeComponent. If it is null, OnLoad throws on its first property
      // read, except in design mode.
      m_RackViewIntegrationControl = rackViewIntegrationControl;
      InitializeComponent();
    }

    #endregion Constructors and Destructor

    #region Properties

    /// <summary>
    /// True only while OnLoad fills the controls. Every change handler checks it and does nothing
    /// while it is set.
    /// </summary>
    private bool IsLoading { get; set; }

    #endregion Properties

    #region Event Handlers

    /// <summary>
    /// Handles the CheckChanged event of the m_RadioButtonShowAllTrays control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnShowAllTraysCheckedChanged(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        // Both radio buttons drive the single PlotAllTrays flag. Selecting Show All gives true
        // here.
        m_RackViewIntegrationControl.PlotAllTrays = m_RadioButtonShowAllTrays.Checked;
        UpdateIntegrationControl();
      }
    }

    /// <summary>
    /// Handles the CheckChanged event of the m_RadioButtonHideInactiveTrays control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnHideInactiveTraysCheckedChanged(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        // Gives the inverse of the Hide Inactive state. If one selection change raises both
        // handlers, they agree: Show unchecked gives false, Hide checked gives !true = false. Plot
        // then runs once per handler.
        m_RackViewIntegrationControl.PlotAllTrays = !m_RadioButtonHideInactiveTrays.Checked;
        UpdateIntegrationControl();
      }
    }

    /// <summary>
    /// Handles the CheckStateChanged event of the m_CheckBoxOverview control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnOverviewCheckedChanged(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        // Each check box maps one-to-one onto a boolean property, so its Checked value is copied
        // without conversion.
        m_RackViewIntegrationControl.ShowOverview = m_CheckBoxOverview.Checked;
        UpdateIntegrationControl();
      }
    }

    /// <summary>
    /// Handles the CheckStateChanged event of the m_CheckBoxPositions control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnPositionsCheckedChanged(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        m_RackViewIntegrationControl.ShowPhysicalNames = m_CheckBoxPositions.Checked;
        UpdateIntegrationControl();
      }
    }

    /// <summary>
    /// Handles the CheckStateChanged event of the m_CheckBoxTrayName control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnTrayNameCheckedChanged(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        m_RackViewIntegrationControl.ShowTrayNames = m_CheckBoxTrayName.Checked;
        UpdateIntegrationControl();
      }
    }

    /// <summary>
    /// Handles the CheckStateChanged event of the m_CheckBoxAdvScaling control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnEnableScalingCheckedChanged(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        m_RackViewIntegrationControl.EnableScaling = m_CheckBoxAdvScaling.Checked;
        UpdateIntegrationControl();
      }
    }

    /// <summary>
    /// Handles the CheckStateChanged event of the m_CheckBoxAdvRotation control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnEnableRotationCheckedChanged(object sender, EventArgs e)
    {
      if (!IsLoading)
      {
        m_RackViewIntegrationControl.EnableRotation = m_CheckBoxAdvRotation.Checked;
        UpdateIntegrationControl();
      }
    }

    /// <summary>
    /// Handles the Load event of the RackViewPropertiesForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnLoad(object sender, EventArgs e)
    {
      // In design mode the integration object is never read, so the designer surface can still
      // open the form.
      if (!DesignMode)
      {
        try
        {
          // Set before any Checked assignment, because each assignment raises the matching change
          // handler. Without the flag, loading would write every value back and call Plot up to
          // seven times.
          IsLoading = true;
          m_RadioButtonShowAllTrays.Checked = m_RackViewIntegrationControl.PlotAllTrays;
          // Set explicitly to the inverse so that exactly one of the pair ends up checked,
          // whatever grouping the radio buttons have.
          m_RadioButtonHideInactiveTrays.Checked = !m_RackViewIntegrationControl.PlotAllTrays;
          m_CheckBoxOverview.Checked = m_RackViewIntegrationControl.ShowOverview;
          m_CheckBoxPositions.Checked = m_RackViewIntegrationControl.ShowPhysicalNames;
          m_CheckBoxTrayName.Checked = m_RackViewIntegrationControl.ShowTrayNames;
          m_CheckBoxAdvScaling.Checked = m_RackViewIntegrationControl.EnableScaling;
          m_CheckBoxAdvRotation.Checked = m_RackViewIntegrationControl.EnableRotation;
        }
        finally
        {
          // Reset in finally so the handlers work again even if a property getter throws part-way
          // through loading.
          IsLoading = false;
        }
      }
    }

    #endregion Event Handlers

    #region Public and Protected Methods

    /// <summary>
    /// Processes a command key.
    /// </summary>
    /// <param name="msg">A <see cref="T:System.Windows.Forms.Message"/>, passed by reference, that represents the Win32 message to process.</param>
    /// <param name="keyData">One of the <see cref="T:System.Windows.Forms.Keys"/> values that represents the key to process.</param>
    /// <returns>
    /// true if the character was processed by the control; otherwise, false.
    /// </returns>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Returning true marks Escape as handled, so the focused control never sees it. Closing does
      // not undo changes the handlers have already applied.
      if (keyData == Keys.Escape)
      {
        Close();
        return true;
      }

      // Every other key goes through the normal Form command-key processing.
      return base.ProcessCmdKey(ref msg, keyData);
    }

    #endregion Public and Protected Methods

    #region PrivateMethods

    /// <summary>
    /// Runs only after a user-driven change, never during OnLoad. Opening and closing the form
    /// without touching a control leaves SettingsModified as it was.
    /// </summary>
    private void UpdateIntegrationControl()
    {
      // Replots first, so the view already shows the new property value before the modified flag
      // is raised.
      m_RackViewIntegrationControl.Plot();
      m_RackViewIntegrationControl.SettingsModified = true;
    }

    #endregion PrivateMethods

    #region Designer generated code

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Only the designer container is disposed here. The integration object stays alive for its
      // owner.
      if (disposing && (components != null))
        components.Dispose();

      // The base Form disposal still runs when disposing is false.
      base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RackViewPropertiesForm));
      this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
      this.m_GroupBoxGeneral = new System.Windows.Forms.GroupBox();
      this.m_CheckBoxTrayName = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.m_CheckBoxPositions = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.m_CheckBoxOverview = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.m_RadioButtonHideInactiveTrays = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.m_RadioButtonShowAllTrays = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
      this.separatorLine2 = new Mivotor.Common.Controls.SeparatorLine();
      this.separatorLine1 = new Mivotor.Common.Controls.SeparatorLine();
      this.m_GroupBoxInteractive = new System.Windows.Forms.GroupBox();
      this.m_CheckBoxAdvScaling = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      this.m_CheckBoxAdvRotation = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
      this.formBackgroundPanel1.SuspendLayout();
      this.m_GroupBoxGeneral.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxTrayName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxPositions)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxOverview)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonHideInactiveTrays)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonShowAllTrays)).BeginInit();
      this.m_GroupBoxInteractive.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxAdvScaling)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxAdvRotation)).BeginInit();
      this.SuspendLayout();
      // 
      // formBackgroundPanel1
      // 
      this.formBackgroundPanel1.BackColor = System.Drawing.Color.Transparent;
      this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255))))));
      this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
      this.formBackgroundPanel1.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.formBackgroundPanel1.Controls.Add(this.m_GroupBoxGeneral);
      this.formBackgroundPanel1.Controls.Add(this.m_GroupBoxInteractive);
      resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
      this.formBackgroundPanel1.Name = "formBackgroundPanel1";
      this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
      // 
      // m_GroupBoxGeneral
      // 
      this.m_GroupBoxGeneral.Controls.Add(this.m_CheckBoxTrayName);
      this.m_GroupBoxGeneral.Controls.Add(this.m_CheckBoxPositions);
      this.m_GroupBoxGeneral.Controls.Add(this.m_CheckBoxOverview);
      this.m_GroupBoxGeneral.Controls.Add(this.m_RadioButtonHideInactiveTrays);
      this.m_GroupBoxGeneral.Controls.Add(this.m_RadioButtonShowAllTrays);
      this.m_GroupBoxGeneral.Controls.Add(this.separatorLine2);
      this.m_GroupBoxGeneral.Controls.Add(this.separatorLine1);
      resources.ApplyResources(this.m_GroupBoxGeneral, "m_GroupBoxGeneral");
      this.m_GroupBoxGeneral.Name = "m_GroupBoxGeneral";
      this.m_GroupBoxGeneral.TabStop = false;
      // 
      // m_CheckBoxTrayName
      // 
      resources.ApplyResources(this.m_CheckBoxTrayName, "m_CheckBoxTrayName");
      this.m_CheckBoxTrayName.Name = "m_CheckBoxTrayName";
      this.m_CheckBoxTrayName.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
      this.m_CheckBoxTrayName.ThemesEnabled = false;
      this.m_CheckBoxTrayName.CheckStateChanged += new System.EventHandler(this.OnTrayNameCheckedChanged);
      // 
      // m_CheckBoxPositions
      // 
      resources.ApplyResources(this.m_CheckBoxPositions, "m_CheckBoxPositions");
      this.m_CheckBoxPositions.Name = "m_CheckBoxPositions";
      this.m_CheckBoxPositions.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
      this.m_CheckBoxPositions.ThemesEnabled = false;
      this.m_CheckBoxPositions.CheckStateChanged += new System.EventHandler(this.OnPositionsCheckedChanged);
      // 
      // m_CheckBoxOverview
      // 
      resources.ApplyResources(this.m_CheckBoxOverview, "m_CheckBoxOverview");
      this.m_CheckBoxOverview.Name = "m_CheckBoxOverview";
      this.m_CheckBoxOverview.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
      this.m_CheckBoxOverview.ThemesEnabled = false;
      this.m_CheckBoxOverview.CheckStateChanged += new System.EventHandler(this.OnOverviewCheckedChanged);
      // 
      // m_RadioButtonHideInactiveTrays
      // 
      resources.ApplyResources(this.m_RadioButtonHideInactiveTrays, "m_RadioButtonHideInactiveTrays");
      this.m_RadioButtonHideInactiveTrays.Name = "m_RadioButtonHideInactiveTrays";
      this.m_RadioButtonHideInactiveTrays.ThemesEnabled = false;
      this.m_RadioButtonHideInactiveTrays.CheckChanged += new System.EventHandler(this.OnHideInactiveTraysCheckedChanged);
      // 
      // m_RadioButtonShowAllTrays
      // 
      resources.ApplyResources(this.m_RadioButtonShowAllTrays, "m_RadioButtonShowAllTrays");
      this.m_RadioButtonShowAllTrays.Name = "m_RadioButtonShowAllTrays";
      this.m_RadioButtonShowAllTrays.ThemesEnabled = false;
      this.m_RadioButtonShowAllTrays.CheckChanged += new System.EventHandler(this.OnShowAllTraysCheckedChanged);
      // 
      // separatorLine2
      // 
      resources.ApplyResources(this.separatorLine2, "separatorLine2");
      this.separatorLine2.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine2.Image = null;
      this.separatorLine2.LineColor = System.Drawing.Color.LightGray;
      this.separatorLine2.Name = "separatorLine2";
      this.separatorLine2.TabStop = false;
      // 
      // separatorLine1
      // 
      resources.ApplyResources(this.separatorLine1, "separatorLine1");
      this.separatorLine1.BackColor = System.Drawing.Color.Transparent;
      this.separatorLine1.Image = null;
      this.separatorLine1.LineColor = System.Drawing.Color.LightGray;
      this.separatorLine1.Name = "separatorLine1";
      this.separatorLine1.TabStop = false;
      // 
      // m_GroupBoxInteractive
      // 
      this.m_GroupBoxInteractive.Controls.Add(this.m_CheckBoxAdvScaling);
      this.m_GroupBoxInteractive.Controls.Add(this.m_CheckBoxAdvRotation);
      resources.ApplyResources(this.m_GroupBoxInteractive, "m_GroupBoxInteractive");
      this.m_GroupBoxInteractive.Name = "m_GroupBoxInteractive";
      this.m_GroupBoxInteractive.TabStop = false;
      // 
      // m_CheckBoxAdvScaling
      // 
      resources.ApplyResources(this.m_CheckBoxAdvScaling, "m_CheckBoxAdvScaling");
      this.m_CheckBoxAdvScaling.Name = "m_CheckBoxAdvScaling";
      this.m_CheckBoxAdvScaling.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
      this.m_CheckBoxAdvScaling.ThemesEnabled = false;
      this.m_CheckBoxAdvScaling.CheckStateChanged += new System.EventHandler(this.OnEnableScalingCheckedChanged);
      // 
      // m_CheckBoxAdvRotation
      // 
      resources.ApplyResources(this.m_CheckBoxAdvRotation, "m_CheckBoxAdvRotation");
      this.m_CheckBoxAdvRotation.Name = "m_CheckBoxAdvRotation";
      this.m_CheckBoxAdvRotation.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Metro;
      this.m_CheckBoxAdvRotation.ThemesEnabled = false;
      this.m_CheckBoxAdvRotation.CheckStateChanged += new System.EventHandler(this.OnEnableRotationCheckedChanged);
      // 
      // RackViewPropertiesForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.formBackgroundPanel1);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "RackViewPropertiesForm";
      this.ShowIcon = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.Load += new System.EventHandler(this.OnLoad);
      ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
      this.formBackgroundPanel1.ResumeLayout(false);
      this.m_GroupBoxGeneral.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxTrayName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxPositions)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxOverview)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonHideInactiveTrays)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_RadioButtonShowAllTrays)).EndInit();
      this.m_GroupBoxInteractive.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxAdvScaling)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_CheckBoxAdvRotation)).EndInit();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Created in InitializeComponent and passed to the FormBackgroundPanel constructor. Dispose
    /// releases this container when disposing is true.
    /// </summary>
    private System.ComponentModel.IContainer components;
    protected FormBackgroundPanel formBackgroundPanel1;
    private System.Windows.Forms.GroupBox m_GroupBoxGeneral;
    private SeparatorLine separatorLine2;
    private SeparatorLine separatorLine1;
    private System.Windows.Forms.GroupBox m_GroupBoxInteractive;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxAdvScaling;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxAdvRotation;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonHideInactiveTrays;
    private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_RadioButtonShowAllTrays;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxTrayName;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxPositions;
    private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_CheckBoxOverview;
    #endregion Designer generated code
  }
}
