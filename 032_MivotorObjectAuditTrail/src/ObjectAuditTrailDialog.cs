/*
 * Shows the audit trail of one data item, identified by a URI, in a non-modal Windows Forms dialog
 * that hosts an ObjectAuditTrailControl. Show(Uri) first looks the item up in the item cache. For
 * a signal with MS extraction parameters it switches to the chromatogram's URI. It then passes the
 * URI to the embedded control, builds the caption from the instrument and chromatogram names, and
 * displays the form. The control reloads its view each time the form's Shown event fires and
 * whenever RefreshObjectAuditTrailView is called.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Mivotor.ObjectAuditTrail.Properties;
using Mivotor.ObjectAuditTrail.Utilities;
using Chromeleon = Mivotor.Chromeleon;

namespace Mivotor.ObjectAuditTrail
{
    /// <inheritdoc />
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Audit",
        Justification = "Audit is a correctly spelled word.")]
    internal class ObjectAuditTrailDialog : Office2007Form, IObjectAuditTrailWindow
    {
        private IContainer components;
        private ObjectAuditTrailControl m_ObjectAuditTrailControl;

        public ObjectAuditTrailDialog()
        {
            InitializeComponent();
            Icon = Resources.ObjectAuditTrailIcon;
        }

        /// <summary>
        /// A null URI throws ArgumentNullException. A URI the item cache cannot resolve throws
        /// ArgumentException, and the message shows the unescaped absolute URI.
        /// </summary>
        public void Show( Uri itemUri)
        {
            if ( itemUri == null)
                throw new ArgumentNullException( "itemUri");

#pragma warning disable 0612
            Chromeleon.Data.IDataItem dataItem;
            if ( !Chromeleon.Data.ItemCache.TryGetItem(itemUri, out dataItem))
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Resources.ERROpenAuditTrail_DataItemNotFound,
                    Uri.UnescapeDataString(itemUri.AbsoluteUri)));
            }

            // Only a signal whose metadata carries MS signal extraction parameters is redirected
            // to its chromatogram's URI. Any other item keeps the URI that was passed in.
            var signal = dataItem as Chromeleon.Data.ISignal;
            if (signal != null && signal.Metadata.MSSignalExtractionParameters != null)
            {
                itemUri = signal.Chromatogram.Url;
            }

            // This is set before Show() so that the refresh in OnShown loads the redirected URI.
            m_ObjectAuditTrailControl.ItemUri = itemUri;

            //To show proper Caption title for Audit Trail
            string chromName = string.Empty;
            string instrumentName = string.Empty;
            // If this check fails, the caption stays as the designer resources set it.
            if (dataItem != null)
            {
                // For the recycle bin, the instrument part is empty, so the caption ends in a
                // backslash followed by the recycle bin's display name.
                if (Chromeleon.Data.RecycleBin.IsRecycleBin(dataItem))
                {
                    chromName = Chromeleon.Data.RecycleBin.DisplayName;
                    instrumentName = string.Empty;
                }
                else
                {
                    // For a signal the chromatogram comes from the signal. Otherwise the item is
                    // used only if it is itself a chromatogram.
                    var chrom = (signal != null) ? signal.Chromatogram : dataItem as Chromeleon.Data.IChromatogram;
                    chromName = (chrom != null) ? ChromatogramHelper.GetChromatogramDisplayName(chrom) : dataItem.Name;
                    // With a chromatogram, the instrument is the parent of the chromatogram's
                    // signal. Without one, it is the item's own parent, and a missing parent gives
                    // an empty name.
                    var instrument = (chrom != null) ? chrom.Signal.Parent : dataItem.Parent;
                    instrumentName = (instrument != null) ? instrument.Name : string.Empty;
                }

                // For example, instrument "HPLC1" and chromatogram "Run 5" produce the audit trail
                // title, then " - HPLC1\Run 5".
                Text = string.Format( CultureInfo.CurrentCulture , "{0} - {1}\\{2}", Resources.ObjectAuditTrail, instrumentName, chromName);
            }

            // The dialog should be non-modal so that the user can continue to use Chromeleon's user interface.
            Show();
            #pragma warning restore 0612
        }

        public void RefreshObjectAuditTrailView()
        {
            m_ObjectAuditTrailControl.RefreshObjectAuditTrailView();
        }

        /// <summary>
        /// Gets the embedded form. This property returns the instance itself.
        /// </summary>
        public Form Window
        {
            get { return this; }
        }

        /// <summary>
        /// Handles the dialog box's Shown event.
        /// </summary>
        void OnShown( object sender, EventArgs e)
        {
            // Reloading here means the control shows current data each time the form is displayed.
            m_ObjectAuditTrailControl.RefreshObjectAuditTrailView();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing)
        {
            // The components container is disposed only on an explicit dispose; the base class
            // disposes the hosted control.
            if ( disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Generated code")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Generated code")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ObjectAuditTrailDialog));
            m_ObjectAuditTrailControl = new ObjectAuditTrailControl();
            this.SuspendLayout();
            // 
            // m_ObjectAuditTrailControl
            // 
            resources.ApplyResources(this.m_ObjectAuditTrailControl, "m_ObjectAuditTrailControl");
            this.m_ObjectAuditTrailControl.Name = "m_ObjectAuditTrailControl";
            // 
            // ObjectAuditTrailDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(m_ObjectAuditTrailControl);
            this.HelpButton = true;
            this.Name = "ObjectAuditTrailDialog";
            this.Shown += new System.EventHandler(this.OnShown);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
