using System;
using System.Runtime.Serialization;

using Syncfusion.Windows.Forms.Grid;

using Mivotor.Chromeleon.Data;
using Syncfusion.Windows.Forms.Grid.Grouping;


namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
  /// <summary>
  /// Provides a cell model that will display a drop down list in place and provide access 
  /// to lists of items that can be used in place.
  /// </summary>
  [Serializable]
  internal class ConcentrationLevelCellModel : TypedCellModel
  {
    /// <summary>
    /// Procedure handed to every renderer this model creates. Being readonly, it stays fixed for
    /// the model's lifetime.
    /// </summary>
    private readonly IProcedure m_Procedure;

    #region ConstructorsSerialization
    /// <summary>
    /// Initializes a new instance of the <see cref="ConcentrationLevelCellModel"/> 
    /// class that is serializable and cloneable. 
    /// </summary>
    /// <param name="info">the serializable object data</param>
    /// <param name="context">the source and destination of a serialized stream</param>
    protected ConcentrationLevelCellModel(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    } 
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="ConcentrationLevelCellModel"/>
    /// </summary>
    /// <param name="grid">reference to the grid model instance that contains the row collection.</param>
    /// <param name="procedure">Reference to the Procedure</param>
    public ConcentrationLevelCellModel(GridModel grid, IProcedure procedure)
        : base(grid)
    {
      m_Procedure = procedure;
      // A double-click in a concentration level cell leaves the selected item unchanged.
      AllowDoubleClickChangeSelectedIndex = false;
    } 
    #endregion

    #region Renderer
    /// <summary>
    /// Creates the renderer for the Calibration Grids
    /// </summary>
    /// <param name="control">An instance of the Grid Control</param>
    /// <returns>Returns the GridCellRendererBase object</returns>
    public override GridCellRendererBase CreateRenderer(GridControlBase control)
    {
      // The renderer is given this model and the procedure supplied at construction, so all cells
      // of this type work on the same procedure.
      return new ConcentrationLevelCellRenderer(control, this, m_Procedure);
    } 
    #endregion
  }
}
