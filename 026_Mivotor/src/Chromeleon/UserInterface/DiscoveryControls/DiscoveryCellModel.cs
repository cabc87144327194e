/*
 * Provides a grid cell type whose text cells can never be edited. The model supplies a renderer
 * that reports itself read-only and so refuses to start editing.
 */
using System;
using System.Runtime.Serialization;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
	[Serializable]
	internal class DiscoveryCellModel : GridTextBoxCellModel
	{
		/// <summary>
		/// Serialization constructor, required because the type is marked Serializable.
		/// </summary>
		protected DiscoveryCellModel(SerializationInfo info, StreamingContext context) : base(info, context) {}
		public DiscoveryCellModel( GridModel grid ) : base(grid)
		{
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			return new DiscoveryCellRenderer(control, this);
		}
	}

	internal class DiscoveryCellRenderer : GridTextBoxCellRenderer
	{
		public DiscoveryCellRenderer(GridControlBase grid, GridCellModelBase cellModel) : base(grid, cellModel)
		{
		}

		public override bool IsReadOnly()
		{
			return true;
		}

		protected override bool OnStartEditing()
		{
			// IsReadOnly always returns true here, so this short-circuits and editing never
			// begins; the base method is not called.
			return !IsReadOnly() && base.OnStartEditing();
		}

		protected override bool NotifyCurrentCellChanging()
		{
			// Returns true directly, without running the base implementation.
			return true;
		}
	}
}
