using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid;
using System.Drawing;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    /// <summary>
    /// The FormulaCellButton is used within the FormulaCellRenderer for the Formula column.  It is a standard
    /// grid cell button, but with slightly modified behavior to fit with the rest of the grid.
    /// </summary>
    public class FormulaCellButton : GridCellButton
    {
        #region Constructors

        /// <summary>
        /// Creates a new grid cell button, associated with the specified cell renderer.  Use AddButton
        /// in that renderer to activate the new button.
        /// </summary>
        /// <param name="renderer">The renderer that will use this button.</param>
        public FormulaCellButton(GridCellRendererBase renderer) : base(renderer) { }

        #endregion

        #region Overrides
		
		/// <summary>
		/// Always draw the button unpressed looking
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		/// <param name="bActive"></param>
		/// <param name="style"></param>
		public override void Draw(Graphics g, int rowIndex, int colIndex, bool bActive, GridStyleInfo style)
		{
			// Forcing the inactive state keeps the button from drawing pressed while its cell is
			// the current cell.
			bActive = false;
			base.Draw (g, rowIndex, colIndex, bActive, style);
		}

        /// <summary>
        /// If the grid's current cell is not the cell of the button, moves the current cell there;
        /// otherwise performs the standard click.
        /// </summary>
        /// <param name="e">Supplies the required parameters.</param>
        protected override void OnClicked(GridCellEventArgs e)
        {
            // A click on a button outside the current cell only moves the current cell there, so
            // opening the formula action takes a second click once the cell is current.
            if ((Grid.CurrentCell.RowIndex != e.RowIndex) || (Grid.CurrentCell.ColIndex != e.ColIndex))
            {
                Grid.CurrentCell.MoveTo(e.RowIndex, e.ColIndex);
                return;
            }
            base.OnClicked(e);
        }

        #endregion
    }
}
