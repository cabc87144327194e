/*
 * Hosts one data presentation object's window inside a frame. SetObject records a type id, and
 * LoadObject creates the object through the factory. If creation fails, an error object is shown
 * in its place, and a later LoadObject retries. PlaceAtFrame and DetachFromFrame move the box
 * between parent controls and track whether it is placed. When highlighting applies to the active
 * category, a one-pixel padding leaves room for a colored border drawn in OnPaint.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
	#region class ObjectBox

	internal class ObjectBox : UserControl
	{
		#region Static Fields
		
		private static readonly Color m_HighlightColor = Color.FromArgb(238, 147, 17);
		
		#endregion
		#region private fields

		private IDataPresentationObject				m_DataPresentationObject;
		private DataPresentationEnvironmentProxy	m_EnvironmentProxy;
		private string								m_ObjectTypeID;
		private bool								m_IsPlacedAtFrame;
		private bool								m_IsConnectedToFrame;
		private bool								m_IsHighlighted;
		private IContainer							components;

		#endregion
		#region private properties

		
		/// <summary>
		/// True only for the DataProcessing and NonTargetedMSProcessing categories. This decides
		/// both the padding and whether the border is drawn.
		/// </summary>
		private bool SupportsHighlighting
		{
			get
			{
				return Environment != null && Environment.ActiveCategory != null &&
				       (Environment.ActiveCategory.ObjectTypeID == "DataProcessing" ||
						Environment.ActiveCategory.ObjectTypeID == "NonTargetedMSProcessing");
			}
		}

		#endregion private properties
		#region public properties
		
		public IDataPresentationObject DataPresentationObject
		{
			get
			{
				return m_DataPresentationObject;
			}
			set
			{
				if (m_DataPresentationObject == value)
				{
					return;
				}

				// The field is cleared before the new window is fetched. If Window throws, the box
				// is left empty with no object. The previous object is removed from the box but
				// not disposed here.
				m_DataPresentationObject = null;
				Controls.Clear();

				if (value != null)
				{
					Control theWindow;
					try
					{
						theWindow = value.Window;
					}
					catch (Exception e)
					{
						// Rethrown with the localized ERR_OPEN_OBJECT_WINDOW text and the original
						// exception as inner exception.
						throw new Exception(
							String.Format(Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ERR_OPEN_OBJECT_WINDOW, e.Message), e);
					}
					Controls.Add(theWindow);
					theWindow.Dock      = DockStyle.Fill;
					m_DataPresentationObject = value;
					// Padding follows the active category at the moment of assignment, not when
					// the category changes later.
					Padding = SupportsHighlighting ? new Padding(1) : new Padding(0);
				}

			}
		}
		
		public IDataPresentationEnvironment Environment
		{
			get
			{
				return EnvironmentProxy.MainEnvironment;
			}
		}

		
		internal DataPresentationEnvironmentProxy EnvironmentProxy
		{
			get
			{
				return m_EnvironmentProxy;
			}
		}
		
		public string ObjectTypeID
		{
			get
			{
				return m_ObjectTypeID;
			}
			private set
			{
				m_ObjectTypeID	= value;
			}
		}

		public bool IsPlacedAtFrame
		{
			get
			{
				return m_IsPlacedAtFrame;
			}
			private set
			{
				m_IsPlacedAtFrame = value;
			}
		}
		
		public bool IsConnectedToFrame
		{
			get
			{
				return m_IsConnectedToFrame;
			}
			set
			{
				m_IsConnectedToFrame = value;
			}
		}
		
		public bool IsErrorMessage
		{
			get
			{
				return DataPresentationObject is ErrorObject;
			}
		}
		
		public bool IsHighlighted
		{
			get { return m_IsHighlighted; }
			set 
			{
				// Setting the same value skips the repaint.
				if (value == m_IsHighlighted)
				{
					return;
				}
				m_IsHighlighted = value;
				Invalidate();
			}
		}
		
		#endregion
		#region Constructor

		public ObjectBox(IDataPresentationEnvironment environment)
		{
			m_EnvironmentProxy = new DataPresentationEnvironmentProxy(environment);
			InitializeComponent();
		}

		#endregion

		#region public methods

		
		/// <summary>
		/// Only records the type id. Nothing is created until LoadObject.
		/// </summary>
		public void SetObject(string objectTypeID)
		{
			ObjectTypeID = objectTypeID;
		}
		
		public void LoadObject()
		{
			// A real loaded object makes this a no-op. An error object is replaced, so calling
			// again retries creation.
			if (DataPresentationObject != null && !IsErrorMessage)
			{
				return;
			}
			try
			{
				// The proxy's object is cleared before creation and set only after the window has
				// been attached successfully.
				EnvironmentProxy.DataPresentationObject	= null;
				DataPresentationObject					= DataPresentationObjectFactory.CreateObject(EnvironmentProxy, ObjectTypeID);
				EnvironmentProxy.DataPresentationObject	= DataPresentationObject;

				// Visibility is raised in order: SoonVisible first, then Visible.
				DataPresentationObject.HiddenState		= HiddenState.SoonVisible;
				DataPresentationObject.HiddenState		= HiddenState.Visible;
			}
			catch (Exception e)
			{
				// Any failure, including a null object from the factory, which makes the lines
				// above throw, is reported through the proxy and shown as an error object carrying
				// the exception message.
				EnvironmentProxy.HandleError(null, e, false);
				var error = new ErrorObject { ErrorMessage = e.Message };
				DataPresentationObject                    = error;
				DataPresentationObject.Initialize(Environment);
			}
		}

		
		/// <summary>
		/// A box without a parent returns here, leaving IsPlacedAtFrame unchanged.
		/// </summary>
		internal void DetachFromFrame()
		{
			if (Parent == null)
			{
				return;
			}
			Parent.Controls.Remove(this);
			IsPlacedAtFrame = false;
		}

		
		internal void PlaceAtFrame(Control frame)
		{
			// Detaching first keeps the box in at most one frame. A null frame only detaches it.
			DetachFromFrame();
			if (frame == null)
			{
				return;
			}
		
			frame.Controls.Add(this);
			Dock				= DockStyle.Fill;
			IsPlacedAtFrame		= true;
		}
		
		#endregion
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The border needs both the highlight flag and a category that supports highlighting.
			if (IsHighlighted && SupportsHighlighting)
			{
				ControlPaint.DrawBorder (e.Graphics, ClientRectangle, m_HighlightColor, ButtonBorderStyle.Solid);
			}
		}

		#region protected methods

		protected override void Dispose(bool disposing)
		{
			// Exceptions from components and from the hosted object are swallowed so that
			// base.Dispose always runs.
			if (disposing)
			{
				if (components != null)
				{
					try
					{
						components.Dispose();
					}
					catch (Exception)
					{
						// ignore errors
					}
				}

				var disposable = DataPresentationObject as IDisposable;
				if (disposable != null)
				{
					try
					{
						disposable.Dispose();
					}
					catch (Exception)
					{
						// ignore errors
					}
				}
			}
			base.Dispose(disposing);
		}
		#endregion
		#region Designer generated code

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof (ObjectBox));
			SuspendLayout();
            resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Name = "ObjectBox";
			ResumeLayout(false);
		}
		#endregion
	}
	#endregion
	#region class ObjectBoxCollection

	internal class ObjectBoxCollection : List<ObjectBox>, IDisposable
	{
		/// <summary>
		/// Returns the first box that is not placed and whose type id matches, or null if there is
		/// none.
		/// </summary>
		public ObjectBox FindHiddenObjectWithId(string id)
		{
			foreach (ObjectBox objectBox in this)
			{
				if (!objectBox.IsPlacedAtFrame && objectBox.ObjectTypeID == id)
				{
					return objectBox;
				}
			}
			return null;
		}

		/// <summary>
		/// Disposes every box, then empties the list so that no disposed box stays reachable
		/// through it.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (ObjectBox item in this)
				{
					item.Dispose();
				}
				Clear();
			}
		}
		public void Dispose()
		{
			Dispose(true);
		}
	}

	#endregion
}
