using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// Asks the user what to do with an item that exists already at the destination of a copy,
    /// paste or restore: copy over it, skip it or cancel, optionally for all further conflicts.
    /// The progress dialog of the operation is hidden while the question is shown.
    /// </summary>
    public class ConflictResolver
    {
        private readonly IWin32Window m_Owner;

        public ConflictResolver(IWin32Window owner)
        {
            m_Owner = owner;
        }

        /// <summary>The operation's progress dialog, hidden while a question is shown.</summary>
        public ShellProgressDialog ProgressDialog { get; set; }

        /// <summary>Whether the last answer applies to all further conflicts.</summary>
        public bool ApplyToAll { get; private set; }

        /// <summary>Copy over the existing item, skip it, or cancel.</summary>
        public ConflictResult ResolveDuplicate(IDataItem existingItem)
        {
            return Ask(string.Format("The destination already contains an item named \"{0}\" ({1}).", existingItem.Name, ParentOf(existingItem)),
                "Do you want to replace it?", true);
        }

        /// <summary>The existing item cannot be replaced: skip it, or cancel.</summary>
        public ConflictResult ResolveReadOnlyDuplicate(IDataItem existingItem)
        {
            return Ask(string.Format("The destination already contains an item named \"{0}\" ({1}). It is read-only and cannot be replaced.", existingItem.Name, ParentOf(existingItem)),
                "Do you want to skip it?", false);
        }

        /// <summary>The existing sequence is locked down and cannot be replaced: skip it, or cancel.</summary>
        public ConflictResult ResolveRestrictedDuplicateSequence(ISequence existingSequence, LockedDownState state)
        {
            return Ask(string.Format("The destination already contains the sequence \"{0}\" ({1}). It cannot be replaced now ({2}).", existingSequence.Name, ParentOf(existingSequence), state),
                "Do you want to skip it?", false);
        }

        private static string ParentOf(IDataItem item)
        {
            var parent = item.Parent;
            return parent == null ? string.Empty : System.Uri.UnescapeDataString(parent.Url.ToString());
        }

        private ConflictResult Ask(string message, string question, bool canCopy)
        {
            bool wasVisible = ProgressDialog != null && ProgressDialog.IsVisible;
            if (ProgressDialog != null)
                ProgressDialog.IsVisible = false;
            try
            {
                using (var form = new Form { Text = "Item Exists", FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false,
                    ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(420, 130) })
                {
                    var text = new Label { Text = message + "\n" + question, Location = new Point(12, 12), Size = new Size(396, 56) };
                    var all = new CheckBox { Text = "Do this for all conflicts", Location = new Point(12, 70), Size = new Size(396, 22) };
                    var copy = new Button { Text = "Replace", DialogResult = DialogResult.Yes, Location = new Point(171, 98), Size = new Size(75, 25), Enabled = canCopy };
                    var skip = new Button { Text = "Skip", DialogResult = DialogResult.No, Location = new Point(252, 98), Size = new Size(75, 25) };
                    var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 98), Size = new Size(75, 25) };
                    form.Controls.AddRange(new Control[] { text, all, copy, skip, cancel });
                    form.AcceptButton = canCopy ? copy : skip;
                    form.CancelButton = cancel;
                    DialogResult answer = form.ShowDialog(m_Owner);
                    ApplyToAll = all.Checked;
                    return answer == DialogResult.Yes ? ConflictResult.Copy : answer == DialogResult.No ? ConflictResult.Skip : ConflictResult.Cancel;
                }
            }
            finally
            {
                if (ProgressDialog != null)
                    ProgressDialog.IsVisible = wasVisible;
            }
        }
    }
}
