/*
 * Defines the serializable combo-box cell model for typed values; it creates a TypedCellRenderer
 * for each grid control and disables double-click cycling of the selected item.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
	[Serializable]
	internal class TypedCellModel : GridComboBoxCellModel
	{
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		protected TypedCellModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			
		}

		public TypedCellModel(GridModel grid) : base(grid)
		{
			AllowDoubleClickChangeSelectedIndex = false;
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new TypedCellRenderer(control, this);
		}

        protected override Size OnQueryPrefferedClientSize(Graphics g, int rowIndex, int colIndex, GridStyleInfo style, GridQueryBounds queryBounds)
        { 
			Size size = base.OnQueryPrefferedClientSize(g, rowIndex, colIndex,	style, queryBounds);
			// Adds the button-bar width to the base size, e.g. 60 plus 16 gives 76; in text mode
			// the renderer sets that size to zero, so nothing is added.
			size.Width += this.ButtonBarSize.Width;
			return size;
        }
	}
}
