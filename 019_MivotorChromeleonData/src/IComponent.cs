/*
 * Describes a component used for peak identification. It covers retention, window and left and
 * right limits, the standard method and reference spectrum settings, the concentration unit, and
 * concentration values and tolerances per custom field. It also has confidence limits and
 * mass-spectrometry data such as molecular weight, CasId, formula, charge and mass trace
 * extraction. Only ComponentType has a setter; the other members are read-only.
 */
using System.ComponentModel;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
	public interface IComponent : IPeakIdentification, ICustomFieldCompatible
	{
		#region Properties
		NumericValue LeftLimit { get; }
		NumericValue RightLimit { get; }
		ComponentType ComponentType { get; set; }
		IRetention Retention { get; }
		NumericValue RetentionStandardRatioTolerance { get; }
		IWindow Window { get; }
		NumericValue RetentionIndex { get; }
		IPreviousRetention PreviousRetention { get; }
		IStandardMethod StandardMethod { get; }
		IReferenceSpectrumSettings ReferenceSpectrumSettings { get; }
		StringValue ConcentrationUnit { get; }
		NumericValue UpperConfidenceLimit { get; }
		NumericValue LowerConfidenceLimit { get; }
		[Browsable(false)]
		ICustomFieldValueCollection ConcentrationValues { get; }
		[Browsable(false)]
		ICustomFieldValueCollection ConcentrationTolerances	{ get; }

		// MS Detector properties
		IReferenceSpectrumSettings ReferenceMassSpectrumSettings { get; }
		NumericValue MolecularWeight { get; }
		StringValue CasId { get; }
		StringValue ChemicalFormula { get; }
		IMassTraceExtractionSettings MassTraceExtractionSettings { get; }
		NumericValue Charge { get; }
		NumericValue RequiresReferencePeak { get; }
        #endregion Properties
    }
}
