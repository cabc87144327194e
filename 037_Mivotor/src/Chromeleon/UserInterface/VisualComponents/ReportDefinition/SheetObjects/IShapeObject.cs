using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    /// <summary>A shape drawn on a sheet (rectangle, line), formatted by its outline and fill.</summary>
    public interface IShapeObject : IGraphicalObject, ISheetObject, IChangeCommandTarget
    {
    }
}
