/*
 * Serializable grid cell model whose one addition to its base is supplying a MethodCellRenderer
 * bound to itself whenever a grid control requests one.
 */
using System;
using Syncfusion.Windows.Forms.Grid;
using System.Runtime.Serialization;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    [Serializable]
    public class MethodCellModel : TypedCellModel
    {
        protected MethodCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public MethodCellModel(GridModel grid)
            : base(grid)
        {
        }

         public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            // Each call creates a new renderer tied to the given control and this model.
            return new MethodCellRenderer(control, this);
        }
   }

}
