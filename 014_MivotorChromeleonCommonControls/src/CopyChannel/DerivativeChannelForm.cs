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
  /// Form for executing DerivativeChannel algorithm
  /// </summary>
  public sealed partial class DerivativeChannelForm : ChannelForm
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
    /// Backs ShowDerivativesForAllInjections; starts true. Nothing in this form reads it, so any
    /// effect depends on the caller.
    /// </summary>
    private bool m_TransformForAllInjectionsOption = true;

    /// <summary>
    /// A value indicating whether ShowDerivativesForAllInjections is enabled for this form.
    /// </summary>
    /// <value>
    ///   <c>true</c> if ShowDerivativesForAllInjections is set to be visible; otherwise, <c>false</c>.
    /// </value>
    public bool ShowDerivativesForAllInjections
    {
      get { return this.m_TransformForAllInjectionsOption; }
      set { this.m_TransformForAllInjectionsOption = value; }
    }

    #endregion

    #region Fields (1)

    private readonly Mivotor.Chromeleon.Help.HelpManager m_HelpManager = new Mivotor.Chromeleon.Help.HelpManager();

    #endregion 

    #region constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="DerivativeChannelForm"/> class.
    /// </summary>
    public DerivativeChannelForm()
    {
      // ActionControl and ApplyToInjectionsControl must be set before the lines below read them,
      // and they only exist after InitializeComponent.
      InitializeComponent();

      ActionControl = m_DerivativeActionControl;
      ApplyToInjectionsControl = m_ApplyToInjectionsControl;

      // Copies the injections control's starting apply choice into the form and the derivative
      // control so all three match before any user change.
      ApplyAction = ApplyToInjectionsControl.ApplyAction;
      ActionControl.ApplyAction = ApplyAction;
      ActionControl.OverwriteChannel = ApplyToInjectionsControl.OverwriteChannel;

      this.OkButton = this.buttonOk;

      // Wired last, after both controls are assigned, because the handlers work through those
      // properties.
      this.ApplyToInjectionsControl.OverwriteChannelCheckedChanged += this.OnOverwriteChannelCheckedChanged;
      this.ApplyToInjectionsControl.ApplyToInjectionCheckedChanged += this.OnApplyToInjectionCheckedChanged;
      this.ActionControl.IsValidResultNameChanged += this.OnActionControlIsValidResultNameChanged;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="DerivativeChannelForm"/> class.
    /// </summary>
    /// <param name="chromatogram">The chromatogram.</param>
    public DerivativeChannelForm(IChromatogram chromatogram) : this()
    {
      // Fails at once on a null chromatogram, since both its Injection and its Name are needed
      // below.
      if (chromatogram == null)
        throw new ArgumentNullException("chromatogram");

      Injection = chromatogram.Injection;

      // The source channel name reaches the derivative control wrapped in a StringValue.
      var stringValue = new StringValue { Value = chromatogram.Name };
      m_DerivativeActionControl.OriginalChannelControl.OriginalChannel = stringValue;

      ActionControl.Injection = Injection;
    }
    #endregion

    #region methods
    /// <summary>
    /// Displays the help topic.
    /// </summary>
    private void DisplayHelpTopic()
    {
      this.m_HelpManager.DisplayTopicId(this, HelpTopicId.PostAcquisition_Derivative);
    }
    #endregion

    #region event handlers
    /// <summary>
    /// Handles the Load event of the DerivativeChannelForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnDerivativeChannelFormLoad(object sender, EventArgs e)
    {
      // Repeated on Load so an Injection set after construction, as the parameterless constructor
      // needs, still reaches the action control.
      ActionControl.Injection = Injection;
    }

    /// <summary>
    /// Handles the FormClosing event of the DerivativeChannelForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
    private void OnDerivativeChannelFormClosing(object sender, FormClosingEventArgs e)
    {
      // Refuses any close that has no DialogResult, so the dialog cannot close without a decision.
      if (this.DialogResult == DialogResult.None)
      {
        e.Cancel = true;
      }

      // Only an OK result copies the user's apply action, injection type and overwrite flag onto
      // the form for the caller to read.
      if (this.DialogResult == DialogResult.OK)
      {
        this.ApplyAction = m_ApplyToInjectionsControl.ApplyAction;
        this.InjectionType = m_ApplyToInjectionsControl.InjectionType;
        this.OverwriteChannel = m_ApplyToInjectionsControl.OverwriteChannel;
      }
    }

    /// <summary>
    /// Handles the HelpButtonClicked event of the DerivativeChannelForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    private void OnDerivativeChannelFormHelpButtonClicked(object sender, CancelEventArgs e)
    {
      // Cancelling the event suppresses the default help-button behavior after the topic opens.
      DisplayHelpTopic();

      //Cancel the Event
      e.Cancel = true;
    }

    /// <summary>
    /// Handles the HelpRequested event of the DerivativeChannelForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="hlpevent">The <see cref="System.Windows.Forms.HelpEventArgs"/> instance containing the event data.</param>
    private void OnDerivativeChannelFormHelpRequested(object sender, HelpEventArgs hlpevent)
    {
      DisplayHelpTopic();

      // Handled stops the F1 request from reaching parent controls as well.
      hlpevent.Handled = true;
    }
    #endregion

  }
}
