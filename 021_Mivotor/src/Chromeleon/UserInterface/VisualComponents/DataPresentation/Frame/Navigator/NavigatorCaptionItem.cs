/*
 * Forms the base caption item of the navigator list. It holds the presentation environment and the
 * fonts, and it owns and disposes its sub-items. Setting ItemFont pushes the font to every current
 * sub-item, while EmphasizedItemFont is only stored for derived classes. Visibility changes raise
 * VisibleChanged, and item selection is reported through ItemSelected when derived code calls
 * OnItemSelected. Disposal clears and disposes the sub-items once; AssertNotDisposed lets derived
 * code refuse work after that.
 */
using Mivotor.Common.Controls;
using System;
using System.Linq;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    public class NavigatorCaptionItem : OutlookStyleRichListBoxCaptionItem, IDisposable
    {
        private IDataPresentationEnvironment m_Environment;
        DataPresentationContextHelper m_ContextHelper;
        private System.Drawing.Font m_ItemFont;
        private System.Drawing.Font m_EmphasizedItemFont;
        private bool m_Visible = true;

        private bool m_IsDisposed;

        /// <summary>
        /// The event fires only on a real change, so assigning the current value raises nothing.
        /// </summary>
        public bool Visible { get { return this.m_Visible; } set { if (m_Visible == value) { return; } this.m_Visible = value; this.OnVisibleChanged(); } }
        public IDataPresentationEnvironment Environment { get { return this.m_Environment; } }
        /// <summary>
        /// The constructor already creates the helper; this getter only rebuilds it from the
        /// environment's context if the field is null.
        /// </summary>
        protected DataPresentationContextHelper ContextHelper { get { if (m_ContextHelper == null) m_ContextHelper = new DataPresentationContextHelper(Environment.Context); return m_ContextHelper; } }

        /// <summary>
        /// The font is applied to the sub-items present now; sub-items added later keep their own
        /// font until this is set again.
        /// </summary>
        public System.Drawing.Font ItemFont
        {
            get { return m_ItemFont; }
            set
            {
                m_ItemFont = value;
                foreach (RichListBoxItem item in SubItems)
                {
                    item.Font = value;
                }
            }
        }

        public System.Drawing.Font EmphasizedItemFont
        {
            get { return m_EmphasizedItemFont; }
            set { m_EmphasizedItemFont = value; }
        }

        /// <summary>
        /// The environment is required because the context helper, and every
        /// NavigatorGroupCaptionItem child, take it from here.
        /// </summary>
        public NavigatorCaptionItem(IDataPresentationEnvironment environment) : base(true)
        {
            if (environment == null)
                throw new ArgumentNullException("environment");
            m_Environment = environment;
            m_ContextHelper = new DataPresentationContextHelper(environment.Context);
        }

        #region VisibleChanged event

        private EventHandler m_VisibleChanged;
        protected virtual void OnVisibleChanged()
        {
            if (m_VisibleChanged != null)
            {
                m_VisibleChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler VisibleChanged
        {
            add { this.m_VisibleChanged += value; }
            remove { this.m_VisibleChanged -= value; }
        }

        #endregion

        #region ItemSelected Event

        private EventHandler<RichListBoxItemEventArgs> m_ItemSelected;
        /// <summary>
        /// The handler is copied to a local first, so a handler removed on another thread between
        /// the check and the call does not cause a null invocation.
        /// </summary>
        protected internal virtual void OnItemSelected(RichListBoxItemEventArgs e)
        {
            var handler = this.m_ItemSelected;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }
        /// <summary>
        /// Event raised when an item is selected by User, <see cref="RichListBoxItemEventArgs.Item"/>
        /// is the selected navigation item.
        /// </summary>
        public event EventHandler<RichListBoxItemEventArgs> ItemSelected
        {
            add { m_ItemSelected += value; }
            remove { m_ItemSelected -= value; }
        }

        #endregion

        /// <summary>
        /// Disposes each sub-item that implements IDisposable, then empties the list; sub-items
        /// that are not disposable are only removed.
        /// </summary>
        public void ClearAndDisposeSubItems()
        {
            foreach (IDisposable navigationObject in SubItems.OfType<IDisposable>())
                navigationObject.Dispose();

            SubItems.Clear();
        }

        #region IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sub-items are disposed only on the first call; later calls just leave the flag set. The
        /// disposing argument is not consulted.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                ClearAndDisposeSubItems();
            }

            m_IsDisposed = true;
        }

        public bool IsDisposed { get { return m_IsDisposed; } }

        protected void AssertNotDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("NavigatorCaptionItem is disposed");
            }
        }

        #endregion
    }
}
