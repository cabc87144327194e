/*
 * Base class for presentation objects hosted by the frame. It ties each object to an environment,
 * tracks whether the object is active, and decides when visualization data is loaded and stored.
 * The factory first calls the explicit Initialize, which subscribes to the environment's
 * notifications and announces the object. The first time HiddenState becomes SoonVisible, the
 * derived Initialize runs and visualization data is loaded. After that, notifications switch
 * IsActive, update the property window, store data on request and reload data when new data
 * arrives. Derived classes supply the window and ObjectTypeID and customize behavior through the
 * virtual hooks.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;
using Mivotor.Common.Serialization;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public abstract class DataPresentationObject : IDataPresentationObject
    {
        /// <summary>
        /// Called each time the frame reads Window; a derived class decides whether to build a new
        /// control or reuse one.
        /// </summary>
        protected abstract Control OnGetWindow();

        #region Object Type ID

        /// <summary>
        /// "Chromatogram"
        /// Must be implemented by derived classes
        /// </summary>
        protected abstract string ObjectTypeID { get; }
        #endregion

        #region The Environment

        /// <summary>
        /// Null until the explicit Initialize runs. OnActiveChanged, the notification handler and
        /// DoLoadVisualization dereference it without a check and so rely on that order.
        /// </summary>
        private IDataPresentationEnvironment m_Environment = null;
        protected IDataPresentationEnvironment Environment
        {
            get { return m_Environment; }
            set { m_Environment = value; }
        }

        /// <summary>
        /// Returns null while no environment is set.
        /// </summary>
        protected IDataPresentationContext Context
        {
            get
            {
                if (Environment == null)
                    return null;
                return Environment.Context;
            }
        }

        /// <summary>
        /// Built from Context on first access and then reused, so a context that changes later is
        /// not seen by this helper.
        /// </summary>
        private DataPresentationContextHelper m_ContextHelper = null;
        /// <summary>
        /// The context.
        /// </summary>
        protected DataPresentationContextHelper ContextHelper
        {
            get
            {
                if (m_ContextHelper == null)
                    m_ContextHelper = new DataPresentationContextHelper(Context);

                return m_ContextHelper;
            }
        }

        private bool m_IsActive = false;
        /// <summary>
        /// Changed only by ActiveObjectChanged notifications in Environment_Notify.
        /// </summary>
        public bool IsActive
        {
            get { return m_IsActive; }
        }
        #endregion

        #region Initialization

        /// <summary>
        /// Runs after the notification subscription and Hello, so notifications already reach the
        /// object while this hook runs.
        /// </summary>
        protected virtual void OnInitialize(IDataPresentationEnvironment environment)
        {
        }
        #endregion

        #region HiddenState

        private HiddenState m_HiddenState;
        /// <summary>
        /// Gets or sets the HiddenState for the DataPresentationObject. 
        /// Override in derived classes to be notified when it changes.
        /// When it changes to SoonVisible then this IDataPresentationObject is going to be initialized.
        /// </summary>
        protected HiddenState HiddenState
        {
            get { return m_HiddenState; }
            // Only the explicit interface property sets this. Assigning the same value returns
            // early, so HiddenStateChanged fires only on real changes and receives both the old
            // and the new value.
            private set
            {
                if (m_HiddenState == value)
                    return;

                HiddenState oldState = m_HiddenState;
                m_HiddenState = value;

                HiddenStateChanged(oldState, m_HiddenState);
            }
        }
        #endregion

        #region ActiveChanged
        /// <summary>
        /// Called after IsActive has flipped. When a property window exists, the newly active
        /// object puts its content there and the deactivated object clears it.
        /// </summary>
        protected virtual void OnActiveChanged()
        {
            if (Environment.PropertyWindow.HasWindow)
            {
                if (IsActive)
                    Environment.PropertyWindow.Content = PropertyWindowContent;
                else
                    Environment.PropertyWindow.Content = null;
            }
        }

        protected virtual void HiddenStateChanged(HiddenState before, HiddenState now)
        {
        }
        #endregion

        #region Content (Property) Window

        /// <summary>
        /// The default is null, so an active object shows an empty property window unless a derived
        /// class overrides this.
        /// </summary>
        protected virtual IPropertyWindowContent PropertyWindowContent
        {
            get { return null; }
        }
        #endregion

        #region Environment Notifications

        protected virtual void OnFrameNotification(FrameNotification notification)
        {
        }
        #endregion

        #region VisualizationData

        /// <summary>
        /// Derived plot must define the 6.0 file storage ID.
        /// </summary>
        protected virtual string Cm6VisualizationStorageId
        {
            // Null means DoLoadVisualization skips the CM6 lookup and goes straight to the
            // defaults.
            get { return null; }
        }

        /// <summary>
        /// Virtual function for Id of visualiztion file extension.
        /// Default returns the ObjectTypeID.
        /// Derived classes may return another string if the data does not relate to
        /// this object.
        /// </summary>
        protected virtual string VisualizationStorageId
        {
            // The same key is used both for storing and for loading, so overriding it changes
            // both.
            get { return ObjectTypeID; }
        }

        protected virtual void StoreVisualizationData(ICmSerializationTarget target)
        {
        }

        protected virtual void LoadVisualizationData(ICmSerializationSource source)
        {
        }

        /// <summary>
        /// Gives access to private loaded method for unit tests
        /// </summary>
        /// <param name="source"></param>
        internal void LoadGivenVisualizationData(ICmSerializationSource source)
        {
            LoadVisualizationData( source );
        }
        
        /// <summary>
        /// Virtual function for loading Cm6 Data from 3.0 Visualization file
        /// </summary>
        protected virtual void LoadCM6VisualizationData(XmlNode cm6DataNode)
        {
        }

        /// <summary>
        /// Virtual function for loading default Data if none stored
        /// Derived classes may load other defaults if this does not adequately apply.
        /// </summary>
        protected virtual void LoadDefaultVisualizationData()
        {
        }
        #endregion

        #region Initialize()

        //frame calls DataPresentationObject.IDataPresentationObject.Initialize()
        void IDataPresentationObject.Initialize(IDataPresentationEnvironment environment)
        {
            // Environment is set before subscribing because the handler reads it.
            Environment = environment;
            Environment.Notify += new EventHandler<FrameNotification.EventArgs>(Environment_Notify);
            Environment.Hello(this);

            OnInitialize(environment);
        }
        #endregion

        #region IDataPresentationObject Members


        HiddenState IDataPresentationObject.HiddenState
        {
            get { return HiddenState; }
            // Initialization runs only on the first assignment of SoonVisible. For example,
            // Hidden, then SoonVisible, initializes; a later change from Visible back to
            // SoonVisible does nothing.
            set
            {
                HiddenState = value;

                if(!m_IsInitialized)
                    if (HiddenState == HiddenState.SoonVisible)
                        DoInitialize();
            }
        }

        private bool m_IsInitialized = false;
        protected virtual void Initialize(){}

        /// <summary>
        /// m_IsInitialized is set last, so if Initialize or loading throws, the next assignment of
        /// SoonVisible tries again.
        /// </summary>
        private void DoInitialize()
        {
            Initialize();
            // Loading follows Initialize so that the derived state exists before data is applied.
            DoLoadVisualization();
            m_IsInitialized = true;
        }
        #endregion

        #region IDataPresentationObject Members

        Control IDataPresentationObject.Window
        {
            get { return OnGetWindow(); }
        }
        #endregion

        #region IObjectWithTypeId Members

        string IObjectWithTypeId.ObjectTypeID
        {
            get { return ObjectTypeID; }
        }

        #endregion
        #region Common UI Commands (Copy/Paste/...)

        /// <summary>
        /// Copy, Cut and Paste report as enabled only while this object is the environment's active
        /// object. Every other command, and any inactive object, gets false.
        /// </summary>
        public virtual bool UpdateCommandUI(CommonUICommandInfo commandUI)
        {
            if (Environment != null)
            {
                if (object.ReferenceEquals(Environment.ActiveObject, this))
                {
                    switch (commandUI.CommandType)
                    {
                        case CommonUICommandType.Copy:
                            return true;
                        case CommonUICommandType.Cut:
                            return true;
                        case CommonUICommandType.Paste:
                            return true;
                    }
                }
            }
            return false;
        }

        public virtual bool ExecuteCommonUICommand(CommonUICommandType commandType)
        {
            // Handles no command by default.
            return false;
        }
        #endregion

        #region IVisualizationData Members

        public virtual void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target)
        {
        }

        #endregion

        private void Environment_Notify(object sender, FrameNotification.EventArgs e)
        {
            FrameNotification notification = e.Notification;
            switch (notification.Type)
            {
                case FrameNotification.NotificationType.ActiveObjectChanged:
                    // Only transitions act: the object becomes active when it is named and was
                    // inactive, and inactive when it was active and another object is named. A
                    // repeated notification changes nothing.
                    if (!IsActive && ReferenceEquals(notification.DataPresentationObject, this))
                    {
                        m_IsActive = true;
                        OnActiveChanged();
                    }
                    else
                        if (IsActive && !ReferenceEquals(notification.DataPresentationObject, this))
                        {
                            m_IsActive = false;
                            OnActiveChanged();
                        }
                    break;
                case FrameNotification.NotificationType.StoreVisualizationData:
                    ICmSerializationTarget target = Environment.VisualizationData.GetVisualizationDataTarget(VisualizationStorageId);
                    // When no target is available for this storage id, nothing is stored.
                    if (target != null)
                        StoreVisualizationData(target);
                    break;
                case FrameNotification.NotificationType.VisualizationDataLoaded:
                    // Runs whether or not the object has already been initialized through
                    // SoonVisible.
                    DoLoadVisualization();
                    break;
            }
            // Derived classes see every notification, after the built-in handling above.
            OnFrameNotification(notification);
        }

        private void DoLoadVisualization()
        {
            // Exactly one loader runs. Data stored under VisualizationStorageId comes first;
            // otherwise a CM6 node is used when a CM6 id is defined and the node exists; otherwise
            // defaults are loaded.
            ICmSerializationSource source = Environment.VisualizationData.GetVisualizationDataSource(VisualizationStorageId);
            if (null != source)
                LoadVisualizationData(source);
            else
            {
                if (Cm6VisualizationStorageId != null)
                {
                    XmlNode cm6DataNode = Environment.VisualizationData.GetCM6VisualizationData(Cm6VisualizationStorageId);
                    if (cm6DataNode != null)
                        LoadCM6VisualizationData(cm6DataNode);
                    else
                        LoadDefaultVisualizationData();
                }
                else
                    LoadDefaultVisualizationData();
            }
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        ~DataPresentationObject()
        {
            // The finalizer passes false, so overrides must not touch other managed objects on
            // this path.
            Dispose(false);
        }

        #endregion
    }
}
