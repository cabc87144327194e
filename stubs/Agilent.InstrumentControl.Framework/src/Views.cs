// Stands in for the instrument vendor's control framework views: StatusUI shows the status of the simulated
// instrument's modules (the status XML of Control.UploadStatus) and switches a module on or off through the
// host's direct control path; SoftConfigUI edits the modules' display names in a configuration (see
// Configuration.cs for its form) and tells when the user changed something.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Agilent.InstrumentControl.Interface;

namespace Agilent.InstrumentControl.Framework
{
  public class StatusUI : UserControl, IICDataServiceConsumer, IICDirectControlServiceConsumer, IICInit,
    IICConfigHandling, IICStatusHandling, IICSoftConfigHandling
  {
    private readonly Label m_State = new Label { Dock = DockStyle.Top, Name = "State" };
    private readonly ListView m_Values = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = false, Name = "Values" };
    private readonly Button m_Power = new Button { Dock = DockStyle.Bottom, Text = "Switch on/off", Name = "Power" };
    private readonly Dictionary<string, string> m_Names = new Dictionary<string, string>();
    private IICDataService m_DataService;
    private IICDirectControlService m_DirectControl;
    private string m_Configuration;
    private string m_Status;

    public StatusUI()
    {
      m_Values.Columns.Add("Module", 150);
      m_Values.Columns.Add("Value", 150);
      m_Values.Columns.Add("Setting", 150);
      m_Power.Click += (s, e) => SwitchPower();
      Controls.Add(m_Values);
      Controls.Add(m_State);
      Controls.Add(m_Power);
    }

    public void SetDataService(IICDataService dataService) { m_DataService = dataService; }
    public void SetDirectControlService(IICDirectControlService directControlService) { m_DirectControl = directControlService; }

    /// <summary>Shows the status the driver holds now.</summary>
    public void EndInit()
    {
      var channel = m_DataService as IICSendReceiveService;
      if (channel != null)
        Status = channel.SendReceive("PollingUpdateStatus");
    }

    /// <summary>The modules whose names the rows show.</summary>
    public string Configuration
    {
      get { return m_Configuration; }
      set
      {
        m_Configuration = value;
        m_Names.Clear();
        if (!string.IsNullOrEmpty(value))
          foreach (XmlNode module in Xml.Load(value).SelectNodes("//Module"))
            m_Names[Xml.Text(module, "DeviceID")] = Xml.Text(module, "DisplayName", Xml.Text(module, "DeviceID"));
        OnUI(Show);
      }
    }

    /// <summary>A changed configuration; empty while the driver has none.</summary>
    public void UpdateConfiguration(string configuration)
    {
      if (!string.IsNullOrEmpty(configuration))
        Configuration = configuration;
    }

    /// <summary>&lt;Status Connection="" Run=""&gt;&lt;Value Device="" ID=""&gt;...&lt;/Value&gt;...&lt;/Status&gt;</summary>
    public string Status
    {
      get { return m_Status; }
      set { m_Status = value; OnUI(Show); }
    }

    /// <summary>
    /// Shows a change on the thread of the control's window, without waiting for it; before the window exists, what
    /// has changed is shown once the window is made (so no window is made on a worker thread, whose end would leave
    /// every later change waiting).
    /// </summary>
    private void OnUI(Action action)
    {
      if (!IsHandleCreated)
        return;
      if (InvokeRequired)
        BeginInvoke(action);
      else
        action();
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      Show();
    }

    private string NameOf(string deviceID)
    {
      string name;
      return m_Names.TryGetValue(deviceID, out name) ? name : deviceID;
    }

    private void Show()
    {
      m_Values.BeginUpdate();
      m_Values.Items.Clear();
      if (string.IsNullOrEmpty(m_Status))
        m_State.Text = "No status";
      else
      {
        XmlElement root = Xml.Load(m_Status).DocumentElement;
        m_State.Text = Xml.Text(root, "Connection") + ", " + Xml.Text(root, "Run");
        foreach (XmlNode value in root.SelectNodes("Value"))
          m_Values.Items.Add(new ListViewItem(new[] { NameOf(Xml.Text(value, "Device")), Xml.Text(value, "ID"), value.InnerText })
            { Tag = Xml.Text(value, "Device") });
      }
      m_Values.EndUpdate();
    }

    /// <summary>Switches the module of the selected row on or off and shows the power it then has.</summary>
    private void SwitchPower()
    {
      if (m_DirectControl == null || m_Values.SelectedItems.Count == 0)
        return;
      var device = (string)m_Values.SelectedItems[0].Tag;
      string power = null;
      foreach (ListViewItem item in m_Values.Items)
        if ((string)item.Tag == device && item.SubItems[1].Text == "Power")
          power = item.SubItems[2].Text;
      string answer = m_DirectControl.DoDirectControl("SET " + device + " Power " + (power == "On" ? "Off" : "On"));
      if (answer != "OK")
      {
        m_State.Text = answer;
        return;
      }
      power = m_DirectControl.DoDirectControl("GET " + device + " Power");
      foreach (ListViewItem item in m_Values.Items)
        if ((string)item.Tag == device && item.SubItems[1].Text == "Power")
          item.SubItems[2].Text = power;
    }
  }

  public class SoftConfigUI : UserControl, IICDataServiceConsumer, IICDirectControlServiceConsumer, IICInit,
    IICConfigHandling, IICUIDataHandling
  {
    private readonly DataGridView m_Modules = new DataGridView
    {
      Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, ReadOnly = true, Name = "Modules"
    };
    private XmlDocument m_Configuration;
    private bool m_Loading;

    public event DirtyEventHandler DirtyEvent;

    public SoftConfigUI()
    {
      m_Modules.Columns.Add("DeviceID", "Module");
      m_Modules.Columns.Add("ModuleType", "Type");
      m_Modules.Columns.Add("DisplayName", "Display name");
      m_Modules.CellValueChanged += (s, e) =>
      {
        if (!m_Loading && DirtyEvent != null)
          DirtyEvent(this, EventArgs.Empty);
      };
      Controls.Add(m_Modules);
    }

    public void SetDataService(IICDataService dataService) { }
    public void SetDirectControlService(IICDirectControlService directControlService) { }

    /// <summary>The display names become editable.</summary>
    public void EndInit()
    {
      m_Modules.ReadOnly = false;
      m_Modules.Columns[0].ReadOnly = m_Modules.Columns[1].ReadOnly = true;
    }

    /// <summary>The configuration with the display names as edited.</summary>
    public string Configuration
    {
      get
      {
        if (m_Configuration == null)
          return string.Empty;
        foreach (DataGridViewRow row in m_Modules.Rows)
          ((XmlElement)row.Tag).SetAttribute("DisplayName", Convert.ToString(row.Cells[2].Value));
        return m_Configuration.OuterXml;
      }
      set
      {
        m_Configuration = string.IsNullOrEmpty(value) ? null : Xml.Load(value);
        m_Loading = true;
        m_Modules.Rows.Clear();
        if (m_Configuration != null)
          foreach (XmlElement module in m_Configuration.SelectNodes("//Module"))
            m_Modules.Rows[m_Modules.Rows.Add(Xml.Text(module, "DeviceID"), Xml.Text(module, "ModuleType"), Xml.Text(module, "DisplayName"))].Tag = module;
        m_Loading = false;
      }
    }
  }
}
