using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.CommonControls.WizardControl;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard
{
	/// <summary>
	/// Report creation wizard context.
	/// </summary>
	public class ElectronicReportCreationWizardContext : IWizardContext, IDisposable
	{
		/// <summary>
		/// Holds exactly one page, the creation page, until disposal clears it.
		/// </summary>
		private readonly IList<IPageControl> m_PageControls;

		private IParentItem m_Parent;
		private readonly WizardEnvironment m_WizardEnvironment;
		private Uri m_Location;
		private Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition m_SelectedReportDefinition;
		private IPrintSettings m_PrintSettings;
		private readonly bool m_UpdateElectronicReport;
		private readonly IDataPresentationContext m_DataContext;
		private ElectronicReportCreationWizardPage m_CreateElectronicReportWizardPage;

		/// <summary>
		/// Initializes a new instance of the <see cref="ElectronicReportCreationWizardContext"/> class.
		/// </summary>
		/// <param name="wizardEnvironment">Wizard running environment.</param>
		/// <param name="updateElectronicReport">true if the report should be updated.</param>
		/// <param name="dataContext">Current data presentation context</param>
		/// <param name="parent">Selected parent in data presentation</param>
		public ElectronicReportCreationWizardContext(
			WizardEnvironment wizardEnvironment,
			bool updateElectronicReport,
			IDataPresentationContext dataContext,
			IParentItem parent)
		{
			m_WizardEnvironment = wizardEnvironment;
			m_PageControls = new List<IPageControl>();
			m_UpdateElectronicReport = updateElectronicReport;
			m_DataContext = dataContext;

			m_CreateElectronicReportWizardPage = new ElectronicReportCreationWizardPage(this);
			m_PageControls.Add(m_CreateElectronicReportWizardPage);
			m_Parent = parent;
			if (parent != null)
			{
				// Location defaults to the parent's Url and stays null when there is no parent. It
				// can be changed later through the setter.
				m_Location = parent.Url;
			}
		}

		#region IWizardContext Members

		/// <summary>
		/// Description.  
		/// </summary>
		public string Description
		{
			get; set;
		}

		/// <summary>
		/// Returns true if wizardcontrol Cancel method has been called
		/// </summary>
		public bool CancelledWizard
		{
			get;
			set;
		}

		/// <summary>
		/// All the pages of this context.
		/// </summary>
		public IEnumerable<IPageControl> PageControls
		{
			get
			{
				return m_PageControls;
			}
		}

		/// <summary>
		/// Reloads all pages' controls
		/// </summary>
		public void ReloadPages()
		{
			// Only the single creation page is updated.
			m_CreateElectronicReportWizardPage.UpdateControls();
		}

		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value>Sets/Gets current parent.</value>
		public IParentItem Parent
		{
			get
			{
				return m_Parent;
			}
		}

		/// <summary>
		/// Gets the wizard environment.
		/// </summary>
		public WizardEnvironment WizardEnvironment
		{
			get
			{
				return m_WizardEnvironment;
			}
		}

		/// <summary>
		/// Gets and sets the location to create the electronic report
		/// </summary>
		public Uri Location
		{
			get
			{
				return m_Location;
			}

			set
			{
				m_Location = value;
			}
		}

		/// <summary>
		/// Gets and sets the selected report definition.
		/// </summary>
		public Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition SelectedReportDefinition
		{
			get
			{
				return m_SelectedReportDefinition;
			}

			set
			{
				// Dispose the data item of the report definition, if it's no longer used
				if (value != m_SelectedReportDefinition)
				{
					// Assigning a different definition disposes the previous one after detaching
					// its renderer. Reassigning the same instance keeps it alive, so the context
					// owns whatever definition it currently holds.
					if (m_SelectedReportDefinition != null)
					{
						m_SelectedReportDefinition.Renderer = null;
						m_SelectedReportDefinition.Dispose();
					}

					m_SelectedReportDefinition = value;
				}
			}
		}

		/// <summary>
		/// Gets/sets selected channel
		/// </summary>
		public string Channel
		{
			get;
			set;
		}

		/// <summary>
		/// Gets and sets the print settings.
		/// </summary>
		public IPrintSettings PrintSettings
		{
			get
			{
				return m_PrintSettings;
			}

			set
			{
				m_PrintSettings = value;
			}
		}

		/// <summary>
		/// Gets an instrument Uri to mark an elecctronic report as virtual instrument electronic report.
		/// </summary>
		public Uri InstrumentUri
		{
			get;
			set;
		}

		/// <summary>
		/// True if the report should be updated.
		/// </summary>
		public bool UpdateElectronicReport
		{
			get { return m_UpdateElectronicReport; }
		}

		/// <summary>
		/// Gets the data context.
		/// </summary>
		public IDataPresentationContext DataContext
		{
			get
			{
				return m_DataContext;
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposes the current instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="ElectronicReportCreationWizardContext"/> class.
		/// </summary>
		~ElectronicReportCreationWizardContext()
		{
			Dispose(false);
		}

		/// <summary>
		/// Disposes the current instance if disposing equals TRUE.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// When called from the finalizer, nothing is released.
			if (!disposing)
			{
				return;
			}
			// Cleared through the setter so that the held definition is disposed as well.
			if (SelectedReportDefinition != null)
			{
				SelectedReportDefinition = null;
			}

			if (m_PageControls != null)
			{
				// After this, PageControls yields no pages.
				m_PageControls.Clear();
			}

			if (m_CreateElectronicReportWizardPage != null)
			{
				m_CreateElectronicReportWizardPage.Dispose();
				// Set to null so that a second Dispose call skips it. Together with the cleared
				// list and selection, this lets Dispose run repeatedly without disposing anything
				// twice.
				m_CreateElectronicReportWizardPage = null;
			}
		}

		#endregion
	}
}
