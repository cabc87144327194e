/*
 * Adds chart-specific fill handling on top of PlotObject. When the plot reports an interior or
 * style change, the object's Fill is rebuilt with a white fore colour, its old back colour and its
 * old pattern, or Solid if the pattern was NoFill. Before fill-colour and format commands reach
 * the base, the plot interior is made transparent through a plot command.
 * m_IgnorePlotStatusChangedEvent keeps that command's own status change from rebuilding Fill.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Commands;
using Mivotor.Chromeleon.UserInterface.CommonControls.ChartingBase.Model;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
   [CmDataContract]
   internal abstract class ChartBaseObject : PlotObject
   {
      /// <summary>
      /// True only while SetTransparentPlotInterior executes its plot command, so the status change
      /// it causes does not rebuild Fill.
      /// </summary>
      private bool m_IgnorePlotStatusChangedEvent;

      protected ChartBaseObject()
      {

      }

      protected ChartBaseObject(string id)
         : base(id)
      {
      }

      protected override void OnPlotStatusChanged(object sender, StatusChangedEventArgs e)
      {
         if (!m_IgnorePlotStatusChangedEvent)
         {
            if (e.StatusId == "PlotStyle_PlotInteriorChanged" || e.StatusId == "PlotStyle_PlotStyleChanged")
            {
               PatternStyle patternStyle;
               // NoFill becomes Solid so the white fore colour shows. For example, NoFill with
               // back colour Gray gives Solid white over Gray, while any other pattern is kept as
               // it is.
               if (Fill.PatternStyle == PatternStyle.NoFill)
               {
                  patternStyle = PatternStyle.Solid;
               }
               else
               {
                  patternStyle = Fill.PatternStyle;
               }
               Fill = new FillFormat(Color.White, patternStyle, Fill.BackColor);
            }
         }
         base.OnPlotStatusChanged(sender, e);
      }


      public override void Execute(IChangeCommand command)
      {
         // The interior is set to transparent before base.Execute applies the command, so the
         // command acts on the changed plot.
         if (command.CommandId.Equals("ShapeFillColor") || command.CommandId.Equals("FormatStyle") || command.CommandId.Equals("ChangeObjectFormat"))
         {
            SetTransparentPlotInterior();
         }

         base.Execute(command);
      }

      private void SetTransparentPlotInterior()
      {
         // The current interior is cloned as the command's old value. The new value has a
         // transparent solid brush, a clone of the current chart interior and no border. The
         // command runs only if the plot reports OK from MayExecute.
         PlotInterior plotInterior = Plot.QueryStatusObject<PlotInterior>("PlotStyle_PlotInterior").Clone() as PlotInterior;
         PlotInterior plotInterior2 = new PlotInterior(new SolidBrushStyle(Color.Transparent), plotInterior.ChartInterior.Clone() as BrushStyle, PlotBorderStyle.None);
         IChangeCommand command = PlotStyleCommands.CreateChangePlotInteriorCommand(plotInterior, plotInterior2);
         if (Plot.MayExecute(command) == MayExecuteResult.OK)
         {
            m_IgnorePlotStatusChangedEvent = true;
            Plot.Execute(command);
            m_IgnorePlotStatusChangedEvent = false;
         }
      }
   }
}
