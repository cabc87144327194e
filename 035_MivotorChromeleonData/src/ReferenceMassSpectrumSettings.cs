using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Globalization;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Settings for Mass Spectrum library used in Spectra identification.
    /// </summary>
    public class ReferenceMassSpectrumSettings : ReferenceSpectrumSettings
    {
        /// <summary>
        /// Constructor for serialization.
        /// </summary>
        protected ReferenceMassSpectrumSettings()
        {
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        public ReferenceMassSpectrumSettings(IComponent parent) : base(parent)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReferenceMassSpectrumSettings(ReferenceMassSpectrumSettings settings, IComponent parent) : base(settings, parent)
        {
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        public ReferenceMassSpectrumSettings(ReferenceMassSpectrumSettings settings) : base(settings, settings.Parent)
        {
        }

        /// <summary>
        /// The shape check is not supported for mass spectra libraries and its grid item does not need to be visible in DX
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        public override INumericValue CheckNumberOfRelativeExtrema
        {
            // The getter only returns the base value; the override exists to attach
            // Browsable(false) and Bindable(false), so the shape-check item is kept out of the
            // property grid and out of data binding.
            get
            {
                return base.CheckNumberOfRelativeExtrema;
            }
        }

        /// <summary>
        /// The shape check is not supported for mass spectra libraries and its grid item does not need to be visible in DX
        /// </summary>
        [Bindable(false) , Browsable(false)]
        public override INumericValue RelativeMaximumDeviation
        {
            get
            {
                return base.RelativeMaximumDeviation;
            }
        }

        /// <summary>
        /// The shape check is not supported for mass spectra libraries and its grid item does not need to be visible in DX
        /// </summary>
        [Browsable(false)]
        [Bindable(false)]
        public override ISpectraMatchConditions SpectraMatchConditions
        {
            get
            {
                return base.SpectraMatchConditions;
            }
        }

        /// <summary>
        ///  Reference Spectrum with Masses
        /// </summary>
        [GlobalizedProperty(DisplayNameId = "ReferenceMassSpectrumSettings_ReferenceSpectrum_DisplayName",
            DescriptionId = "ReferenceMassSpectrumSettings_ReferenceSpectrum_Description",
            ShortNameId = "ReferenceMassSpectrumSettings_ReferenceSpectrum_ShortName")]
        [Bindable(false)]
        public override IReferenceSpectrum ReferenceSpectrum
        {
            // This override changes no behaviour. Getter and setter pass through to the base, and
            // the override only carries the mass-spectrum display, description and short name
            // resources.
            get
            {
                return base.ReferenceSpectrum;
            }

            set
            {
                base.ReferenceSpectrum = value;
            }
        }

        /// <summary>
        /// Return known types for serialization.
        /// </summary>
        /// <returns>IEnumerable object containing the known types.</returns>
        protected new static IEnumerable<Type> GetKnownTypes()
        {
            // This hides the base method with the same name and returns the base list unchanged,
            // so mass-spectrum settings serialize with exactly the base known types.
            return ReferenceSpectrumSettings.GetKnownTypes();
        }

    } // class ReferenceMassSpectrumSettings

} // namespace Mivotor.Chromeleon.Data
