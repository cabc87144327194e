namespace Mivotor.Chromeleon.CommonControls.CopyChannel
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  using Mivotor.Chromeleon.Common.DataTypes;
  using Mivotor.Chromeleon.CommonControls.PostAcquisitionActions;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Data.Common;
  using Mivotor.Chromeleon.Help;

  using Mivotor.Common.Controls;

  /// <summary>
  /// Form for running the Power Law algorithm.
  /// </summary>
  public sealed partial class PowerLawForm : ChannelForm
  {
    #region member variables
    /// <summary>
    /// The injection to apply the action to
    /// </summary>
    public IInjection Injection { get; set; }

    /// <summary>
    /// The action that was chosen in the ApplyToInjectionsControl
    /// </summary>
    public ApplyInjectionResponse ApplyAction { get; set; }

    /// <summary>
    /// Type of Injections to be processed
    /// </summary>
    public SampleType InjectionType { get; set; }

    /// <summary>
    /// Overwrite Channel is preserved from Timeplot.
    /// </summary>
    public bool OverwriteChannel { get; set; }

    /// <summary>
    /// Backs InteractiveDialog; starts true. This form only stores the value and never reads it.
    /// </summary>
    private bool m_InteractiveDialog = true;
    /// <summary>
    /// A value indicating whether k5 value is displayed in the UI or not.
    /// </summary>
    /// <value> 
    ///    <c>true</c> if k5 value is displayed in the UI; otherwise, <c>false</c>. 
    /// </value> 
    public bool InteractiveDialog
    {
      get
      {
        return this.m_InteractiveDialog;
      }
      set
      {
        this.m_InteractiveDialog = value;
      }
    }
    #endregion

    #region constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="PowerLawForm"/> class.
    /// </summary>
    public PowerLawForm()
    {
      // The control assignments need the instances InitializeComponent creates, and the wiring
      // below needs the assignments.
      InitializeComponent();

      // m_PowerLawControl is the action control; the designer also creates powerLawControl1, which
      // is never added to the panel and so is not shown.
      ActionControl = m_PowerLawControl;
      ApplyToInjectionsControl = m_ApplyToInjectionsControl;

      // Gives the form and the power-law control the injections control's starting apply choice,
      // so they agree before any user change.
      ApplyAction = ApplyToInjectionsControl.ApplyAction;
      ActionControl.ApplyAction = ApplyAction;
      ActionControl.OverwriteChannel = ApplyToInjectionsControl.OverwriteChannel;

      this.OkButton = this.buttonOk;
      
      // Event handlers are attached only once both control properties are set.
      this.ApplyToInjectionsControl.OverwriteChannelCheckedChanged += this.OnOverwriteChannelCheckedChanged;
      this.ApplyToInjectionsControl.ApplyToInjectionCheckedChanged += this.OnApplyToInjectionCheckedChanged;
      this.ActionControl.IsValidResultNameChanged += this.OnActionControlIsValidResultNameChanged;

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PowerLawForm"/> class.
    /// </summary>
    /// <param name="chromatogram">The chromatogram.</param>
    public PowerLawForm(IChromatogram chromatogram)
      : this()
    {
      // A null chromatogram is rejected before its Injection or Name is read.
      if (chromatogram == null)
        throw new ArgumentNullException("chromatogram");

      Injection = chromatogram.Injection;

      // The original channel is shown by name, passed as a StringValue.
      var stringValue = new StringValue { Value = chromatogram.Name };
      m_PowerLawControl.OriginalChannelControl.OriginalChannel = stringValue;

      // The injection is pushed here and again on Load; the Load push covers callers that set
      // Injection only after construction.
      ActionControl.Injection = Injection;
    }
    #endregion

    #region methods
    /// <summary>
    /// Created per form instance; the help topic opens with this form as owner.
    /// </summary>
    private Mivotor.Chromeleon.Help.HelpManager m_HelpManager = new Mivotor.Chromeleon.Help.HelpManager();

    /// <summary>
    /// Displays the help topic.
    /// </summary>
    private void DisplayHelpTopic()
    {
      this.m_HelpManager.DisplayTopicId(this, HelpTopicId.PostAcquisition_PowerLaw);
    }
    #endregion

    #region event handlers
    /// <summary>
    /// Handles the Load event of the PowerLawForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnPowerLawFormLoad(object sender, EventArgs e)
    {
      ActionControl.Injection = Injection;
    }

    /// <summary>
    /// Handles the FormClosing event of the PowerLawForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
    private void OnPowerLawFormClosing(object sender, FormClosingEventArgs e)
    {
      // Cancels any close with no DialogResult, so only OK, Cancel or a set result closes the
      // dialog.
      if (this.DialogResult == DialogResult.None)
      {
        e.Cancel = true;
      }

      // The selections are copied onto the form only on OK; after Cancel the properties keep their
      // earlier values.
      if (this.DialogResult == DialogResult.OK)
      {
        this.ApplyAction = m_ApplyToInjectionsControl.ApplyAction;
        this.InjectionType = m_ApplyToInjectionsControl.InjectionType;
        this.OverwriteChannel = m_ApplyToInjectionsControl.OverwriteChannel;
      }
    }

    /// <summary>
    /// Handles the HelpButtonClicked event of the PowerLawForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    private void OnPowerLawFormHelpButtonClicked(object sender, CancelEventArgs e)
    {
      // Cancelling stops the default help-button handling from also running.
      DisplayHelpTopic();

      //Cancel the Event
      e.Cancel = true;
    }

    /// <summary>
    /// Handles the HelpRequested event of the PowerLawForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="hlpevent">The <see cref="System.Windows.Forms.HelpEventArgs"/> instance containing the event data.</param>
    private void OnPowerLawFormHelpRequested(object sender, HelpEventArgs hlpevent)
    {
      DisplayHelpTopic();

      // Handled keeps the request from going on to parent controls.
      hlpevent.Handled = true;
    }
    #endregion
  }}
