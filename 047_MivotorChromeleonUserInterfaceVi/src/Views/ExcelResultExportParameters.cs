/*
 * Modal dialog for Excel result export parameters. It hands a clone of the caller's parameters to
 * the embedded ResultExportParametersControl, and after an OK result the caller reads the edited
 * object from EditingObject. OK closes the dialog only when validation of the child controls
 * passes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public partial class ExcelResultExportParameters : Syncfusion.Windows.Forms.Office2007Form
    {
        #region Instance Lifecycle


        /// <summary>
        /// Private, so it runs only through the this() chain of the public constructor.
        /// </summary>
        private ExcelResultExportParameters()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ExcelResultExportParameters"/> class.
        /// </summary>
        /// <param name="resultExportParameters">The result export parameters.</param>
        /// <param name="injectionCollection">The injection collection.</param>
        public ExcelResultExportParameters(IResultExportParameters resultExportParameters, IEnumerable<IInjection> injectionCollection): this ()
        {
            // The parameters must implement ICloneable, or the cast throws. The control receives
            // the clone, not the caller's object.
            resultExportParametersControl.Initialize(((ICloneable)resultExportParameters).Clone() as IResultExportParameters, injectionCollection);
        }

        /// <summary>
        /// Gets the editing object.
        /// </summary>
        /// <value>The editing object.</value>
        public IResultExportParameters EditingObject
        { 
            get
            {
                return this.resultExportParametersControl.EditingObject;
            }
        }

        #region Event Handling

        private void buttonAdvOk_Click(object sender, EventArgs e)
        {
            // ValidateChildren returns false when a child's validation fails, and the dialog then
            // stays open with no result set.
            if (this.ValidateChildren())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void buttonAdvCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        #endregion


        void OnHelpClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Setting Cancel stops the form from entering its own context-help mode; instead, the
            // help topic set on the form in the designer is shown at once.
            e.Cancel = true;
            this.simpleHelpManagerProvider.Manager.DisplayTopicId(this, this.simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }
    }
}
