/*
 * Supplies a two-page property window for an electronic report definition: index 0 is the general
 * page and index 1 is the signature-state page. Each page control is created on first request and
 * then kept in a field. Setting the report pushes it into whichever controls already exist, while
 * a control created later reads the current report when it is built. GetPage records each
 * requested index as the last active page, and page names and help topics follow the same 0/1
 * mapping. Disposing releases both controls once; the finalizer path leaves them alone.
 */
using System;
using System.Windows.Forms;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
	/// <summary>
	/// Property Window
	/// </summary>
  internal class ElectronicReportPropertyWindowContent: IPropertyWindowContent, IPropertyWindowHelp, IDisposable
	{
    /// <summary>
    /// The report whose properties are shown; it may be null, and then the signature page gets a
    /// null item.
    /// </summary>
    private IElectronicReportDefinition m_ElectronicReportDefinition;
    private GeneralPropertiesControl m_GeneralPropertiesControl;
    private SignatureStatePropertiesControl m_SignatureStatePropertiesControl;
    /// <summary>
    /// Updated by every GetPage call, including calls with indexes that return null.
    /// </summary>
    private int m_LastActivePageIndex;
    
    //--------------------------------------------------------------------------------
		/// <summary>
		/// Destructor
		/// </summary>
    ~ElectronicReportPropertyWindowContent()
		{
			// Passes false, so CleanUp is skipped and the controls are not touched during
			// finalization.
			Dispose(false);
		}		

    //--------------------------------------------------------------------------------
    public IElectronicReportDefinition ElectronicReport
    {
      get
      {
        return m_ElectronicReportDefinition;
      }
      set
      {
        // Assigning the same reference again does nothing, so the controls are not refreshed
        // needlessly.
        if (value != m_ElectronicReportDefinition)
        {
          m_ElectronicReportDefinition = value;
          // Controls not yet created are skipped here; their getters read the current report when
          // they are first built.
          if (m_GeneralPropertiesControl != null)
          {
            m_GeneralPropertiesControl.ElectronicReport = value;
          }
          if (m_SignatureStatePropertiesControl != null)
          {
            // The signature page receives the parent of the report's data item only if that parent
            // is an ISignableItem; otherwise, or with no report, it receives null.
            m_SignatureStatePropertiesControl.SignableDataItem = value != null ? value.DataItem.Parent as ISignableItem : null;
          }
        }
      }
    }

    //--------------------------------------------------------------------------------
    public GeneralPropertiesControl GeneralProperties
    {
      get
      {
        if (m_GeneralPropertiesControl == null)
        {
          // Built on first access and reused afterwards; CleanUp disposes it.
          m_GeneralPropertiesControl = new GeneralPropertiesControl();
          m_GeneralPropertiesControl.ElectronicReport = this.ElectronicReport;
        }
        return m_GeneralPropertiesControl;
      }
    }

    //--------------------------------------------------------------------------------
    public SignatureStatePropertiesControl SignatureStatePropertiesControl
    {
      get
      {
        if (m_SignatureStatePropertiesControl == null)
        {
          m_SignatureStatePropertiesControl = new SignatureStatePropertiesControl();
          // Follows the same rule as the ElectronicReport setter: the parent of the data item cast
          // to ISignableItem, or null when there is no report.
          if (this.ElectronicReport != null)
          {
            m_SignatureStatePropertiesControl.SignableDataItem = this.ElectronicReport.DataItem.Parent as ISignableItem;
          }
          else
          {
            m_SignatureStatePropertiesControl.SignableDataItem = null;
          }
        }
        return m_SignatureStatePropertiesControl;
      }
    }
    
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Retrieves the page with the specified <paramref name="index"/>
    /// </summary>
    /// <param name="index">An index of [0,NumberOfPages).</param>
    /// <returns>The page with the specified index.</returns>
    public Control GetPage(int index)
    {
      // Stored before the switch, so GetPage(5) sets LastActivePageIndex to 5 and returns null.
      m_LastActivePageIndex = index;
      // Cases 0 and 1 must stay in step with GetPageName, GetHelpTopicId and NumberOfPages, which
      // is 2.
      switch (index)
      {
        case 0:
          return this.GeneralProperties;
        case 1:
          return this.SignatureStatePropertiesControl;
      }
      return null;
    }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// The name of a page of the Properties Window
    /// </summary>
    public string GetPageName(int index)
    {
      switch (index)
      {
        case 0:
          return GeneralPropertiesControl.PageCaption;
        case 1:
          return SignatureStatePropertiesControl.PageCaption;
      }
      return null;
    }
    
    //--------------------------------------------------------------------------------
    /// <summary>
    /// Number of pages at the Properties Window
    /// </summary>
    public int NumberOfPages { get { return 2; } }

    //--------------------------------------------------------------------------------
    public string SourceName { get { return Resources.CategoryName; } }

    //--------------------------------------------------------------------------------
    /// <summary>
    /// Index of the last active page
    /// </summary>
    public int LastActivePageIndex { get { return m_LastActivePageIndex; } }

    //--------------------------------------------------------------------------------
		/// <summary>
		/// Gets help topic for the section
		/// </summary>
    /// <param name="index">Index of the section</param>
		public HelpTopicId GetHelpTopicId(int index)
		{
			// Any index other than 0 or 1 falls back to the general report properties topic
			// instead of returning nothing.
			switch (index)
			{
				case 0: return HelpTopicId.eReport_General;
        case 1: return HelpTopicId.eReport_Properties_SignatureState;
				default: return HelpTopicId.ElectronicReportProperties;
			}
		}
		
    //--------------------------------------------------------------------------------
		/// <summary>
		/// Performs cleanup actions required to close control
		/// </summary>
    public void Dispose()
    {
      Dispose(true);
      // After explicit disposal the finalizer has nothing left to do, so it is suppressed.
      GC.SuppressFinalize(this);
    }

    //--------------------------------------------------------------------------------
		/// <summary>
		/// Clean up resources
		/// </summary>
		/// <param name="disposing">disposing</param>
		private void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls harmless, so CleanUp runs at most once.
			if (!m_IsDisposed)
			{
				if (disposing)
				{
					//--- Dispose managed resources here:
          CleanUp();
				}
				m_IsDisposed = true;
			}
		}

    private bool m_IsDisposed;

    //--------------------------------------------------------------------------------
    /// <summary>
    /// Called on Dispose(true)
    /// </summary>
    protected virtual void CleanUp()
		{
      // Each field is set to null after disposal, so a later getter call would build a fresh
      // control.
      if (m_GeneralPropertiesControl != null)
      {
        m_GeneralPropertiesControl.Dispose();
        m_GeneralPropertiesControl = null;
      }
      if (m_SignatureStatePropertiesControl != null)
      {
        m_SignatureStatePropertiesControl.Dispose();
        m_SignatureStatePropertiesControl = null;
      }
		}
  }
}
