/*
 * Layout pane that hosts one ModuleInfo and keeps a two-way link with it: setting Module clears
 * the old module's AssignedPane and points the new module at this pane. Dragging a ModuleInfo onto
 * the pane assigns it as a copy. Dragging another SinglePaneControl onto it swaps the two panes'
 * modules as a move. The pane describes itself as a PaneLayoutItem or as a short XML element
 * naming the module id. On disposal it releases its module only if that module is still assigned
 * to it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
	public partial class BasePaneControl : UserControl, IPane
	{
		private ModuleInfo m_Module;
		
		#region Constructor

		public BasePaneControl()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Properties

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual ModuleInfo Module
		{
			get
			{
				return m_Module;
			}
			set
			{
				// Assigning the current module again is a no-op, so its AssignedPane is neither
				// cleared nor reset.
				if (value != m_Module)
				{
					if (m_Module != null)
					{
						m_Module.AssignedPane = null;
					}

					m_Module = value;

					if (m_Module != null)
					{
						m_Module.AssignedPane = this;
					}
				}
			}
		}

		[Browsable(false)]
		public virtual bool Assigned
		{
			// A pane can still hold a module that another pane has since claimed, because that
			// pane's setter repoints AssignedPane. In that case this property is false.
			get { return ((Module != null) && (Module.AssignedPane == this)); }
		}

		[Browsable(false)]
		public Control Control
		{
			get { return this; }
		}

		#endregion

		#region Public Methods

		public virtual PaneLayoutItem ToPaneLayout()
		{
			if (Module != null)
			{
				return PaneLayoutItem.CreateDataPresentationObjectPane(Module.Id);
			}
			return null;
		}

		public virtual string ToLayoutXml()
		{
			// For example, a module with id abc gives <Pane objecttype="abc"/>, and no module
			// gives an empty objecttype value.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "<{0} {1}=\"{2}\"/>", "Pane", "objecttype", Module != null ? Module.Id : string.Empty);
		}

		#endregion

		#region Private Methods

		#region Drag and drop support

		private void OnDragOver(object sender, DragEventArgs e)
		{
			// A module dragged in is accepted as a copy, and a dragged pane is accepted as a move.
			// Any other payload is refused.
			if (e.Data.GetDataPresent(typeof(ModuleInfo)))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else if (e.Data.GetDataPresent(typeof(SinglePaneControl)))
			{
				e.Effect = DragDropEffects.Move;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void OnDragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(typeof(ModuleInfo)))
			{
				ModuleInfo lNewModule = e.Data.GetData(typeof(ModuleInfo)) as ModuleInfo;
				if (lNewModule != null)
				{
					Module = lNewModule;
				}
			}
			else if (e.Data.GetDataPresent(typeof(SinglePaneControl)))
			{
				IPane lSinglePane = (e.Data.GetData(typeof(SinglePaneControl)) as IPane);
				// Dropping a pane onto itself is ignored.
				if (lSinglePane != null && !ReferenceEquals(lSinglePane, this))
				{
					// Swap trace: this pane holds M1 and the dragged pane holds M2. The dragged
					// pane is cleared, then this pane is cleared and given M2, then the dragged
					// pane gets M1. Each setter keeps AssignedPane in step along the way.
					ModuleInfo lMovedModule = lSinglePane.Module;
					lSinglePane.Module = null;
					var oldModule = Module;
					Module = null;
					Module = lMovedModule;
					lSinglePane.Module = oldModule;
				}
			}
		}
		#endregion

		private IPane SelectedPane()
		{
			return ControlHelper.GetSelectedPane(this);
		}
		#endregion

		#region IDisposable Overrides

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Set module in use to null
				if (Module != null)
				{
					// A module already claimed by another pane keeps that assignment, because only
					// a module still pointing at this pane is released.
					if (Module.AssignedPane == this)
					{
						// Removing it from the view makes it available for reuse
						Module = null;
					}
				}

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion
	}

}
