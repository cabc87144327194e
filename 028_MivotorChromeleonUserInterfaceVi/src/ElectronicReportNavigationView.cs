/*
 * Builds the side navigator for the electronic report view and keeps it in step with both the data
 * presentation context and an ElectronicReportControl. The list has an injection group, a sheet
 * group and a report-file group. The constructor subscribes to context events; Initialize must
 * then receive the report control, subscribe to its events and rebuild the three groups. The
 * injection group lists the context's samples (grouped when an injection query is active) if a
 * sample list exists, and otherwise lists the report's own injections. Context changes drive
 * previews in the report control, report changes refresh fonts, sheets and the context sample, and
 * a selection in any group is raised again as NavigationActionPerformed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView {
    /// <summary>
    /// Electronic Report Navigator.
    /// </summary>
    internal class ElectronicReportNavigationView : UserControl, INavigationAction {
        #region Private Members

        private IDataPresentationEnvironment m_Environment;
        private DataPresentationContextHelper m_ContextHelper;
        private ElectronicReportControl m_ElectronicReportView;
        private RichListBox m_NavigationList;
        /// <summary>
        /// Typed by the common base because it holds one of three caption item kinds; the code
        /// casts it to choose how fonts, updates and selections are handled.
        /// </summary>
        private NavigatorCaptionItem m_InjectionItem;
        private ElectronicReportFileNavigatorCaptionItem m_ElectronicReportItem;
        private SheetNavigatorCaptionItem m_SheetItem;
        /// <summary>
        /// m_ItemFont is the control's own Font. m_CaptionFont is derived from it, and
        /// m_BoldItemFont is created the first time it is needed; Dispose releases these last two.
        /// </summary>
        private Font m_CaptionFont;
        private Font m_ItemFont;
        private Font m_BoldItemFont;
        private IContainer components = null;
        #endregion

        #region Init

        /// <summary>
        /// Ctor.
        /// </summary>
        public ElectronicReportNavigationView(IDataPresentationEnvironment environment) {
            InitializeComponent();

            m_Environment = environment;
            // The helper wraps the environment's context. Its report event and the context's
            // sample and channel events are detached again in Dispose.
            m_ContextHelper = new DataPresentationContextHelper(environment.Context);
            m_ContextHelper.ElectronicReportChanged += OnContextHelper_ElectronicReportChanged;
            m_ContextHelper.Context.OnSampleChanged += OnContext_OnSampleChanged;
            m_ContextHelper.Context.OnChannelChanged += OnContext_OnChannelChanged;

            m_NavigationList = new RichListBox();
            m_NavigationList.Dock = DockStyle.Fill;

            Controls.Add(m_NavigationList);

            // Read after InitializeComponent, so the item font is the Font that the resources
            // applied to this control.
            m_ItemFont = Font;
            m_CaptionFont = OutlookStyleRichListBoxCaptionItem.MakeCaptionFontFromItemFont(m_ItemFont);
        }

        /// <summary>
        /// The Context Helper.
        /// </summary>
        private DataPresentationContextHelper ContextHelper {
            get { return m_ContextHelper; }
        }
        #endregion

        #region Public API

        /// <summary>
        /// Initialization settings.
        /// </summary>
        /// <param name="electronicReportView"></param>
        public void Initialize(ElectronicReportControl electronicReportView) {
            // On a second Initialize, the previous report control is detached first so that its
            // events stop reaching this view.
            if (m_ElectronicReportView != null) {
                m_ElectronicReportView.ElectronicReportDefinitionChanged -= OnElectronicReportView_ElectronicReportDefinitionChanged;
                m_ElectronicReportView.ElectronicInjectionReportChanged -= OnElectronicReportView_ElectronicInjectionReportChanged;
                m_ElectronicReportView.ElectronicReportSignatureStatusChanged -= OnElectronicReportView_ElectronicReportSignatureStatusChanged;
            }
            m_ElectronicReportView = electronicReportView;

            m_ElectronicReportView.ElectronicReportDefinitionChanged += OnElectronicReportView_ElectronicReportDefinitionChanged;
            m_ElectronicReportView.ElectronicInjectionReportChanged += OnElectronicReportView_ElectronicInjectionReportChanged;
            m_ElectronicReportView.ElectronicReportSignatureStatusChanged += OnElectronicReportView_ElectronicReportSignatureStatusChanged;

            // Report-injection groups have their selection handler removed before the list is
            // cleared and those items are dropped.
            foreach (IRichListBoxItem item in m_NavigationList.Items) {
                ElectronicReportInjectionNavigatorCaptionItem eInj = item as ElectronicReportInjectionNavigatorCaptionItem;
                if (eInj != null)
                    eInj.InjectionItemSelected -= OnInjectionItem_SelectedChanged;
            }
            m_NavigationList.Items.Clear();

            // The report control must already be stored here: the sheet and file groups are built
            // from it, and the report-injection list reads its current definition. Fonts come
            // after, because they style the groups just created.
            InitNavigationLists();

            InitItemFont();
        }

        private void InitNavigationLists() {
            if (ContextHelper.CurrentSampleList != null) {
                if (ContextHelper.CurrentInjectionQuery != null) {
                    // A sample list exists, so the group shows context samples, in grouped form
                    // when an injection query is active, and starts open.
                    m_InjectionItem = new GroupedInjectionNavigatorCaptionItem(m_Environment, false, false);
                }
                else {
                    m_InjectionItem = new InjectionNavigatorCaptionItem(m_Environment, false, false);
                }
                m_NavigationList.Items.Add(m_InjectionItem);
                m_InjectionItem.IsGroupOpen = true;
            }

            else {
                // With no sample list, the group lists the report's injections. Clicks on those
                // rows come back through OnInjectionItem_SelectedChanged, and the list is filled
                // at once from the current definition.
                ElectronicReportInjectionNavigatorCaptionItem injectionItem = new ElectronicReportInjectionNavigatorCaptionItem(m_Environment);
                injectionItem.InjectionItemSelected += OnInjectionItem_SelectedChanged;
                m_InjectionItem = injectionItem;

                m_NavigationList.Items.Add(m_InjectionItem);
                m_InjectionItem.IsGroupOpen = true;
                UpdateInjectionNavigator();
            }
            // All three groups send their ItemSelected to OnItemSelected, which raises
            // NavigationActionPerformed.
            m_InjectionItem.ItemSelected += OnItemSelected;


            m_SheetItem = new SheetNavigatorCaptionItem(m_Environment, m_ElectronicReportView.Previewer);
            m_NavigationList.Items.Add(m_SheetItem);
            m_SheetItem.IsGroupOpen = true;
            m_SheetItem.ItemSelected += OnItemSelected;

            m_ElectronicReportItem = new ElectronicReportFileNavigatorCaptionItem(m_ElectronicReportView, m_Environment);
            m_NavigationList.Items.Add(m_ElectronicReportItem);
            m_ElectronicReportItem.IsGroupOpen = true;
            m_ElectronicReportItem.ItemSelected += OnItemSelected;
        }

        private void InitItemFont() {
            if (m_ElectronicReportItem != null) {
                m_ElectronicReportItem.Font = m_CaptionFont;
                m_ElectronicReportItem.ItemFont = m_ItemFont;
            }

            if (m_SheetItem != null) {
                m_SheetItem.Font = m_CaptionFont;
                m_SheetItem.ItemFont = m_ItemFont;
            }

            // The injection group gets the caption font. Its kind is then tested in the order
            // grouped, flat, report-based, and the first match returns.
            if (m_InjectionItem != null) {
                m_InjectionItem.Font = m_CaptionFont;

                // Injection Navigator
                GroupedInjectionNavigatorCaptionItem group = m_InjectionItem as GroupedInjectionNavigatorCaptionItem;
                if (group != null) {
                    InjectionNavigatorCaptionItem item = m_InjectionItem as InjectionNavigatorCaptionItem;
                    if (item != null)
                        item.ItemFont = m_CaptionFont;

                    // In the grouped case, the injection rows themselves use the plain item font.
                    group.InjectionItemFont = m_ItemFont;
                    return;
                }

                InjectionNavigatorCaptionItem pured = m_InjectionItem as InjectionNavigatorCaptionItem;
                if (pured != null) {
                    pured.ItemFont = m_ItemFont;
                    return;
                }

                ElectronicReportInjectionNavigatorCaptionItem eReportItem = m_InjectionItem as ElectronicReportInjectionNavigatorCaptionItem;
                if (eReportItem != null) {
                    // Every injection listed from the report is in the report, so all of them are
                    // shown in bold, in the one bold font this view keeps.
                    eReportItem.ItemFont = m_BoldItemFont ?? (m_BoldItemFont = new Font(m_ItemFont, FontStyle.Bold));
                }
            }
        }
        #endregion

        #region Updates

        /// <summary>
        /// The report-based list is reloaded from the current definition; when the definition is
        /// null, nothing is reloaded and the old rows stay. The sample-based list instead gets
        /// every row set to bold or plain by whether its injection is in the report.
        /// </summary>
        private void UpdateInjectionNavigator() {
            IElectronicReportDefinition electronicReport = m_ElectronicReportView.CurrentElectronicReportDefinition;

            ElectronicReportInjectionNavigatorCaptionItem ereport = m_InjectionItem as ElectronicReportInjectionNavigatorCaptionItem;
            if (ereport != null) {
                if (electronicReport != null) {
                    ereport.InitializeInjectionList(electronicReport.InjectionInfos);}
                return;
            }

            // For example, if the report lists injections 3 and 5, the row whose injection
            // RelativeId is 5 turns bold and a row with 4 stays plain. With no definition, every
            // row is plain.
            foreach (RichListBoxItem item in m_InjectionItem.SubItems) {
                Font newFont = m_ItemFont;

                InjectionNavigatorItem inject = item as InjectionNavigatorItem;
                if (electronicReport != null && inject != null) {
                    // We use the IOrderItem, because there are 2 different InjectionInfo.
                    foreach (InjectionInfo info in electronicReport.InjectionInfos) {
                        if (inject.InjectionData.Injection.RelativeId == info.RelativeInjectionId) {
                            newFont = m_BoldItemFont ?? (m_BoldItemFont = new Font(m_ItemFont, FontStyle.Bold));
                            break;
                        }
                    }
                }

                // The font is assigned only when it changes, so rows that already have the right
                // font are left untouched.
                if (newFont != item.Font)
                    item.Font = newFont;
            }
        }

        private void UpdateSheetListNavigator() {
            m_SheetItem.LoadSheetItems();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Both context handlers preview the current context sample. They do nothing until
        /// Initialize has supplied the report control.
        /// </summary>
        void OnContext_OnChannelChanged(object sender, ChannelContextData.EventArgs e) {
            if (m_ElectronicReportView != null)
                m_ElectronicReportView.PreviewInjection(ContextHelper.CurrentSample);
        }

        void OnContext_OnSampleChanged(object sender, SampleContextData.EventArgs e) {
            if (m_ElectronicReportView != null)
                m_ElectronicReportView.PreviewInjection(ContextHelper.CurrentSample);
        }

        void OnContextHelper_ElectronicReportChanged(object sender, OtherContextData.EventArgs e) {
            if (m_ElectronicReportView != null) {
                // The context's report is loaded into the control first, so that the preview below
                // runs against the new definition.
                m_ElectronicReportView.LoadElectronicReport(ContextHelper.CurrentElectronicReport);

                // Reload the selected Sample.
                if (m_ContextHelper.CurrentSample != null)
                    m_ElectronicReportView.PreviewInjection(m_ContextHelper.CurrentSample);

                // No Sample so choose the first injection from the report.
                else if (m_ElectronicReportView.CurrentElectronicReportDefinition != null) {
                    // With no current sample, the report's first injection is previewed. For
                    // injections 7 then 9, injection 7 is shown; an empty report previews nothing.
                    var enumerator = m_ElectronicReportView.CurrentElectronicReportDefinition.InjectionInfos.GetEnumerator();

                    if (enumerator.MoveNext())
                        m_ElectronicReportView.PreviewInjection((enumerator.Current as InjectionInfo).RelativeInjectionId);
                }
            }
        }

        private void OnInjectionItem_SelectedChanged(object sender, RichListBoxItemEventArgs e) {
            if (m_ElectronicReportView != null) {
                // Only report-injection rows carry an InjectionInfo; any other item is ignored.
                ElectronicReportInjectionNavigatorItem item = e.Item as ElectronicReportInjectionNavigatorItem;
                if (item != null) {
                    m_ElectronicReportView.PreviewInjection(item.InjectionInfo.RelativeInjectionId);
                }
            }
        }

        void OnElectronicReportView_ElectronicReportDefinitionChanged(object sender, EventArgs e) {
            // Fonts or the injection list and the sheet list are refreshed before the preview
            // choice is made.
            UpdateInjectionNavigator();
            UpdateSheetListNavigator();

            bool preview = true;

            // If the preview doesn't exist in the ERpt then change the
            // Contxt to change the Preview (the ContextSyncer should Update
            // the NavigationList with the good Injection).
            if (ContextHelper.CurrentSample != null && m_ElectronicReportView.CurrentElectronicReportDefinition != null &&
                m_ElectronicReportView.CurrentElectronicReportDefinition.GetInjectionInfo(ContextHelper.CurrentSample.RelativeId) == null) {
                // For example, if sample 4 is current but the report holds only 7 and 9, the
                // sample with RelativeId 7 is looked up in the list. If found and different, it
                // becomes the context sample and the direct preview is skipped.
                var firstInjection = m_ElectronicReportView.CurrentElectronicReportDefinition.InjectionInfos.FirstOrDefault();

                if (firstInjection != null) {
                    var sample = ContextHelper.CurrentSampleList.FirstOrDefault(i => i.RelativeId == firstInjection.RelativeInjectionId);

                    if (sample != null && sample != ContextHelper.CurrentSample) {
                        ContextHelper.CurrentSample = sample;
                        preview = false;
                    }
                }
            }

            // Reached whenever no context switch happened, including when there is no current
            // sample or no definition.
            if (preview)
                m_ElectronicReportView.PreviewCurrentInjection();
        }

        void OnElectronicReportView_ElectronicInjectionReportChanged(object sender, InjectionChangedEventArgs e) {
            // When the report control switches injection, the report-based list just selects the
            // matching row. Otherwise the context sample moves to the matching sample, but only if
            // one is found and it differs from the current one.
            ElectronicReportInjectionNavigatorCaptionItem item = m_InjectionItem as ElectronicReportInjectionNavigatorCaptionItem;
            if (item != null) {
                item.SelectInjectionItem(e.RelativeInjectionId);
                return;
            }

            var sample = ContextHelper.CurrentSampleList.FirstOrDefault(i => i.RelativeId == e.RelativeInjectionId);
            if (sample != null && sample != ContextHelper.CurrentSample)
                ContextHelper.CurrentSample = sample;
        }

        void OnElectronicReportView_ElectronicReportSignatureStatusChanged(object sender, EventArgs e) {
            // A change in signature status only affects the report-file group, so only its item
            // images are redrawn.
            m_ElectronicReportItem.UpdateItemImages();
        }

        private void OnItemSelected(object sender, RichListBoxItemEventArgs e) {
            OnNavigationActionPerformed(e);
        }

        #endregion

        #region NavigationActionPerformed event

        /// <summary>
        /// Backing delegate for NavigationActionPerformed; the explicit accessors below add and
        /// remove handlers on it.
        /// </summary>
        private EventHandler m_NavigationActionPerformed;

        /// <summary>
        /// Nothing is raised when no handler is attached.
        /// </summary>
        private void OnNavigationActionPerformed(EventArgs e) {
            if (m_NavigationActionPerformed != null)
                m_NavigationActionPerformed(this, e);
        }


        public event EventHandler NavigationActionPerformed {
            add { m_NavigationActionPerformed += value; }
            remove { m_NavigationActionPerformed -= value; }
        }
        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed; otherwise, false.
        /// </param>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null)
                components.Dispose();

            if (disposing) {
                // Only the caption and bold fonts are disposed here. The item font belongs to the
                // control's Font property.
                Dispose(m_CaptionFont);
                Dispose(m_BoldItemFont);
                // The three groups are disposed along with the fonts; any of them may still be
                // null if Initialize never ran.
                Dispose(m_InjectionItem);
                Dispose(m_ElectronicReportItem);
                Dispose(m_SheetItem);

                // The handlers are detached so that the context helper, the context and the report
                // control no longer hold references to this view or call into it after disposal.
                m_ContextHelper.ElectronicReportChanged -= OnContextHelper_ElectronicReportChanged;
                m_ContextHelper.Context.OnSampleChanged -= OnContext_OnSampleChanged;
                m_ContextHelper.Context.OnChannelChanged -= OnContext_OnChannelChanged;

                if (m_ElectronicReportView != null) {
                    m_ElectronicReportView.ElectronicReportDefinitionChanged -= OnElectronicReportView_ElectronicReportDefinitionChanged;
                    m_ElectronicReportView.ElectronicInjectionReportChanged -= OnElectronicReportView_ElectronicInjectionReportChanged;
                    m_ElectronicReportView.ElectronicReportSignatureStatusChanged -= OnElectronicReportView_ElectronicReportSignatureStatusChanged;
                }
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Accepts null, because the bold font may never have been created and the groups exist
        /// only after Initialize.
        /// </summary>
        private static void Dispose(IDisposable disposable) {
            if (disposable != null)
                disposable.Dispose();
        }
        #endregion

        #region Component Designer generated code

        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ElectronicReportNavigationView));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ElectronicReportNavigationView";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
