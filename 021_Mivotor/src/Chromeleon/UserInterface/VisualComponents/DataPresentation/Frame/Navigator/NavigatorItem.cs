using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Common.Controls;
using System.Drawing;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// An item in the NavigatorControl
	/// </summary>
	public class NavigatorItem : OutlookStyleRichListBoxItem, IDisposable
	{
		#region Fields

		private readonly IDataPresentationEnvironment m_Environment;  // See property Environment
		private DataPresentationContextHelper m_ContextHelper;  // See property ContextHelper

		private RichListBoxItemButton m_SaveButton;  // See property SaveButton
		private ModificationState m_SaveButtonState;  // See property SaveButtonState
		private readonly NavigatorCaptionItem m_Parent;
		private SimpleCommandContext m_SimpleCommandContext;

		private bool m_IsDisposed;
		#endregion Fields


		#region Constructor

		/// <summary>
		/// Creates a <see cref="NavigatorItem"/>
		/// </summary>
		/// <param name="environment">The data presentation environment</param>
		/// <param name="parent">Parent item</param>
		public NavigatorItem(IDataPresentationEnvironment environment, NavigatorCaptionItem parent)
		{
			if (environment == null)
				throw new ArgumentNullException("environment");

			m_Parent = parent;
			m_Environment = environment;
			// The helper is created eagerly here; the lazy check in ContextHelper only matters if
			// the field is cleared later.
			m_ContextHelper = new DataPresentationContextHelper(environment.Context);
			
			// Each nesting level indents by 15 pixels relative to its parent; a root item keeps
			// the default margin.
			if (parent != null)
				LeftMargin = parent.LeftMargin + 15;
		}

		/// <summary>
		/// Update the enabled state and tooltips of add-in menu items
		/// </summary>
		protected void CheckAddinItems()
		{
			if (this.ContextMenu == null)
				return;

			foreach (ToolStripItem item in this.ContextMenu.Items)
			{
				ToolStripMenuItem menuItem = item as ToolStripMenuItem;
				if (menuItem != null)
				{
					IMenuCommandInfo info = menuItem.Tag as IMenuCommandInfo;
					if (info != null)
					{
						string reason;
						menuItem.Enabled = info.IsEnabled(out reason);
						// An enabled entry shows its description, a disabled one shows the reason
						// returned by IsEnabled.
						menuItem.ToolTipText = menuItem.Enabled ? info.Description : reason;
					}
				}
			}
		}

		#endregion Constructor


		#region Properties

		/// <summary>
		/// Gets the data presentation environment
		/// </summary>
		public IDataPresentationEnvironment Environment
		{
			get { return m_Environment; }
		}

		/// <summary>
		/// Gets a context helper for accessing global data
		/// </summary>
		protected DataPresentationContextHelper ContextHelper
		{
			get
			{
				if (m_ContextHelper == null)
					m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
				return m_ContextHelper;
			}
		}
        /// <summary>
		/// Gets the save button, or null
		/// </summary>
		public RichListBoxItemButton SaveButton
		{
			get { return m_SaveButton; }
		}

		/// <summary>
		/// Sets or retrieves the modification state that the save button is associated with
		/// </summary>
		public ModificationState SaveButtonState
		{
			get
			{
				// Without a save button the state always reads as None and assignments are
				// ignored.
				if (SaveButton == null)
					return ModificationState.None;

				return m_SaveButtonState;
			}
			set
			{
				if (SaveButton == null)
					return;

				// Setting the same state again skips the image swap and the repaint.
				if (m_SaveButtonState == value)
					return;

				m_SaveButtonState = value;
				// The warning image replaces the normal one only while enabled; the disabled image
				// set in CreateSaveButton stays the same.
				SaveButton.EnabledImage = value.HasWarning() ? NavigationImages.Save_Warning : NavigationImages.Save;
				
				SaveButton.Enabled = value.IsModified();
				Invalidate();
			}
		}

		/// <summary>
		/// The parent item
		/// </summary>
		public NavigatorCaptionItem Parent
		{
			get { return m_Parent; }
		}

		protected ICommandContext SimpleCommandContext
		{
			get
			{
				if (m_SimpleCommandContext == null)
					m_SimpleCommandContext = new SimpleCommandContext(Environment);
				return m_SimpleCommandContext;
			}
		}

		public bool IsDisposed
		{
			get { return m_IsDisposed; }
		}

		#endregion Properties


		#region Public Methods

		/// <summary>
		/// Create a <see cref="RichListBoxItemButton"/> of type save
		/// </summary>
		public void CreateSaveButton()
		{
			// Calling this again is harmless; at most one save button is added to the tail
			// controls.
			if (m_SaveButton != null)
				return;

			m_SaveButton = new RichListBoxItemButton();
			m_SaveButton.EnabledImage = NavigationImages.Save;
			m_SaveButton.DisabledImage = NavigationImages.Save_Disabled;
			m_SaveButton.FrameColorHovered = Color.Blue;
			m_SaveButton.BackgroundColorHovered = Color.Orange;
			m_SaveButton.Enabled = false;
			TailControls.Add(m_SaveButton);

		}

		/// <summary>
		/// Adds a disabled placeholder with an empty image, so the tail columns of items without a
		/// save button stay aligned.
		/// </summary>
		protected void CreateEmptyButton()
		{
			RichListBoxItemButton button = new RichListBoxItemButton();
			
			button.DisabledImage = Properties.Resources.EmptyImage_16x16;
			button.Enabled = false;
			TailControls.Add(button);
		}
		#endregion Public Methods


		#region Overrides

		/// <summary>
		/// Notify the parent item when this item gets selected
		/// </summary>
		/// <param name="e">Event args</param>
		protected override void OnSelectedChanged(RichListBoxItemEventArgs e)
		{
			base.OnSelectedChanged(e);

			// Only selection, not deselection, is passed on to the parent.
			if (m_Parent != null && e.Item.Selected)
				m_Parent.OnItemSelected(e);
		}

		#endregion Overrides

		#region Dispose Methods

		/// <summary>
		/// Standard  dispose implementation
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clean up code if this object is being disposed
		/// </summary>
		/// <param name="disposing"></param>
		protected virtual void Dispose(bool disposing)
		{
			// Only marks the item as disposed; subclasses release their own resources before
			// calling this.
			m_IsDisposed = true;
		}

		/// <summary>
		/// Throws ObjectDisposedException if the object has already been disposed
		/// </summary>
		protected void AssertNotDisposed()
		{
			if (IsDisposed)
				throw new ObjectDisposedException("NavigatorItem is disposed");
		}

		#endregion Dispose Methods
	}
}
