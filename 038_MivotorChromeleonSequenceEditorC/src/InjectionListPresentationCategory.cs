/*
 * Ties the injection-list category into the data presentation frame. Loading places a reused
 * navigation view when the frame has a navigation pane, builds the sequence editor ribbon when the
 * frame has a ribbon and no home tabs are set yet, applies a single-pane layout showing the
 * sequence editor presentation object, and installs the current sequence's undo/redo stack. When
 * the active object changes to a sequence editor object, the ribbon's command target is switched
 * to that object's editor view. Common UI commands are forwarded to the active object, and Dispose
 * unregisters this environment from the sequence's undo/redo and disposes the navigation view and
 * ribbon.
 */
using System;
using System.Drawing;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.SequenceEditorControl.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon;
using Mivotor.Common.LogicUtil.Commands;
using NotificationEventArgs = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.FrameNotification.EventArgs;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Data Product Category for InjectionList DataTypes
    /// </summary>
    public class InjectionListPresentationCategory : DataPresentationCategory
    {
        /// <summary>
        /// Built on first access through DefaultLayout and reused by every later LoadView.
        /// </summary>
        private PaneLayoutItem m_DefaultLayout;

        private PaneLayoutItem DefaultLayout
        {
            get
            {
                if (m_DefaultLayout == null)
                {
                    m_DefaultLayout =
                        PaneLayoutItem.CreateDataPresentationObjectPane(SequenceEditorPresentationObject.ObjectId);
                }
                return m_DefaultLayout;
            }
        }

        /// <summary>
        /// Gets the icon for this category.
        /// </summary>
        public override Icon Icon
        {
            get { return Resources.SequenceEditor; }
        }

        /// <summary>
        /// Gets the default help topic for this frame category.
        /// </summary>
        public override HelpTopicId HelpId
        {
            get { return HelpTopicId.SequenceEditor; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public InjectionListPresentationCategory()
            : base(Resources.InjectionListCategoryName)
        {
        }

        protected override void Environment_Notify(object sender, NotificationEventArgs e)
        {
            base.Environment_Notify(sender, e);
            // The ribbon field stays null when the frame has no ribbon, so this notification is
            // then ignored; the as-cast below also skips active objects of other types.
            if (e.Notification.Type == FrameNotification.NotificationType.ActiveObjectChanged && m_SequenceEditorRibbon != null)
            {
                SequenceEditorPresentationObject sequenceEditorPresentationObject =
                    e.Notification.DataPresentationObject as SequenceEditorPresentationObject;
                if (sequenceEditorPresentationObject != null)
                {
                    m_SequenceEditorRibbon.ChangeCommandTarget = sequenceEditorPresentationObject.SequenceEditorView;
                }
            }
        }

        #region Variables for UI

        /// <summary>
        /// Assigned only in LoadRibbonTabs and read by Environment_Notify and Dispose.
        /// </summary>
        private SequenceEditorRibbon m_SequenceEditorRibbon;
        private InjectionListNavigationView m_InjectionListNavigationView;

        #endregion

        #region Events

        protected override void LoadNavigationView()
        {
            base.LoadNavigationView();
            // The view is constructed once and reused, but it is placed again on every load.
            if (Environment.FrameControls.HasNavigationPane)
            {
                if (m_InjectionListNavigationView == null)
                {
                    m_InjectionListNavigationView = new InjectionListNavigationView(Environment);
                }

                Environment.FrameControls.PlaceNavigationControl(m_InjectionListNavigationView);
            }
        }

        protected override void LoadRibbonTabs()
        {
            // Checking HomeRibbonTabs for null means the ribbon and its presence are built at most
            // once; later calls leave the existing presence in place before calling the base
            // method.
            if (Environment.FrameControls.HasRibbon && HomeRibbonTabs == null)
            {
                m_SequenceEditorRibbon = new SequenceEditorRibbon();
                m_SequenceEditorRibbon.Environment = Environment;
                IRibbonItem item = new RibbonItem(null, m_SequenceEditorRibbon.HomeRibbonTab);
                // The presence registers the single home tab under the ribbon's ID at
                // data-presentation-category level.
                IRibbonPresence ribbonPresence = new RibbonPresence(SequenceEditorRibbon.RibbonID, RibbonLevel.DataPresentationCategory, new[] { item });
                HomeRibbonTabs = ribbonPresence;
            }
            base.LoadRibbonTabs();
        }

        protected override void LoadView()
        {
            Environment.MainViewPane.ApplyLayout(DefaultLayout);
            // Runs after the layout has been applied; it does nothing when no sequence is current.
            InstallUndoRedo();
        }

        protected override void UnloadView()
        {
            base.UnloadView();
        }

        #endregion

        #region UndoRedo

        private void InstallUndoRedo()
        {
            // Any null among environment, undo/redo service, context helper or current sequence
            // skips installation silently.
            if (Environment != null && Environment.UndoRedo != null && ContextHelper != null && ContextHelper.CurrentSequence != null)
            {
                // The stack is keyed by this category's ObjectTypeID and comes from the undo/redo
                // instance of the current sequence.
                Environment.UndoRedo.InstallStack(ObjectTypeID, UndoRedoHelper.GetUndoRedo(ContextHelper.CurrentSequence.Id));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clear the undo redo stacks and unregister command targets of this frame category
                if (Environment != null && ContextHelper != null && ContextHelper.CurrentSequence != null)
                {
                    IUndoRedo undoRedo = UndoRedoHelper.GetUndoRedo(ContextHelper.CurrentSequence.Id);
                    // Cleanup only happens when the environment also acts as a command target.
                    IChangeCommandTarget target = Environment as IChangeCommandTarget;
                    if (target != null)
                    {
                        Guid commandTargetId = undoRedo.FindCommandTargetId(target);
                        // An empty ID means the environment is not registered with this sequence's
                        // undo/redo, so nothing is cleared; a repeated Dispose after unregistering
                        // therefore skips this block.
                        if (commandTargetId != Guid.Empty)
                        {
                            // Entries are cleared while the target is still registered, and only
                            // afterwards is its registration removed.
                            UndoRedoHelper.ClearUndoRedo(ContextHelper.CurrentSequence.Id, target);
                            undoRedo.UnregisterCommandTarget(commandTargetId);
                        }
                    }
                }

                // The IsDisposed checks keep a control that was already disposed elsewhere from
                // being disposed again.
                if (m_InjectionListNavigationView != null && !m_InjectionListNavigationView.IsDisposed)
                {
                    m_InjectionListNavigationView.Dispose();
                }

                if (m_SequenceEditorRibbon != null && !m_SequenceEditorRibbon.IsDisposed)
                {
                    m_SequenceEditorRibbon.Dispose();
                }
            }

            // The base class is disposed for both values of disposing.
            base.Dispose(disposing);
        }

        #endregion

        #region common UI

        /// <summary>
        /// Update common UI commands
        /// </summary>
        public override bool UpdateCommandUI(CommonUICommandInfo commandUI)
        {
            // Without an active object the command is reported as not handled, so the frame gets
            // false instead of a null reference.
            if (Environment.ActiveObject == null)
            {
                return false;
            }

            return Environment.ActiveObject.UpdateCommandUI(commandUI);
        }

        public override bool ExecuteCommonUICommand(CommonUICommandType commandType)
        {
            // Same rule as UpdateCommandUI: false when nothing is active, otherwise the active
            // object's result.
            if (Environment.ActiveObject == null)
            {
                return false;
            }

            return Environment.ActiveObject.ExecuteCommonUICommand(commandType);
        }

        #endregion
    }
}
