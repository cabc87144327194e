using Syncfusion.Windows.Forms.Grid;
using System.Drawing;
using Syncfusion.Windows.Forms;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    /// <summary>
    /// A FormulaCellRenderer describes how this custom grid cell operates, and provides the main entry point
    /// for interacting with the custom cell.
    /// </summary>
    public class FormulaCellRenderer : GridTextBoxCellRenderer
    {
		#region Variables

	    /// <summary>
	    /// These sizes match the ButtonBarSize of 24 by 24 set in the model, and they should be
	    /// changed together.
	    /// </summary>
	    private const int ButtonWidth = 24;
	    private const int ButtonHeight = 24;

	    private GridCellButton m_Button;

		#endregion

        #region Constructors

        /// <summary>
        /// Creates a new Formula cell renderer for the specified grid and model.
        /// </summary>
        /// <param name="grid">The grid that this cell will belong to.</param>
        /// <param name="cellModel">The model containing the view information and logic for this cell.</param>
        public FormulaCellRenderer(GridControlBase grid, FormulaCellModel cellModel)
            : base(grid, cellModel)
        {
            //This property controls whether or not the base editing support attempts to do extra work to
            //ensure that the focus is correct after editing.  It will break if this is not set!
            this.SupportsFocusControl = true;
            
            //We always want to call OnPushButtonClick whenever a grid cell is clicked.
            this.AlwaysRaiseCellClick = true;

			//create a new button to display in the grid
            m_Button = new FormulaCellButton(this);
			
			//Setup the default size and text.
			m_Button.Bounds = new Rectangle(0, 0, ButtonWidth, ButtonHeight);
			// FireClickOnMouseUp makes the click fire on release, so a press dragged off the
			// button does not trigger it.
			m_Button.Text = "...";
            m_Button.FireClickOnMouseUp = true;
			//Notify the base that we have a button to display
			//note:  needs to be after the bounds are set because this event fires the GetCellSize
			//event!
			this.AddButton(m_Button);

        }

        #endregion
        #region Overrides

        /// <summary>
        /// Grid calls this function whenever the user attempts to start editing a cell.  Editing is only
        /// started if the cell is not read-only.
        /// </summary>
        /// <returns></returns>
        protected override bool OnStartEditing()
        {
            // The read-only check comes first, so the base never starts editing a read-only cell.
            return !this.IsReadOnly() && base.OnStartEditing();
        }

		/// <summary>
		/// This method is called whenever the grid wants to draw the cell.  If the button is shown, the inner
		/// area is reduced to reserve space for the button.
		/// </summary>
		/// <param name="rowIndex">The row of the cell.</param>
		/// <param name="colIndex">The col of the cell.</param>
		/// <param name="style">The style of the cell.</param>
		/// <param name="innerBounds">The full size of the inside of the cell.</param>
		/// <param name="buttonsBounds">The button bounds.</param>
		/// <returns>A rectangle containing the valid cell drawing space.</returns>
		protected override Rectangle OnLayout(int rowIndex, int colIndex, GridStyleInfo style, Rectangle innerBounds, Rectangle[] buttonsBounds)
		{
            // This calls the base check directly, not the override, so a read-only style does not
            // stop the button from being laid out here.
            bool bDrawButton = base.OnQueryShowButtons(rowIndex, colIndex, style);

			if (bDrawButton)
			{
				//Modify the inner bounds to leave enough space for the button to draw
				Rectangle rect = Rectangle.FromLTRB(innerBounds.Right - ButtonWidth + 1, innerBounds.Top+1, innerBounds.Right-1, innerBounds.Bottom-1);
				// The button is centred vertically on the row height, and its width of 24 is taken
				// off the text area.
				buttonsBounds[0] = Syncfusion.Windows.Forms.Grid.GridUtil.CenterInRect(rect, new Size(ButtonWidth,Grid.Model.RowHeights[rowIndex]));
				innerBounds.Width -= buttonsBounds[0].Width;
				return innerBounds;
			}
			else //don't show the button.
				return base.OnLayout (rowIndex, colIndex, style, innerBounds, buttonsBounds);
		}

		/// <summary>
		/// Whenever a button bar button is pushed, we will always need to focus on the cell and raise an event that the button
		/// has been pushed.  This  will result in the mouse-capture behavior of the button to be correctly reset, which will
		/// allow the user to use the "formula" button.
		/// </summary>
		/// <param name="rowIndex">The row of the formula cell.</param>
		/// <param name="colIndex">The col of the formula cell.</param>
		/// <param name="button">The button clicked (unused, but part of the override).</param>
		protected override void OnButtonClicked(int rowIndex, int colIndex, int button)
		{
			base.OnButtonClicked (rowIndex, colIndex, button);
			// The push-button event is raised after the base click, so grid handlers see it after
			// the button's own handling has run.
			Grid.RaisePushButtonClick(rowIndex, colIndex);
		}

        /// <summary>
        /// Controls when the "..." button is visible.  This implementation never shows the button
        /// for read-only cells.
        /// </summary>
        /// <param name="rowIndex">The row of the cell</param>
        /// <param name="colIndex">The col of the cell</param>
        /// <param name="style">The style of the cell.</param>
        /// <returns>True to show the button, false to not display it.</returns>
        protected override bool OnQueryShowButtons(int rowIndex, int colIndex, GridStyleInfo style)
        {
			bool show = base.OnQueryShowButtons (rowIndex, colIndex, style);
			
			// Read-only wins over whatever the base decided.
			if (style.ReadOnly)
				show = false;

			return show;
        }

        /// <summary>
        /// Handles key messages for the function bar, such that the left and right arrows move the whole cell selection.
        /// </summary>
        /// <param name="e">Event arguments describing the key press.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The arrow keys move between cells only when not editing; while editing they go to
			// the text box to move the caret.
			if (!IsEditing)
			{
				//Allow arrow keys to always move the cell selection if the control isn't editing.
				if (e.KeyCode == Keys.Right)
				{
					e.Handled = true;
					e.SuppressKeyPress = true; // stop ding.
                    Grid.CurrentCell.MoveRight();
					return;
				}
				else if (e.KeyCode == Keys.Left)
				{
					e.Handled = true;
					e.SuppressKeyPress = true; // stop ding.
                    Grid.CurrentCell.MoveLeft();
					return;
				}
			}
			base.OnKeyDown (e);
		}

		/// <summary>
		/// Stores the formatted text of the editor as the new cell value.  Closely copied from
		/// the original GridTextBoxCell renderer in Syncfusion code.
		/// </summary>
		/// <returns>True if the save was successfully performed.</returns>
		protected override bool OnSaveChanges()
		{
            // When the change is vetoed, this falls back to the base save instead of writing the
            // text.
            if (this.CurrentCell.NotifyChanging())
            {
                // Value, text and model all get the same formatted string, so the cell shows and
                // stores the same value.
                string text = this.StyleInfo.GetFormattedText(this.ControlText);
                this.ControlValue = text;
                this.ControlText = text;
                this.Grid.Model[this.RowIndex, this.ColIndex].CellValue = text;
                this.CurrentCell.IsModified = false;

                // Focus returns to the grid after the save so that keyboard navigation keeps
                // working.
                if (!this.Grid.Focused)
                {
                    this.Grid.Focus();
                }

                return true;

            }
            return base.OnSaveChanges();
		}

        #endregion
    }
}
