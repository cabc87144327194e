using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace Mivotor.Chromeleon.Help
{
    /// <summary>
    /// Provides a dropdown UI type editor for help topic ids (a simple list from which the user
    /// can choose a topic id, or "none"). This editor is used within property grids for
    /// components that inherit from SimpleHelpManagerProvider through a TypeEditorAttribute
    /// on the AssociatedHelpTopic property (defined on SimpleHelpManagerProvider).
    /// </summary>
    class HelpTopicEditor : UITypeEditor
    {
        /// <summary>
        /// Causes a dropdown control to appear with the "..." button next to the property.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Indicates that this editor can display a control that stays open until the user clicks elsewhere.
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Create and display the control that is displayed until the user clicks elsewhere.
        /// Per MSDN documentation, the object returned from this function replaces the one passed in
        /// (which is null in this case, since we don't edit an object).
        /// This method is called when the editor button (the ellipsis) is clicked.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
        {
            // Null when not hosted by a property grid dropdown. The base editor then handles the
            // value.
            IWindowsFormsEditorService edSvc = (IWindowsFormsEditorService)
                provider.GetService(typeof(IWindowsFormsEditorService));
            if (edSvc == null)
            {
                // uh-oh
                return base.EditValue(context, provider, value);
            }

            // create the UI
            FilteredTopicIdEditor idEditor = new FilteredTopicIdEditor(edSvc);

            // pass the current value in
            idEditor.SelectedId = (HelpTopicId) value;

            // displays the UI
            edSvc.DropDownControl(idEditor);

            // return the value the user selected
            return idEditor.SelectedId;
        }

        /// <summary>
        /// No preview is painted next to the value in the grid.
        /// </summary>
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }
    }

    /// <summary>
    /// The control used to select a topic id. Contains a label, a text box and a list box.
    /// </summary>
    partial class FilteredTopicIdEditor : UserControl
    {
        #region Private Fields
        /// <summary>
        /// The value EditValue returns. It changes on click, double-click or selection change.
        /// </summary>
        private HelpTopicId m_TopicId;
        private Cursor m_TempCursor;
        /// <summary>
        /// The full list of enum names, kept so that every filter change starts from all names.
        /// </summary>
        private List<string> m_EnumNames;
        private IWindowsFormsEditorService m_EditorService;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructs the FilteredTopicIdEditor control.
        /// </summary>
        /// <param name="editorService">The editor service object which is used to close the dropdown.</param>
        public FilteredTopicIdEditor(IWindowsFormsEditorService editorService)
        {
            // need this before we can do things with it
            InitializeComponent();

            // store editor service (we need this to close the drop-down when a selection is made)
            this.m_EditorService = editorService;

            // keep track of current cursor
            this.m_TempCursor = Cursor; // should be IBeam

            // get a list of the help topic id names
            m_EnumNames = new List<string>(Enum.GetNames(typeof(HelpTopicId)));

            // populate the list
            m_TopicList.DataSource = m_EnumNames;
        }
        #endregion

        #region Event Handlers

        // filter view for help topic list
        private void OnFilterTextChanged(object sender, EventArgs e)
        {
            // Case-sensitive prefix match. An empty filter keeps every name. Rebinding can move
            // the selection, and through OnTopicListSelectedIndexChanged the current topic id with
            // it.
            IEnumerable<string> query =
                from name in m_EnumNames
                where name.StartsWith(m_Filter.Text)
                select name;

            // build a new list to pass to the list box DataSource
            List<string> names = new List<string>(query);

            // update the bound list box
            m_TopicList.DataSource = names;
        }

        // fancy cursor work
        // the idea here is to keep the cursor an IBeam (e.g. in the text box) even when
        // the mouse is over the list box
        private void OnTopicListMouseEnter(object sender, EventArgs e)
        {
            // Saved here so MouseLeave restores whatever cursor was active on entry.
            m_TempCursor = Cursor;
            Cursor = Cursors.Arrow;
        }

        private void OnTopicListMouseLeave(object sender, EventArgs e)
        {
            Cursor = m_TempCursor;
        }

        /// <summary>
        /// Sets the selected value and closes the dropdown on a double-click, since it's most
        /// likely an intentional choice, not a mistake.
        /// </summary>
        private void OnTopicListMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // IndexFromPoint returns -1 for a point below the last item, and such clicks are
            // ignored.
            int itemHeight = m_TopicList.IndexFromPoint(e.Location);
            if (itemHeight >= 0)
            {
                String name = m_TopicList.Items[itemHeight] as string;
                // List items are exactly the enum names, so Parse maps each one back to its value.
                m_TopicId = (HelpTopicId) Enum.Parse(typeof(HelpTopicId), name);
                // Closing returns control to EditValue, which then reads SelectedId.
                m_EditorService.CloseDropDown();
            }
        }

        /// <summary>
        /// Handle a mouse click on the list item.
        /// </summary>
        private void OnTopicListMouseClick(object sender, MouseEventArgs e)
        {
            // Get the item over which the mouse was clicked.
            int itemHeight = m_TopicList.IndexFromPoint(e.Location);

            // If item found, update the current topic id and close the dropdown.
            if (itemHeight >= 0)
            {
                // Same mapping as on double-click. A single click already commits the choice and
                // closes the dropdown.
                String name = m_TopicList.Items[itemHeight] as string;
                m_TopicId = (HelpTopicId) Enum.Parse(typeof(HelpTopicId), name);
                m_EditorService.CloseDropDown();
            }
        }

        /// <summary>
        /// Arrow keys move the list selection while focus stays in the filter box.
        /// </summary>
        private void OnFilterKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down)
            {
                // Stops at the last item, and does nothing while no item is selected.
                if (m_TopicList.SelectedIndex >= 0 && m_TopicList.SelectedIndex < m_TopicList.Items.Count - 1)
                {
                    ++m_TopicList.SelectedIndex;
                }
                // flag the key as "handled" here so the dropdown doesn't get hidden/shown
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Up)
            {
                if (m_TopicList.SelectedIndex >= 0 && m_TopicList.SelectedIndex < m_TopicList.Items.Count)
                {
                    --m_TopicList.SelectedIndex;
                }
                // flag the key as "handled" here so the dropdown doesn't get hidden/shown
                e.Handled = true;
            }
        }

        /// <summary>
        /// Update the current topic id when a different one is selected.
        /// </summary>
        private void OnTopicListSelectedIndexChanged(object sender, EventArgs e)
        {
            // Is -1 when filtering leaves the list empty, and the topic id then stays as it was.
            if (m_TopicList.SelectedIndex >= 0)
            {
                String name = m_TopicList.Items[m_TopicList.SelectedIndex] as string;
                m_TopicId = (HelpTopicId) Enum.Parse(typeof(HelpTopicId), name);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets/sets the currently selected topic id.
        /// The setting is used to indicate the current value
        /// when the control is first displayed.
        /// </summary>
        public HelpTopicId SelectedId
        {
            get { return m_TopicId; }
            set
            {
                // update topic
                m_TopicId = value;

                // update the listbox
                int index = m_TopicList.Items.IndexOf(m_TopicId.ToString());
                // A value that is filtered out or not listed sets the topic id but leaves the list
                // selection unchanged.
                if (index >= 0)
                {
                    m_TopicList.SelectedIndex = index;
                }
            }
        }
        #endregion
    }
}
