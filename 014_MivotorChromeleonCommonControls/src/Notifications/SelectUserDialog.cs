#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Common.Controls;

#endregion

namespace Mivotor.Chromeleon.CommonControls.Notifications
{
  public partial class SelectUserDialog : Form
  {
    /// <summary>
    /// This list is cleared and refilled in place, so a reference taken from SelectedUsers stays
    /// current.
    /// </summary>
    private readonly List<UserData> m_SelectedUsers = new List<UserData>();

    private bool m_OrgUnitsEnabled;
    private Guid m_OrgUnitFilter;

    #region Constructor and disposal

    public SelectUserDialog()
    {
      InitializeComponent();
      // This fills the combo and selects a unit, which raises SelectedIndexChanged before OnLoad.
      // That handler replaces the filter read from LogonData with the selected unit's ID and loads
      // the list.
      UpdateOrgUnitFilter();
    }

    #endregion // Constructor and disposal

    #region Public properties

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IEnumerable<UserData> AllUsers
    {
      get
      {
        // In design mode an empty list is returned so the designer never reads LogonData. A null
        // address is rejected before validation, and addresses may be a ';'-separated list.
        return DesignMode ? new List<UserData>() : new List<UserData>(
          LogonData.UserList.Where(user => user.EmailAddress != null && EmailNotificationHelper.IsValidEmailAddressList(user.EmailAddress, false, ';')));
      }
    }

    /// <summary>
    /// Returns the selected users or empty list if the required data could not be accessed.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public List<UserData> SelectedUsers { get { return m_SelectedUsers; } }

    private OrgUnit SelectedOrgUnit
    {
      get
      {
        OrgUnitComboItem comboItem = comboBoxAdvSelectOrgUnit.SelectedItem as OrgUnitComboItem;
        // With nothing selected, the common unit is reported.
        return (comboItem != null) ? comboItem.OrgUnit : OrgUnit.CommonOrgUnit;
      }
      set
      {
        // A null value selects the common unit. If no item has a matching ID, the current
        // selection stays.
        OrgUnit unit = value ?? OrgUnit.CommonOrgUnit;
        foreach (OrgUnitComboItem item in comboBoxAdvSelectOrgUnit.Items)
        {
          if (item.OrgUnit.Id != unit.Id)
            continue; // Continue if org unit ID doesn't match with the org unit of the selected item.

          comboBoxAdvSelectOrgUnit.SelectedItem = item; // Org unit ID match select the current item and move ahead.
          break;
        }
      }
    }

    #endregion // Public properties

    #region Public API

    private void AddUsersToList(List<UserItem> list)
    {
      // Add all users that match the active org unit filter.
      list.AddRange(AllUsers
        .Where(user => !m_OrgUnitsEnabled || user.OrgUnit == m_OrgUnitFilter)
        .Select(user => new UserItem(user)));
    }

    private void UpdateSelectionFromListBox()
    {
      // Clear existing selection
      SelectedUsers.Clear();

      // Set selected items
      foreach (UserItem item in richListBoxUserAndGroups.SelectedItems)
        SelectedUsers.Add(item.User);

      // Update list box selection from 'this.SelectedUsers'
      UpdateListBoxFromSelection();

      // Update UI
      buttonAdvOK.Enabled = SelectedUsers != null && SelectedUsers.Count > 0;
    }

    private void UpdateListBoxFromSelection()
    {
      bool refresh = false;
      foreach (UserItem item in richListBoxUserAndGroups.Items)
      {
        // Mark the item as selected if its user is part of the selection.
        bool currentSelected = m_SelectedUsers.Contains(item.User);
        if (item.Selected != currentSelected)
        {
          item.Selected = currentSelected;
          refresh = true;
        }
      }

      // Setting 'item.Selected' does not repaint the list box, so redraw it if any item has changed.
      if (refresh)
        richListBoxUserAndGroups.Invalidate();
    }

    private void LoadItemsToList()
    {
      // Clears list box first
      richListBoxUserAndGroups.Items.Clear();

      // Create full list of users based on the active filter (if present).
      var items = new List<UserItem>();
      AddUsersToList(items);

      // Sort items by name
      items.Sort(UserItem.CreateComparer());

      // Add items sorted to the list box
      foreach (var item in items)
        richListBoxUserAndGroups.Items.Add(item);

      // Update list box selection with 'SelectedUsers' values
      UpdateListBoxFromSelection();
    }

    #endregion // Public API

    #region Private methods and event handlers

