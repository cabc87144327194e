/*
 * Wraps a result chart plot as a report sheet object. One constructor builds the plot from a
 * charting template and the other from a chart type, and both then attach the data presentation
 * environment. Cloning writes the object to an XML document and reads it back as a new
 * ResultChartObject.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting;
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    [CmDataContract]
    internal class ResultChartObject : ChartBaseObject, IResultChartObject, IPlotObject, IGraphicalObject, ISheetObject, IChangeCommandTarget, ICM6Deserializable, ICloneable
    {
        public enum ResultChartType
        {
            InjectionChart = 0,
            PeakChart = 1,
        }

        private ResultChartObject()
        {
        }

        public ResultChartObject(string id, ResultChartingTemplate template, IDataPresentationEnvironment environment)
            : base(id)
        {
            Plot = ResultChartingFactory.Instance.CreatePrinterLayoutResultChart(template);
            SetEnvironment(environment);
        }

        public ResultChartObject(string id, ResultChartType type, IDataPresentationEnvironment environment)
            : base(id)
        {
            // Any value other than the two named members, for example (ResultChartType)2, reaches
            // the throw, so no plot is created and SetEnvironment is not called.
            if (type == ResultChartType.InjectionChart)
            {
                Plot = ResultChartingFactory.Instance.CreatePrinterLayoutInjectionChart();
            }
            else if (type == ResultChartType.PeakChart)
            {
                Plot = ResultChartingFactory.Instance.CreatePrinterLayoutPeakChart();
            }
            else
            {
                throw new ArgumentException("Unknown chart type");
            }
            SetEnvironment(environment);
        }

        public override object Clone()
        {
            CmDataWriter writer = new CmDataWriter();
            // The same define is added to both the writer and the reader, so both sides evaluate
            // the renderer-data condition the same way.
            writer.Conditions.AddDefine("IncludeGraphicalRendererData", "IncludeGraphicalRendererData");
            writer.Target.WriteObject("ResultChartObject", this);

            // The reader takes the XML document just written and lists ResultChartObject as the
            // type it may read back.
            CmDataReader reader = new CmDataReader(writer.XmlDocument, new Type[] { typeof(ResultChartObject) });
            reader.Conditions.AddDefine("IncludeGraphicalRendererData", "IncludeGraphicalRendererData");
            // The key "ResultChartObject" must match the name passed to WriteObject above, or the
            // object written there is not found.
            return reader.Source.ReadKnownObject<ResultChartObject>("ResultChartObject", true);
        }
    }
}
