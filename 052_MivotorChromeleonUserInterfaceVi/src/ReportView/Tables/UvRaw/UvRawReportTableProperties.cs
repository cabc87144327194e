/*
 * Holds the four UV table settings and raises Changed whenever a setter receives a different
 * value. Serialization goes through the CmDataMember names on the fields, and Normalization is
 * stored through an enum adapter whose default is RelativeMaximum. WriteTo writes each setting as
 * one text line for formatted output.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Common;
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UvRaw
{
	[CmDataContract]
	internal class UvRawReportTableProperties : ICmExtensibleDataObject, ICmFormattedSerializable
	{
		[CmDataMember(MemberName = "UseThreshold")]
		private bool m_UseThreshold;

		[CmDataMember(MemberName = "ThresholdValue")]
		private double m_ThresholdValue;

		[CmDataMember(MemberName = "FixedWavelengthValue")]
		private double m_FixedWavelengthValue;

		[CmDataMember(MemberName = "Normalization")]
		private EnumSerializationAdapter<AbsorbanceNormalization> m_NormalizationAdapter;

		/// <summary>
		/// UvRawReportTable subscribes to this event and re-renders when it is raised. It fires
		/// after the field has been updated.
		/// </summary>
		public event EventHandler Changed;

		public UvRawReportTableProperties()
		{
			this.m_UseThreshold = false;
			this.m_ThresholdValue = 0.0;
			this.m_FixedWavelengthValue = 0.0;
			this.m_NormalizationAdapter = new EnumSerializationAdapter<AbsorbanceNormalization>(AbsorbanceNormalization.RelativeMaximum);
		}

		public bool UseThreshold
		{
			get
			{
				return this.m_UseThreshold;
			}
			set
			{
				// Assigning the current value raises no event, so it causes no re-render. For
				// doubles, the comparison is exact.
				if (value != this.UseThreshold)
				{
					this.m_UseThreshold = value;
					this.OnChanged();
				}
			}
		}

		public double ThresholdValue
		{
			get
			{
				return this.m_ThresholdValue;
			}
			set
			{
				if (value != this.ThresholdValue)
				{
					this.m_ThresholdValue = value;
					this.OnChanged();
				}
			}
		}

		public double FixedWavelengthValue
		{
			get
			{
				return this.m_FixedWavelengthValue;
			}
			set
			{
				if (value != this.FixedWavelengthValue)
				{
					this.m_FixedWavelengthValue = value;
					this.OnChanged();
				}
			}
		}

		public AbsorbanceNormalization Normalization
		{
			get
			{
				return this.m_NormalizationAdapter.Value;
			}
			set
			{
				if (value != this.Normalization)
				{
					this.m_NormalizationAdapter.Value = value;
					this.OnChanged();
				}
			}
		}

		protected void OnChanged()
		{
			EventHandler changed = this.Changed;
			if (changed != null)
			{
				changed(this, EventArgs.Empty);
			}
		}

		public CmExtensionDataObject ExtensionData { get; set; }

		public void WriteTo(ICmFormattedSerializationTarget target)
		{
			target.WriteYesNo(Resources.FORMATTED_USE_THRESHOLD, this.m_UseThreshold);
			// ToString without a culture uses the current culture, so 0.5 may be written as "0,5"
			// under some cultures.
			target.WriteProperty(Resources.FROMATTED_THRESHOLD_VALUE, this.m_ThresholdValue.ToString());
			target.WriteProperty(Resources.FROMATTED_FIXED_WAVELENGTH_VALUE, this.m_FixedWavelengthValue.ToString());
			target.WriteProperty(Resources.FROMATTED_NORMALIZATION, this.m_NormalizationAdapter.Value.ToString());
		}
	}
}
