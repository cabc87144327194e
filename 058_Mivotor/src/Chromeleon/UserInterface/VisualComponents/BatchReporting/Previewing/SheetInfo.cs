using System;

using Mivotor.Common.Controls;


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing {
  /// <summary>
  /// Class to manage the header and the footer strings of a <see cref="ISheet"/> object.
  /// </summary>
  /// <remarks>
  /// This class stores header and footer strings and ensures that all header and footer strings
  /// are properly exported after printing. In general, printing shall be independent
  /// of actual strings displayed in the <see cref="ISheet"/> object. Instead, these
  /// strings are set by this class during printing and are restored when printing
  /// is done.
  ///
  /// If printing is in progress, these strings reflect
  /// the header and footer strings of the sheet to be printed next and not of the
  /// <see cref="ISheet"/> object itself.
  /// These settings will be written to the the <see cref="ISheet"/> when printing
  /// is done.
  ///
  /// To print multiple injections, every injection must have its own header and
  /// footer definitions. Due to the single instance architecture of the header/footer
  /// property in the <see cref="ISheet"/> interface, it is obligatory to manage header
  /// and footer settings manually via a special adapter.
  /// </remarks>
  internal class SheetInfo : IDisposable {
    /// <summary>
    /// The sheet is fixed for the lifetime of this object. The constructor subscribes to its
    /// workbook, so the workbook must outlive this object or it must be disposed first.
    /// </summary>
    private readonly ISheet m_Sheet;
    /// <summary>
    /// Becomes true only once the cache has been filled from, or written to, the page setup of the
    /// current sheet. While false, every change of the current sheet retries the read.
    /// </summary>
    private bool m_ComplyWithPageSetup; //< shall cache refresh from page setup?
    private bool m_Disposed; //< shall avoid cleaning twice up

    /// <summary>
    /// Object to store header and footer strings. First index: header or footer, second index: left, center, right
    /// If a string of the array is null, it has to be requeried from the PageSetup
    /// property.
    /// </summary>
    private readonly string[,] m_HeaderFooterStorage = new string[2, 3]; // Left, Center, Right


    /// <summary>
    /// Ctor receiving a <see cref="ISheet"/> object.
    /// </summary>
    /// <param name="sheet">The sheet to manage.</param>
    public SheetInfo(ISheet sheet) {
      m_Sheet = sheet;
      // Subscribing before the first read matters when this sheet is not current yet. The read
      // then does nothing, and the event fills the cache once the sheet becomes current.
      m_Sheet.Workbook.CurrentSheetChanged += OnCurrentSheetChanged;
      ReadFromPageSetup();
    }

    /// <summary>
    /// The finalizer only unsubscribes. Dispose suppresses it, so the unsubscribe never runs twice
    /// through that path.
    /// </summary>
    ~SheetInfo() {
      CleanUp();
    }

    void OnCurrentSheetChanged(object sender, SheetIndexEventArgs e) {
      // Once the cache holds data, later sheet switches no longer overwrite it. Values set for
      // printing therefore survive switching between sheets.
      if (!m_ComplyWithPageSetup) {
        ReadFromPageSetup();
      }
    }

    /// <summary>
    /// Prepares the <see cref="SheetInfo"/> object to reflect the header and footer strings of the <see cref="ISheet"/> object.
    /// </summary>
    public void ReadFromPageSetup() {
      // PageSetup is read only while this sheet is the workbook's current sheet. Otherwise the
      // cache stays as it was, possibly still null.
      if (m_Sheet.SheetIndex == m_Sheet.Workbook.CurrentSheetIndex) {
        m_HeaderFooterStorage[0, 0] = m_Sheet.PageSetup.LeftHeader;
        m_HeaderFooterStorage[0, 1] = m_Sheet.PageSetup.CenterHeader;
        m_HeaderFooterStorage[0, 2] = m_Sheet.PageSetup.RightHeader;

        m_HeaderFooterStorage[1, 0] = m_Sheet.PageSetup.LeftFooter;
        m_HeaderFooterStorage[1, 1] = m_Sheet.PageSetup.CenterFooter;
        m_HeaderFooterStorage[1, 2] = m_Sheet.PageSetup.RightFooter;

        m_ComplyWithPageSetup = true;
      }
    }

    /// <summary>
    /// Exports header and footer data to the <see cref="ISheet"/> object.
    /// This is to avoid triggering events caused by changing header and footer strings.
    /// In this case, view of the sheet will not be updated.
    /// This method should be called after printing is completed, just to make sure
    /// that the sheet shows the correct header and footer strings.
    /// </summary>
    public void WriteToPageSetup() {
      // Writes happen only while this sheet is current. A call made while another sheet is current
      // leaves the page setup untouched and the flag unchanged.
      if (m_Sheet.SheetIndex == m_Sheet.Workbook.CurrentSheetIndex) {
        m_Sheet.PageSetup.LeftHeader = m_HeaderFooterStorage[0, 0];
        m_Sheet.PageSetup.CenterHeader = m_HeaderFooterStorage[0, 1];
        m_Sheet.PageSetup.RightHeader = m_HeaderFooterStorage[0, 2];

        m_Sheet.PageSetup.LeftFooter = m_HeaderFooterStorage[1, 0];
        m_Sheet.PageSetup.CenterFooter = m_HeaderFooterStorage[1, 1];
        m_Sheet.PageSetup.RightFooter = m_HeaderFooterStorage[1, 2];

        m_ComplyWithPageSetup = true;
      }
    }

    /// <summary>
    /// Only detaches the event handler. The cached strings and the sheet are left as they are.
    /// </summary>
    void CleanUp() {
      if (m_Sheet != null) {
        m_Sheet.Workbook.CurrentSheetChanged -= OnCurrentSheetChanged;
      }
    }

    /// <summary>
    /// Returns the <see cref="ISheet"/> that this object belongs to.
    /// </summary>
    public ISheet Sheet {
      get {
        return m_Sheet;
      }
    }

    /// <summary>
    /// Returns the string to be used as the header at the left side of the page.
    /// </summary>
    public string LeftHeader {
      get {
        // A null slot triggers a reread, but the reread only fills it when the sheet is current. A
        // null can therefore still be returned. The same holds for the five getters below.
        if (m_HeaderFooterStorage[0, 0] == null) {
          ReadFromPageSetup();
        }

        return m_HeaderFooterStorage[0, 0];
      }
    }

    /// <summary>
    /// Returns the string to be used as the header at the center of the page.
    /// </summary>
    public string CenterHeader {
      get {
        if (m_HeaderFooterStorage[0, 1] == null) {
          ReadFromPageSetup();
        }

        return m_HeaderFooterStorage[0, 1];
      }
    }

    /// <summary>
    /// Returns the string to be used as the header at the right side of the page.
    /// </summary>
    public string RightHeader {
      get {
        if (m_HeaderFooterStorage[0, 2] == null) {
          ReadFromPageSetup();
        }

        return m_HeaderFooterStorage[0, 2];
      }
    }

    /// <summary>
    /// Returns the string to be used as the footer at the left side of the page.
    /// </summary>
    public string LeftFooter {
      get {
        if (m_HeaderFooterStorage[1, 0] == null) {
          ReadFromPageSetup();
        }

        return m_HeaderFooterStorage[1, 0];
      }
    }

    /// <summary>
    /// Returns the string to be used as the footer at the center of the page.
    /// </summary>
    public string CenterFooter {
      get {
        if (m_HeaderFooterStorage[1, 1] == null) {
          ReadFromPageSetup();
        }

        return m_HeaderFooterStorage[1, 1];
      }
    }

    /// <summary>
    /// Returns the string to be used as the footer at the right side of the page.
    /// </summary>
    public string RightFooter {
      get {
        if (m_HeaderFooterStorage[1, 2] == null) {
          ReadFromPageSetup();
        }

        return m_HeaderFooterStorage[1, 2];
      }
    }

    #region IDisposable Members

    public void Dispose() {
      // The lock and the flag make repeated or concurrent Dispose calls unsubscribe only once.
      lock (this) {
        if (!m_Disposed) {
          CleanUp();
          m_Disposed = true;
          GC.SuppressFinalize(this);
        }
      }
    }

    #endregion
  }
}
