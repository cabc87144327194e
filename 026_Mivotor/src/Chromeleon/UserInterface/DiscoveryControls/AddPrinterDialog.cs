using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Mivotor.Chromeleon.Common.PrintServer;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
  /// <summary>
  ///   A form that allows the user to select a printer and assign an alias name to the print server.
  /// </summary>
  public partial class AddPrinterDialog : Form
  {
    private readonly IEnumerable<PrinterInfo> m_InstalledPrinters;
    private readonly Dictionary<string, PrinterInfo> m_SharedPrinters;
    /// <summary>
    /// Characters that an alias may not contain; used for keystroke filtering, live feedback and
    /// final validation.
    /// </summary>
    private readonly Regex m_InvalidAliasChars = new Regex(@"[:?@=\\/%*]");
    /// <summary>
    /// Records which button started the close, because FormClosing cannot tell OK from Cancel by
    /// itself.
    /// </summary>
    private Button m_LastButton;
    private readonly string m_ServerName;
    private readonly string m_FixedAliasName;
    private readonly string m_PreviousPrinter;

    /// <summary>
    /// The alias name given to the print server by the user.
    /// </summary>
    public string Alias => m_textBoxAlias.Text;

    /// <summary>
    /// The printer selected
    /// </summary>
    public string Printer => m_listViewPrinters.SelectedItems[0].Text;

    #region Constructors for Designer and Unit Testing
    /// <summary>
    /// For designer and unit testing.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public AddPrinterDialog()
    {
      InitializeComponent();
    }
    #endregion

    /// <summary>
    /// Constructor used when creating a new printer.
    /// </summary>
    /// <param name="installedPrinters">
    /// A list of the printers installed on a selected print server.
    /// </param>
    /// <param name="sharedPrinters">
    /// A list of the printers that have already been shared.
    /// </param>
    /// <param name="serverName">
    /// The host name of the computer where the print server is installed.
    /// </param>
    /// <param name="orgUnit">
    /// The organizational unit associated with this dialog.
    /// </param>
    public AddPrinterDialog(IEnumerable<PrinterInfo> installedPrinters, Dictionary<string, PrinterInfo> sharedPrinters, string serverName, string orgUnit)
    {
      InitializeComponent();
      m_InstalledPrinters = installedPrinters;
      m_SharedPrinters = sharedPrinters;
      m_ServerName = serverName;
      m_TextBoxOrgUnit.Text = orgUnit;
    }

    /// <summary>
    /// Constructor used when editing an already existing printer.
    /// </summary>
    /// <param name="installedPrinters">
    /// A list of the printers installed on a selected print server.
    /// </param>
    /// <param name="previousPrinter">
    /// The name of the printer that is to be changed.
    /// </param>
    /// <param name="aliasName">
    /// The name of the alias that is to be changed.
    /// </param>
    /// <param name="serverName">
    /// The host name of the computer where the print server is installed.
    /// </param>
    /// <param name="orgUnit">
    /// The organizational unit associated with this dialog.
    /// </param>
    public AddPrinterDialog(IEnumerable<PrinterInfo> installedPrinters, string previousPrinter, string aliasName, 
                            string serverName, string orgUnit)
    {
      InitializeComponent();
      m_InstalledPrinters = installedPrinters;
      m_PreviousPrinter = previousPrinter;
      m_FixedAliasName = aliasName;
      m_ServerName = serverName;
      m_TextBoxOrgUnit.Text = orgUnit;
    }

    private void OnLoad(object sender, EventArgs e)
    {
      labelPrinters.Text = string.Format(Properties.Resources.AvailablePrinters, m_ServerName);
      foreach (PrinterInfo info in m_InstalledPrinters)
      {
        m_listViewPrinters.Items.Add(new ListViewItem(new[] { info.Name, info.Status}));
      }

      //  If an existing printer is being edited, the alias name cannot be edited.
      if (m_FixedAliasName == null)
      {
        Text = Properties.Resources.AddPrinterTitle;
      }
      else
      {
        m_textBoxAlias.Text = m_FixedAliasName;
        m_textBoxAlias.Enabled = false;
        Text = Properties.Resources.EditPrinterTitle;
        // Only a printer whose whole name equals m_PreviousPrinter is selected. If nothing matches,
        // no printer is preselected and validation asks for one.
        ListViewItem previousPrinterItem = null;
        foreach (ListViewItem item in m_listViewPrinters.Items)
        {
          if (string.Equals(item.Text, m_PreviousPrinter, StringComparison.OrdinalIgnoreCase))
          {
            previousPrinterItem = item;
            break;
          }
        }
        if (previousPrinterItem != null)
        {
          int index = m_listViewPrinters.Items.IndexOf(previousPrinterItem);
          if(index >= 0)
            m_listViewPrinters.Items[index].Selected = true;
        }
      }
    }

    /// <summary>
    /// Only an OK press is validated, so Cancel, Esc and the close box always close even with
    /// invalid input. ValidateChildren runs every child's Validating handler, so the alias and
    /// printer rules are checked here too.
    /// </summary>
    private void OnAddPrinterDialogFormClosing(object sender, FormClosingEventArgs e)
    {
      if (m_LastButton == buttonOK && !ValidateChildren())
      {
        e.Cancel = true; 
      }
    }

    /// <summary>
    /// The three checks are independent and do not return early, so the last failing one sets the
    /// error shown. An empty alias still goes on to the duplicate and character checks.
    /// </summary>
    private void OnTextBoxAliasValidating(object sender, CancelEventArgs e)
    {
      // In edit mode the alias is fixed and disabled, so neither uniqueness nor characters are
      // rechecked; the existing alias would otherwise match itself as a duplicate.
      if (m_FixedAliasName != null)
      {
        return;
      }
      string aliasValue = m_textBoxAlias.Text;
      if (aliasValue.Length == 0)
      {
        m_errorProviderAlias.ContainerControl.ActiveControl = m_textBoxAlias;
        m_errorProviderAlias.SetError(m_textBoxAlias, Properties.Resources.NoAliasEntered);
        e.Cancel = true;
      }
      if (IsDuplicate(aliasValue))
      {
        m_errorProviderAlias.ContainerControl.ActiveControl = m_textBoxAlias;
        m_errorProviderAlias.SetError(m_textBoxAlias, string.Format(Properties.Resources.DuplicateAliasEntered, aliasValue));
        e.Cancel = true;
      }
      // The KeyPress filter blocks typed characters only, so pasted text can still contain them.
      MatchCollection matches = m_InvalidAliasChars.Matches(m_textBoxAlias.Text);
      if (matches.Count > 0)
      {
        m_errorProviderAlias.ContainerControl.ActiveControl = m_textBoxAlias;
        m_errorProviderAlias.SetError(m_textBoxAlias, Properties.Resources.AliasContainsInvalidCharacters);
        e.Cancel = true;
      }
    }

    private void OnListViewPrintersValidating(object sender, CancelEventArgs e)
    {
      if (m_listViewPrinters.SelectedItems.Count == 0)
      {
        m_errorProviderPrinter.ContainerControl.ActiveControl = m_listViewPrinters;
        m_errorProviderPrinter.SetError(m_listViewPrinters, Properties.Resources.NoPrinterSelected);
        e.Cancel = true;
      }
    }
    
    private void OnListViewPrintersValidated(object sender, EventArgs e)
    {
      m_errorProviderPrinter.Clear();
    }

    private void OnTextBoxAliasValidated(object sender, EventArgs e)
    {
      m_errorProviderAlias.Clear();
    }

    private void OnButtonOkClick(object sender, EventArgs e)
    {
      m_LastButton = buttonOK;
    }

    private void OnButtonCancelClick(object sender, EventArgs e)
    {
      m_LastButton = buttonCancel;
    }

    private void OnTextBoxAliasKeyPress(object sender, KeyPressEventArgs e)
    {
      if (m_InvalidAliasChars.IsMatch(e.KeyChar.ToString()))
      {
        e.Handled = true;
      }
    }

    /// <summary>
    /// This only sets the error and never clears it; it is cleared once the alias passes Validating
    /// and Validated fires.
    /// </summary>
    private void OnTextBoxAliasTextChanged(object sender, EventArgs e)
    {
      MatchCollection matches = m_InvalidAliasChars.Matches(m_textBoxAlias.Text);
      if (matches.Count > 0)
      {
        m_errorProviderAlias.ContainerControl.ActiveControl = m_textBoxAlias;
        m_errorProviderAlias.SetError(m_textBoxAlias, Properties.Resources.AliasContainsInvalidCharacters);
      }
    }

    /// <summary>
    /// The comparison is ordinal and case-sensitive, so an alias differing only in case counts as
    /// unique. m_SharedPrinters is set only by the add constructor; this is reached only when
    /// m_FixedAliasName is null, which is the add path.
    /// </summary>
    private bool IsDuplicate(string alias)
    {
      bool isDuplicate = false;
      foreach (KeyValuePair<string, PrinterInfo> pair in m_SharedPrinters)
      {
        PrinterInfo printerInfo = pair.Value;
        if (printerInfo.Alias == alias)
        {
          isDuplicate = true;
          break; 
        }
      }
      return isDuplicate;
    }

    private void DisplayHelpTopic()
    {
      m_SimpleHelpManagerProvider.Manager.DisplayTopicId(this, m_FixedAliasName == null ?
                                                                    HelpTopicId.PrinterManagementTab_AddPrinter_Dialog :
                                                                    HelpTopicId.PrinterManagementTab_EditPrinter_Dialog);
    }

    private void OnHelpButtonClicked(object sender, CancelEventArgs e)
    {
      DisplayHelpTopic();
      // Cancelling stops the default help-cursor mode after our topic is shown.
      e.Cancel = true;
    }

    private void OnHelpRequested(object sender, HelpEventArgs hlpevent)
    {
      DisplayHelpTopic();
    }

    /// <summary>
    /// Closes the form if ESC key is pressed.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData)
    {
      // Esc is handled only with no modifier held, and Close goes through FormClosing, where it is
      // not validated because m_LastButton is not OK.
      if (Control.ModifierKeys == 0 && keyData == Keys.Escape)
      {
        Close();
        return true;
      }
      return base.ProcessDialogKey(keyData);
    }
  }
}
