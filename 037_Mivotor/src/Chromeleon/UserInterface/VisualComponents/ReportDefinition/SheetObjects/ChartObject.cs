/*
 * Chart object on a report sheet that hands every charting-range and variable call to an
 * IPrinterLayoutPresentationChart made by PrinterLayoutChartingFactory. The same instance is held
 * in m_ChartingPlot and in the base Plot, and CreatePlot replaces both whenever the base asks for
 * a new plot. Rendering draws the chart into a metafile and passes it to the Renderer. If that
 * throws, an error picture of the same size is rendered instead. Chart-variable status changes are
 * also sent to the parent SheetDescription, and Clone copies the object by writing it to CmData
 * XML and reading it back.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.View;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.SheetCharting.Model;
using System.Diagnostics.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
   [CmDataContract]
   internal class ChartObject : ChartBaseObject, IChartObject
   {
      #region Member variables
      /// <summary>
      /// The same object as the base Plot, typed as the chart interface so the IChartObject members
      /// can reach its charting methods.
      /// </summary>
      private IPrinterLayoutPresentationChart m_ChartingPlot;
      #endregion

      #region Constructors and destructors
      private ChartObject()
      {

      }

      public ChartObject(string id, IDataPresentationEnvironment environment)
         : base(id)
      {
         // Plot is assigned before SetEnvironment, so the environment is applied to an object that
         // already has its chart.
         m_ChartingPlot = PrinterLayoutChartingFactory.CreatePrinterLayoutChart();
         Plot = m_ChartingPlot;
         SetEnvironment(environment);
      }
      #endregion

      #region IChartObject implementation

      public void AssignCellRenderer(ICellRenderer cellRenderer)
      {
         m_ChartingPlot.AssignCellRenderer(cellRenderer);
      }

      public void UpdateSheetReferences(Mivotor.Common.Controls.ISheet oldSheet, Mivotor.Common.Controls.ISheet newSheet)
      {
         m_ChartingPlot.UpdateSheetReferences(oldSheet, newSheet);
      }

      public void DefineChartingRange(CellRange range, ICellRenderer cellRenderer, ChartType3DModePair chartTypeInfo)
      {
         m_ChartingPlot.DefineChartingRange(range, cellRenderer, chartTypeInfo);
      }

      public CellRange GetChartingRange()
      {
         return m_ChartingPlot.GetChartingRange();
      }

      public void SelectChartingRange(ChartRangeSelector chartRangeSelector)
      {
         m_ChartingPlot.SelectChartingRange(chartRangeSelector);
      }

      public IList<SheetChartingVariable> ChartingVariables
      {
         get { return m_ChartingPlot.ChartingVariables; }
      }

      #endregion

      protected override string LocalizedObjectType
      {
         get
         {
            return Resources.GeneralChart;
         }
      }

      protected override IPrinterLayoutPresentationPlot CreatePlot(string plotType)
      {
         // plotType is ignored, so a chart is always created. The field is updated as well, so the
         // IChartObject members use the new plot.
         m_ChartingPlot = PrinterLayoutChartingFactory.CreatePrinterLayoutChart();
         return m_ChartingPlot;
      }

      protected override ILinkSourcePrinterLayoutPresentationObject LinkSourcePresentationObject
      {
         get
         {
            // The as cast returns null if the chart does not implement the link-source interface,
            // and the link-target property below behaves the same way.
            return m_ChartingPlot as ILinkSourcePrinterLayoutPresentationObject;
         }
      }

      protected override ILinkTargetPrinterLayoutPresentationObject LinkTargetPresentationObject
      {
         get
         {
            return m_ChartingPlot as ILinkTargetPrinterLayoutPresentationObject;
         }
      }

      public override object QueryStatus(string statusId, object parameter)
      {
         // Parent.Parent owns the sheets. The cell renderer returned is the current sheet's, and
         // both parents must be set for this to work.
         if (statusId == "Data_CurrentCellRenderer")
         {
            return Parent.Parent.CurrentSheet.Renderer.CellRenderer;
         }
         else if (statusId == "Data_CurrentReportDefintionChangeCommandTarget")
         {
            return Parent.Parent;
         }
         return base.QueryStatus(statusId, parameter);
      }

      protected override void RenderInternal(bool renderIfChanged, bool renderOnlyIfVisible)
      {
         if (Renderer != null && (!renderOnlyIfVisible || Visible))
         {
            try
            {
               // Any exception from CreateMetafile or UpdatePicture is caught, and an error
               // metafile sized by GetSizeForMetafile is shown instead.
               using (Metafile mf = CreateMetafile())
               {
                  Renderer.UpdatePicture(Id, mf, mf.Width, mf.Height);
               }
            }
            catch (Exception ex)
            {
               // The localized text is formatted with the plot type, and the exception message
               // follows on a second line.
               string errorMessage = string.Format(CultureInfo.CurrentCulture, Resources.ERR_RENDER_PLOT, Plot.PlotType) + "\n" + ex.Message;

               Size size = GetSizeForMetafile();
               using (Metafile mf = PrinterLayoutNotSupportedPlot.RenderErrorMessageToMetafile(size.Width, size.Height, errorMessage))
               {
                  Renderer.UpdatePicture(Id, mf, mf.Width, mf.Height);
               }
            }
         }
      }

      /// <summary>
      /// Only calls the base. The constructor calls it, and the sealed modifier keeps derived
      /// classes from overriding it.
      /// </summary>
      public sealed override void SetEnvironment(IDataPresentationEnvironment environment)
      {
         base.SetEnvironment(environment);
      }

      protected override void NotifyParentWithStatusChanged(string statusId)
      {
         // The base notification runs first. Only the two chart-variable statuses are then also
         // sent to the parent, which is cast to SheetDescription.
         base.NotifyParentWithStatusChanged(statusId);
         if (Parent != null)
         {
            if (statusId == "Data_ChartVariableChanged" ||
                statusId == "Data_ChartVariableCollectionChanged")
            {
               (Parent as SheetDescription).NotifyStatusChanged(statusId);
            }
         }
      }

      public override object Clone()
      {
         CmDataWriter writer = new CmDataWriter();
         // The same define on writer and reader includes graphical renderer data in the copy. The
         // reader knows only ChartObject and reads it back under the same key, which gives a
         // separate instance.
         writer.Conditions.AddDefine("IncludeGraphicalRendererData", "IncludeGraphicalRendererData");
         writer.Target.WriteObject("ChartObject", this);

         CmDataReader reader = new CmDataReader(writer.XmlDocument, new Type[] { typeof(ChartObject) });
         reader.Conditions.AddDefine("IncludeGraphicalRendererData", "IncludeGraphicalRendererData");
         return reader.Source.ReadKnownObject<ChartObject>("ChartObject", true);
      }
   }
}
