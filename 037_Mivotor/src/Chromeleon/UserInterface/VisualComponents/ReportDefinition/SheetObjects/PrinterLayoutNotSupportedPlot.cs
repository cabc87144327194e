using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Xml;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
   /// <summary>
   /// Class represents a notsupported plot of the print layout
   /// and is used to display information that the plot of the used
   /// type is no supported ni print layout.
   /// </summary>
   [CmDataContract]
   [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "The class encapsulates a lot of stuff.")]
   [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "The class represents a single plot of dynamixology.")]
   internal class PrinterLayoutNotSupportedPlot : IPrinterLayoutPresentationPlot
   {
      #region Member variables
      /// <summary>
      /// Shown in the error message and reported as PlotType, so the type name survives even though
      /// it cannot be drawn.
      /// </summary>
      private readonly string m_PlotType;
      /// <summary>
      /// Visible starts true so that the error placeholder is rendered by default.
      /// </summary>
      private bool m_Visible = true;
      #endregion

      #region Constructors and destructors
      /// <summary>
      /// Constructor
      /// </summary>
      public PrinterLayoutNotSupportedPlot(string plotType)
      {
         m_PlotType = plotType;
      }
      #endregion

      #region IPrinterLayoutPresentationPlot

      /// <summary>
      /// Name of the plot type. Used to translate format and analysis settings
      /// between different plot types or to initialize a plot with required settings.
      /// </summary>
      /// <seealso cref="IPrinterLayoutPresentationPlot.PlotType"/>
      public string PlotType
      {
         get
         {
            return m_PlotType;
         }
      }

      /// <summary>
      /// Render plot into bitmap
      /// </summary>
      /// <seealso cref="IPrinterLayoutPresentationPlot.RenderToBitmap"/>
      public Bitmap RenderToBitmap(int width, int height)
      {
         // The caller owns and disposes the bitmap. width and height must be positive, or the
         // Bitmap constructor throws.
         Bitmap bmp = new Bitmap(width, height);
         Graphics g = Graphics.FromImage(bmp);

         string errorMessage = m_PlotType + " is not supported";

         Font font = new Font("Arial", 12, FontStyle.Bold);

         SizeF measureSize = g.MeasureString(errorMessage, font);

         // Centres the text. For example, width 200 and text width 120 give x = 100 - 60 = 40. If
         // the text is wider than the image, x is negative and the text is clipped on both sides.
         float measureWidth = (float)((width / 2d) - (measureSize.Width / 2d));
         float measureHeight = (float)((height / 2d) - (measureSize.Height / 2d));

         g.FillRectangle(Brushes.White, new Rectangle(0, 0, bmp.Width, bmp.Height));
         g.DrawString(errorMessage, font, Brushes.Red, new PointF(measureWidth, measureHeight));

         font.Dispose();
         g.Dispose();

         return bmp;
      }

      /// <summary>
      /// Render plot into metafile
      /// </summary>
      /// <seealso cref="IPrinterLayoutPresentationPlot.RenderToMetafile"/>
      public Metafile RenderToMetafile(int width, int height)
      {
         // Uses the localized message. RenderToBitmap builds its own fixed English text instead.
         string message = string.Format(CultureInfo.CurrentCulture, Resources.PlotTypeIsNotSupported, m_PlotType);

         return RenderErrorMessageToMetafile(width, height, message);
      }

      /// <summary>
      /// Apply clipboard settings to the plot
      /// </summary>
      /// <seealso cref="IPrinterLayoutPresentationPlot.ApplyPlotSettingsFromClipboard"/>
      public bool ApplyPlotSettingsFromClipboard(ClipboardData clipboardData)
      {
         // NOP
         return false;
      }

      public IDataPresentationEnvironment Environment { get; set; }

      /// <summary>
      /// No undo identity. The setter discards any value, so the getter always returns Guid.Empty.
      /// </summary>
      public Guid UndoRedoId
      {
         get
         {
            return Guid.Empty;
         }
         set
         {
            // NOP
         }
      }

      public bool Visible
      {
         get
         {
            return m_Visible;
         }
         set
         {
            m_Visible = value;
         }
      }

      /// <summary>
      /// Create main window controls for printer layout objects at activation.
      /// </summary>
      public IPrinterLayoutObjectControls CreatePrinterLayoutObjectControls()
      {
         // There are no main window controls for this placeholder. Callers receive null.
         return null;
      }

      /// <summary>
      /// Gets/sets if the plot has been modified since save or load.
      /// </summary>
      public bool IsModified
      {
         get
         {
            // Always reports unmodified, so a placeholder never marks the document as changed.
            return false;
         }
         set
         {
            // NOP
         }
      }

      /// <summary>
      /// Gets the help topic id.
      /// </summary>
      public HelpTopicId HelpTopicId
      {
         get
         {
            return HelpTopicId.None;
         }
      }

      /// <summary>
      /// Gets if the provided autorepeat type is supported.
      /// </summary>
      public bool SupportsAutorepeating(AutorepeatType autorepeatType)
      {
         return true;
      }
      /// <summary>
      /// Event raised if Modified property changed.
      /// </summary>
      event EventHandler IPrinterLayoutPresentationObject.ModifiedChanged
      {
         // The event accessors keep no handlers, because the placeholder never changes.
         add
         {
         }
         remove
         {
         }
      }

      /// <summary>
      /// Event raised if plot changed via an operation of the application.
      /// </summary>
      /// <seealso cref="IPrinterLayoutPresentationPlot.PlotChanged"/>
      event EventHandler IPrinterLayoutPresentationPlot.PlotChanged
      {
         add
         {
         }
         remove
         {
         }
      }

      /// <summary>
      /// Reads nothing from the given XML node.
      /// </summary>
      /// <param name="node">The node that represents the object.</param>
      public void ReadXml(XmlNode node)
      {
      }
      #endregion

      /// <summary>
      /// Dispose implementation
      /// </summary>
      public void Dispose()
      {
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// The command interface is not supported. Execute, MayExecute and QueryStatus all throw, so
      /// callers must not route commands here.
      /// </summary>
      public void Execute(IChangeCommand command)
      {
         throw new NotSupportedException();
      }
      public MayExecuteResult MayExecute(IChangeCommand command)
      {
         throw new NotSupportedException();
      }
      public object QueryStatus(string statusId, object parameter)
      {
         throw new NotSupportedException();
      }
      event EventHandler<StatusChangedEventArgs> IChangeCommandTarget.StatusChanged
      {
         add { }
         remove { }
      }

      /// <summary>
      /// Nothing is written, so a saved placeholder carries no plot type.
      /// </summary>
      public void WriteTo(ICmFormattedSerializationTarget target)
      {

      }
      #region Error message rendering

      /// <summary>
      /// Also used by ChartObject for render failures. The caller owns and disposes the returned
      /// metafile.
      /// </summary>
      public static Metafile RenderErrorMessageToMetafile(int width, int height, string errorMessage)
      {
         // A temporary control supplies a screen device context, which the Metafile constructor
         // needs as a reference for resolution.
         using (Control control = new Control())
         {
            using (Graphics graphics = control.CreateGraphics())
            {
               MemoryStream ms = new MemoryStream();
               IntPtr hdc = graphics.GetHdc();
               // Frame is given in pixels, with EMF+ records only.
               Metafile mf = new Metafile(ms, hdc, new Rectangle(0, 0, width, height), MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);
               using (Graphics g = Graphics.FromImage(mf))
               {
                  Font font = new Font("Arial", 10, FontStyle.Regular);
                  SizeF measureSize = g.MeasureString(errorMessage, font);

                  float measureWidth = (float)((width / 2d) - (measureSize.Width / 2d));
                  float measureHeight = (float)((height / 2d) - (measureSize.Height / 2d));
                  // The white fill is inset by 1 pixel on each side, so a 100 x 50 frame fills 98
                  // x 48 starting at (1, 1).
                  Rectangle r = new Rectangle(1, 1, width - 2, height - 2);

                  g.FillRectangle(Brushes.White, r);
                  g.DrawString(errorMessage, font, Brushes.Red, new PointF(measureWidth, measureHeight));

                  font.Dispose();
               }
               // The DC is released only after drawing has finished, and before the control that
               // owns it is disposed.
               graphics.ReleaseHdc(hdc);
               return mf;
            }
         }
      }
      #endregion
   }
}
