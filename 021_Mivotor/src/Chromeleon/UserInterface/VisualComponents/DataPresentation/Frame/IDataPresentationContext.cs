using System;
using System.Collections.Generic;

using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Serialization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.Functionality.DataItemUtilities.AuditTrail;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
	/// <summary>
	/// Provides a global DP environment context (provided Peak, Channel, Fraction, Sample, Sample List and Other changes).
	/// </summary>
	public interface IDataPresentationContext
	{
		/// <summary>
		/// Occurs whenever peak context is changed.
		/// </summary>
		event EventHandler<PeakContextData.EventArgs> OnPeakChanged;

		/// <summary>
		/// Occurs whenever a channel context is changed.
		/// </summary>
		event EventHandler<ChannelContextData.EventArgs> OnChannelChanged;

		/// <summary>
		/// Occurs whenever a fraction context is changed.
		/// </summary>
		event EventHandler<FractionContextData.EventArgs> OnFractionChanged;

		/// <summary>
		/// Occurs whenever a sample context is changed.
		/// </summary>
		event EventHandler<SampleContextData.EventArgs> OnSampleChanged;

		/// <summary>
		/// Occurs whenever a sample list context is changed.
		/// </summary>
		event EventHandler<SampleListContextData.EventArgs> OnSampleListChanged;

		/// <summary>
		/// Occurs whenever other context data is changed.
		/// </summary>
		event EventHandler<OtherContextData.EventArgs> OnOtherDataObjectChanged;

		/// <summary>
		/// Occurs whenever a requested data object is missing.
		/// </summary>
		event EventHandler<OtherContextData.EventArgs> OnMissingDataObject;

		/// <summary>
		/// Provides access to the peak context data.
		/// </summary>
		PeakContextData PeakContextData
		{
			get;
			set;
		}

		/// <summary>
		/// Provides access to the channel context data.
		/// </summary>
		ChannelContextData ChannelContextData
		{
			get;
			set;
		}

		/// <summary>
		/// Provides access to the fraction context data.
		/// </summary>
		FractionContextData FractionContextData
		{
			get;
			set;
		}

		/// <summary>
		/// Provides access to the sample context data.
		/// </summary>
		SampleContextData SampleContextData
		{
			get;
			set;
		}

		/// <summary>
		/// Provides access to the sample list context data.
		/// </summary>
		SampleListContextData SampleListContextData
		{
			get;
			set;
		}

		/// <summary>
		/// Retrieves other context data by the given id.
		/// </summary>
		OtherContextData GetOtherData(string id);

        /// <summary>
        /// Accepts an update for other context data.
        /// </summary>
        void SetOtherData(OtherContextData data);

		/// <summary>
		/// Accepts an update for the sample data and the sample list contexts.
		/// </summary>
		void SetSampleAndSampleList(SampleContextData sampleContextData, SampleListContextData sampleListContextData);

		/// <summary>
		/// Provides the channel data information of the current injection.
		/// </summary>
		ChannelDataInformation ChannelDataInformationOfCurrentInjection
		{
			get;
			set;
		}

		/// <summary>
		/// Provides a specification of fraction collection data for current injection.
		/// </summary>
		FractionCollectionInformation FractionCollectionInformationOfCurrentInjection
		{
			get;
			set;
		}
	}
}
