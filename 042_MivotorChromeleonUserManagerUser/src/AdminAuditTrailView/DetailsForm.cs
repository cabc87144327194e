/*
 * Shows audit trail details in a dialog that hosts a comparison control built from a diff document
 * and filling the form. The public constructor chains to the private one, so the designer layout
 * is applied before the control is added. The report type comes from the optional view context,
 * one organizational-unit header field is added for the given slot, and the caption depends on
 * whether two entries are selected.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.UserManager.UserInterface.Properties;
using Mivotor.DiffModule.Engine;
using Mivotor.DiffModule.UI;
using Mivotor.DiffModule.UI.Report;

namespace Mivotor.Chromeleon.UserManager.UserInterface.AdminAuditTrailView
{
  public class DetailsForm : Form
  {
    private IContainer components;

    /// <summary>
    /// This constructor should not be used. Only for the designer.
    /// </summary>
    private DetailsForm()
    {
      InitializeComponent();
    }

    public DetailsForm( IDiffDocument diffDocument, AdminAuditTrailSlot slot, AuditTrailViewContext viewContext, bool twoEntriesSelected )
      : this()
    {
      // Use DifferenceModule to view the details
      CompareBaseControl compareControl = CompareActivator.CreateComparisonControl( diffDocument );
      // Without a view context, the control keeps its own default report type.
      if ( viewContext != null )
      {
        compareControl.ReportType = viewContext.ReportType;
      }
      compareControl.AdditionalReportHeaderFields = CreateAdditionalReportHeaderFields( diffDocument, slot );
      compareControl.IsCompareControl = twoEntriesSelected;
      if ( twoEntriesSelected )
      {
        compareControl.CustomDetailsText = Resources.ReportDetailsCaption_TwoItems;
      }
      else
      {
        compareControl.CustomDetailsText = Resources.ReportDetailsCaption_OneItem;
      }

      Controls.Add( compareControl );
      compareControl.Dock = DockStyle.Fill;
    }

    /// <summary>
    /// A null slot yields an empty list, so no extra header field appears in the report.
    /// </summary>
    private IEnumerable<ReportHeaderField> CreateAdditionalReportHeaderFields( IDiffDocument diffDocument, AdminAuditTrailSlot slot )
    {
      List<ReportHeaderField> headerFields = new List<ReportHeaderField>();

      if ( slot != null )
      {
        headerFields.Add( ReportHelper.CreateOrgUnitHeaderField( new List<AdminAuditTrailSlot> { slot } ) );
      }
      return headerFields;
    }

    #region System.Windows.Forms.Form Methods

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose( bool disposing )
    {
      // Owned components are released only on an explicit Dispose call, not from the finalizer
      // path.
      if ( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #endregion

    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(DetailsForm));
      this.SuspendLayout();
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;

      this.Name = "DetailsForm";
      ShowIcon = false;
      ShowInTaskbar = false;
      this.ResumeLayout(false);
    }
  }
}
