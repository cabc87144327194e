/*
 * Abstract base for objects placed on a report sheet, holding the serialized id, a separate
 * undo/redo id, the parent sheet, the environment and the modified flag. AssignParent links the
 * object to its SheetDescription and subscribes to the parent's StatusChanged. SetEnvironment
 * registers the object as an undo/redo command target under its undo/redo id, and Dispose or the
 * finalizer unhook and unregister it again. Subclasses supply rendering, selection, command
 * handling and formatted serialization, and may expose link presentation objects that this class
 * wraps on first use. The undo/redo id is written only outside clipboard serialization and is
 * reused on read when present.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

using ChartTypeListStorage = System.Collections.Generic.List<System.String>;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    [CmDataContract]
    internal abstract class SheetObject : ISheetObject, IParentAssignable, IDisposable, IEnvironmentSettingObject, ICmSerializable
    {
        /// <summary>
        /// Serialized id; SheetDescription looks objects up in SheetObjectCollection by this value,
        /// and CompareSheetObject uses it for equality.
        /// </summary>
        [CmDataMember( MemberName = "Id" )]
        private string m_Id;

        /// <summary>
        /// Key under which the object is registered with the undo/redo service. It is kept apart
        /// from m_Id and is fresh for each constructed object unless ReadFrom restores one.
        /// </summary>
        private Guid m_UndoRedoId;

        /// <summary>
        /// Guarded by lock(this) in Disposed and Dispose.
        /// </summary>
        private bool m_Disposed;
        private bool m_IsModified;

        /// <summary>
        /// Snapshot of the linked source id for each link source type, taken when LinkTargetObject
        /// first builds its wrapper. NotifyParentWithStatusChanged compares against it to detect a
        /// changed source.
        /// </summary>
        private Dictionary<LinkSourceType, string> m_TempLinkedSourceIdMap;

        private SheetDescription m_Parent;
        private IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Number appended to Name when the sheet holds more than one object of this type.
        /// </summary>
        private int m_ObjectTypeNumber;
        private LinkSourceWrapper m_LinkSourceWrapper;
        private LinkTargetWrapper m_LinkTargetWrapper;

        /// <summary>
        /// Leaves both ids at their defaults; ReadFrom assigns the undo/redo id.
        /// </summary>
        protected SheetObject()
        {

        }

        protected SheetObject( string id ) : this()
        {
            m_Id = id;
            m_UndoRedoId = Guid.NewGuid();
        }

        /// <summary>
        /// Copies only the id from the given object; the undo/redo id is new, so the copy registers
        /// as a separate command target.
        /// </summary>
        protected SheetObject( ISheetObject sheetObject ) : this()
        {
            m_Id = sheetObject.Id;
            m_UndoRedoId = Guid.NewGuid();
        }

        /// <summary>
        /// Runs only when Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~SheetObject()
        {
            CleanUp();
        }


        protected bool Disposed
        {
            get
            {
                lock ( this )
                {
                    return m_Disposed;
                }
            }
        }

        protected abstract string LocalizedObjectType
        {
            get;
        }

        public abstract string ObjectType
        {
            get;
        }

        internal Guid UndoRedoId
        {
            get { return m_UndoRedoId; }
            set { m_UndoRedoId = value; }
        }

        /// <summary>
        /// Defaults to Guid.Empty, and the setter discards the value unless a subclass overrides
        /// it.
        /// </summary>
        internal virtual Guid FirstSubElementUndoRedoId
        {
            get
            {
                return Guid.Empty;
            }
            set { } // Should be implemented in concrete class if needed.
        }

        /// <summary>
        /// Unregisters only when an active undo stack id exists, which is the same condition
        /// SetEnvironment uses for registering.
        /// </summary>
        protected virtual void CleanUp()
        {
            UnhookEventhandler();
            if ( m_Environment != null && !String.IsNullOrEmpty( m_Environment.UndoRedo.ActiveStackId ) )
            {
                m_Environment.UndoRedo.UnregisterCommandTarget( m_UndoRedoId );
            }
        }

        private void HookEventhandler()
        {
            // Unsubscribing first means a repeated call never subscribes the handler twice.
            UnhookEventhandler();

            if ( m_Parent != null )
            {
                m_Parent.StatusChanged += OnParentStatusChanged;
            }
        }

        protected virtual void UnhookEventhandler()
        {
            if ( m_Parent != null )
            {
                m_Parent.StatusChanged -= OnParentStatusChanged;
            }
        }

        /// <summary>
        /// A command is dropped when the grandparent ReportDefinition has AddCommandsToUndoStack
        /// turned off, or when there is no parent or environment.
        /// </summary>
        protected void AddCommandToUndoStack( IChangeCommand command )
        {

            ReportDefinition parentReportDef = Parent?.Parent as ReportDefinition;

            // In special cases a command may not be added to the undo stack.
            if ( parentReportDef != null && !parentReportDef.AddCommandsToUndoStack )
            {
                return;
            }

            if ( Parent != null &&
                 Parent.Environment != null )
            {
                Parent.Environment.UndoRedo.AddCommand( command, this );
            }
        }

        /// <summary>
        /// The base handler only guards against use after disposal, and it reads m_Disposed without
        /// taking the lock.
        /// </summary>
        protected virtual void OnParentStatusChanged( object sender, StatusChangedEventArgs e )
        {
            if ( m_Disposed )
            {
                throw new ObjectDisposedException( this.Id, String.Format( System.Globalization.CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "SheetObject.OnParentStatusChanged" ) );
            }
        }

        #region ISheetObject Members

        public ISheetDescription Parent
        {
            get
            {
                return m_Parent;
            }
        }

        public virtual string Id
        {
            get
            {
                return m_Id;
            }
            internal set
            {
                m_Id = value;
            }
        }

        /// <summary>
        /// Adds the type number only when more than one object of this type exists. For example,
        /// with two such objects and m_ObjectTypeNumber 2 the result is LocalizedObjectType
        /// followed by " 2". A single object, or one with no parent, gives just
        /// LocalizedObjectType.
        /// </summary>
        public string Name
        {
            get
            {
                if ( Parent != null )
                {
                    if ( Parent.SheetObjectCollection.GetNumberOfObjectsPerType( ObjectType ) > 1 )
                    {
                        return String.Format( "{0} {1}", LocalizedObjectType, m_ObjectTypeNumber );
                    }
                    else
                    {
                        return LocalizedObjectType;
                    }
                }
                else
                {
                    return LocalizedObjectType;
                }
            }
        }

        public virtual bool ShowGroupMarkers
        {
            get;
            set;
        } = false;

        private bool m_ShowExternalLinkMessage = true;

        public bool ShowExternalLinkMessage
        {
            get
            {
                return m_ShowExternalLinkMessage;
            }
            set
            {
                m_ShowExternalLinkMessage = value;
            }
        }

        /// <summary>
        /// The wrapper is built on first access, once the subclass supplies a presentation object
        /// with a link source, and is then cached. A null result is not cached, so later calls try
        /// again.
        /// </summary>
        public ILinkSource LinkSourceObject
        {
            get
            {
                if ( m_LinkSourceWrapper == null &&
                    LinkSourcePresentationObject != null &&
                    LinkSourcePresentationObject.LinkSource != null )
                {
                    m_LinkSourceWrapper = new LinkSourceWrapper( LinkSourcePresentationObject.LinkSource, this );
                }
                return m_LinkSourceWrapper;
            }
        }

        /// <summary>
        /// On first creation the current linked source ids are also recorded, and the snapshot map
        /// exists only after this getter has built a wrapper. Dictionary.Add requires each
        /// LinkSourceType to appear once in the settings collection.
        /// </summary>
        public ILinkTarget LinkTargetObject
        {
            get
            {
                if ( m_LinkTargetWrapper == null &&
                    LinkTargetPresentationObject != null &&
                    LinkTargetPresentationObject.LinkTarget != null )
                {
                    m_LinkTargetWrapper = new LinkTargetWrapper( LinkTargetPresentationObject.LinkTarget, this );
                    m_TempLinkedSourceIdMap = new Dictionary<LinkSourceType, string>();
                    foreach ( ILinkSettings linkSetting in LinkTargetPresentationObject.LinkTarget.LinkSettingsCollection )
                    {
                        m_TempLinkedSourceIdMap.Add( linkSetting.LinkSourceType, linkSetting.LinkedSourceId );
                    }
                }
                return m_LinkTargetWrapper;
            }
        }

        /// <summary>
        /// Null by default; a subclass overrides this, or the target variant below, to take part in
        /// linking.
        /// </summary>
        protected virtual ILinkSourcePrinterLayoutPresentationObject LinkSourcePresentationObject
        {
            get
            {
                return null;
            }
        }

        protected virtual ILinkTargetPrinterLayoutPresentationObject LinkTargetPresentationObject
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Without a parent the object is never visible.
        /// </summary>
        public virtual bool Visible
        {
            get
            {
                return ( Parent != null ) ? Parent.Visible : false;
            }
        }


        /// <summary>
        /// Setting true also marks the parent modified, but setting false leaves the parent
        /// unchanged. Assigning the current value does nothing.
        /// </summary>
        public virtual bool IsModified
        {
            get
            {
                return this.m_IsModified;
            }
            set
            {
                if ( m_IsModified != value )
                {
                    this.m_IsModified = value;
                    if ( value && m_Parent != null )
                    {
                        m_Parent.IsModified = true;
                    }
                }
            }
        }

        public virtual HelpTopicId HelpTopicId
        {
            get { return HelpTopicId.UI_ReportDefinitionSheetObjects; }
        }

        #endregion

        #region ISheetObject Methods

        /// <summary>
        /// Sends linking events by default.
        /// </summary>
        public void Render()
        {
            Render( true );
        }

        public abstract void Render( Boolean sendLinkingEvents );

        public void RenderIfChanged()
        {
            RenderIfChanged( true );
        }

        public abstract void RenderIfChanged( Boolean sendLinkingEvents );

        public abstract void Select( SelectionType selectionType );

        public abstract Boolean Selected
        {
            get;
        }

        /// <summary>
        /// Two objects are equal when their Id strings are equal; a null argument throws
        /// ArgumentNullException.
        /// </summary>
        public static bool CompareSheetObject( ISheetObject objectA, ISheetObject objectB )
        {
            if ( objectA == null )
            {
                throw new ArgumentNullException( "objectA" );
            }

            if ( objectB == null )
            {
                throw new ArgumentNullException( "objectB" );
            }

            if ( objectA.Id.Equals( objectB.Id ) )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public abstract bool SupportsAutorepeating( AutorepeatType autorepeatType );

        #endregion

        #region IChangeCommandTarget Members

        public abstract void Execute( IChangeCommand command );

        public abstract MayExecuteResult MayExecute( IChangeCommand command );


        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Raised only when there are subscribers.
        /// </summary>
        protected void NotifyStatusChanged( string statusId )
        {
            if ( StatusChanged != null )
            {
                StatusChanged( this, new StatusChangedEventArgs( statusId ) );
            }
        }

        /// <summary>
        /// Acts only on "LinkSettingsChanged" and only when there is a parent. Each setting whose
        /// linked source id differs from the snapshot updates the snapshot and turns
        /// ShowExternalLinkMessage back on. Types missing from the snapshot are skipped, and the
        /// status is then forwarded to the parent sheet.
        /// </summary>
        protected virtual void NotifyParentWithStatusChanged( string statusId )
        {
            if ( Parent != null && statusId == "LinkSettingsChanged" )
            {
                if ( LinkTargetObject != null )
                {
                    foreach ( ILinkSettings linkSetting in LinkTargetObject.LinkSettingsCollection )
                    {
                        if ( m_TempLinkedSourceIdMap.ContainsKey( linkSetting.LinkSourceType ) &&
                            m_TempLinkedSourceIdMap[ linkSetting.LinkSourceType ] != linkSetting.LinkedSourceId ) // Linked Source Changed
                        {
                            m_TempLinkedSourceIdMap[ linkSetting.LinkSourceType ] = linkSetting.LinkedSourceId;
                            ShowExternalLinkMessage = true;
                        }
                    }
                }

                ( Parent as SheetDescription ).NotifyStatusChanged( statusId );
            }
        }

        public abstract object QueryStatus( string statusId, object parameter );

        #endregion

        #region IParentAssignable Members

        /// <summary>
        /// Does nothing when the parent is unchanged, so objectTypeNumber is not updated in that
        /// case. Otherwise it unsubscribes from the old parent before replacing it. For a non-null
        /// parent it subscribes and raises a synthetic "ReportDefinitionParentChanged" status to
        /// itself.
        /// </summary>
        void IParentAssignable.AssignParent( ISheetDescription parent, int objectTypeNumber )
        {
            if ( Parent != parent )
            {
                UnhookEventhandler();
                m_Parent = parent as SheetDescription;
                m_ObjectTypeNumber = objectTypeNumber;
                if ( parent != null )
                {
                    HookEventhandler();
                    OnParentStatusChanged( this, new StatusChangedEventArgs( "ReportDefinitionParentChanged" ) );
                }
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Runs at most once, under the lock. CleanUp runs while m_Parent and m_Environment are
        /// still set, so it can unhook and unregister before these references are cleared.
        /// </summary>
        void IDisposable.Dispose()
        {
            lock ( this )
            {
                if ( !m_Disposed )
                {
                    CleanUp();

                    m_Parent = null;
                    m_Environment = null;
                    m_Disposed = true;

                    GC.SuppressFinalize( this );
                }
            }
        }

        #endregion

        #region IEnvironmentSettingObject Members

        /// <summary>
        /// Unregisters from the previous environment first, then registers with the new one.
        /// Registration happens only when an active stack exists and the grandparent
        /// ReportDefinition allows undo commands; the default is true when there is no
        /// ReportDefinition.
        /// </summary>
        public virtual void SetEnvironment( IDataPresentationEnvironment environment )
        {
            if ( m_Environment != null && !String.IsNullOrEmpty( m_Environment.UndoRedo.ActiveStackId ) )
            {
                m_Environment.UndoRedo.UnregisterCommandTarget( m_UndoRedoId );
            }

            m_Environment = environment;

            var useUndoCommands = true;
            if ( m_Parent != null )
            {
                var parentReportDefinition = m_Parent.Parent as ReportDefinition;
                if ( parentReportDefinition != null )
                {
                    useUndoCommands = parentReportDefinition.AddCommandsToUndoStack;
                }
            }

            if ( useUndoCommands &&
                 environment != null && !String.IsNullOrEmpty( environment.UndoRedo.ActiveStackId ) )
            {
                environment.UndoRedo.RegisterCommandTarget( this, m_UndoRedoId );
            }
        }

        #endregion

        internal static readonly Color ObjectMarkerColor = Color.Red;
        internal static readonly Color GroupMarkerColor = Color.Blue;

        #region ICmSerializable Members

        public virtual void ReadFrom( ICmSerializationSource source )
        {
            // The out argument writes straight into m_UndoRedoId, so when no id is read the else
            // branch must replace whatever value the read left there.
            if ( source.ReadGuid( "UndoRedoId", out m_UndoRedoId, false ) )
            {   // Clipboard copy => Do not change keep the old id. For undo redo operations this is desired
                return;
            }
            else
            {   // Should be a new sheet object in the parent object => generate new and unique id
                m_UndoRedoId = Guid.NewGuid();
            }
        }

        public virtual void WriteTo( ICmSerializationTarget target )
        {
            // Any non-null value for the clipboard condition leaves out the id, so pasted copies
            // get a fresh id in ReadFrom.
            if ( target.Conditions.GetDefinedValue( "ClipboardSerializationCondition" ) == null )
            {   // Reading/writing UndoRedoId is only desired for undo/redo operations 
                target.WriteGuid( "UndoRedoId", m_UndoRedoId );
            }
        }

        #endregion

        #region ISheetObject Members

        public abstract void WriteTo( ICmFormattedSerializationTarget target );

        #endregion
    }
}
