namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using System.Windows.Forms;
  using Mivotor.Chromeleon.Data;
  using Mivotor.Chromeleon.Common.DataTypes;
  using Mivotor.Chromeleon.RawData;
  using Mivotor.Common.Utilities;

  /// <summary>
  /// The control for the SmoothChannelAction.
  /// </summary>
  public sealed partial class SmoothActionControl : ChannelActionControl, IOriginalChannelHelper
  {
    #region fields

    /// <summary>
    /// Guards NewChannelNameProposal against re-entry and tells OnResultChannelNameChanged that the
    /// text change comes from a proposal, not from the user.
    /// </summary>
    bool m_UpdatingChannelName = false;
    /// <summary>
    /// Once set by a user edit it is never cleared here, so later source, type or size changes no
    /// longer overwrite the result name.
    /// </summary>
    bool m_CustomChannelName = false;

    #endregion fields

    #region properties

    /// <summary>
    /// The action associated with the control.
    /// </summary>
    public SmoothChannelAction Action
    {
      get
      {
        return this.m_Action as SmoothChannelAction;
      }
    } //Action

    /// <summary>
    /// The original channel control.
    /// </summary>
    public OriginalChannelControl OriginalChannelControl
    {
      get
      {
        return this.m_OriginalChannelControl;
      }
    } //OriginalChannelControl

    #endregion properties

    #region events

    /// <summary>
    /// Notifies subscribers to update the OriginalChannel list
    /// </summary>
    public event EventHandler GetActionChannelList;

    #endregion events

    #region constructors

    /// <summary>
    /// Initializes an instance of <see cref="SmoothActionControl" /> with a default 
    /// <see cref="SmoothChannelAction" />.
    /// </summary>
    public SmoothActionControl()
      : base(new SmoothChannelAction(), true)
    {
      InitializeComponent();

      SetUpControl();
    } //SmoothActionControl

    /// <summary>
    /// Initializes an instance of <see cref="SmoothActionControl" /> with the <see cref="SmoothChannelAction"/>.
    /// </summary>
    /// <param name="baseAction">The action to associate with the control.</param>
    public SmoothActionControl(IRCAction baseAction)
      : base(baseAction, false)
    {
      InitializeComponent();

      SetUpControl();
    } //SmoothActionControl

    /// <summary>
    /// Sets up the control.
    /// </summary>
    void SetUpControl()
    {
      //set the channelname textbox
      this.ResultChannelTextBox = this.m_tbResultChannel;

      //initialize OriginalChannelControl
      this.m_OriginalChannelControl.IsManualStep = this.m_IsManualStep;
      // The original channel control is given the action's channel before its change handler can
      // compare them, so the first comparison sees equal values.
      this.m_OriginalChannelControl.OriginalChannel = this.Action.OriginalChannel;

      //initialize the OriginalChannel
      this.OriginalChannel = this.Action.OriginalChannel;

      //initialize FilterTypeComboBox
      this.m_cbFilterType.Items.AddRange(new string[] {
        Mivotor.Chromeleon.CommonControls.Properties.Resources.SmoothingFilter_MovingAverage,
        Mivotor.Chromeleon.CommonControls.Properties.Resources.SmoothingFilter_Olympic,
        Mivotor.Chromeleon.CommonControls.Properties.Resources.SmoothingFilter_Gaussian,
        Mivotor.Chromeleon.CommonControls.Properties.Resources.SmoothingFilter_SavitzkyGolay});

      //set the combobox
      switch (this.Action.FilterType)
      {
        case SmoothingAlgorithm.MovingAverage:
          // Combo indices 0 to 3 must match the order of the AddRange call above and the switch in
          // m_cbFilterType_SelectedIndexChanged; an unknown algorithm falls back to the first
          // entry.
          this.m_cbFilterType.SelectedIndex = 0;
          break;
        case SmoothingAlgorithm.Olympic:
          this.m_cbFilterType.SelectedIndex = 1;
          break;
        case SmoothingAlgorithm.Gaussian:
          this.m_cbFilterType.SelectedIndex = 2;
          break;
        case SmoothingAlgorithm.SavitzkyGolay:
          this.m_cbFilterType.SelectedIndex = 3;
          break;
        default:
          this.m_cbFilterType.SelectedIndex = 0;
          break;
      } //switch

      //enumerate the filter size
      IEnumerable<int> filtersize = Enumerable.Range(0, 499).Select(x => 3 + x * 2);

      //initialize FilterSizeComboBox
      foreach (int size in filtersize)
      {
        // Sizes are the odd numbers 3, 5, 7 up to 3 + 498 * 2 = 999, 499 entries in all; an action
        // size outside this list leaves SelectedItem unset.
        this.m_cbFilterSize.Items.Add(size);
      }

      //initialize the filter size combobox
      this.m_cbFilterSize.SelectedItem = this.Action.FilterSize;

      //initialize the textbox with the channel name 
      this.m_tbResultChannel.Text = this.Action.ResultChannel;

      //forward channel list requests of the original channel control
      this.m_OriginalChannelControl.GetChannelList += new EventHandler(OnGetChannelList);

      //end of SetUpControl
    }

    /// <summary>
    /// Raised when the original channel has changed.
    /// </summary>
    private void OnOriginalChannelNameChanged(object sender, EventArgs e)
    {
      //set the original channel in the action and the channel property
      //check if the value has been changed
      if (string.CompareOrdinal(this.Action.OriginalChannel.Value,
                                this.m_OriginalChannelControl.OriginalChannel.Value) != 0)
      {
        // Only a real ordinal change of the channel name updates the action, so re-selecting the
        // same channel keeps a custom result name untouched.
        this.Action.OriginalChannel = this.m_OriginalChannelControl.OriginalChannel;
        this.OriginalChannel = this.Action.OriginalChannel;
        //propose a new name to the user
        NewChannelNameProposal();
      }
    } //OnOriginalChannelNameChanged

    /// <summary>
    /// Raised when the filter type has changed.
    /// </summary>
    private void  m_cbFilterType_SelectedIndexChanged(object sender, EventArgs e)
    {
      SmoothingAlgorithm smoothingType;
       
      //get the combo box value
      switch (this.m_cbFilterType.SelectedIndex)
      {
        case 0:
           smoothingType = SmoothingAlgorithm.MovingAverage;
           break;
        case 1:
          smoothingType = SmoothingAlgorithm.Olympic;
           break;
        case 2:
          smoothingType = SmoothingAlgorithm.Gaussian; 
          break;
        case 3:
           smoothingType = SmoothingAlgorithm.SavitzkyGolay; 
           break;
        default:
           // An index outside 0 to 3, such as -1 with nothing selected, maps to None, which
           // differs from any listed type and is written to the action.
           smoothingType = SmoothingAlgorithm.None; 
           break;
      }//switch

      //check if different from the Action value 
      if (this.Action.FilterType != smoothingType)
      {
        this.Action.FilterType = smoothingType;
        //propose a new name to the user
        NewChannelNameProposal();
      }

    } //m_cbFilterType_SelectedIndexChanged

    /// <summary>
    /// Raised when the filter size has changed.
    /// </summary>
    private void m_cbFilterSize_SelectedIndexChanged(object sender, EventArgs e)
    {
      //get the combobox value
      int filterSize = (this.m_cbFilterSize.SelectedItem != null) ?
                          (int) this.m_cbFilterSize.SelectedItem : 3;

      //check if it different from the Action
      if (this.Action.FilterSize != filterSize)
      {
        this.Action.FilterSize = filterSize;
        //propose a new name to the user
        NewChannelNameProposal();
      }
      
    } //m_cbFilterSize_SelectedIndexChanged

    /// <summary>
    /// Handles a change of the result channel name.
    /// </summary>
    private void OnResultChannelNameChanged(object sender, EventArgs e)
    {
      // Validation runs on every keystroke, independent of the Validating event, which is skipped
      // for manual steps.
      ValidateResultChannelName();

      //remember that the user entered a custom name
      if (!m_UpdatingChannelName)
      {
        // Any text change not made by NewChannelNameProposal counts as a user edit, including the
        // initial assignment in SetUpControl when it reaches this handler.
        m_CustomChannelName = true;
      }

      StringValue resultChannel = new StringValue();
      resultChannel.Value = this.m_tbResultChannel.Text;
      this.Action.ResultChannel = resultChannel;

    } //OnResultChannelNameChanged

    /// <summary>
    /// Forces all child controls to validate.
    /// </summary>
    /// <param name="e">A System.ComponentModel.CancelEventArgs that contains the event data.</param>
    protected override void OnValidating(CancelEventArgs e)
    {
      base.OnValidating(e);

      // validate all child controls

      if (!this.ValidateChildren())
        e.Cancel = true;
    } //OnValidating

    /// <summary>
    /// Handles validating the result channel name.
    /// </summary>
    private void OnResultChannelNameValidating(object sender, CancelEventArgs e)
    {
      //do not validate in manual steps, since the channel name is not as important there 
      if (!this.m_IsManualStep)
      {
        // Cancelling keeps focus in the text box until the name is valid.
        e.Cancel = !ValidateResultChannelName();
      }
    } //OnResultChannelNameValidating

    /// <summary>
    /// Connects to the GetActionChannels Event
    /// </summary>
    public void OnGetChannelList(object sender, EventArgs e)
    {
      if (GetActionChannelList != null)
        GetActionChannelList.Invoke(this, new EventArgs());
    } //OnGetActionChannels

    /// <summary>
    /// Gets the channels in the control
    /// </summary>
    public List<string> GetControlChannelList()
    {
      List<string> channelList = new List<string>();

      // Index 0 holds the source channel and index 1 the result channel text.
      channelList.Add(this.m_OriginalChannelControl.OriginalChannel);
      channelList.Add(this.m_tbResultChannel.Text);

      return channelList;
    } //GetControlChannelList

    /// <summary>
    /// Sets the channel list of the original channel control
    /// </summary>
    public void SetChannelList(List<string> channelList)
    {
      this.OriginalChannelControl.SetChannelList(channelList);
    } //SetChannelList

    #endregion constructors

    #region private methods

    /// <summary>
    /// Proposes a new channel name for the result channel.
    /// </summary>
    void NewChannelNameProposal()
    {
      //only do this if the user has not entered a custom name
      if (!m_UpdatingChannelName && !m_CustomChannelName)
      {
        // Set before the text box is written so the TextChanged handler does not mark the name as
        // custom.
        m_UpdatingChannelName = true;
        string filterletter;
        string format;

        //get the filtertype as a string
        switch (this.Action.FilterType)
        {
          case SmoothingAlgorithm.Olympic:
              // These short codes go into the proposed name; changing them changes every proposal.
              filterletter = "O";
              break;
          case SmoothingAlgorithm.MovingAverage:
               filterletter = "MA";
              break;
          case SmoothingAlgorithm.Gaussian:
               filterletter = "G";
               break;
          case SmoothingAlgorithm.SavitzkyGolay:
               filterletter = "SG";
               break;
          default:
              filterletter = "N";
              break;
        }//switch

        //construct the name
        format = (string.IsNullOrEmpty(this.Action.OriginalChannel) ? string.Empty : string.Format(Mivotor.Chromeleon.CommonControls.Properties.Resources.SmoothChannelNameProposal, this.Action.OriginalChannel,
          filterletter, this.Action.FilterSize.ToString("D3")));

        //assign to action
        this.m_tbResultChannel.Text = this.Action.ResultChannel = new StringValue(new TypeString(255, format));
        m_UpdatingChannelName = false;
      }
    } //NewChannelNameProposal

    #endregion private methods
    
  }//SmoothActionControl
}
