using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.AdminConsole;
using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Chromeleon.Help;
using Resources = Mivotor.AdminConsole.UserManager.Properties.Resources;

namespace Mivotor.AdminConsole.UserManager.Common
{
    /// <summary>
    /// Helper object to encapsulate an editing tree node, edit control and the linkage
    /// between the 2
    /// </summary>
    internal abstract class ViewObjectNode : IAdminConsolePlugin, IAdminEditControl, ISupportHelp
    {
        /// <summary>
        /// Base for a tree node that pairs a tree entry with its edit control and tracks unsaved
        /// changes for it.
        /// </summary>
        private string m_Name = null;
        private Image m_Image = null;
        private bool m_Modified = false;
        private bool m_IsResynchronizing = false;
        /// <summary>
        /// helper comparer for the ListViewItem column comparison
        /// </summary>
        public class ViewObjectNodeComparer : IComparer<ViewObjectNode>
        {
            #region IComparer<ViewObjectNode> Members

            public int Compare( ViewObjectNode x, ViewObjectNode y )
            {
                // A null node sorts as an empty name, so null entries come before any named node.
                string stringX = ( x == null ) ? string.Empty : x.Name;
                string stringY = ( y == null ) ? string.Empty : y.Name;

                // Ordering ignores case and follows the current UI culture.
                return string.Compare( stringX, stringY, true, System.Globalization.CultureInfo.CurrentCulture );
            }

            #endregion
        }

        /// <summary>
        /// returns the mutual ViewObjectControl
        /// </summary>
        public abstract ViewObjectControl View { get; }


        #region ACCESSORS / MUTATORS
        /// <summary>
        /// helper accessor for the CmUserAccess service object
        /// </summary>
        public CmUserAccess CmUserAccess
        {
            get
            {
                // Each service accessor looks the service up again on every call and keeps no
                // reference.
                return AdminConsoleServices.GetService<CmUserAccess>();
            }
        }


        /// <summary>
        /// helper accessor for the Editor service object
        /// </summary>
        protected UserManagementEditor Editor
        {
            get
            {
                return AdminConsoleServices.GetService<UserManagementEditor>();
            }
        }


        /// <summary>
        /// helper accessor for the Notifier service object
        /// </summary>
        public AdminConsoleNotifier Notifier
        {
            get
            {
                return AdminConsoleServices.GetService<AdminConsoleNotifier>();
            }
        }

        #endregion

        private event EventHandler m_ModifiedChanged;

        #region IAdminConsolePlugin Members
        public virtual HelpTopicId HelpTopic
        {
            get
            {
                return View.HelpTopic;
            }
        }


        /// <summary>
        /// location of the treenode icon image
        /// </summary>
        public virtual Image Image
        {
            get { return m_Image; }
            set { m_Image = value; }
        } // Image


        /// <summary>
        /// returns whether or not this element can already be determined as having
        /// a hierarchical sub-tree in the editing treeview
        /// </summary>
        public virtual bool MayHaveSubPlugins
        {
            get { return false; }
        }


        /// <summary>
        /// text to show in the treenode. e.g. "foo.bar.bla"
        /// </summary>
        public virtual string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        } // Name

        public virtual IEnumerable<IAdminConsolePlugin> SubPlugins
        {
            // Null rather than an empty sequence means the node has no children; subclasses with
            // children override this.
            get { return null; }
        }

        private IAdminConsolePlugin m_Parent = null;
        public virtual IAdminConsolePlugin Parent
        {
            get
            {
                return m_Parent;
            }
            set
            {
                m_Parent = value;
            }
        }

        public bool IsResynchronizingChildren
        {
            get { return m_IsResynchronizing; }
            // Clearing the flag, even when it was already clear, raises Resynchronized; setting it
            // raises nothing.
            set
            {
                m_IsResynchronizing = value;
                if( ! value )
                    InvokeResynchronized( EventArgs.Empty );
            }
        }

        public event EventHandler Resynchronized;
        private void InvokeResynchronized( EventArgs e )
        {
            // The handler is copied first so a subscriber removed meanwhile does not leave a null
            // to invoke.
            EventHandler handler = Resynchronized;
            if( handler != null )
                handler( this, e );
        }

        public virtual int SortOrderIndex
        {
            get
            {
                // Default sorts this node after every node that gives a smaller index.
                return int.MaxValue;
            }
        }

