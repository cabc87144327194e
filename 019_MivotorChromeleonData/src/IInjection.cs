using Mivotor.Chromeleon.Common.DataTypes;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Transactions;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Chromeleon data model base class for injections.
    /// </summary>
    public interface IInjection : IOrderedItem, IParentItem
    {
        /// <summary>
        /// Gets or sets the injection category.
        /// </summary>
        StringValue Category { get; set; }

        /// <summary>
        /// Gets or sets the injection type.
        /// </summary>
        NumericValue Type { get; set; }

        /// <summary>
        /// Gets or sets the injection status, i.e. a numeric representation of  text  such as "canceled" or "in progress".
        /// </summary>
        NumericValue Status { get; set; }

        /// <summary>
        /// Gets or sets the injection comment (i.e. a more or less arbitrary, short text notice).
        /// </summary>
        StringValue Comment { get; set; }

        /// <summary>
        /// Gets or sets the injection concentration level.
        /// </summary>
        StringValue ConcentrationLevel { get; set; }

        /// <summary>
        /// Gets or sets the injection vial position.
        /// </summary>
        StringValue Position { get; set; }

        /// <summary>
        /// Gets or sets the injection volume.
        /// </summary>
        NumericValue InjectVolume { get; set; }

        /// <summary>
        /// Gets or sets the injection time. 
        /// <para>
        /// The time is not zero based and may be affected by issues related to the time zone. It indicates the local time of day at which the
        /// injection was performed if the offset matches the offset of the current local system time. 
        /// For example on 31th October 2013, New York and Berlin run on different time zones: Eastern Time (ET, UTC-5h) and Central European
        /// Time (CET, UTC+1:00h). An injection made on 31th October 2013 at "10:00:00-04:00" in New York may then either indicate the
        /// actual time and time zone or an unspecified time in New York but in Berlin.
        /// </para>
        /// </summary>
        DateTimeOffsetValue InjectTime { get; set; }

        /// <summary>
        /// Gets or sets the spike group.
        /// </summary>
        StringValue SpikeGroup { get; set; }

        /// <summary>
        /// Gets or sets the name of the processing method to use.
        /// If the name is empty, the processing method's unique alias entry is used instead.
        /// </summary>
        StringValue ProcessingMethodName { get; set; }

        /// <summary>
        /// Gets or sets the processing method to use.
        /// </summary>
        IProcessingMethod ProcessingMethod { get; set; }

        /// <summary>
        /// Gets or sets the name of the instrument method to use.
        /// If the name is empty, the instrument method's unique alias is used instead.
        /// </summary>
        StringValue InstrumentMethodName { get; set; }

        /// <summary>
        /// Gets or sets the instrument method to use.
        /// </summary>
        IInstrumentMethod InstrumentMethod { get; set; }

        /// <summary>
        /// Gets or sets the injected weight [mg].
        /// </summary>
        NumericValue Weight { get; set; }

        /// <summary>
        /// Gets or sets the injections dilution factor (nominator).
        /// </summary>
        NumericValue DilutionFactor { get; set; }

        /// <summary>
        /// Gets or sets the injections ISTD amount.
        /// </summary>
        NumericValue IstdAmount { get; set; }

        /// <summary>
        /// Gets or sets an injection identification (which has significance, for example, when the same compound is injected
        /// with different injection volumes).
        /// </summary>
        StringValue Identification { get; set; }

        /// <summary>
        /// Gets or sets the injection replicate ID (which has significance when injecting the same eluate trough multiple instruments).
        /// </summary>
        StringValue ReplicateId { get; set; }

        /// <summary>
        /// Gets a collection of signals containing signal data of the injection.
        /// </summary>
        ISignalList Signals { get; }

        /// <summary>
        /// Gets the injection specific audit trail, i.e. a list of actions or updates that were applied to the injection.
        /// </summary>
        IAuditTrail AuditTrail { get; }

        /// <summary>
        /// Gets the spectral fields defining channel names and detector types of the injection.
        /// </summary>
        ISpectralFieldList SpectralFields { get; }

        /// <summary>
        /// Gets memory backed data stream saving the non signal data (instrument configuration...)
        /// </summary>
        IMSRawItemList MSRawItems { get; }

        /// <summary>
        /// Gets the custom field values.
        /// </summary>
        ICustomFieldValueCollection CustomFieldValues { get; }

        /// <summary>
        /// Gets or sets whether the injection is locked. The reason of the lock is given by <see cref="SingleInjectionLockLogEntry"/>.
        /// If need be, use PropertyChanged to wait until the injection is unlocked.
        /// </summary>
        bool SingleInjectionLocked { get; set; }

        /// <summary>
        /// Gets the ITransactionLogEntry of the single injection lock. Returns null if the injection is not locked.
        /// </summary>
        ITransactionLogEntry SingleInjectionLockLogEntry { get; }

        /// <summary>
        /// Gets the globally unique ID of the injection. Is never saved to the enterprise if read only.
        /// </summary>
        StringValue Guid { get; set; }

        /// <summary>
        /// Reinjection counter. Every time an injection is reinjected, the reinjection counter
        /// is incremented and new injection reinjection number handling is applied.
        /// </summary>
        NumericValue NumberOfReinjections { get; set; }
        
        /// <summary>
        /// Gets or sets the injections Automatic Dilution Ratio.
        /// </summary>
        NumericValue AutoDilutionRatio { get; set; }

        /// <summary>
        /// Gets or sets the property whether the injection is a Retention Time Standard.
        /// Editable while acquiring, for all other injections only via manual calibration
        /// The change is applied to the injection and all its reinjections. The setter only returns if the change is successful.
        /// Throws InvalidScopeException if the injection is not a reinjection or when trying to set it to true while the injection type is not Standard.
        /// </summary>
        bool IsRetentionTimeStandard { get; set; }

        /// <summary>
        /// Sets the injections acquisition state status to initializing when aborted or error status to none when finished successfully
        /// </summary>
        /// <param name="implicitUpdate">Implicit update to <see cref="IDataItem.StatusUpdateTime">Status Update Time</see></param>
        void ResetAcquisitionState(bool implicitUpdate = false);

        /// <summary>
        /// Gets a value indicating whether an injection has associated raw data.
        /// </summary>
        /// <returns>true if the injection has raw data.</returns>
        bool HasRawData();

       /// <summary>
       /// Loads the "large" object data (raw data and spectra) from the database.
       /// Throws an exception in case a load is already in progress (load method is not thread safe).
       /// </summary>
       /// <param name="bulkLoad">Indicates whether the data should be streamed from the source. Reduces memory consumption.</param>
       void LoadData(bool bulkLoad);
    }
}
