/*
 * A WinForms panel that edits a history report table's user filter: all users, only the checked
 * users, or all but the checked users. DoLoadDataToControls merges the stored user names with
 * LogonData's user list into a sorted checked list. Radio changes send the filter at once through
 * SetCurrentlySelectedUserFilter, while check toggles restart an 800 ms timer whose tick sends it.
 * Handlers ignore events while Initializing or when ChangeCommandTarget is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.LogicUtil;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.Cm6History
{
  public class PropertiesUser : PropertiesControl
  {
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.CheckedListBox checkedListBoxUsers;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.RadioButton radioButtonAllButSelectedUsers;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.RadioButton radioButtonSelectedUsers;
    private System.Windows.Forms.RadioButton radioButtonAllUsers;
    private System.Windows.Forms.Timer timerDelayedChange;

    public PropertiesUser()
    {
      InitializeComponent();
      // No radio button is checked after InitializeComponent, so the list starts disabled.
      EnableDisableControls();
    }

    /// <summary>
    /// A null props or null Users falls back to a default UserFilter, and the radio buttons then
    /// reflect that default. Entries are keyed by ToUpperInvariant, so names that differ only in
    /// case become one entry.
    /// </summary>
    internal override void DoLoadDataToControls(Cm6HistoryReportTableProperties props)
    {
      base.DoLoadDataToControls(props);

      Cm6HistoryReportTableProperties.UserFilter userFilter = null;
      if (props != null)
        userFilter = props.Users;
      if (userFilter == null)
        userFilter = new Cm6HistoryReportTableProperties.UserFilter();

      radioButtonAllUsers.Checked = userFilter.ShowAll;
      radioButtonSelectedUsers.Checked = !userFilter.ShowAll && !userFilter.UserListIsExluding;
      radioButtonAllButSelectedUsers.Checked = !userFilter.ShowAll && userFilter.UserListIsExluding;

      var itemsToAdd = new Dictionary<string, UserListBoxItem>();
      var toCheck = new Dictionary<string, int>();
      foreach (string userName in userFilter.UserList)
      {
        string key = userName.ToUpperInvariant();
        var item = new UserListBoxItem();
        item.UserName = userName;
        item.UserNameKey = key;
        item.DisplayName = userName;
        itemsToAdd[key] = item;
        toCheck[key] = 1;
      }

      // A logon user whose key matches a stored name replaces that entry to show
      // ToCombinedString(), and toCheck keeps it checked. For example, stored "op1" and logon user
      // "OP1" give one checked entry with the combined display text.
      foreach (UserData ud in LogonData.UserList)
      {
        string userName = ud.Name;
        string key = userName.ToUpperInvariant();
        string displayName = ud.ToCombinedString();

        var item = new UserListBoxItem();
        item.UserName = userName;
        item.UserNameKey = key;
        item.DisplayName = displayName;
        itemsToAdd[key] = item;
      }

      {
        // Existing entries are kept and only rechecked, so listed users missing from the stored
        // list end up unchecked. Each matched key is removed from itemsToAdd, so only new names
        // are appended.
        int countOld = checkedListBoxUsers.Items.Count;
        for (int i = 0; i < countOld; i++)
        {
          var item = checkedListBoxUsers.Items[i] as UserListBoxItem;
          if (item != null)
          {
            string key = item.UserNameKey;
            bool check = toCheck.ContainsKey(key);
            checkedListBoxUsers.SetItemChecked(i, check);
            itemsToAdd.Remove(key);
          }
        }
        // Because the list is Sorted, appended items take their sorted place by ToString.
        foreach (var userName in itemsToAdd.Keys)
        {
          var item = itemsToAdd[userName];
          bool check = toCheck.ContainsKey(userName);
          checkedListBoxUsers.Items.Add(item, check);
        }
        EnableDisableControls();
      }
    }


    /// <summary>
    /// "All users" sends a default UserFilter. Otherwise the checked entries' UserName (not their
    /// display text) goes into a filter that is marked excluding for the all-but mode.
    /// </summary>
    private void SetCurrentlySelectedUserFilter()
    {
      if (radioButtonAllUsers.Checked)
      {
        var newFilter = new Cm6HistoryReportTableProperties.UserFilter();
        Commands.SetUserFilter(newFilter);
        return;
      }

      bool makeAExcludingOfB;
      if (radioButtonSelectedUsers.Checked)
        makeAExcludingOfB = false;
      else if (radioButtonAllButSelectedUsers.Checked)
        makeAExcludingOfB = true;
      else
        return; // should not be possible

      var selectedUsers = new List<string>();
      foreach (UserListBoxItem item in checkedListBoxUsers.CheckedItems)
      {
        selectedUsers.Add(item.UserName);
      }

      var userFilter = new Cm6HistoryReportTableProperties.UserFilter(selectedUsers, makeAExcludingOfB);

      Commands.SetUserFilter(userFilter);
    }

    private void EnableDisableControls()
    {
      bool enable = radioButtonSelectedUsers.Checked || radioButtonAllButSelectedUsers.Checked;
      checkedListBoxUsers.Enabled = enable;
    }

    private void FillUserList()
    {

    }

    /// <summary>
    /// Sent immediately, without the debounce used for check toggles.
    /// </summary>
    private void radioButton_CheckedChanged(object sender, EventArgs e)
    {
      if (Initializing || ChangeCommandTarget == null)
        return;

      SetCurrentlySelectedUserFilter();
      EnableDisableControls();
    }

    private void timerDelayedChange_Tick(object sender, EventArgs e)
    {
      timerDelayedChange.Stop();
      SetCurrentlySelectedUserFilter();
    }

    /// <summary>
    /// ItemCheck fires before the check state changes, so CheckedItems would not include this
    /// toggle yet. Deferring to the timer tick reads the updated state and merges rapid toggles.
    /// </summary>
    private void checkedListBoxUsers_ItemCheck(object sender, ItemCheckEventArgs e)
    {
      if (Initializing || ChangeCommandTarget == null)
        return;

      timerDelayedChange.Stop();
      timerDelayedChange.Start();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesUser));
      this.label2 = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.checkedListBoxUsers = new System.Windows.Forms.CheckedListBox();
      this.label3 = new System.Windows.Forms.Label();
      this.radioButtonAllButSelectedUsers = new System.Windows.Forms.RadioButton();
      this.label1 = new System.Windows.Forms.Label();
      this.radioButtonSelectedUsers = new System.Windows.Forms.RadioButton();
      this.radioButtonAllUsers = new System.Windows.Forms.RadioButton();
      this.timerDelayedChange = new System.Windows.Forms.Timer(this.components);
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // panel1
      // 
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Controls.Add(this.checkedListBoxUsers);
      this.panel1.Controls.Add(this.label3);
      this.panel1.Controls.Add(this.radioButtonAllButSelectedUsers);
      this.panel1.Controls.Add(this.label1);
      this.panel1.Controls.Add(this.radioButtonSelectedUsers);
      this.panel1.Controls.Add(this.radioButtonAllUsers);
      this.panel1.Name = "panel1";
      // 
      // checkedListBoxUsers
      // 
      resources.ApplyResources(this.checkedListBoxUsers, "checkedListBoxUsers");
      this.checkedListBoxUsers.CheckOnClick = true;
      this.checkedListBoxUsers.Name = "checkedListBoxUsers";
      this.checkedListBoxUsers.Sorted = true;
      this.checkedListBoxUsers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxUsers_ItemCheck);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // radioButtonAllButSelectedUsers
      // 
      resources.ApplyResources(this.radioButtonAllButSelectedUsers, "radioButtonAllButSelectedUsers");
      this.radioButtonAllButSelectedUsers.Name = "radioButtonAllButSelectedUsers";
      this.radioButtonAllButSelectedUsers.TabStop = true;
      this.radioButtonAllButSelectedUsers.UseVisualStyleBackColor = true;
      this.radioButtonAllButSelectedUsers.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // radioButtonSelectedUsers
      // 
      resources.ApplyResources(this.radioButtonSelectedUsers, "radioButtonSelectedUsers");
      this.radioButtonSelectedUsers.Name = "radioButtonSelectedUsers";
      this.radioButtonSelectedUsers.TabStop = true;
      this.radioButtonSelectedUsers.UseVisualStyleBackColor = true;
      this.radioButtonSelectedUsers.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // radioButtonAllUsers
      // 
      resources.ApplyResources(this.radioButtonAllUsers, "radioButtonAllUsers");
      this.radioButtonAllUsers.Name = "radioButtonAllUsers";
      this.radioButtonAllUsers.TabStop = true;
      this.radioButtonAllUsers.UseVisualStyleBackColor = true;
      this.radioButtonAllUsers.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
      // 
      // timerDelayedChange
      // 
      this.timerDelayedChange.Interval = 800;
      this.timerDelayedChange.Tick += new System.EventHandler(this.timerDelayedChange_Tick);
      // 
      // PropertiesUser
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.label2);
      this.Name = "PropertiesUser";
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// List entry that holds the real user name used in the filter, the uppercase key used for
    /// matching, and the display text that ToString returns for the list.
    /// </summary>
    private sealed class UserListBoxItem
    {
      public string UserNameKey { get; set; }
      public string UserName { get; set; }
      public string DisplayName { get; set; }
      public override string ToString()
      {
        return DisplayName ?? UserName ?? String.Empty;
      }
    }


  }
}
