using System;

using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    /// <summary>A result chart on a sheet: a plot of the data trending over the report's injections or peaks.</summary>
    public interface IResultChartObject : IPlotObject, IGraphicalObject, ISheetObject, IChangeCommandTarget, ICM6Deserializable, ICloneable
    {
    }
}
