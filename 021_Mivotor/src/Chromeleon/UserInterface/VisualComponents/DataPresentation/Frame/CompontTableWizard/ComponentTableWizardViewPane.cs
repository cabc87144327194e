/*
 * Keeps the layout passed to ApplyLayout and hands back that same object from GetCurrentLayout,
 * which returns null before any layout is applied.
 */
using System;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CompontTableWizard
{
	class ComponentTableWizardViewPane : IDataPresentationViewPane
	{
		private PaneLayoutItem m_PaneLayoutItem = null;

		public void ApplyLayout(PaneLayoutItem layout)
		{
			m_PaneLayoutItem = layout;
		}

		public PaneLayoutItem GetCurrentLayout()
		{
			return m_PaneLayoutItem;
		}

		public event EventHandler LayoutChanged;

		protected virtual void OnLayoutChanged()
		{
			// The local copy keeps a concurrent unsubscribe from clearing the delegate between the
			// null check and the call.
			EventHandler handler = LayoutChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		public void FocusObject(string id)
		{
		}
	}
}
