/*
 * Implements IUIService for a property grid so that type editors open dialogs and message boxes
 * owned by the window that holds the grid. Every dialog and message goes through Owner, which is
 * the grid's form or the grid itself. Component editors and tool windows are refused, and the
 * dirty flag is ignored.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// Lets the property grid's editors show dialogs and messages owned by the grid's form.
    /// </summary>
    internal class PropertyGridUiService : IUIService
    {
        private readonly PropertyGrid m_Grid;
        private readonly Hashtable m_Styles = new Hashtable();

        internal PropertyGridUiService(PropertyGrid grid)
        {
            m_Grid = grid;
            // "DialogFont" is the style key editors read for the font of their dialogs, so they
            // match the grid's font as it was when the service was made.
            m_Styles["DialogFont"] = grid.Font;
        }

        public IDictionary Styles
        {
            get { return m_Styles; }
        }

        private IWin32Window Owner
        {
            // FindForm is null while the grid is on no form, and then the grid itself owns the
            // dialog.
            get { return (IWin32Window)m_Grid.FindForm() ?? m_Grid; }
        }

        public bool CanShowComponentEditor(object component)
        {
            return false;
        }

        public IWin32Window GetDialogOwnerWindow()
        {
            return Owner;
        }

        public void SetUIDirty()
        {
        }

        public bool ShowComponentEditor(object component, IWin32Window parent)
        {
            return false;
        }

        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog(Owner);
        }

        public void ShowError(string message)
        {
            // The caption is the form's title, or empty when the grid is on no form.
            MessageBox.Show(Owner, message, m_Grid.FindForm() == null ? string.Empty : m_Grid.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void ShowError(Exception ex)
        {
            ShowError(ex.Message);
        }

        public void ShowError(Exception ex, string message)
        {
            // The given text comes first, with the exception's message on the next line.
            ShowError(message + Environment.NewLine + ex.Message);
        }

        public void ShowMessage(string message)
        {
            MessageBox.Show(Owner, message);
        }

        public void ShowMessage(string message, string caption)
        {
            MessageBox.Show(Owner, message, caption);
        }

        public DialogResult ShowMessage(string message, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(Owner, message, caption, buttons);
        }

        public bool ShowToolWindow(Guid toolWindow)
        {
            return false;
        }
    }
}