        /// <summary>
        /// The node shows the data as its view reads it; nothing is left to refresh.
        /// </summary>
        public virtual bool Refresh()
        {
            return false;
        }

        /// <summary>
        /// Leaves the exception to the console's own error handling.
        /// </summary>
        public virtual bool HandleError( Exception ex )
        {
            return false;
        }

        #endregion


        #region IAdminComponent Members

        /// <summary>
        /// simply delegates to the editing control
        /// </summary>
        /// <returns>whatever the editing control chose...</returns>
        public SaveModificationsResult AskAndSaveModifications()
        {
            // An unmodified node returns at once, so the edit control is never asked.
            if( ! Modified )
                return SaveModificationsResult.NothingToSave;

            AskUserResult result = View.AskUserAndSaveChanges();

            switch( result )
            {
                case AskUserResult.NoChanges:
                    return SaveModificationsResult.NothingToSave;
                case AskUserResult.Canceled:
                    return SaveModificationsResult.Canceled;
                case AskUserResult.ChangesDiscarded:
                    return SaveModificationsResult.Reverted;
                case AskUserResult.ChangesSaved:
                    return SaveModificationsResult.Saved;
                // Any result not listed is reported as an error, not as success.
                default:
                    return SaveModificationsResult.Aborted;
            }
        }


        /// <summary>
        /// simply delegates to the editing control
        /// </summary>
        public Control EditControl
        {
            get
            {
                return View;
            }
        }


        /// <summary>
        /// whether the node holds unsaved modifications
        /// </summary>
        public bool Modified
        {
            get
            {
                return m_Modified;
            }
            set
            {
                // The event fires only when the value actually changes.
                if( m_Modified == value )
                    return;

                m_Modified = value;
                OnModifiedChanged();
            }
        }

        protected virtual void OnModifiedChanged()
        {
            if( m_ModifiedChanged != null )
                m_ModifiedChanged( this, EventArgs.Empty );
        }

        public event EventHandler ModifiedChanged
        {
            add
            {
                m_ModifiedChanged += value;
            }
            remove
            {
                m_ModifiedChanged -= value;
            }
        }


        /// <summary>
        /// this is the editing tree node that has been activated. it simply delegates to the editing control
        /// </summary>
        public virtual void OnActivate()
        {
            View.OnActivate();
        }

        /// <summary>
        /// this is the editing tree node that has been de-activated. it simply delegates to the editing control
        /// </summary>
        /// <returns></returns>
        public virtual bool OnDeactivate()
        {
            return View.OnDeactivate();
        }

        /// <summary>
        /// this is the editing tree node that receives the key handling. we have nothing to do here...
        /// </summary>
        /// <param name="keyEventArgs"></param>
        public void OnKeyDown( KeyEventArgs keyEventArgs )
        {
            //nothing to do...
        }

        /// <summary>
        /// key handling; we have nothing to do here...
        /// </summary>
        /// <param name="keyEventArgs"></param>
        public void OnKeyUp( KeyEventArgs keyEventArgs )
        {
            //nothing to do...
        }

        /// <summary>
        /// key handling; we have nothing to do here...
        /// </summary>
        /// <param name="keyPressEventArgs"></param>
        public void OnKeyPress( KeyPressEventArgs keyPressEventArgs )
        {
            //nothing to do...
        }


        /// <summary>
        /// simply delegates to the editing control
        /// </summary>
        /// <returns>whatever the editing control chose...</returns>
        public SaveModificationsResult RevertModifications()
        {
            // Both revert and save trust the Modified flag; the control is only called when it is
            // set.
            if( !Modified )
                return SaveModificationsResult.NothingToSave;

            View.DiscardChanges();
            return SaveModificationsResult.Reverted;
        }


        /// <summary>
        /// simply delegates to the editing control
        /// </summary>
        /// <returns>whatever the editing control chose...</returns>
        public SaveModificationsResult SaveModifications()
        {
            if( !Modified )
                return SaveModificationsResult.NothingToSave;

            // The control returns early on invalid input or refused authorization and then still
            // holds its changes.
            View.DoSaveChanges( null );
            return View.HasSomethingChanged() ? SaveModificationsResult.Aborted : SaveModificationsResult.Saved;
        }
        #endregion
    }
}
