/*
 * Holds the time and mass window used to extract a mass trace and raises property change
 * notifications when any setting changes, including when the Value of either nested NumericValue
 * changes. The two NumericValue setters move the change handler from the old object to the new
 * one, so edits inside a NumericValue surface under this window's property name. ToString builds a
 * short summary of the time and window, and WriteTo writes the settings as labelled report
 * entries. Data contract serialization gets its extra types from GetKnownTypes.
 */
using System;
using System.Collections.Generic;

using System.Globalization;
using System.ComponentModel;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common;
using Mivotor.Common.Globalization;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// The KnownTypes string names the static GetKnownTypes method below, so the two must stay in
	/// step if either is renamed.
	/// </summary>
	[CmDataContract(KnownTypes = "GetKnownTypes")]
	[TypeConverter(typeof(PropertiesDeluxeTypeConverter))]
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Data.Properties.ProcessingMethodResources")]
	public class MassTraceExtractionWindow : IMassTraceExtractionWindow, ICmFormattedSerializable, INotifyPropertyChanged
	{
		#region Private Members

		private PropertyChangeManager m_PropertyChangeManager;

		private NumericValue m_ExtractionTime;

		private NumericValue m_ExtractionWindow;

		private static List<Type> m_KnownTypeList = null;

		/// <summary>
		/// The enum is kept inside a serialization adapter that is never replaced; the
		/// ExtractionWindowInterpretation property reads and writes its Value, which starts as
		/// UnitInMass.
		/// </summary>
		[CmDataMember]
		private readonly EnumSerializationAdapter<WindowInterpretation> m_ExtractionWindowInterpretation =
			new EnumSerializationAdapter<WindowInterpretation>(WindowInterpretation.UnitInMass);

		/// <summary>
		/// Both flags start true, so a new window follows the retention time and retention window
		/// until they are cleared.
		/// </summary>
		private bool m_UseRetentionTime = true;

		private bool m_UseRetentionWindow = true;

		#endregion

		#region Construction

		public MassTraceExtractionWindow()
		{
			// Both values are limited to the range 0 to 999999 and differ only in the second
			// TypeNumeric argument, 0 for the time and 0.1 for the window.
			ExtractionTime = new NumericValue(new TypeNumeric(new Range<double>(0, 999999), 0,2, string.Empty));
			ExtractionWindow = new NumericValue(new TypeNumeric(new Range<double>(0, 999999), 0.1,2, string.Empty));
		}

		public MassTraceExtractionWindow(IMassTraceExtractionWindow other)
		{
			// Each NumericValue is cloned rather than shared, so the setters hook the clones'
			// change events and not the source's; the enum and the two flags are plain value
			// copies.
			ExtractionTime = other.ExtractionTime.Clone() as NumericValue;
			ExtractionWindowInterpretation = other.ExtractionWindowInterpretation;
			ExtractionWindow = other.ExtractionWindow.Clone() as NumericValue;
			UseRetentionTime = other.UseRetentionTime;
			UseRetentionWindow = other.UseRetentionWindow;
		}

		#endregion

		#region Public Properties

		[CmDataMember]
		[GlobalizedProperty(DisplayNameId = "MassTraceExtractionWindow_ExtractionTime_DisplayName",
			DescriptionId = "MassTraceExtractionWindow_ExtractionTime_Description",
			ShortNameId = "MassTraceExtractionWindow_ExtractionTime_ShortName")]
		public NumericValue ExtractionTime
		{
			get { return m_ExtractionTime; }
			set
			{
				// Assigning the same instance again does nothing, which keeps the handler from
				// being attached twice.
				if (value != m_ExtractionTime)
				{
					if (m_ExtractionTime != null)
					{
						// Unhooking first stops the replaced NumericValue from still raising
						// ExtractionTime changes on this window.
						m_ExtractionTime.PropertyChanged -= OnExtractionTimePropertyChanged;
					}
					m_ExtractionTime = value;
					NotifyPropertyChanged(MassTraceExtractionWindowPropertyNames.ExtractionTime);
					if (m_ExtractionTime != null)
					{
						m_ExtractionTime.PropertyChanged += OnExtractionTimePropertyChanged;
					}
				}
			}
		}

		[ContextAwareHandler]
		void OnExtractionTimePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only changes to the NumericValue's Value are forwarded; changes to its other
			// properties are ignored.
			if (e.PropertyName == @"Value")
			{
				NotifyPropertyChanged(MassTraceExtractionWindowPropertyNames.ExtractionTime);
			}
		}

		public WindowInterpretation ExtractionWindowInterpretation
		{
			get { return m_ExtractionWindowInterpretation.Value; }
			set
			{
				if (value != m_ExtractionWindowInterpretation.Value)
				{
					m_ExtractionWindowInterpretation.Value = value;
					NotifyPropertyChanged(MassTraceExtractionWindowPropertyNames.ExtractionWindowInterpretation);
				}
			}
		}

		/// <summary>
		/// Although part of "mass" window business-logic, maintained to "simpify" correlation
		/// with the "Ion Chromatogram Dialog" UI.
		/// </summary>
		[CmDataMember]
		[GlobalizedProperty(DisplayNameId = "MassTraceExtractionWindow_ExtractionWindow_DisplayName",
			DescriptionId = "MassTraceExtractionWindow_ExtractionWindow_Description",
			ShortNameId = "MassTraceExtractionWindow_ExtractionWindow_ShortName")]
		public NumericValue ExtractionWindow
		{
			get { return m_ExtractionWindow; }
			set
			{
				// Same detach, notify, attach sequence as ExtractionTime, applied to the window
				// width.
				if (value != m_ExtractionWindow)
				{
					if (m_ExtractionWindow != null)
					{
						m_ExtractionWindow.PropertyChanged -= OnExtractionWindowPropertyChanged;
					}
					m_ExtractionWindow = value;
					NotifyPropertyChanged(MassTraceExtractionWindowPropertyNames.ExtractionWindow);
					if (m_ExtractionWindow != null)
					{
						m_ExtractionWindow.PropertyChanged += OnExtractionWindowPropertyChanged;
					}
				}
			}
		}

		[ContextAwareHandler]
		void OnExtractionWindowPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == @"Value")
			{
				NotifyPropertyChanged(MassTraceExtractionWindowPropertyNames.ExtractionWindow);
			}
		}

		[CmDataMember]
		[GlobalizedProperty(DisplayNameId = "MassTraceExtractionWindow_UseRetentionTime_DisplayName",
			DescriptionId = "MassTraceExtractionWindow_UseRetentionTime_Description",
			ShortNameId = "MassTraceExtractionWindow_UseRetentionTime_ShortName")]
		public bool UseRetentionTime
		{
			get { return m_UseRetentionTime; }
			set
			{
				if (value != m_UseRetentionTime)
				{
					m_UseRetentionTime = value;
					NotifyPropertyChanged(MassTraceExtractionWindowPropertyNames.UseRetentionTime);
				}
			}
		}

		/// <summary>
		/// Although part of "mass" window business-logic, maintained to "simpify" correlation
		/// with ion chromatogram dialog UI.
		/// </summary>
		[CmDataMember]
		[GlobalizedProperty(DisplayNameId = "MassTraceExtractionWindow_UseRetentionWindow_DisplayName",
			DescriptionId = "MassTraceExtractionWindow_UseRetentionWindow_Description",
			ShortNameId = "MassTraceExtractionWindow_UseRetentionWindow_ShortName")]
		public bool UseRetentionWindow
		{
			get { return m_UseRetentionWindow; }
			set
			{
				if (value != m_UseRetentionWindow)
				{
					m_UseRetentionWindow = value;
					NotifyPropertyChanged(MassTraceExtractionWindowPropertyNames.UseRetentionWindow);
				}
			}
		}

		#endregion

		#region Methods


		public override string ToString()
		{
			string window;
			if (UseRetentionWindow)
			{
				window = ProcessingMethodResources.RetentionWindow_ShortName;
			}
			else
			{
				// The summary shows half the stored width as a plus-or-minus value: a window of
				// 0.5 becomes 0.25. Working on a clone keeps ExtractionWindow itself unchanged.
				NumericValue halfWindow = ExtractionWindow.Clone() as NumericValue;
				halfWindow.Value = ExtractionWindow.Value.Value / 2.0;
				window = halfWindow.BindingValue + " ";
				// The unit follows the interpretation: Dalton for UnitInMass, parts per million
				// for every other value.
				if (ExtractionWindowInterpretation == WindowInterpretation.UnitInMass)
				{
#pragma warning disable 612
					window += PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.Dalton);
#pragma warning restore 612
				}
				else
				{
					window += PhysicalUnits.GetNonLocalizedName(PhysicalUnits.Unit.PartsPerMillion);
				}
			}
			// The result is the time part, the plus-or-minus sign and the window part; with
			// UseRetentionTime set, the time part is the retention time short name instead of
			// ExtractionTime's text.
			string description = String.Format(CultureInfo.CurrentCulture, @"{0} {1}{2}",
				UseRetentionTime ? ProcessingMethodResources.RetentionTime_ShortName : ExtractionTime.ToString(),
				ProcessingMethodResources.PlusOrMinus_ShortName, window);
			return description;
		}

		#endregion

		#region DataContract KnownTypes

		protected static IEnumerable<Type> GetKnownTypes()
		{
			// The list is built on the first call and the same instance is returned on every later
			// call.
			if (m_KnownTypeList == null)
			{
				m_KnownTypeList = new List<Type>();
				m_KnownTypeList.Add(typeof(WindowInterpretation));
				m_KnownTypeList.Add(typeof(NumericValue));
			}
			return m_KnownTypeList;
		}

		#endregion

		#region INotifyPropertyChanged Members

		protected PropertyChangeManager PropertyChangeManager
		{
			get
			{
				if (m_PropertyChangeManager == null)
				{
					m_PropertyChangeManager = new PropertyChangeManager();
				}
				return m_PropertyChangeManager;
			}
		}

		protected void NotifyPropertyChanged(string propertyName)
		{
			// Unlike MassTraceExtractionSettings, this class has no gate flag, so every change
			// raises at once, even during construction.
			PropertyChangeManager.RaiseEvent(propertyName, this);
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { PropertyChangeManager.Add(value); }
			remove { PropertyChangeManager.Remove(value); }
		}

		#endregion

		#region ICmFormattedSerializable Members

		protected virtual void WriteTo(ICmFormattedSerializationTarget target)
		{
			// Each entry's label is the localized display name found through the property's
			// GlobalizedProperty attribute; the values are written as text, and the flags as
			// yes/no.
			GlobalizedPropertyAttributeInfo propAttrInfo = new GlobalizedPropertyAttributeInfo(this);

			target.WriteProperty(
				propAttrInfo.GetPropertyAttributeValue("ExtractionTime", GlobalizedPropertyAttributeType.DisplayName),
				this.ExtractionTime.ToString());

			target.WriteProperty(
				propAttrInfo.GetPropertyAttributeValue("ExtractionWindow", GlobalizedPropertyAttributeType.DisplayName),
				this.ExtractionWindow.ToString());

			target.WriteYesNo(
				propAttrInfo.GetPropertyAttributeValue("UseRetentionTime", GlobalizedPropertyAttributeType.DisplayName),
				this.UseRetentionTime);

			target.WriteYesNo(
				propAttrInfo.GetPropertyAttributeValue("UseRetentionWindow", GlobalizedPropertyAttributeType.DisplayName),
				this.UseRetentionWindow);
		}

		void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
		{
			// The explicit interface member forwards to the protected virtual WriteTo, so a
			// subclass can change the output by overriding it.
			WriteTo(target);
		}
		#endregion
	}
}
