namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization
{
	using System;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;

	/// <summary>
	/// This is not a general purpose environment; it only serves the formatted serialization conversion.
	/// </summary>
	internal class FormattedSerializationConverterEnvironment : DataPresentationEnvironment
	{
		/// <summary>
		/// The dummy pane stores layouts only, so this environment can be built without any visible
		/// window.
		/// </summary>
		internal FormattedSerializationConverterEnvironment()
			: base(new DummyViewPane())
		{
			// Prefers the DataProcessing category; if it is missing, the last category enumerated
			// becomes active, and with no categories ActiveCategory stays null.
			IDataPresentationCategory lastTry = null;
			foreach (IDataPresentationCategory cat in Categories)
			{
				if (cat.ObjectTypeID == "DataProcessing")
				{
					ActiveCategory = cat;
					break;
				}
				else
				{
					lastTry = cat;
				}
			}
			if (ActiveCategory == null)
			{
				ActiveCategory = lastTry;
			}
		}


		/// <summary>
		/// This class is implemented just to satisfy the presentation part of the layout and serialize it to XML, but not for GUI presentation.
		/// </summary>
		internal class DummyViewPane : IDataPresentationViewPane
		{
			private PaneLayoutItem m_Layout;

			#region IDataPresentationViewPane Members

			public void ApplyLayout(PaneLayoutItem layout)
			{
				m_Layout = layout;
				// The event fires synchronously after the layout is stored, so handlers already
				// see the new layout.
				if (LayoutChanged != null)
				{
					LayoutChanged(this, EventArgs.Empty);
				}
			}

			public PaneLayoutItem GetCurrentLayout()
			{
				return m_Layout;
			}

			public event EventHandler LayoutChanged;

			public void FocusObject(string id)
			{
				return;
			}

			#endregion
		}


	}
}