    private void UpdateOrgUnitFilter()
    {
      m_OrgUnitsEnabled = LogonData.AreOrgUnitsEnabled;
      m_OrgUnitFilter = LogonData.ActiveOrgUnitId;

      comboBoxAdvSelectOrgUnit.Visible = m_OrgUnitsEnabled;

      if (m_OrgUnitsEnabled)
      {
        // Fill org unit filter combobox only once.
        if (comboBoxAdvSelectOrgUnit.Items.Count > 0)
          return;

        Guid activeOrgUnitId = LogonData.ActiveOrgUnitId;
        // An active unit equal to the common unit's ID counts as an administrator logon, which may
        // pick any unit.
        bool isAdmin = activeOrgUnitId == OrgUnit.CommonOrgUnit.Id; // Admin is logged on.

        foreach (OrgUnit unit in LogonData.OrgUnits)
        {
          if (!isAdmin)
          {
            // Non-administrators see only the common unit and their own active unit.
            if (!unit.IsCommonOrgUnit &&
                unit.Id != activeOrgUnitId)
              continue;
          }

          comboBoxAdvSelectOrgUnit.Items.Add(new OrgUnitComboItem(unit));
        }

        // Show the list of users for the currently logged on org unit.
        SelectedOrgUnit = LogonData.ActiveOrgUnit;
      }
      else
      {
        // Make the user list box have the same size as the one with the org unit filter combobox so it can
        // hold more items.
        richListBoxUserAndGroups.Height += comboBoxAdvSelectOrgUnit.Height;
        // With the combo hidden, the list box grows upward into its space, keeping its bottom edge
        // where it was.
        richListBoxUserAndGroups.Top -= comboBoxAdvSelectOrgUnit.Height;
      }
    }

    protected override void OnLoad(EventArgs e)
    {
      // Fill the list box with the sorted users.
      LoadItemsToList();
    }

    # region Interface Behaviors

    private void comboBoxAdvSelectOrgUnit_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Read the ID from the combo rather than LogonData, because the combo may hold a unit other
      // than the active one.
      m_OrgUnitFilter = SelectedOrgUnit.Id;
      // Selection is cleared before the reload, so the reload shows no users as selected.
      SelectedUsers.Clear();
      LoadItemsToList();
      buttonAdvOK.Enabled = SelectedUsers.Count > 0;
    }

    private void richListBoxUserAndGroups_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Update selection based off the choices made by the user.
      UpdateSelectionFromListBox();
    }

    private void richListBoxUserAndGroups_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      UpdateSelectionFromListBox();

      if (SelectedUsers != null)
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    private void buttonAdvOK_Click(object sender, EventArgs e)
    {
      if (SelectedUsers != null)
        DialogResult = System.Windows.Forms.DialogResult.OK;
    }
    #endregion //Interface Behaviors

    #endregion // Private methods and event handlers

    #region Private Class - UserItem

    class UserItem : OutlookStyleRichListBoxItem
    {
      #region Public properties, Constructor

      public UserData User { get; private set; }

      public UserItem(UserData user)
        : base()
      {
        User = user;

        Image = Resources.CmUser_User_16x16;
        Text = user.Name;
      }

      #endregion // Public properties, Constructor

      #region Comparer

      public static IComparer<UserItem> CreateComparer()
      {
        return new UserComparer();
      }

      private class UserComparer : IComparer<UserItem>
      {
        public int Compare(UserItem x, UserItem y)
        {
          // Null items sort before all others.
          if (x == null && y == null)
            return 0;
          else if (x == null)
            return -1;
          else if (y == null)
            return 1;

          // Names are compared case-insensitively under the current culture.
          return string.Compare(x.User.Name, y.User.Name, true, CultureInfo.CurrentCulture);
        }
      }

      #endregion // Comparer
    }

    #endregion // Private Class - UserItem

    #region Private Class - OrgUnitComboItem

    private class OrgUnitComboItem
    {
      private readonly OrgUnit m_OrgUnit;

      #region Public properties, Constructor

      public OrgUnitComboItem(OrgUnit unit)
      {
        // A null unit is stored as the common unit, so OrgUnit is never null.
        m_OrgUnit = unit ?? OrgUnit.CommonOrgUnit;
      }

      public OrgUnit OrgUnit { get { return m_OrgUnit; } }

      #endregion // Public properties, Constructor

      public override string ToString()
      {
        string name = m_OrgUnit.Name ?? string.Empty;
        return string.Format(CultureInfo.CurrentCulture, Resources.COMBOITEM_ORGUNIT, name);
      }
    }
    #endregion // Private Class - OrgUnitComboItem
  }
}
