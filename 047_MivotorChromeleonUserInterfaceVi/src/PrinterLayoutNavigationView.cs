/*
 * Builds a navigation panel: a list box docked to fill the control, holding up to four collapsible
 * caption groups (injections, channels, components, report definitions) built from the
 * presentation environment's context. The first three groups are created only when the context has
 * a current sample list. The report definition group is also created when the context has only a
 * current report definition. Each group's item selection is forwarded unchanged as this control's
 * NavigationActionPerformed event. When an attached PrinterLayoutEditor loads a sequence, any
 * missing groups are created and the report definition group is moved to the end. Disposal
 * detaches every handler and releases the fonts and groups this control created.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Drawing;

using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;

#endregion


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
    internal class PrinterLayoutNavigationView : UserControl, INavigationAction
    {
        /// <summary>
        /// Must be assigned before any Init method runs, because ContextHelper reads
        /// Environment.Context on first use.
        /// </summary>
        private IDataPresentationEnvironment m_Environment = null;
        private DataPresentationContextHelper m_ContextHelper = null;
        private PrinterLayoutEditor m_PrinterLayoutEditor = null;
        private RichListBox m_NavigationList = null;

        private ChannelNavigatorCaptionItem m_ChannelItem = null;
        private ComponentNavigatorCaptionItem m_ComponentItem = null;
        private NavigatorCaptionItem m_InjectionItem = null;
        private FileNavigatorCaptionItem m_ReportDefinitionItem = null;
        /// <summary>
        /// The caption, emphasized and external-file fonts are created in the constructor and
        /// disposed in Dispose; m_ItemFont is the control's own Font, so Dispose leaves it alone.
        /// </summary>
        private Font m_CaptionFont;
        private Font m_ItemFont;
        private Font m_EmphasizedItemFont;
        private Font m_ExternalFileDataFont;

        /// <summary>
        /// Passed straight to the report template caption item; this class never reads it
        /// otherwise.
        /// </summary>
        private bool m_ShowOnlyCurrentReportTemplate = false;

        private System.ComponentModel.IContainer components = null;

        #region HEDEXKRILL
        /// <summary>
        /// Created on first access and then reused, so every Init method and every later rebuild
        /// share one helper built from the context that was current at that first call.
        /// </summary>
        private DataPresentationContextHelper ContextHelper
        {
            get
            {
                if (m_ContextHelper == null)
                {
                    m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
                }
                return m_ContextHelper;
            }
        }
        #endregion

        #region PUBLIC
        /// <summary>
        /// The order of the Init calls sets the list order: injections, channels, components,
        /// report definitions. InitItemFont runs last because it only styles groups that already
        /// exist.
        /// </summary>
        public PrinterLayoutNavigationView(
            IDataPresentationEnvironment environment,
            bool showOnlyCurrentReportTemplate)
        {
            InitializeComponent();

            m_Environment = environment;
            m_ShowOnlyCurrentReportTemplate = showOnlyCurrentReportTemplate;

            // Created in code rather than in InitializeComponent, and added before any group so
            // each Init method can append to it.
            m_NavigationList = new RichListBox();
            m_NavigationList.Dock = DockStyle.Fill;
            this.Controls.Add(m_NavigationList);

            m_ItemFont = this.Font;
            // Both derived fonts are new objects built from the item font, which is why Dispose
            // releases them.
            m_EmphasizedItemFont = OutlookStyleRichListBoxCaptionItem.MakeEmphasizedItemFontFromItemFont(m_ItemFont);
            m_CaptionFont = OutlookStyleRichListBoxCaptionItem.MakeCaptionFontFromItemFont(m_ItemFont);
            m_ExternalFileDataFont = new Font(m_ItemFont, FontStyle.Italic);

            InitInjectionsFromEnvironment();
            InitChannelsFromEnvironment();
            InitComponentsFromEnvironment();

            InitReportDefinitionsFromEnvironment();

            InitItemFont();
        }

        /// <summary>
        /// The setter moves the load-event subscription from the old editor to the new one.
        /// Assigning null only detaches. If the new editor already holds a sequence, the handler
        /// runs at once so the list catches up without waiting for the next event.
        /// </summary>
        public PrinterLayoutEditor PrinterLayoutEditor
        {
            get { return m_PrinterLayoutEditor; }
            set
            {
                if (m_PrinterLayoutEditor != null)
                {
                    m_PrinterLayoutEditor.SequenceLoadedInStandaloneDesigner -= new EventHandler(PrinterLayoutEditorOnSequenceLoadedInStandaloneDesigner);
                }

                m_PrinterLayoutEditor = value;

                if (m_PrinterLayoutEditor != null)
                {
                    m_PrinterLayoutEditor.SequenceLoadedInStandaloneDesigner += new EventHandler(PrinterLayoutEditorOnSequenceLoadedInStandaloneDesigner);

                    if (m_PrinterLayoutEditor.HasSequenceLoadedForEditing)
                    {
                        // Null sender and args are enough because the handler ignores both.
                        PrinterLayoutEditorOnSequenceLoadedInStandaloneDesigner(null, null);
                    }
                }
            }
        }

        public IDataPresentationEnvironment Environment
        {
            get { return m_Environment; }
        }

        private void InitChannelsFromEnvironment()
        {
            // Without a current sample list no channel group is created; m_ChannelItem stays null
            // so a later sequence load can still create it.
            if (ContextHelper.CurrentSampleList != null)
            {
                m_ChannelItem = new ChannelNavigatorCaptionItem(m_Environment, false, false);
                m_NavigationList.Items.Add(m_ChannelItem);

                // Caption Item is open by default
                m_ChannelItem.IsGroupOpen = true;
                m_ChannelItem.ItemSelected += new EventHandler<RichListBoxItemEventArgs>(this.OnItemSelected);
            }
        }


        private void InitInjectionsFromEnvironment()
        {
            if (ContextHelper.CurrentSampleList != null)
            {
                // When the context has a current injection query, the grouped variant is used;
                // otherwise the flat list is used. InitItemFont styles the two variants
                // differently.
                if (ContextHelper.CurrentInjectionQuery != null)
                {
                    m_InjectionItem = new GroupedInjectionNavigatorCaptionItem(m_Environment, true, false);
                }
                else
                {
                    m_InjectionItem = new InjectionNavigatorCaptionItem(m_Environment, true, false);
                }
                m_NavigationList.Items.Add(m_InjectionItem);

                // Caption Item is open by default
                m_InjectionItem.IsGroupOpen = true;
                m_InjectionItem.ItemSelected += new EventHandler<RichListBoxItemEventArgs>(this.OnItemSelected);
            }
        }

        private void InitComponentsFromEnvironment()
        {
            if (ContextHelper.CurrentSampleList != null)
            {
                m_ComponentItem = new ComponentNavigatorCaptionItem(m_Environment, false, false);
                m_NavigationList.Items.Add(m_ComponentItem);

                // Caption Item is open by default
                m_ComponentItem.IsGroupOpen = true;
                m_ComponentItem.ItemSelected += new EventHandler<RichListBoxItemEventArgs>(this.OnItemSelected);
            }
        }

        private void InitReportDefinitionsFromEnvironment()
        {
            // Unlike the other groups, this one also appears when only a report definition is
            // current, for example in a standalone designer without a sample list.
            if (ContextHelper.CurrentSampleList != null || ContextHelper.CurrentReportDefinition != null)
            {
                m_ReportDefinitionItem = new ReportTemplateNavigatorCaptionItem(
                    m_Environment,
                    FileNavigationMode.ReportDefinitions,
                    true,
                    m_Environment.DataItems,
                    m_ShowOnlyCurrentReportTemplate);

                m_NavigationList.Items.Add(m_ReportDefinitionItem);

                // Caption Item is open by default
                m_ReportDefinitionItem.IsGroupOpen = true;
                m_ReportDefinitionItem.ItemSelected += new EventHandler<RichListBoxItemEventArgs>(this.OnItemSelected);
            }
        }

        /// <summary>
        /// Every group is null-checked, so this can run when only some groups exist. Each group
        /// gets the caption font for its header.
        /// </summary>
        private void InitItemFont()
        {
            if (m_ReportDefinitionItem != null)
            {
                m_ReportDefinitionItem.ItemFont = m_ItemFont;
                m_ReportDefinitionItem.EmphasizedItemFont = m_EmphasizedItemFont;
                m_ReportDefinitionItem.Font = m_CaptionFont;
                m_ReportDefinitionItem.ExternalFileDataFont = this.m_ExternalFileDataFont;
            }

            if (m_InjectionItem != null)
            {
                m_InjectionItem.Font = m_CaptionFont;
                // The grouped variant takes the caption font as ItemFont for its group rows and
                // the plain item font for the injections under them. The flat variant takes the
                // plain item font directly.
                GroupedInjectionNavigatorCaptionItem grouped = m_InjectionItem as GroupedInjectionNavigatorCaptionItem;
                if (grouped != null)
                {
                    m_InjectionItem.ItemFont = m_CaptionFont;
                    grouped.InjectionItemFont = m_ItemFont;
                }
                else
                {
                    m_InjectionItem.ItemFont = m_ItemFont;

                }
            }


            if (m_ChannelItem != null)
            {
                m_ChannelItem.ItemFont = m_ItemFont;
                m_ChannelItem.EmphasizedItemFont = m_EmphasizedItemFont;
                m_ChannelItem.Font = m_CaptionFont;
            }

            if (m_ComponentItem != null)
            {
                m_ComponentItem.ItemFont = m_ItemFont;
                m_ComponentItem.EmphasizedItemFont = m_EmphasizedItemFont;
                m_ComponentItem.Font = m_CaptionFont;
            }
        }
        #endregion


        #region PRIVATE
        private void OnItemSelected(object sender, RichListBoxItemEventArgs e)
        {
            // Passes the event args through unchanged, but subscribers see this view as the
            // sender, not the caption item.
            OnNavigationActionPerformed(e);
        }

        /// <summary>
        /// Creates only the groups that are still null, so repeated loads never add duplicates.
        /// </summary>
        private void PrinterLayoutEditorOnSequenceLoadedInStandaloneDesigner(object sender, EventArgs eventArgs)
        {
            if (m_InjectionItem == null)
            {
                InitInjectionsFromEnvironment();
            }

            if (m_ChannelItem == null)
            {
                InitChannelsFromEnvironment();
            }

            if (m_ComponentItem == null)
            {
                InitComponentsFromEnvironment();
            }

            // Rebuild the report definition caption
            if (m_ReportDefinitionItem == null)
            {
                // InitItemFont is called only in this branch, so it styles whatever groups exist
                // at that moment.
                InitReportDefinitionsFromEnvironment();
                InitItemFont();
            }
            else
            {
                // Removing and re-adding moves the existing report definition group behind any
                // groups created just above, keeping it last in the list.
                m_NavigationList.Items.Remove(m_ReportDefinitionItem);
                m_NavigationList.Items.Add(m_ReportDefinitionItem);
            }
        }
        #endregion


        #region INavigationAction Members
        #region EVENTS
        /// <summary>
        /// A private backing delegate with explicit add/remove accessors, so the event can be
        /// raised only through OnNavigationActionPerformed.
        /// </summary>
        private EventHandler m_NavigationActionPerformed;

        // IMPLEMENTS
        /// <summary>
        /// fired by the action
        /// </summary>
        public event EventHandler NavigationActionPerformed
        {
            add { m_NavigationActionPerformed += value; }
            remove { m_NavigationActionPerformed -= value; }
        }

        /// <summary>
        /// call to fire event
        /// </summary>        
        private void OnNavigationActionPerformed(EventArgs e)
        {
            // With no subscribers the delegate is null, so this check makes a selection with no
            // listeners a no-op.
            if (m_NavigationActionPerformed != null)
            {
                m_NavigationActionPerformed(this, e);
            }
        }
        #endregion
        #endregion

        #region DISPOSE
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_CaptionFont != null)
                {
                    m_CaptionFont.Dispose();
                }

                if (m_EmphasizedItemFont != null)
                {
                    m_EmphasizedItemFont.Dispose();
                }

                if (m_ExternalFileDataFont != null)
                {
                    m_ExternalFileDataFont.Dispose();
                }

                // Each group has its handler removed before it is disposed, and its field is set
                // to null, so a second Dispose skips it.
                if (m_InjectionItem != null)
                {
                    m_InjectionItem.ItemSelected -= new EventHandler<RichListBoxItemEventArgs>(this.OnItemSelected);
                    m_InjectionItem.Dispose();
                    m_InjectionItem = null;
                }

                if (m_ChannelItem != null)
                {
                    m_ChannelItem.ItemSelected -= new EventHandler<RichListBoxItemEventArgs>(this.OnItemSelected);
                    m_ChannelItem.Dispose();
                    m_ChannelItem = null;
                }

                if (m_ComponentItem != null)
                {
                    m_ComponentItem.ItemSelected -= new EventHandler<RichListBoxItemEventArgs>(this.OnItemSelected);
                    m_ComponentItem.Dispose();
                    m_ComponentItem = null;
                }

                if (m_ReportDefinitionItem != null)
                {
                    m_ReportDefinitionItem.ItemSelected -= new EventHandler<RichListBoxItemEventArgs>(this.OnItemSelected);
                    m_ReportDefinitionItem.Dispose();
                    m_ReportDefinitionItem = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }

                // Unsubscribing releases the editor's reference back to this view, so a later
                // sequence load will not call into a disposed control.
                if (m_PrinterLayoutEditor != null)
                {
                    m_PrinterLayoutEditor.SequenceLoadedInStandaloneDesigner -= new EventHandler(PrinterLayoutEditorOnSequenceLoadedInStandaloneDesigner);
                }
            }
            base.Dispose( disposing );
        }
        #endregion


        #region DESIGNER GENERATED
        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterLayoutNavigationView));
            this.SuspendLayout();
            // 
            // PrinterLayoutNavigationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "PrinterLayoutNavigationView";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
