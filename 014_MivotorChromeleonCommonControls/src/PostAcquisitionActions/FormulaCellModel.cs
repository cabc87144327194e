using Syncfusion.Windows.Forms.Grid;
using System.Drawing;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
	/// <summary>
	/// A FormulaCellModel holds the information for the custom grid cell used to edit a formula.
	/// It uses a simple grid cell, but sets certain properties that cause the related cell renderer
	/// to behave correctly.
	/// </summary>
	public class FormulaCellModel : GridTextBoxCellModel
    {
        #region Protected/Private serialization stuff (mandatory, but no need to worry about this).

        /// <summary>
        /// Deserialization constructor, required by the serialization system.  Do not call directly.
        /// </summary>
        protected FormulaCellModel(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new formula cell model, based on the specified grid.  Do not call directly, this
        /// is normally called in response to the grid's CreateCell method being called, when applying
        /// a formula cell type to a grid cell.
        /// </summary>
        /// <param name="grid">The grid this cell model is based on.</param>
        public FormulaCellModel(GridModel grid) : base(grid) 
        {
			//Make the cell not float (only really matters for editing).
			this.AllowFloating = false;

			//The button needs to be a little larger to fit the glyph.  Width is adjusted
			//in the renderer to fit the text.
			this.ButtonBarSize = new Size(24,24);
		}

        #endregion

        #region Overrides

        /// <summary>
        /// Creates the renderer that corresponds to this model instance.
        /// </summary>
        /// <param name="control">The grid control (or host) that this renderer will be used in.</param>
        /// <returns>A new formula cell renderer.</returns>
        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            // Each model creates its own renderer, which owns the "..." button.
            return new FormulaCellRenderer(control, this);
        }

		/// <summary>
		/// The formula cell requires the cell to be wider than normal and adds the width of the button
		/// to the rest of the width.
		/// </summary>
		/// <param name="g"></param>
		/// <param name="rowIndex"></param>
		/// <param name="colIndex"></param>
		/// <param name="style"></param>
		/// <param name="queryBounds"></param>
		/// <returns></returns>
		public override Size CalculatePreferredCellSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
		{
			// Only the width needs the button added; height queries keep the base size.
			if (queryBounds == GridQueryBounds.Width)
			{
				string text = style.Text;
				Size sizeText = g.MeasureString(text, style.GdipFont).ToSize();
				Size size = GridMargins.AddMargins(sizeText, Grid.StyleInfoBordersToMargins(style));
                // The extra 1 pixel keeps the text from touching the button, for example 80 wide
                // text with margins gives 80 + 24 + 1 = 105.
                size.Width += this.ButtonBarSize.Width + 1;
				return size;
			}
			else
				return base.CalculatePreferredCellSize (g, rowIndex, colIndex, style, queryBounds);
		}

		/// <summary>
		/// In order for the cells to auto-size correctly, the width needs to be bumped up by
		/// the size of the button that hosts the "browse" or "..." action.
		/// </summary>
		/// <param name="g">The gdi+ graphics to use to draw on.</param>
		/// <param name="rowIndex">The row of the cell associated with the model.</param>
		/// <param name="colIndex">The col of the cell associated with the model.</param>
		/// <param name="style">The style of the cell.</param>
		/// <param name="queryBounds">The query bounds for the cell semantic.</param>
		/// <returns></returns>
		protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
		{
			Size size = base.OnQueryPrefferedClientSize (g, rowIndex, colIndex, style, queryBounds);
			// The base client size excludes the button, so without this addition auto-sizing would
			// cut text off behind it.
			size.Width += this.ButtonBarSize.Width;
			return size;
		}
        
        #endregion
    }
}
