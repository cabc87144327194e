/*
 * A user control that edits where the discovery service is found, as a folder for file-based
 * access or a computer name for WCF-based access, along with push notifications, polling and its
 * interval, a default org unit and a required certificate version. UpdateProperties copies
 * DiscoveryAccess.Source into the controls, and the DiscoveryLocation property builds a new
 * location from them. The control handlers funnel into RaiseLocationChange, which raises
 * DiscoveryLocationChanged with a fresh location. ConfirmChanges checks the edits, showing a
 * message box on errors, and classifies them. Apply writes the location back to Source only when
 * it is not Invalid.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Discovery.Client;
using static Mivotor.Chromeleon.Discovery.Interfaces.Addressing;
using Mivotor.Chromeleon.UserInterface.DiscoveryControls.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  public partial class DiscoveryLocator : UserControl
  {
    /// <summary>
    /// Holds the DiscoveryLocationChanged subscribers; the event's add and remove accessors forward
    /// to it.
    /// </summary>
    private readonly DataEventManager<DiscoveryLocation> m_LocationChangedManager = new DataEventManager<DiscoveryLocation> ();
    /// <summary>
    /// Stays null until read or assigned; the getter then falls back to the ambient access.
    /// </summary>
    private IDiscoveryAccess m_DiscoveryAccess;

    public DiscoveryLocator ()
      : this (null)
    {
    }

    public DiscoveryLocator (IDiscoveryAccess discoveryAccess)
    {
      InitializeComponent ();
      // These replace the designer's 1..600 bounds, so the Interval setter clamps to the limits
      // defined by DiscoveryLocation.
      m_NumericUpDownInterval.Minimum = (decimal) DiscoveryLocation.MinimumPollingInterval.TotalSeconds;
      m_NumericUpDownInterval.Maximum = (decimal) DiscoveryLocation.MaximumPollingInterval.TotalSeconds;
      // A null argument equals the still-null field, so the setter skips loading; the explicit
      // call below still loads, and a non-null argument fills the controls twice.
      DiscoveryAccess = discoveryAccess;
      // The real bounds are set before loading, so the stored Value is kept within them.
      UpdateProperties ();
    }

    [Browsable (true)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Visible)]
    public event EventHandler<DataEventArgs<DiscoveryLocation>> DiscoveryLocationChanged
    {
      add {m_LocationChangedManager.Add (value);}
      remove {m_LocationChangedManager.Remove (value);}
    }

    public void Reset ()
    {
      UpdateProperties ();
    }

    /// <summary>
    /// Seeds the dialog with the current path. Factory types other than FileBased and WcfBased do
    /// nothing here.
    /// </summary>
    private void OnSelectPath (object sender, EventArgs e)
    {
      m_FolderBrowserDialog.SelectedPath = Path;

      switch (FactoryType)
      {
        case FactoryType.FileBased:
          if (DialogResult.OK == m_FolderBrowserDialog.ShowDialog (this))
          {
            // When the text actually changes, TextChanged also restarts the debounce timer, so the
            // event is raised again about a second later.
            Path = m_FolderBrowserDialog.SelectedPath;
            RaiseLocationChange ();
          }
          break;

        case FactoryType.WcfBased:
          using (var computerBrowser = new ComputerBrowserComponent ())
            if (DialogResult.OK == computerBrowser.Show (this, Resources.SelectDiscovery))
            {
              Path = computerBrowser.ComputerName;
              RaiseLocationChange ();
            }

          break;
      }
    }

    /// <summary>
    ///   The Discovery Access of the control is initialized with the Ambient Discovery Access.
    ///   To use a new DiscoveryAccess at runtime, retrieve it and assign it to the property.
    ///   Hide this property by design to prevent redundant serialization and invocation of the ambient Discovery Access.
    /// </summary>
    [Browsable (false)]
    [DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
    public IDiscoveryAccess DiscoveryAccess
    {
      get
      {
        if (m_DiscoveryAccess == null)
        {
          // Resolved once; later reads return this same initialized instance.
          m_DiscoveryAccess = Mivotor.Chromeleon.Discovery.Client.DiscoveryAccess.Ambient;
          m_DiscoveryAccess.Initialize (true);
        }
        return m_DiscoveryAccess;
      }
      set
      {
        // Assigning the same instance again leaves the user's unsaved edits in the controls.
        if (!ReferenceEquals (value, m_DiscoveryAccess))
        {
          m_DiscoveryAccess = value;
          UpdateProperties ();
        }
      }
    }

    private void UpdateProperties ()
    {
      // Workaround for designer performance
      // designer "Sites" at designtime, creating Ambient DiscoveryAccess connects to Discovery and prints a Timeout exception.
      if (!DesignMode)
      {
        var discoveryLocation = DiscoveryAccess.Source;
        Version = discoveryLocation.Version;
        Path = discoveryLocation.Path;
        FactoryType = discoveryLocation.FactoryType;
        ReceivingPush = discoveryLocation.ReceivingPush;
        Polling = discoveryLocation.Polling;
        Interval = discoveryLocation.PollingInterval;
        // An empty stored org unit is shown as the common org unit's name; the DiscoveryLocation
        // property maps that name back to an empty string.
        DefaultOrgUnit = string.IsNullOrEmpty (discoveryLocation.DefaultOrgUnit) ? OrgUnit.CommonOrgUnit.Name : discoveryLocation.DefaultOrgUnit;
        CertificateVersions = discoveryLocation.CertificateVersions;
      }
    }

    #region View

    protected FactoryType FactoryType { get; set; }

    protected string Path
    {
      get
      {
        switch (FactoryType)
        {
          case FactoryType.FileBased:
            // Only surrounding whitespace is removed, so " C:\\Data " reads as "C:\\Data".
            return m_ComboBoxPath.Text.Trim (); // XP Pro has no space allowed at the end of a path.

          case FactoryType.WcfBased:
            // For example, " \\\\srv01 " reads as "srv01". Unknown factory types yield an empty
            // path, which ConfirmChanges rejects.
            return m_ComboBoxPath.Text.TrimStart ('\\', '/', '.', ' ').Trim (); // remove any starting Universal Naming Characters

          default:
            return string.Empty;
        }
      }
      set {m_ComboBoxPath.Text = value;}
    }

    protected bool ReceivingPush
    {
      get {return m_CheckBoxPushNotifications.Checked;}
      set {m_CheckBoxPushNotifications.Checked = value;}
    }

    protected bool Polling
    {
      get {return m_CheckBoxPoll.Checked;}
      set {m_CheckBoxPoll.Checked = value;}
    }

    protected TimeSpan Interval
    {
      get {return TimeSpan.FromSeconds ((double) m_NumericUpDownInterval.Value);}
      set
      {
        // NumericUpDown.Value throws when set outside Minimum..Maximum, so the value is clamped
        // first to the bounds set in the constructor.
        var seconds = (decimal) value.TotalSeconds;
        // A stored interval above the maximum shows as the maximum, and saving afterwards writes
        // that clamped value.
        if (seconds > m_NumericUpDownInterval.Maximum)
          seconds = m_NumericUpDownInterval.Maximum;
        else if (seconds < m_NumericUpDownInterval.Minimum)
          seconds = m_NumericUpDownInterval.Minimum;

        m_NumericUpDownInterval.Value = seconds;
      }
    }

    protected string DefaultOrgUnit
    {
      get {return m_ComboBoxDefaultOrgUnit.Text;}
      set {m_ComboBoxDefaultOrgUnit.Text = value;}
    }

    protected CertificateVersions CertificateVersions
    {
      // An unchecked box maps to Both, so any stored value other than V2 becomes Both after a
      // round trip.
      get {return m_CheckBoxRequireSecurityV2.Checked ? CertificateVersions.V2 : CertificateVersions.Both;}
      set {m_CheckBoxRequireSecurityV2.Checked = value == CertificateVersions.V2;}
    }

    /// <summary>
    /// Never shown in a control; it is carried over from Source so the built location keeps it.
    /// </summary>
    protected Version Version { get; set; }

    public DiscoveryLocation DiscoveryLocation
    {
      get
      {
        // Builds a new object on each read.
        return new DiscoveryLocation (
          FactoryType,
          Path,
          ReceivingPush,
          Polling,
          Interval,
          DefaultOrgUnit == OrgUnit.CommonOrgUnit.Name ? string.Empty : DefaultOrgUnit)
        {
          CertificateVersions = CertificateVersions,
          Version = Version
        };
      }
    }

    /// <summary>
    /// The empty-path and no-update-method checks return at once. After that, file-based paths only
    /// need to exist and are never classified beyond Valid.
    /// </summary>
    public ChangeType ConfirmChanges ()
    {
      if (string.IsNullOrEmpty (Path))
      {
        MessageBox.Show (this, Resources.InvalidDiscoveryConfiguration, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return ChangeType.Invalid;
      }

      if (!ReceivingPush && !Polling)
      {
        MessageBox.Show (this, Resources.NoUpdateMethodConfigured, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return ChangeType.Invalid;
      }

      var changes = ChangeType.Valid;

      switch (FactoryType)
      {
        case FactoryType.FileBased:
          if (!Directory.Exists (Path))
          {
            changes = ChangeType.Invalid;
            MessageBox.Show (this, Resources.PathNotFoundMessage, Resources.PathNotFoundCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
          }
          break;

        case FactoryType.WcfBased:
          // Both names are resolved through DNS, so an alias such as a fully qualified name counts
          // as the same host when the resolved host names match.
          var address = UriHelper.DnsHostEntry (Path);
          if (address == null || address.AddressList == null || !address.AddressList.Any ())
          {
            changes = ChangeType.Invalid;
            MessageBox.Show (this, Resources.ComputerNotFoundMessage, Resources.ComputerNotFoundCaption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
          }
          else if (!string.IsNullOrEmpty (DiscoveryAccess.Source.Path))
          {
            var id = UriHelper.DnsHostEntry (DiscoveryAccess.Source.Path);
            if (id != null && id.HostName == address.HostName)
            {
              changes = ChangeType.Alias;
              if ((DefaultOrgUnit == OrgUnit.CommonOrgUnit.Name ? string.Empty : DefaultOrgUnit) != (DiscoveryAccess.Source.DefaultOrgUnit ?? string.Empty))
                changes = ChangeType.OrgUnit;
              else if (ReceivingPush != DiscoveryAccess.Source.ReceivingPush ||
                       Polling != DiscoveryAccess.Source.Polling ||
                       Interval != DiscoveryAccess.Source.PollingInterval)
                changes = ChangeType.ClientUpdates;
            }
          }
          break;
      }
      return changes;
    }

    /// <summary>
    /// Any error dialogs from ConfirmChanges are shown during this call, before anything is
    /// written.
    /// </summary>
    public bool Apply ()
    {
      if (ConfirmChanges () != ChangeType.Invalid)
      {
        DiscoveryAccess.Source = DiscoveryLocation;
        return true;
      }
      return false;
    }

    protected virtual void RaiseLocationChange ()
    {
      // A disabled control raises nothing. Clearing removes every error icon, including org unit
      // warnings.
      if (Enabled)
      {
        m_ErrorProvider.Clear ();
        m_LocationChangedManager.RaiseEvent (DiscoveryLocation, this);
      }
    }

    private void OnPathChanged (object sender, EventArgs e)
    {
      RaiseLocationChange ();
    }

    private void OnOrgUnitChanged (object sender, EventArgs e)
    {
      RaiseLocationChange ();
    }

    private void OnPushNotificationsChanged (object sender, EventArgs e)
    {
      RaiseLocationChange ();
    }

    private void OnPollingChanged (object sender, EventArgs e)
    {
      // The interval can be edited only while polling is on.
      m_NumericUpDownInterval.Enabled = m_CheckBoxPoll.Checked;
      RaiseLocationChange ();
    }

    private void OnIntervalChanged (object sender, EventArgs e)
    {
      RaiseLocationChange ();
    }

    /// <summary>
    /// The list is rebuilt from the recent paths each time it opens.
    /// </summary>
    private void OnPathDropDown (object sender, EventArgs e)
    {
      m_ComboBoxPath.Items.Clear ();
      if (DiscoveryLocation.RecentPaths.Any ())
        m_ComboBoxPath.Items.AddRange (DiscoveryLocation.RecentPaths.ToArray ());
    }

    private void OnDropDownOrgUnits (object sender, EventArgs e)
    {
      m_ComboBoxDefaultOrgUnit.Items.Clear ();

      try
      {
        using (new WaitCursor ())
        {
          // Queries the org units known at the current path, under a wait cursor, each time the
          // list opens.
          var orgUnits = LogonData.GetOrgUnitsOf (Path);
          if (orgUnits == null)
          {
            // A null result marks org units as unsupported: a warning is shown and only the common
            // org unit is offered. An empty result leaves the list empty.
            m_ErrorProvider.SetError (m_ComboBoxDefaultOrgUnit, Resources.OrgUnitsNotSupported);
            m_ComboBoxDefaultOrgUnit.Items.Add (OrgUnit.CommonOrgUnit.Name);
          }
          else
            if (orgUnits.Any ())
            m_ComboBoxDefaultOrgUnit.Items.AddRange (orgUnits.Select (item => item.Name).ToArray ());
        }
      }
      catch (CommunicationException)
      {
        // The error is attached to the path box, since the path could not be queried.
        m_ErrorProvider.SetError (m_ComboBoxPath, Resources.CannotQueryOrgUnits);
        m_ComboBoxDefaultOrgUnit.Items.Add (OrgUnit.CommonOrgUnit.Name);
      }
    }

    private void OnValidatingPath (object sender, CancelEventArgs e)
    {
      RaiseLocationChange ();
    }

    private void OnValidatingInterval (object sender, CancelEventArgs e)
    {
      RaiseLocationChange ();
    }

    private void OnValidatingOrgUnit (object sender, CancelEventArgs e)
    {
      RaiseLocationChange ();
    }

    #endregion // View

    #region Data issues

    public bool ShouldActiveControlValidateOnEnter
    {
      // True only for controls registered through SetValidateOnEnter, which are the path, org unit
      // and interval boxes.
      get {return ActiveControl != null && m_ValidateOnEnterProvider.GetValidateOnEnter (ActiveControl);}
    }

    public void ValidateOnEnter ()
    {
      RaiseLocationChange ();
    }

    #endregion // Data issues

    #region IP Address

    private void OnPathTextChanged (object sender, EventArgs e)
    {
      // Each keystroke restarts the 1000 ms timer, so typing "srv01" raises the change once, a
      // second after the last key.
      m_Timer.Stop ();
      m_ErrorProvider.Clear ();
      m_Timer.Start ();
    }

    private void OnTimerTick (object sender, EventArgs e)
    {
      m_Timer.Stop ();
      RaiseLocationChange ();
    }

    #endregion // IP Address

    private void OnCompatibilityChanged (object sender, EventArgs e)
    {
      RaiseLocationChange ();
    }

    /// <summary>
    /// ConfirmChanges returns the most specific kind it detects; Apply treats every value except
    /// Invalid as acceptable.
    /// </summary>
    public enum ChangeType
    {
      Invalid,
      Valid,
      Alias,
      OrgUnit,
      ClientUpdates
    }
  }
}
