/*
 * Tracks whether any component of an injection's processing method has a quantitation mass trace
 * specified, and raises QuantitationMassTraceChanged when that flag flips. UpdateProcessingMethod
 * accepts only injections with MS data; the Injection setter resolves the processing method (or
 * its parent) and subscribes to PropertyChanged, and the ProcessingMethod setter subscribes to the
 * component list's ListChanged. Either handler recomputes the flag through
 * CheckQuantitationTracesSpecifiedChanged, which raises the event only on a real change. Dispose
 * sets both properties to null, which unhooks every handler.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	/// <summary>
	/// Class to track the settings of quantitation mass trace for each component.
	/// </summary>
	internal class QuantitationMassTraceObserver: IDisposable
	{
		public QuantitationMassTraceObserver(IInjection injection)
		{
			UpdateProcessingMethod(injection);
		}

		/// <summary>
		/// Raised when the quantitation mass trace changed
		/// </summary>
		public event EventHandler QuantitationMassTraceChanged;

		public void UpdateProcessingMethod(IInjection injection)
		{
			if (injection != null && injection.HasMsData())
			{
				Injection = injection;
				// The flag is written directly here, so this path raises no
				// QuantitationMassTraceChanged even when the value changes. Passing the same
				// injection again skips the setter's re-resolution, so the flag is recomputed from
				// the current method.
				m_MsQuantitationTracesSpecified = HasAnyQuantitationMassTraceSpecified(ProcessingMethod);
			}
			else
			{
				Injection = null;
				// Needed because setting Injection to null unsubscribes from it but leaves
				// ProcessingMethod and its ListChanged handler in place.
				ProcessingMethod = null;
				m_MsQuantitationTracesSpecified = false;
			}
		}

		private static bool HasAnyQuantitationMassTraceSpecified(IProcessingMethod processingMethod)
		{
			if (processingMethod == null)
				return false;
			return processingMethod.Components.Any(component => ComponentTraces.HasQuantificationMassTraceSpecified(component));
		}

		#region Properties

		public IInjection Injection
		{
			get { return m_Injection; }
			private set
			{
				// The reference check prevents subscribing the same handler twice.
				if (ReferenceEquals(value, m_Injection))
					return;

				if (m_Injection != null)
					m_Injection.PropertyChanged -= Injection_PropertyChanged;

				m_Injection = value;

				if (m_Injection != null)
				{
					ProcessingMethod = m_Injection.TryGetProcessingMethodOrParent();
					m_Injection.PropertyChanged += Injection_PropertyChanged;
				}
			}
		}

		public IProcessingMethod ProcessingMethod
		{
			get { return m_ProcessingMethod; }
			private set
			{
				if (ReferenceEquals(value, m_ProcessingMethod))
					return;

				if (m_ProcessingMethod != null)
					m_ProcessingMethod.Components.ListChanged -= Components_ListChanged;

				m_ProcessingMethod = value;

				if (m_ProcessingMethod != null)
					m_ProcessingMethod.Components.ListChanged += Components_ListChanged;
			}
		}

		public bool HasAnyMsQuantitationTracesSpecified
		{
			get { return m_MsQuantitationTracesSpecified; }
		}

		#endregion

		#region Events handlers

		private void Injection_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a change of the method name re-resolves the method; other property changes are
			// ignored.
			if (e.PropertyName == "ProcessingMethodName")
			{
				ProcessingMethod = Injection.TryGetProcessingMethodOrParent();
				CheckQuantitationTracesSpecifiedChanged();
			}
		}

		private void Components_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Besides the cases below, other change types such as Reset or ItemMoved do not
			// recompute the flag.
			if (e.ListChangedType == ListChangedType.ItemChanged)
			{
				PropertyDescriptor propertyDescriptor = e.PropertyDescriptor;
				if (propertyDescriptor != null && propertyDescriptor.Name == "MassTraceExtractionSettings")
				{
					// component quantitation setting changed
					CheckQuantitationTracesSpecifiedChanged();
				}
			}
			else if (e.ListChangedType == ListChangedType.ItemDeleted || e.ListChangedType == ListChangedType.ItemAdded)
			{
				// the list itself changed: components were added or removed
				CheckQuantitationTracesSpecifiedChanged();
			}
		}

		private void CheckQuantitationTracesSpecifiedChanged()
		{
			bool result = HasAnyQuantitationMassTraceSpecified(ProcessingMethod);
			if (result != m_MsQuantitationTracesSpecified)
			{
				m_MsQuantitationTracesSpecified = result;
				OnQuantitationMassTraceChanged(EventArgs.Empty);
			}
		}

		private void OnQuantitationMassTraceChanged(EventArgs e)
		{
			if (QuantitationMassTraceChanged != null)
				QuantitationMassTraceChanged(this, e);
		}

		#endregion
		#region Member variables

		private IInjection m_Injection;
		private IProcessingMethod m_ProcessingMethod;
		private bool m_MsQuantitationTracesSpecified;

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			CleanUp();
		}

		#endregion

		#region Private Methods

		private void CleanUp()
		{
			Injection = null;
			// Setting Injection to null does not clear ProcessingMethod, so this line is what
			// removes the ListChanged handler.
			ProcessingMethod = null;
		}

		#endregion
	}
}
