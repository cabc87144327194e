/*
 * Shows one injection of an electronic report as a row in the navigator list. The constructor
 * takes the injection's name as the row text, picks a 16x16 icon by sample type, and adds a
 * disabled placeholder button to the row's tail controls. It keeps the injection info and the
 * parent caption item. A plain click on the row is passed to the parent through
 * OnInjectionItemSelected, and the parent can read the injection back through InjectionInfo.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView {
    /// <summary>
    /// Navigator item for one Injection of the Electronic Report.
    /// </summary>
    internal class ElectronicReportInjectionNavigatorItem : NavigatorItem {
        #region Init

        /// <summary>
        /// Constructor.
        /// </summary>
        public ElectronicReportInjectionNavigatorItem(IDataPresentationEnvironment env, ElectronicReportInjectionNavigatorCaptionItem parent, InjectionInfo injectionInfo)
            : base(env, parent) {

            Text = injectionInfo.Name;

            // Each listed sample type maps to its own icon; a type not matched here leaves Image
            // unset and the row has no icon.
            switch (injectionInfo.InjectionType) {
                case SampleType.Blank:
                    Image = Properties.Resources.InjectionBlank_16x16;
                    break;
                case SampleType.Matrix:
                    Image = Properties.Resources.InjectionMatrix_16x16;
                    break;
                case SampleType.Spiked:
                    Image = Properties.Resources.InjectionSpiked_16x16;
                    break;
                case SampleType.Standard:
                    Image = Properties.Resources.InjectionStandard_16x16;
                    break;
                case SampleType.Unknown:
                    Image = Properties.Resources.InjectionUnknown_16x16;
                    break;
                case SampleType.Unspiked:
                    Image = Properties.Resources.InjectionUnspiked_16x16;
                    break;
                case SampleType.Validation:
                    Image = Properties.Resources.InjectionValidation_16x16;
                    break;
            }
            // The placeholder button goes in before the fields are stored, because AddEmptyButton
            // uses neither of them.
            AddEmptyButton();

            m_InjectionInfo = injectionInfo;
            // The parent is kept so that clicks on this row can be reported to the caption item
            // that owns the row.
            m_Parent = parent;
        }

        /// <summary>
        /// Injection's Info
        /// </summary>
        public InjectionInfo InjectionInfo {
            get { return m_InjectionInfo; }
        }
        #endregion

        #region Controls

        /// <summary>
        /// Add Empty. When users alter the Doubled clicked Event
        /// (for the edition mode in the Batch by example), they
        /// have to add manually the button.
        /// </summary>
        private void AddEmptyButton() {
            // The button is created disabled, so it carries only a DisabledImage and no click
            // action is wired to it.
            RichListBoxItemButton button = new RichListBoxItemButton();

            button.DisabledImage = Properties.Resources.EmptyImage_16x16;
            button.Enabled = false;
            TailControls.Add(button);
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// OnItemClicked Event.
        /// </summary>
        protected override void OnItemClicked(Mivotor.Common.Controls.RichListBoxItemEventArgs e) {
            // The base class handles the event first, and only then is a Click action forwarded.
            // Other action types stop at the base class.
            base.OnItemClicked(e);

            // Click on the Name of the Injection.
            if (e.Action == RichListBoxItemEventArgs.ActionType.Click)
                m_Parent.OnInjectionItemSelected(e);
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Set once in the constructor and used only to report clicks.
        /// </summary>
        private ElectronicReportInjectionNavigatorCaptionItem m_Parent;
        private InjectionInfo m_InjectionInfo;
        #endregion
    }
}
