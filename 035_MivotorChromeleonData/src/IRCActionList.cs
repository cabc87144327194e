/*
 * Holds an ordered, bindable list of IRC actions and renders it as comma-separated text. It feeds
 * each action, in list order, to a hash writer and to a formatted serialization target. Update
 * brings this list in line with another one: when the counts match it updates entries in place or
 * swaps in clones, and otherwise it rebuilds the list from clones.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data.Properties;
using Mivotor.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data {
  public class IRCActionList : BindingList<IRCAction>, IHashable, ISupportUpdate<IRCActionList>, ICmFormattedSerializable {
    #region ToString
    /// <summary>
    /// An empty list returns the resource text for no actions; otherwise the names are joined, so
    /// actions named A and B give "A, B".
    /// </summary>
    public override string ToString() {
      StringValue s = new StringValue();
      s.Value = ProcessingMethodResources.IRC_NoActions;
      if (Items.Count > 0) {
        StringBuilder sb = new StringBuilder();
        foreach (IRCAction action in Items) {
          sb.Append((string)action.Name);
          sb.Append(", ");
        }
        // Drops the trailing ", " after the last name; this only runs when at least one item was
        // appended, so the length is at least 2.
        sb.Remove(sb.Length - 2, 2);
        s.Value = sb.ToString();
      }
      return (string)s;
    }

    public string ToDetailedString() {
      StringValue s = new StringValue();
      s.Value = ProcessingMethodResources.IRC_NoActions;
      if (Items.Count > 0) {
        StringBuilder sb = new StringBuilder();
        foreach (IRCAction action in Items) {
          sb.Append(action.ToDetailedString());
          sb.Append(", ");
        }
        sb.Remove(sb.Length - 2, 2);
        s.Value = sb.ToString();
      }
      return (string)s;
    }
    #endregion
    #region Implementation of IHashable
    public void AddToHash(IHashWriter writer) {
      foreach (IRCAction action in this.Items) {
        writer.WriteObject(action);
      }
    }
    #endregion

    #region Implementation of ISupportUpdate<IRCActionList>
    public void Update(IRCActionList otherActions) {
      // Equal counts keep the existing objects where the types match, updating each one from the
      // entry at the same index.
      if (this.Count == otherActions.Count) {
        for (int i = 0; i < otherActions.Count; i++) {
          IRCAction eventAction = this.Items[i];
          IRCAction expandedEventAction = otherActions[i];
          if (eventAction.GetType() == expandedEventAction.GetType()) {
            eventAction.Update(expandedEventAction);
          }
          else {
            // A type mismatch cannot be updated in place, so the entry at this index is replaced
            // by a clone of the other list's instance.
            this.RemoveAt(i);
            this.Insert(i, otherActions[i].Clone() as IRCAction);
          }
        }
        return;
      }
      // Differing counts discard all current entries and refill the list with clones, in the other
      // list's order.
      this.Clear();
      foreach (IRCAction action in otherActions) {
        this.Add(action.Clone() as IRCAction);
      }
    }
    #endregion
    #region Implementation of ICmFormattedSerializable
    public void WriteTo(ICmFormattedSerializationTarget target) {
      foreach (IRCAction action in this.Items) {
        // Each action is written under its name as the key.
        target.WriteObject(action.Name.ToString(), action);
      }
    }
    #endregion
  }
}
