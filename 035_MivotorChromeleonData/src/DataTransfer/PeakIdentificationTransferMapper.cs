/*
 * Flattens a peak identification into a version transfer record. The base mapper builds the
 * record, and the peak, integration and calibration settings are then copied onto it field by
 * field. The discrete property list is stored as a serialized XML string. The overrides also
 * supply the item's name and comment, report the item as a link source with custom values, and add
 * a calibration link when one is set. The overrides that take an item expect it to be a peak
 * identification.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer 
{
	internal abstract class PeakIdentificationTransferMapper : SimpleItemTransferMapper
	{
		protected PeakIdentificationTransferMapper(ItemTypeId itemType) : base(itemType) { }
		public override SimpleVersionTransferData CreateVersionTransferData(
			ISimpleItem simpleItem,
			ITransactionLogEntry createTxn,
			ITransactionLogEntry invalidateTxn,
			long createTxnNumber, long invalidateTxnNumber)
		{
			SimpleVersionTransferData o = base.CreateVersionTransferData(simpleItem, createTxn, invalidateTxn, createTxnNumber, invalidateTxnNumber);
			// Relies on the base mapper having created a PeakIdentificationTransferData for this
			// item type, so the downcast yields the object to fill.
			PeakIdentificationTransferData peakIdentTransferData = o as PeakIdentificationTransferData;
			PeakIdentification peakIdent = simpleItem as PeakIdentification;

			// Peak properties
			peakIdentTransferData.Channel = peakIdent.Channel.UncheckedValue;
			peakIdentTransferData.PeakGroup = peakIdent.Group.UncheckedValue;
			peakIdentTransferData.Factor = peakIdent.Factor.UncheckedValue;

			peakIdentTransferData.LinkedItem = peakIdent.LinkedItem;

			// Integration
			peakIdentTransferData.IntegrationType = peakIdent.Integration.Type;
			peakIdentTransferData.IntegrationOption = peakIdent.Integration.Option;
			peakIdentTransferData.ExcludeIstdComponents = peakIdent.Integration.ExcludeISTDComponents;

			// Calibration
			peakIdentTransferData.CalibrationMode = peakIdent.CalibrationType.Mode;
			peakIdentTransferData.CurveFitType = peakIdent.CalibrationType.CurveFitType;
			// Takes the stored polynomial order's underlying value and narrows it to int for the
			// transfer record.
			peakIdentTransferData.PolynomOrder = (int)(peakIdent.CalibrationType.PolynomOrder.UncheckedValue.Value);
			peakIdentTransferData.BaseFunction = peakIdent.CalibrationType.BaseFunction;
			peakIdentTransferData.CalibrationWeight = peakIdent.CalibrationType.Weight;
			peakIdentTransferData.CalibrationZeroType = peakIdent.CalibrationType.ZeroType;
			peakIdentTransferData.AverageAllResponseValues = peakIdent.CalibrationType.AverageAllResponseValues;
			peakIdentTransferData.ManualC0 = peakIdent.CalibrationType.ManualC0.UncheckedValue;
			peakIdentTransferData.ManualC1 = peakIdent.CalibrationType.ManualC1.UncheckedValue;
			peakIdentTransferData.ManualC2 = peakIdent.CalibrationType.ManualC2.UncheckedValue;
			peakIdentTransferData.ManualC3 = peakIdent.CalibrationType.ManualC3.UncheckedValue;

			// Custom Values
			List<string> list = new List<string>(peakIdent.DiscreteProperties);
			CmDataWriter cmDataWriter = new CmDataWriter();
			// The list is written under the "DiscreteProperties" key, and the whole XML document's
			// OuterXml becomes the string kept on the transfer record.
			cmDataWriter.Target.WriteObject("DiscreteProperties", list);
			string s = cmDataWriter.XmlDocument.OuterXml;
			peakIdentTransferData.DiscreteProperties = s;

			return o;
		}

		protected override string GetItemName(ISimpleItem simpleItem) {
			// A null item throws ArgumentNullException, and an item of another type throws
			// ArgumentException.
			if (simpleItem == null) {
				throw new ArgumentNullException("simpleItem");
			}
			PeakIdentification peakIdentification = simpleItem as PeakIdentification;
			if (peakIdentification == null) {
				throw new ArgumentException();
			}
			// Returns the unchecked name value without validation.
			return peakIdentification.Name.UncheckedValue;
		}

		protected override string GetItemComment(ISimpleItem simpleItem) {
			if (simpleItem == null) {
				throw new ArgumentNullException("simpleItem");
			}
			PeakIdentification peakIdentification = simpleItem as PeakIdentification;
			if (peakIdentification == null) {
				throw new ArgumentException();
			}
			return peakIdentification.Comment.UncheckedValue;
		}

		/// <summary>
		/// Peak identifications report themselves as link sources.
		/// </summary>
		protected override bool IsLinkSource {
			get { return true; }
		}

		/// <summary>
		/// Starts from the base mapper's link map and adds to it, so base links are kept.
		/// </summary>
		protected override IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks(ISimpleItem item) {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			// Get any existing links from the base transfer mapper
			IDictionary<LinkUsage, IList<ItemLinkTransferData>> ret = base.GetLinks(item);

			// Get the calibration component
			IPeakIdentification peakIdent = item as IPeakIdentification;
			IComponent calibrationComponent = peakIdent.CalibrationType.CalibrationComponent;

			// Add a component link for calibration (if exists)
			if (calibrationComponent != null) {
				// Adds a link under the Calibration usage, keyed by the component's Id. Without a
				// calibration component, the base map is returned unchanged.
				ItemLinkHelper.AddLink(ret, LinkUsage.Calibration, calibrationComponent.Id);
			}

			// Return the links
			return ret;
		}

		/// <summary>
		/// Peak identifications report custom values, in line with the discrete properties
		/// serialized above.
		/// </summary>
		protected override bool HasCustomValues {
			get { return true; }
		}
	} // end class PeakIdentificationTransferMapper
} // end namespace Mivotor.Chromeleon.Data.DataTransfer
