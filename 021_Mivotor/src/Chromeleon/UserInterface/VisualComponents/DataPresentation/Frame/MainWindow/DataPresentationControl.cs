using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// Hosts the split-pane layout of data presentation views. It keeps one ObjectBox per view for
    /// the life of the control and reuses hidden boxes when a layout is applied again.
    /// </summary>
    public class DataPresentationControl : UserControl, IDataPresentationViewPane
    {
        #region Properties

        /// <summary>
        ///  The Data Presentation Environment
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            get { return m_Environment; }
            // Unhooks the notification handler from the old environment before switching, so one
            // environment never ends up with two subscriptions.
            set
            {
                if (m_Environment != null)
                {
                    m_Environment.Notify -= new EventHandler<FrameNotification.EventArgs>(Environment_Notify);
                }
                m_Environment = value;
                if (m_Environment != null)
                {
                    m_Environment.Notify += new EventHandler<FrameNotification.EventArgs>(Environment_Notify);
                }
            }
        }

        /// <summary>
        ///  <para>Dictionary of all available object boxes</para>
        /// </summary>
        internal ObjectBoxCollection AllObjectBoxes
        {
            get
            {
                // Null can not be returned
                return m_AllObjectBoxes;
            }
            set
            {
                m_AllObjectBoxes = value;
            }
        }

        #endregion

        #region Public Events

        #region LayoutChanged

        /// <summary>
        /// Raised when layout changed
        /// </summary>
        public event EventHandler LayoutChanged;

        #endregion

        #endregion

        #region Data

        private IDataPresentationEnvironment m_Environment;

        private System.ComponentModel.IContainer components;

        /// <summary>
        ///  <para>Place where we are keeping all available object boxes</para>
        /// </summary>
        private ObjectBoxCollection m_AllObjectBoxes = new ObjectBoxCollection();

        #endregion

        #region Constructors

        public DataPresentationControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Layout handling private methods

        /// <summary>
        /// Boxes are detached before the containers are disposed, so disposing a splitter does not
        /// dispose the views inside it. Those views stay in AllObjectBoxes for reuse.
        /// </summary>
        private void CleanLayout()
        {
            // Detach all available object boxes from frame
            foreach (MainWindow.ObjectBox box in AllObjectBoxes)
            {
                box.DetachFromFrame();
            }

            // Now dispose SplitterAdv and LoadingControl objects
            foreach (object obj in this.Controls)
            {
                IDisposable disposable = obj as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }

            // Clear controls collection, so in dispose we don't attempt to dispose they again.
            this.Controls.Clear();
        }

        private void LoadAllNotLoadedObjects()
        {
            foreach (MainWindow.ObjectBox box in AllObjectBoxes)
            {
                box.LoadObject();
            }
        }

        /// <summary>
        /// Go throught all available DP objects, and connects / disconnects them to frame, depending on their visibility.
        /// </summary>
        private void ConnectAndDisconnectEnvironments()
        {
            // Iterate thorough all dp objects.
            foreach (MainWindow.ObjectBox box in AllObjectBoxes)
            {
                // If object exists and its data was not invalid
                if (box.DataPresentationObject != null && box.IsErrorMessage == false)
                {
                    // If object is placed at frame
                    if (box.IsPlacedAtFrame == true)
                    {
                        // Connect it!
                        if (box.EnvironmentProxy.IsConnected == false)
                        {
                            // The state moves through SoonVisible, then the connection is made,
                            // then Visible, so the object sees the transition around the moment it
                            // is connected. Hiding follows the same bracketed order.
                            box.DataPresentationObject.HiddenState = HiddenState.SoonVisible;
                            box.EnvironmentProxy.IsConnected = true;
                            box.DataPresentationObject.HiddenState = HiddenState.Visible;
                        }
                    }
                    else
                    {
                        // If object should be deactivated, it was active and it was connected to frame
                        if (box.EnvironmentProxy.IsConnected == true)
                        {
                            // The active object is cleared before disconnecting, so the
                            // environment never keeps an object that is no longer connected.
                            if (Environment.ActiveObject == box.DataPresentationObject)
                            {
                                Environment.ActiveObject = null;
                            }

                            box.DataPresentationObject.HiddenState = HiddenState.SoonHidden;
                            box.EnvironmentProxy.IsConnected = false;
                            box.DataPresentationObject.HiddenState = HiddenState.Hidden;
                        }
                    }
                }
            }
        }

        protected virtual void OnLayoutChanged(EventArgs e)
        {
            EventHandler handler = LayoutChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void DisconnectAllObjectBoxesFromFrame()
        {
            foreach (MainWindow.ObjectBox box in AllObjectBoxes)
            {
                box.IsConnectedToFrame = false;
            }
        }

        private void ConnectAllVisibleObjectBoxesToFrame()
        {
            foreach (MainWindow.ObjectBox box in AllObjectBoxes)
            {
                // Assumes every box has a loaded DataPresentationObject; this line throws if one
                // is null.
                box.IsConnectedToFrame = box.DataPresentationObject.HiddenState == HiddenState.Visible;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The steps run in a fixed order: disconnect, clear, cover the frame, build and load,
        /// uncover, reconcile connections, then pick and focus the active object. A null layout
        /// leaves the frame empty and disconnects every object.
        /// </summary>
        public void ApplyLayout(PaneLayoutItem layout)
        {
            // Invalidate frame, so during the layout changing all frame will be locked
            Invalidate(true);

            // But this was only a dummy operations, cos we need do some things with all object boxes.
            DisconnectAllObjectBoxesFromFrame();

            // Remove all splitter windows from frame. 
            // Remove all active object, detach them, etc ...
            CleanLayout();

            // Some characters can work even with disconnected object boxes ( Save to clipboard Ctrl-C )
            // We need cover this problems we show 'Loading control', that covers whole frame, while we do changes in it.
            LoadingControl loadingControl = new LoadingControl();
            loadingControl.Dock = DockStyle.Fill;
            // The covering control hides the frame while it is being rebuilt, because some
            // features, such as copying with Ctrl-C, still work while boxes are disconnected.
            Controls.Add(loadingControl);
            loadingControl.BringToFront();

            // Frame was invalidated, but to be sure, that user will see this message box, we need to run 'Update' method. 
            Update();

            // Load all data that is required for ObjectBoxes and place them at frame, according to layout.
            if (layout != null)
            {
                LoadLayoutToControl(this, layout);
                LoadAllNotLoadedObjects();
            }

            // When we are done, just hide that message box, and connect all visible object boxes to frame, and disconnect all unvisible ones.
            Controls.Remove(loadingControl);
            ConnectAndDisconnectEnvironments();
            ConnectAllVisibleObjectBoxesToFrame();

            OnLayoutChanged(EventArgs.Empty);
            if (layout != null && Environment != null)
            {
                // When nothing is active yet, the first visible object of this layout in collection
                // order becomes active, so keyboard focus always lands on a view. An error object
                // keeps the Visible state it starts with even in a box of another layout.
                if (Environment.ActiveObject == null)
                {
                    foreach (MainWindow.ObjectBox box in AllObjectBoxes)
                    {
                        if (box.IsPlacedAtFrame && box.DataPresentationObject.HiddenState == Frame.HiddenState.Visible)
                        {
                            Environment.ActiveObject = box.DataPresentationObject;
                            break;
                        }
                    }
                }

                if (Environment.ActiveObject != null)
                {
                    Environment.ActiveObject.Window.Focus();
                }
            }
        }

        /// <summary>
        ///  Focus the environment with the specified Id if it is visible.
        /// </summary>
        public void FocusObject(string id)
        {
            if (id == null)
            {
                return;
            }

            ObjectBox box =
                AllObjectBoxes.FirstOrDefault(
                    o =>
                    o.ObjectTypeID == id);

            if (box != null && box.IsPlacedAtFrame && box.IsConnectedToFrame)
            {
                box.DataPresentationObject.Window.Focus();
            }
        }

        /// <summary>
        ///  Create current layout
        /// </summary>
        public PaneLayoutItem GetCurrentLayout()
        {
            return LayoutItemFromControlContent(this);
        }

        #endregion

        #region Layout handling

        /// <summary>
        ///  Loads layout json object to control object. Recoursively with it's childer.
        /// </summary>
        private void LoadLayoutToControl(Control control, PaneLayoutItem layoutItem)
        {
            if (layoutItem.IsSplitter)
            {
                LoadSplitterToControl(control, layoutItem);
                return;
            }

            if (layoutItem.IsDataPresentationObject)
            {
                LoadObjectToControl(control, layoutItem);
            }
        }

        private void LoadSplitterToControl(Control control, PaneLayoutItem layoutItem)
        {
            Syncfusion.Windows.Forms.Tools.SplitContainerAdv splitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();

            switch (layoutItem.SplitterOrientation)
            {
                case Orientation.Horizontal:
                    // The layout item's orientation names the direction of the dividing line,
                    // which is the reverse of SplitContainerAdv's orientation.
                    // LayoutItemFromSplitContainer applies the same swap back when saving.
                    splitContainer.Orientation = Orientation.Vertical;
                    break;

                case Orientation.Vertical:
                    splitContainer.Orientation = Orientation.Horizontal;
                    break;
            }

            // 
            // splitRoot
            // 
            splitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2007;

            splitContainer.Panel1MinSize = 0;
            splitContainer.Panel2MinSize = 0;
            splitContainer.Dock = DockStyle.Fill;

            // Add it to control.
            control.Controls.Add(splitContainer);

            // Set size equal to its parents size
            splitContainer.Size = control.ClientRectangle.Size;

            // Calculate distance
            double distance = splitContainer.Orientation == Orientation.Vertical ? splitContainer.Height : splitContainer.Width;

            distance -= splitContainer.SplitterWidth;
            // The stored ratio applies to the space left after the splitter bar. For example, with
            // a 400 px height, a 4 px bar and a ratio of 0.25, the result is 99.
            distance *= layoutItem.RelativeFirstSplitPaneSize;

            splitContainer.SplitterDistance = (int)Math.Round(distance);

            // Load subpane layouts
            if (layoutItem.SubItem1 != null)
            {
                LoadLayoutToControl(splitContainer.Panel1, layoutItem.SubItem1);
            }

            if (layoutItem.SubItem2 != null)
            {
                LoadLayoutToControl(splitContainer.Panel2, layoutItem.SubItem2);
            }
        }

        private void LoadObjectToControl(Control control, PaneLayoutItem layoutItem)
        {
            string dpObjStringID = layoutItem.TypeId;
            // A hidden box with the same id is reused. Otherwise a new box is created, hooked up
            // and added to the collection for the rest of the control's life.
            ObjectBox box = AllObjectBoxes.FindHiddenObjectWithId(dpObjStringID);
            if (box != null)
            {
                box.PlaceAtFrame(control);
            }
            else
            {
                box = new ObjectBox(Environment);
                box.SetObject(dpObjStringID);
                box.Dock = DockStyle.Fill;
                box.Enter += new EventHandler(ObjectBox_Enter);
                box.Leave += new EventHandler(ObjectBox_Leave);
                box.LocationChanged += new EventHandler(ObjectBox_LocationChanged);
                AllObjectBoxes.Add(box);
                box.PlaceAtFrame(control);
            }
        }

        /// <summary>
        /// Creates json object, based on control content -> Control, with SplitContainerAdv.Panel1 inside
        /// is not supported. Method should be called from root control.
        /// </summary>
        private PaneLayoutItem LayoutItemFromControlContent(Control control)
        {
            // An ObjectBox takes precedence over a splitter in the same container. A container
            // holding neither is saved as a null subitem.
            ObjectBox box = control.Controls.OfType<ObjectBox>().FirstOrDefault();
            if (box != null) // It should be a ObjectBox content
            {
                return LayoutItemFromObjectBox(box);
            }

            Syncfusion.Windows.Forms.Tools.SplitContainerAdv splitter = control.Controls.OfType<Syncfusion.Windows.Forms.Tools.SplitContainerAdv>().FirstOrDefault();
            if (splitter != null) // It should be a SplitContainerAdv content
            {
                return LayoutItemFromSplitContainer(splitter);
            }
            return null;
        }

        private static PaneLayoutItem LayoutItemFromObjectBox(ObjectBox box)
        {
            string strID = box.ObjectTypeID;
            return PaneLayoutItem.CreateDataPresentationObjectPane(strID);
        }

        private PaneLayoutItem LayoutItemFromSplitContainer(Syncfusion.Windows.Forms.Tools.SplitContainerAdv splitter)
        {
            PaneLayoutItem layout1 = LayoutItemFromControlContent(splitter.Panel1);
            PaneLayoutItem layout2 = LayoutItemFromControlContent(splitter.Panel2);

            double total;
            Orientation orientation;
            if (splitter.Orientation == Orientation.Horizontal)
            {
                // The ratio is taken against the two panels only, without the splitter bar, to
                // match how LoadSplitterToControl applies it. It is clamped to the range 0..1. If
                // both panels have zero size it becomes NaN, which the clamp sets to 0.
                total = splitter.Panel1.Width + splitter.Panel2.Width;
                orientation = Orientation.Vertical;
            }
            else
            {
                total = splitter.Panel1.Height + splitter.Panel2.Height;
                orientation = Orientation.Horizontal;
            }

            double distance = splitter.SplitterDistance;
            double relativeDistance = distance / total;

            // Clip the value from 0 to 1.
            if (double.IsNaN(relativeDistance) || relativeDistance < 0)
            {
                relativeDistance = 0;
            }
            if (relativeDistance > 1)
            {
                relativeDistance = 1;
            }

            return PaneLayoutItem.CreateSplitPane(orientation, relativeDistance, layout1, layout2, null);
        }

        #endregion

        #region Event handlers

        private void Environment_Notify(object sender, FrameNotification.EventArgs e)
        {
            // Highlighting follows the active object. The outgoing box is unhighlighted when
            // ActiveObjectChanging arrives, and the incoming one is highlighted when
            // ActiveObjectChanged arrives.
            if (e.Notification.Type == FrameNotification.NotificationType.ActiveObjectChanging
                && e.Notification.DataPresentationObject != null)
            {
                ObjectBox box =
                    AllObjectBoxes.FirstOrDefault(
                        b => b.DataPresentationObject == e.Notification.DataPresentationObject);

                if (box != null)
                {
                    box.IsHighlighted = false;
                }
            }
            else if (e.Notification.Type == FrameNotification.NotificationType.ActiveObjectChanged
                     && e.Notification.DataPresentationObject != null)
            {
                ObjectBox box =
                    AllObjectBoxes.FirstOrDefault(
                        b => b.DataPresentationObject == e.Notification.DataPresentationObject);

                if (box != null)
                {
                    box.IsHighlighted = true;
                }
            }
        }

        private void ObjectBox_Leave(object sender, EventArgs e)
        {
        }

        private void ObjectBox_Enter(object sender, EventArgs e)
        {
            ObjectBox box = sender as ObjectBox;
            // Focus entering a box only sets it as the active object while the box is connected,
            // so focus moving during a layout rebuild does not change the active object.
            if (box.IsConnectedToFrame)
            {
                Environment.ActiveObject = box.DataPresentationObject;
            }
        }

        private void ObjectBox_LocationChanged(object sender, EventArgs e)
        {
            ObjectBox box = sender as ObjectBox;
            if (box.IsConnectedToFrame &&
                    box.IsPlacedAtFrame &&
                    box.Focused)
            {
                Environment.ActiveObject = box.DataPresentationObject;
            }
        }

        #endregion

        #region Dispose and InitializeComponent

        /// <summary>
        /// We need clean up some valirables, even before closing this control.
        /// They should be cleaned up, because by chance window messages can be processed after this dispose method
        /// was called. For example, in Integration window we are processing signal values in thread, they should
        /// be silenced, as soon this control ( integration window ) will not be visible.
        /// </summary>
        /// <remarks>
        /// Calling frameactiveobject == null would cause iteration thorough ObjectBoxValuesAreInvalid event, as result 
        /// signal objects will also recieve SILLENCE_THE_OBJECT command.
        /// </remarks>
        private void CleanUpBeforeClosing()
        {
            // Boxes are disconnected before they are disposed, so the views stop processing while
            // the window is still able to receive messages.
            DisconnectAllObjectBoxesFromFrame();

            foreach (ObjectBox box in AllObjectBoxes)
            {
                box.Dispose();
            }
            AllObjectBoxes.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                CleanUpBeforeClosing();

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataPresentationControl));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.DoubleBuffered = true;
            this.Name = "DataPresentationControl";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
