using System.Runtime.Serialization;
using Syncfusion.Windows.Forms.Grid;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	/// <summary>
	/// A cell model for setup condition cells
	/// </summary>
	internal class SetupConditionDropDownCellModel : GridDropDownCellModel
	{
		#region members

		/// <summary>
		/// Blocks opening the drop-down even when the cell style itself is not read-only; the
		/// renderer checks both flags.
		/// </summary>
		private bool m_ReadOnly;

		/// <summary>
		/// Renderer for the cell
		/// </summary>
		private SetupConditionDropDownCellRenderer m_CellRenderer;

		/// <summary>
		/// List of injections for filtering methods
		/// </summary>
		private IList<IInjection> m_InjectionList;

		#endregion

		#region construction

		/// <summary>
		/// This is the constructor required for the base class for correct deserialization.
		/// </summary>
		protected SetupConditionDropDownCellModel(SerializationInfo info, StreamingContext context) :base(info, context)
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="grid">The parent grid model</param>
		public SetupConditionDropDownCellModel(GridModel grid) : base(grid)
		{
			AllowFloating = false;
		}

		/// <param name="control">The control rendering the cell</param>
		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			// The renderer is created lazily by the grid, so the list set earlier is handed over
			// here.
			m_CellRenderer = new SetupConditionDropDownCellRenderer(control, this);
			m_CellRenderer.InjectionList = m_InjectionList;
			return m_CellRenderer;
		}

		public bool ReadOnly
		{
			get { return (m_ReadOnly); }

			set { m_ReadOnly = value; }
		}

		public IList<IInjection> InjectionList
		{
			get { return (m_InjectionList); }

			set 
			{ 
				m_InjectionList = value;

				// The renderer may not exist yet; it then picks up the list in CreateRenderer.
				if (m_CellRenderer != null)
				{
					m_CellRenderer.InjectionList = value;
				}
			}
		}

		#endregion
	}
}
