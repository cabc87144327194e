using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Mivotor.Common.Controls;
using Mivotor.Common.Plotting.Model;
using Mivotor.Common.Plotting.Views.Gdi;

namespace Mivotor.Chromeleon.CommonControls.Printing.Utilities
{
    /// <summary>
    /// Puts each plot or graphical object on a new print sheet of its own, sized to the first page.
    /// </summary>
    public class PrintObjectHelper
    {
        public static void PreparePlot(IPrintDocument printDocument, PlotModel plotModel, string plotName)
        {
            PreparePlotOrGraphicalObject(printDocument, plotModel, null, plotName);
        }

        public static void PrepareGraphicalObject(IPrintDocument printDocument, IMetafileConvertible metafileConvertible, string objName)
        {
            PreparePlotOrGraphicalObject(printDocument, null, metafileConvertible, objName);
        }

        // must have either a plotmodel or a metafileConvertible not null, not both
        private static void PreparePlotOrGraphicalObject(IPrintDocument printDocument, PlotModel plotModel,
            IMetafileConvertible metafileConvertible, string name)
        {
            IPrintSheet currentSheet = printDocument.AddSheet(name);
            IGraphicalObjectRenderer renderer = currentSheet.Renderer.GraphicalObjectRenderer;

            // calculate the printing area: from cell (0,0) to the first page break parameter 
#pragma warning disable 0618
            var pageBreaks = currentSheet.Renderer.Workbook.PrintEngine.GetPageBreaksOfCurrentSheet(false);
#pragma warning restore 0618
            // The area ends just before the first column and row page break, so the picture fills
            // exactly the first printed page and never spills onto a second one.
            GraphicalObjectCellRange area = new GraphicalObjectCellRange
                (0, 0, pageBreaks.ColumnPageBreaks.First() - 0.001, pageBreaks.RowPageBreaks.First() - 0.001);
            // The returned guid is the only handle to the placeholder picture; every later
            // renderer call must pass it.
            string guid = renderer.CreatePicture(area);

            // rendering the plot or graphical object in the maximum size of the available area on the printdocument
            Size p = renderer.GetObjectSize(guid);

            Metafile metafile;
            if (plotModel != null)
            {
                // The metafile is drawn at the placeholder's own size so it fills the print area
                // without scaling.
                metafile = OffScreenRenderingUtilities.CreateMetafile(plotModel, p.Width, p.Height);
            }
            else
            {
                // Reached when plotModel is null, so metafileConvertible must then be set or this
                // throws.
                metafile = metafileConvertible.ConvertToMetafile(p.Width, p.Height);
            }
            
            renderer.UpdatePicture(guid, metafile, p.Width, p.Height);
               
            // make the picture invisible, we only want to see the text and not the placeholder.
            // also remove the background, otherwise there is a white rectangle around the text.
            renderer.SetObjectOutline(guid, new LineFormat(Color.Transparent, LineStyle.None, 0));
            // Transparent fill and outline hide the placeholder frame, leaving only the drawn
            // content visible.
            renderer.SetObjectFill(guid, new FillFormat(Color.Transparent, PatternStyle.None, Color.Transparent));

            // center the plot in the center of the page
            currentSheet.Renderer.PageSetup.CenterHorizontally = true;
            // Centring is a page setup of the whole sheet, which holds only this one picture.
            currentSheet.Renderer.PageSetup.CenterVertically = true;
        }
    }
}
