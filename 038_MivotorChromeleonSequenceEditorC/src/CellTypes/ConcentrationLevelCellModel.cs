/*
 * Grid cell model for concentration-level cells that checks a maximum length when built and hands
 * it to each renderer it creates.
 */
using System;
using System.Runtime.Serialization;
using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
	[Serializable]
	internal class ConcentrationLevelCellModel : TypedCellModel
	{
		private readonly int m_MaxConcentrationLevelLength;

		protected ConcentrationLevelCellModel(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ConcentrationLevelCellModel(GridModel grid, int maxConcentrationLevelLength)
			: base(grid)
		{
			// A limit of zero or less is rejected, so any renderer created from this constructor
			// gets a limit of at least 1.
			if (maxConcentrationLevelLength < 1)
			{
				throw new ArgumentOutOfRangeException("maxConcentrationLevelLength");
			}
			m_MaxConcentrationLevelLength = maxConcentrationLevelLength;
		}

		public override GridCellRendererBase CreateRenderer(GridControlBase control)
		{
			// Each call builds a new renderer bound to the given control.
			return new ConcentrationLevelCellRenderer(control, this, m_MaxConcentrationLevelLength);
		}
	}
}
