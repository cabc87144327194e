// Stand-in for the third-party PDF library's loaded document and bookmarks: a PDF file is opened, its pages
// counted and outlines (bookmarks) added, and saved back, through the PDFsharp package.
using System;
using System.Collections.Generic;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Syncfusion.Pdf.Interactive;

namespace Syncfusion.Pdf
{
    /// <summary>A page of a document.</summary>
    public class PdfPageBase
    {
        internal PdfPageBase(PdfPage page)
        {
            Page = page;
        }

        internal PdfPage Page { get; private set; }
    }
}

namespace Syncfusion.Pdf.Parsing
{
    /// <summary>The pages of a loaded document.</summary>
    public class PdfLoadedPageCollection
    {
        private readonly List<PdfPageBase> m_Pages = new List<PdfPageBase>();

        internal PdfLoadedPageCollection(PdfDocument document)
        {
            foreach (PdfPage page in document.Pages)
                m_Pages.Add(new PdfPageBase(page));
        }

        public int Count
        {
            get { return m_Pages.Count; }
        }

        public PdfPageBase this[int index]
        {
            get { return m_Pages[index]; }
        }
    }

    /// <summary>A PDF file opened to be changed and saved back under its name.</summary>
    public class PdfLoadedDocument
    {
        private readonly string m_FileName;
        private PdfDocument m_Document;
        private PdfBookmarkBase m_Bookmarks;

        public PdfLoadedDocument(string fileName)
        {
            m_FileName = fileName;
            m_Document = PdfReader.Open(fileName, PdfDocumentOpenMode.Modify);
            Pages = new PdfLoadedPageCollection(m_Document);
        }

        public PdfLoadedPageCollection Pages { get; private set; }

        /// <summary>The document's bookmarks; null where it has none.</summary>
        public PdfBookmarkBase Bookmarks
        {
            get
            {
                if (m_Bookmarks == null && m_Document.Outlines.Count > 0)
                    m_Bookmarks = new PdfBookmarkBase(m_Document.Outlines);
                return m_Bookmarks;
            }
        }

        public PdfBookmarkBase CreateBookmarkRoot()
        {
            return m_Bookmarks = new PdfBookmarkBase(m_Document.Outlines);
        }

        public void Save()
        {
            m_Document.Save(m_FileName);
        }

        public void Close(bool completely)
        {
            if (m_Document != null)
                m_Document.Close();
            m_Document = null;
        }
    }
}

namespace Syncfusion.Pdf.Interactive
{
    /// <summary>Where a bookmark leads: a page.</summary>
    public class PdfDestination
    {
        public PdfDestination(PdfPageBase page)
        {
            Page = page;
        }

        public PdfPageBase Page { get; private set; }
    }

    /// <summary>A level of bookmarks (the document's root or a bookmark's children).</summary>
    public class PdfBookmarkBase
    {
        private readonly PdfOutlineCollection m_Outlines;

        internal PdfBookmarkBase(PdfOutlineCollection outlines)
        {
            m_Outlines = outlines;
        }

        public PdfBookmark Add(string title)
        {
            var outline = new PdfOutline { Title = title };
            m_Outlines.Add(outline);
            return new PdfBookmark(outline);
        }
    }

    /// <summary>A bookmark: its title, where it leads and its children.</summary>
    public class PdfBookmark : PdfBookmarkBase
    {
        private readonly PdfOutline m_Outline;
        private PdfDestination m_Destination;

        internal PdfBookmark(PdfOutline outline)
            : base(outline.Outlines)
        {
            m_Outline = outline;
        }

        public PdfDestination Destination
        {
            get { return m_Destination; }
            set
            {
                m_Destination = value;
                m_Outline.DestinationPage = value == null ? null : value.Page.Page;
            }
        }
    }
}
