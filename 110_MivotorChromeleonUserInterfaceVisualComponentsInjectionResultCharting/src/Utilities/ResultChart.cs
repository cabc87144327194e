// Plain stand-in for the result charting engine (data trending over injections and peaks; not in the first
// commit): the chart keeps its plot type and title and draws a framed area with the title; the trend values
// of the engine are not drawn.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.InjectionResultCharting.Utilities
{
    /// <summary>
    /// Keeps a plot type fixed at construction and a title, and draws only a white framed box with
    /// the title. Only the title is persisted, and every command is hidden and ignored. IsModified
    /// changes only when a caller sets it.
    /// </summary>
    internal class ResultChart : IPrinterLayoutPresentationPlot, ICmSerializable
    {
        private readonly string m_PlotType;
        private string m_Title;
        private bool m_IsModified;

        public ResultChart(string plotType, string title)
        {
            m_PlotType = plotType;
            m_Title = title;
        }

        public IDataPresentationEnvironment Environment { get; set; }

        public Guid UndoRedoId { get; set; }

        public bool Visible { get; set; } = true;

        public string PlotType
        {
            get { return m_PlotType; }
        }

        public HelpTopicId HelpTopicId
        {
            get { return HelpTopicId.None; }
        }

        public bool IsModified
        {
            get { return m_IsModified; }
            set
            {
                if (m_IsModified != value)
                {
                    m_IsModified = value;
                    ModifiedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler ModifiedChanged;

        public event EventHandler PlotChanged;

        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        private void Draw(Graphics graphics, int width, int height)
        {
            graphics.FillRectangle(Brushes.White, 0, 0, width, height);
            // The frame is drawn one pixel in, so its right and bottom edges fall inside the
            // image.
            graphics.DrawRectangle(Pens.Gray, 0, 0, width - 1, height - 1);
            using (var font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                // Drawn from (4, 4) without wrapping; a null title draws nothing.
                graphics.DrawString(m_Title ?? string.Empty, font, Brushes.Black, 4, 4);
            }
        }

        public Bitmap RenderToBitmap(int width, int height)
        {
            // Sizes below 1 become 1, because a Bitmap cannot have a zero dimension.
            var bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height));
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                Draw(graphics, bitmap.Width, bitmap.Height);
            }
            return bitmap;
        }

        public Metafile RenderToMetafile(int width, int height)
        {
            using (var reference = new Bitmap(1, 1))
            using (Graphics referenceGraphics = Graphics.FromImage(reference))
            {
                // The 1×1 bitmap only supplies a reference device context for the metafile. It is
                // released in finally before anything is drawn on the metafile.
                IntPtr hdc = referenceGraphics.GetHdc();
                Metafile metafile;
                try
                {
                    metafile = new Metafile(new MemoryStream(), hdc, new Rectangle(0, 0, Math.Max(1, width), Math.Max(1, height)), MetafileFrameUnit.Pixel, EmfType.EmfPlusOnly);
                }
                finally
                {
                    referenceGraphics.ReleaseHdc(hdc);
                }
                using (Graphics graphics = Graphics.FromImage(metafile))
                {
                    // Recording ends when this Graphics is disposed, before the metafile is
                    // returned.
                    Draw(graphics, Math.Max(1, width), Math.Max(1, height));
                }
                return metafile;
            }
        }

        public bool ApplyPlotSettingsFromClipboard(ClipboardData clipboardData)
        {
            return false;
        }

        public IPrinterLayoutObjectControls CreatePrinterLayoutObjectControls()
        {
            return null;
        }

        public bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            return true;
        }

        public void Execute(IChangeCommand command)
        {
        }

        /// <summary>
        /// All commands are hidden, matching Execute, which ignores every command.
        /// </summary>
        public MayExecuteResult MayExecute(IChangeCommand command)
        {
            return MayExecuteResult.Hide;
        }

        public object QueryStatus(string statusId, object parameter = null)
        {
            return null;
        }

        public void ReadXml(XmlNode node)
        {
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            // Only the title is read back; the plot type always comes from the constructor.
            source.ReadString("Title", out m_Title, false);
        }

        public void WriteTo(ICmSerializationTarget target)
        {
            // Null is written as an empty string, so after a round trip the title reads back as
            // empty, not null.
            target.WriteString("Title", m_Title ?? string.Empty);
        }

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            // The plot type is the property name. Unlike WriteTo, the title is passed as is, even
            // when null.
            target.WriteProperty(m_PlotType, m_Title);
        }

        public void Dispose()
        {
        }
    }
}
