using System;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using System.Windows.Forms.VisualStyles;
using Font = System.Drawing.Font;
using Timer = System.Windows.Forms.Timer;
using Syncfusion.Windows.Forms.Tools;
using Syncfusion.Drawing;

namespace Mivotor.Chromeleon.InstrumentViews
{
    // Cell model that edits date-time values with a date-time picker control
    class DateTimeCellModel : GridStaticCellModel
    {
        /// <summary>
        /// Registers nothing by itself; the grid uses this model only for cells whose CellType
        /// names it.
        /// </summary>
        public DateTimeCellModel(GridModel grid)
            : base(grid)
        { }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            // Create an instance of DateTimeCellRenderer class
            return new DateTimeCellRenderer(control, this);
        }
    }

    class DateTimeCellRenderer : GridStaticCellRenderer
    {
        private MyDateTimePicker m_DateTimePicker; // DateTimePicker control
        private Timer t = null;

        // This class will be renderer for DateTimeCellModel class
        public DateTimeCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            // Instantiate DateTimePicker control
            m_DateTimePicker = new MyDateTimePicker();

            // Set date-time picker control format
            // to custom to format it as per our requirements
            m_DateTimePicker.Format = DateTimePickerFormat.Custom;

            // Disable up-down button
            m_DateTimePicker.ShowUpDown = false;
            m_DateTimePicker.ShowCheckBox = false;
            m_DateTimePicker.ShowDropButton = true;
            m_DateTimePicker.Border3DStyle = Border3DStyle.Flat;

            // Allow an empty value which is shown as "no delayed start"
            m_DateTimePicker.EnableNullDate = true;
            m_DateTimePicker.EnableNullKeys = true;
            m_DateTimePicker.NullString = Properties.Resources.NoDelayStart;
            // Dates before today cannot be picked; the bound is renewed each time editing starts.
            m_DateTimePicker.MinValue = DateTime.Today;

            // Add a control into grid's control collection
            grid.Controls.Add(m_DateTimePicker);

            // Show this control only in constructor to avoid
            // grid from flickering, when this class will be
            // instantiated for other cells
            m_DateTimePicker.Show();

            // Hide this control again at the end of
            // constructor, so it can be shown again
            // only after grid renderer calls its
            // OnDraw method during edit-mode
            m_DateTimePicker.Hide();
        }

        /// <summary>
        /// The picker is a single control reused for every cell of this type, so it is moved and
        /// resized here each time the editing cell is drawn.
        /// </summary>
        protected override void OnDraw(Graphics g, System.Drawing.Rectangle clientRectangle, int rowIndex, int colIndex, GridStyleInfo style)
        {
            // Check whether the current cell is in the edit mode
            if (Grid.CurrentCell.HasCurrentCellAt(rowIndex, colIndex) && CurrentCell.IsEditing)
            {
                // Set its size to that of cell at which we
                // want its to be in edit mode
                m_DateTimePicker.Size = clientRectangle.Size;

                // Set its format from cell's format
                m_DateTimePicker.CustomFormat = style.Format;

                // Set its font to the cell's font
                m_DateTimePicker.Font = style.GdipFont;

                // Set its location where we want to start editing
                m_DateTimePicker.Location = clientRectangle.Location;
                m_DateTimePicker.Style = VisualStyle.Office2010;

                // Display this control now on the required cell
                m_DateTimePicker.Show();
            }
            else
            {
                // Maintain a gap between the left side of shown date-time
                // and the left-edge of the cell
                style.TextMargins.Left = 3;

                // Otherwise show the formatted date-time in the cell, drawn by grid renderer
                base.OnDraw(g, clientRectangle, rowIndex, colIndex, style);
            }
        }

        protected override void OnInitialize(int rowIndex, int colIndex)
        {
            var style = Grid.Model[rowIndex, colIndex];
            // Only a DateTimeOffset cell value is loaded; any other value, including a plain
            // DateTime, opens the editor as "no delayed start".
            var v = style.CellValue as DateTimeOffset?;

            // The lower bound is today, or the stored date if that lies earlier, so it can still be
            // shown.
            var today = DateTime.Today;
            m_DateTimePicker.MinValue = v != null && v.Value.DateTime < today ? v.Value.DateTime : today;

            // Set the initial value of this control to the
            // value stored in the cell
            if (v != null)
            {
                m_DateTimePicker.Value = (v != null ? v.Value : DateTimeOffset.Now).DateTime;
            }
            else
            {
                // .Value may not be null otherwise an exception occurs, but DateTime is a struct
                // to signal to set nothing we have to set IsNullDate
                m_DateTimePicker.IsNullDate = true;
            }

            // OnDraw shows the picker only while the cell is editing, so edit mode starts here.
            // The value is set above, before ValueChanged is hooked below, so loading it does not
            // mark the cell modified.
            CurrentCell.BeginEdit();
            // Set other necessary properties
            base.OnInitialize(rowIndex, colIndex);

            // Hook onto required event(s)
            m_DateTimePicker.ValueChanged += OnDatePickerValueChanged;
            m_DateTimePicker.ShowDropButton = style.ShowButtons != GridShowButtons.Hide;
            m_DateTimePicker.Update();
        }

        /// <summary>
        /// Returning false when nothing was touched leaves the stored cell value as it was.
        /// </summary>
        protected override bool OnSaveChanges()
        {
            // Check if grid renderer should
            // save the cell's value
            if (CurrentCell.IsModified)
            {
                // Give back focus to the grid; this is
                // very important
                Grid.Focus();

                // Get the appropriate style at the current
                // cell
                var style = Grid.Model[RowIndex, ColIndex];

                // Set the picked value into the cell
                if (m_DateTimePicker.IsNullDate)
                {
                    // A null cell value is what OnInitialize reads back as "no delayed start".
                    style.CellValue = null;
                }
                else
                {
                    // Use this approach instead of m_DateTimePicker.Value.ToUniversalTime();
                    style.CellValue = new DateTimeOffset(m_DateTimePicker.Value, TimeZoneInfo.Local.GetUtcOffset(m_DateTimePicker.Value));
                }

                // The value is stored with the local offset in effect for that date, e.g. a summer
                // date gets the summer offset even if it is picked in winter.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each OnInitialize adds one ValueChanged handler, so it is removed here to keep exactly
        /// one per edit.
        /// </summary>
        protected override void OnDeactived(int rowIndex, int colIndex)
        {
            // Check whether the date-time picker is visible;
            // if yes, hide it
            if (m_DateTimePicker.Visible)
            {
                m_DateTimePicker.Hide();
            }

            // Unhook event(s)
            m_DateTimePicker.ValueChanged -= OnDatePickerValueChanged;
        }

        private void OnDatePickerValueChanged(object sender, EventArgs e)
        {
            CurrentCell.IsModified = true;
        }

        // To send a click message to the control.
        protected override void OnClick(int rowIndex, int colIndex, MouseEventArgs e)
        {
            base.OnClick(rowIndex, colIndex, e);
            if (e.Button == MouseButtons.Left)
            {
                ClickControl();
            }
        }

        // Event to send a click message to the control.
        // A delay is first introduced before performing the click on control,
        // since we need to nullify the change caused by the first mouse click in the button
        private void ClickControl()
        {
            // A new one-shot timer is made per click; it stops and disposes itself on the first
            // tick, 20 ms later, after the grid has handled the original click.
            t = new Timer();
            t.Interval = 20;
            t.Tick += click;
            t.Start();
        }

        // Event to clear the previous tick, invoke the control to perform dialogpopup
        private void click(object sender, EventArgs e)
        {
            // Plan to click the button
            // Disable the previous tick
            t.Stop();
            t.Tick -= click;

            // The mouse position is read when the tick fires, not when the click happened.
            Point pt = m_DateTimePicker.PointToClient(Control.MousePosition);

            // Send a faked left mouse click to the control
            // so that the control shows its drop-down
            ActiveXSnapshot.FakeLeftMouseClick(m_DateTimePicker, pt);
            t.Dispose();
            t = null;
        }

        // Forward typed keys to the date-time picker since the control does not
        // get them otherwise while the grid has the focus
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Once the picker has focus, keys reach it directly; forwarding them again would enter
            // each key twice.
            if (!m_DateTimePicker.Focused)
            {
                m_DateTimePicker.Focus();
                SendKeys.Send(new string(e.KeyChar, 1));
            }

            base.OnKeyPress(e);
        }
    }

    class MyDateTimePicker : DateTimePickerAdv
    {
        /// <summary>
        /// Standard Win32 key-down message id.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Enter is left to the grid so that it ends the edit and saves the value.
            if (keyData == Keys.Return)
            {
                // Return false here to allow editor to complete it's edit when Enter is pressed
                return false;
            }

            // Every other key-down, except Tab, raises ValueChanged so that the cell counts as
            // modified and OnSaveChanges stores it.
            if (msg.Msg == WM_KEYDOWN && keyData != Keys.Tab)
            {
                OnValueChanged(EventArgs.Empty);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
