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
  /// Form for executing CopyChannel algorithm
  /// </summary>
  public sealed partial class CopyChannelForm : ChannelForm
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
    #endregion

    #region Fields (1)

    private readonly Mivotor.Chromeleon.Help.HelpManager m_HelpManager = new Mivotor.Chromeleon.Help.HelpManager();

    #endregion 

    #region constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="CopyChannelForm"/> class.
    /// </summary>
    public CopyChannelForm()
    {
      // The base class hooks must see both controls, so these assignments come right after
      // InitializeComponent creates them and before any event is wired.
      InitializeComponent();

      ActionControl = m_CopyChannelControl;
      ApplyToInjectionsControl = m_ApplyToInjectionsControl;

      // Seeds the form and the action control with the apply choice the injections control starts
      // with, so both agree before the user changes anything.
      ApplyAction = ApplyToInjectionsControl.ApplyAction;
      ActionControl.ApplyAction = ApplyAction;
      ActionControl.OverwriteChannel = ApplyToInjectionsControl.OverwriteChannel;

      this.OkButton = this.buttonOk;

      // Subscribed only after ActionControl and ApplyToInjectionsControl are assigned; subscribing
      // earlier would dereference null.
      this.ActionControl.IsValidResultNameChanged += this.OnActionControlIsValidResultNameChanged;
      this.ApplyToInjectionsControl.OverwriteChannelCheckedChanged += this.OnOverwriteChannelCheckedChanged;
      this.ApplyToInjectionsControl.ApplyToInjectionCheckedChanged += this.OnApplyToInjectionCheckedChanged;
     }

    /// <summary>
    /// Initializes a new instance of the <see cref="CopyChannelForm"/> class.
    /// </summary>
    /// <param name="chromatogram">The chromatogram.</param>
    public CopyChannelForm(IChromatogram chromatogram)
      : this()
    {
      // Only this constructor needs a chromatogram; the parameterless one leaves Injection and the
      // original channel unset.
      if (chromatogram == null)
        throw new ArgumentNullException("chromatogram");

      Injection = chromatogram.Injection;

      // The channel name is wrapped in a StringValue because that is the type OriginalChannel
      // takes.
      var stringValue = new StringValue { Value = chromatogram.Name };
      m_CopyChannelControl.OriginalChannelControl.OriginalChannel = stringValue;

      ActionControl.Injection = Injection;
    }
    #endregion

    #region methods
    /// <summary>
    /// Displays the help topic.
    /// </summary>
    private void DisplayHelpTopic()
    {
      this.m_HelpManager.DisplayTopicId(this, HelpTopicId.PostAcquisition_CopyChannel);
    }
    #endregion

    #region event handlers
    /// <summary>
    /// Called when [copy channel form load].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnCopyChannelFormLoad(object sender, EventArgs e)
    {
      // Set again on Load so an Injection assigned through the property after construction still
      // reaches the action control.
      ActionControl.Injection = Injection;
    }

    /// <summary>
    /// Called when [copy channel form closing].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
    private void OnCopyChannelFormClosing(object sender, FormClosingEventArgs e)
    {
      // A close without a dialog result is refused, so the form only closes through OK, Cancel or
      // another path that sets DialogResult.
      if (this.DialogResult == DialogResult.None)
      {
        e.Cancel = true;
      }

      // The injection choices are copied back only on OK; after Cancel the properties keep their
      // earlier values.
      if (this.DialogResult == DialogResult.OK)
      {
        this.ApplyAction = m_ApplyToInjectionsControl.ApplyAction;
        this.InjectionType = m_ApplyToInjectionsControl.InjectionType;
        this.OverwriteChannel = m_ApplyToInjectionsControl.OverwriteChannel;
      }
    }

    /// <summary>
    /// Handles the HelpButtonClicked event of the CopyChannelForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
    private void CopyChannelForm_HelpButtonClicked(object sender, CancelEventArgs e)
    {
      // Cancelling stops the default help-button handling, so only this help topic opens.
      DisplayHelpTopic();

      //Cancel the Event
      e.Cancel = true;
    }

    /// <summary>
    /// Handles the HelpRequested event of the CopyChannelForm control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="hlpevent">The <see cref="System.Windows.Forms.HelpEventArgs"/> instance containing the event data.</param>
    private void CopyChannelForm_HelpRequested(object sender, HelpEventArgs hlpevent)
    {
      DisplayHelpTopic();

      // Marking the request handled keeps it from passing on to a parent control.
      hlpevent.Handled = true;
    }
    #endregion

  }
}
