using System;
using System.Runtime.Serialization;

using Syncfusion.Windows.Forms.Grid;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
  /// <summary>
  /// Provides a cell model that will display a drop down list in place and provide access 
  /// to lists of items that can be used in place.
  /// </summary>
  [Serializable]
  internal class CustomFieldTypedCellModel : TypedCellModel
  {
    /// <summary>
    /// Editor context handed to every renderer this model creates. It is assigned only in the
    /// public constructor.
    /// </summary>
    private IProcedureEditorContext m_RunContext;

    #region Constructors Serialization

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomFieldTypedCellModel"/> class that is 
    /// serializable and cloneable. 
    /// </summary>
    /// <param name="info">the serializable object data</param>
    /// <param name="context">the source and destination of a serialized stream</param>
    protected CustomFieldTypedCellModel(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    } 

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomFieldTypedCellModel"/> class
    /// </summary>
    /// <param name="grid">grid model instance that contains the row collection.</param>
    /// <param name="runContext">Reference to the IProcedureEditorContext</param>
    public CustomFieldTypedCellModel(GridModel grid, IProcedureEditorContext runContext)
      : base(grid)
    {
      // A double-click in a custom field cell leaves the selected value unchanged.
      AllowDoubleClickChangeSelectedIndex = false;
      m_RunContext = runContext;
    }

    #endregion

    #region Renderer
    /// <summary>
    /// Creates the renderer for the Grid
    /// </summary>
    /// <param name="control">An instance of the Grid Control</param>
    /// <returns>the CellRenderer</returns>
    public override GridCellRendererBase CreateRenderer(GridControlBase control)
    {
      // Each renderer receives this model and the context captured at construction, so all cells
      // of this type share one editor context.
      return new CustomFieldTypedCellRenderer(control, this, m_RunContext);
    } 
    #endregion
  }
}
