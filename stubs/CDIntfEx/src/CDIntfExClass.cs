// Stand-in for the COM interface of the PDF converter printer driver. DriverInit installs the driver's printer in this
// process: printing programs find its print controller under the application domain's data "PrinterDriver:<printer>"
// (Mono here has no printer system to install it in). Each page printed on it is drawn on a bitmap of 150 dpi and
// the document is written as a PDF file of those page images to DefaultFileName (appended where the file name options
// ask to concatenate). The driver's licence (EnablePrinter) is recorded, not verified: the stand-in has none.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace CDIntfEx
{
    public class CDIntfExClass
    {
        private const int Concatenate = 0x0004;
        private string m_PrinterName;

        public string DefaultFileName { get; set; }

        public int FileNameOptionsEx { get; set; }

        public int FileNameOptions
        {
            get { return FileNameOptionsEx; }
            set { FileNameOptionsEx = value; }
        }

        public int ImageOptions { get; set; }

        public bool JPEGCompression { get; set; }

        public int JPegLevel { get; set; }

        public string DocumentTitle { get; set; }

        public bool SimPostscript { get; set; }

        public string Licensee { get; private set; }

        public void EnablePrinter(string licensee, string activationCode)
        {
            Licensee = licensee;
        }

        /// <summary>Installs the driver's printer under <paramref name="printerName"/> in this process.</summary>
        public void DriverInit(string printerName)
        {
            m_PrinterName = printerName;
            AppDomain.CurrentDomain.SetData(PrinterDriverKey(printerName), new PdfPrintController(this));
        }

        /// <summary>Takes the options set so far as the printer's configuration (they are read when a document ends).</summary>
        public void SetDefaultConfigEx()
        {
        }

        public void DriverEnd()
        {
            if (m_PrinterName != null)
                AppDomain.CurrentDomain.SetData(PrinterDriverKey(m_PrinterName), null);
            m_PrinterName = null;
        }

        public void GetVersionInformation(ref int libraryVersion, ref int licenseVersion, ref int driverLibraryVersion, ref int driverLicenseVersion)
        {
            Version version = typeof(CDIntfExClass).Assembly.GetName().Version;
            libraryVersion = driverLibraryVersion = (version.Major << 16) | version.Minor;
            licenseVersion = driverLicenseVersion = (version.Build << 16) | Math.Max(version.Revision, 0);
        }

        private static string PrinterDriverKey(string printerName)
        {
            return "PrinterDriver:" + printerName;
        }

        /// <summary>Writes the pages of a document as a PDF file.</summary>
        internal void WriteDocument(IList<Tuple<byte[], SizeF>> pages)
        {
            if (string.IsNullOrEmpty(DefaultFileName))
                throw new InvalidOperationException("The PDF converter has no file name.");
            bool append = (FileNameOptionsEx & Concatenate) == Concatenate && File.Exists(DefaultFileName);
            PdfDocument document = append ? PdfReader.Open(DefaultFileName, PdfDocumentOpenMode.Modify) : new PdfDocument();
            try
            {
                if (!string.IsNullOrEmpty(DocumentTitle))
                    document.Info.Title = DocumentTitle;
                foreach (Tuple<byte[], SizeF> page in pages)
                {
                    PdfPage pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(page.Item2.Width * 72 / 100);
                    pdfPage.Height = XUnit.FromPoint(page.Item2.Height * 72 / 100);
                    using (var stream = new MemoryStream(page.Item1))
                    using (XImage image = XImage.FromStream(stream))
                    using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                        graphics.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
                }
                document.Save(DefaultFileName);
            }
            finally
            {
                document.Close();
            }
        }
    }

    /// <summary>The driver's printer: each page is drawn on a bitmap, the document ends as a PDF file.</summary>
    internal class PdfPrintController : PrintController
    {
        private const int Dpi = 150;
        private readonly CDIntfExClass m_Driver;
        private readonly List<Tuple<byte[], SizeF>> m_Pages = new List<Tuple<byte[], SizeF>>();
        private Bitmap m_Page;
        private Graphics m_Graphics;
        private SizeF m_PageSize;

        public PdfPrintController(CDIntfExClass driver)
        {
            m_Driver = driver;
        }

        public override void OnStartPrint(PrintDocument document, PrintEventArgs e)
        {
            m_Pages.Clear();
        }

        /// <summary>A page of e.PageBounds (hundredths of an inch), drawn in pixels of 150 dpi.</summary>
        public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
        {
            m_PageSize = e.PageBounds.Size;
            m_Page = new Bitmap(Math.Max(1, e.PageBounds.Width * Dpi / 100), Math.Max(1, e.PageBounds.Height * Dpi / 100));
            m_Page.SetResolution(Dpi, Dpi);
            m_Graphics = Graphics.FromImage(m_Page);
            m_Graphics.PageUnit = GraphicsUnit.Pixel;
            m_Graphics.Clear(Color.White);
            return m_Graphics;
        }

        public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
        {
            m_Graphics.Dispose();
            using (var stream = new MemoryStream())
            {
                m_Page.Save(stream, ImageFormat.Png);
                m_Pages.Add(Tuple.Create(stream.ToArray(), m_PageSize));
            }
            m_Page.Dispose();
        }

        public override void OnEndPrint(PrintDocument document, PrintEventArgs e)
        {
            if (!e.Cancel && m_Pages.Count > 0)
                m_Driver.WriteDocument(m_Pages);
            m_Pages.Clear();
        }
    }
}
