/*
 * Shows a read-only general-properties page for an electronic report. Assigning a report
 * definition fills the labels with its report template, localized channel name and printer X
 * resolution, and binds its setup collection to the frozen setup grid. A helper compares two URIs
 * by their path segments.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.ObjectProperties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    internal partial class GeneralPropertiesControl : UserControl
    {
        public const string Id = "GeneralProperties";
        public static readonly string PageCaption = Resources.PropertyPage_General;
        private IElectronicReportDefinition m_ElectronicReport;

        public GeneralPropertiesControl()
        {
            // InitializeComponent must run first because it creates the label and grid used next;
            // setting ReadOnly here overrides the designer's false value.
            InitializeComponent();
            labelPageCaption.Text = PageCaption;
            setupControl.ReadOnly = true;
        }

        public IElectronicReportDefinition ElectronicReport
        {
            get { return m_ElectronicReport; }
            set
            {
                // Reassigning the same reference does nothing, so the labels are rebuilt only when
                // a different report arrives.
                if (value != m_ElectronicReport)
                {
                    m_ElectronicReport = value;
                    if (value != null)
                    {
                        labelUsedReportTemplateValue.Text = value.GetUsedReportTemplate();
                        labelUsedChannelValue.Text = ChannelHelper.TryGetChannelLocalizedName(m_ElectronicReport.UsedChannel);
                        var printerSettings = value.PrinterSettings;
                        // Without printer settings the resolution label is cleared instead of
                        // formatted.
                        if (printerSettings != null)
                            labelUsedGraphicalObjectResolutionValue.Text = string.Format(CultureInfo.CurrentCulture, Resources.PrintResolution, printerSettings.DefaultPageSettings.PrinterResolution.X);
                        else
                            labelUsedGraphicalObjectResolutionValue.Text = string.Empty;
                        setupControl.DataSource = m_ElectronicReport.SetupCollection;
                    }
                }
            }
        }

        /// <summary>
        /// True when both URIs have equal segment counts and match in all but the last segment,
        /// e.g. /a/b/c and /a/b/d give true, while /a/b/c and /a/c give false.
        /// </summary>
        private bool HasSameParent(Uri uri1, Uri uri2)
        {
            if (uri1.Segments.Length != uri2.Segments.Length)
                return false;

            for (int i = 0; i < uri1.Segments.Length - 1; i++)
            {
                if (uri1.Segments[i] != uri2.Segments[i])
                    return false;
            }
            return true;
        }
    }
}
