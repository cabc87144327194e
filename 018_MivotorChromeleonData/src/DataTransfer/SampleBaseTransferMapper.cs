/*
 * Shared mapper for sample-based items such as injections. It fills InjectionTransferData from the
 * item's SampleData when full data is requested. Most fields are copied from their unchecked
 * values, and the type and status enums are converted through int. It also reports
 * processing-method and instrument-method links by name, exposes the sample's custom field values,
 * and gets the type version in a way that works when neither the data nor the children are loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    internal abstract class SampleBaseTransferMapper : ItemTransferMapper
    {
        protected SampleBaseTransferMapper(ItemTypeId itemType) : base(itemType) { }

        public override VersionTransferData CreateVersionTransferData(IDataItem item,
            IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null) throw new ArgumentNullException("item");

            var cmItem = item as DataItem;

            // Every subclass must return InjectionTransferData, or a type derived from it, from
            // CreateEmptyVersionTransferData; otherwise this cast yields null and the full-data
            // branch cannot fill it.
            var transferData = base.CreateVersionTransferData(item, versionInfo, fullData) as
                InjectionTransferData;
            if (fullData)
            {
                var sampleData = cmItem.BaseData as SampleData;

                transferData.ConcentrationLevel = sampleData.ConcentrationLevel.UncheckedValue;
                transferData.Type = (SampleType)(int)sampleData.Type.UncheckedValue.Value;
                transferData.Status = (InjectionStatus)(int)sampleData.Status.UncheckedValue.Value;
                transferData.Position = sampleData.Position.UncheckedValue;
                transferData.InjectVolume = sampleData.InjectVolume.UncheckedValue.Value;
                transferData.InjectTime = sampleData.InjectTime.UncheckedValueEx;
                transferData.SpikeGroup = sampleData.SpikeGroup.UncheckedValue;
                transferData.Weight = sampleData.Weight.UncheckedValue;
                transferData.DilutionFactor = sampleData.DilutionFactor.UncheckedValue;
                transferData.IstdAmount = sampleData.IstdAmount.UncheckedValue;
                transferData.Identification = sampleData.Identification.UncheckedValue;
                transferData.ReplicateId = sampleData.ReplicateId.UncheckedValue;

                transferData.LockedStatus = sampleData.LockedStatus;
                // A lock transaction id is only sent when the sample is single-injection locked
                // and has a lock log entry; a locked sample without an entry gets Guid.Empty.
                var lockTransactionGuid =
                    sampleData.SingleInjectionLocked && sampleData.SingleInjectionLockLogEntry != null
                        ? sampleData.SingleInjectionLockLogEntry.Id
                        : Guid.Empty;
                transferData.LockTransaction = lockTransactionGuid;
            
                transferData.Guid = sampleData.Guid.UncheckedValue;
                transferData.NumberOfReinjections = (int)sampleData.NumberOfReinjections.UncheckedValue.Value;
                transferData.ProcedureSampleCategory = sampleData.Category.UncheckedValue;
            }

            return transferData;
        }

        protected override Version SafeGetTypeVersion(DataItem item)
        {
            // Unlike the report and instrument method mappers, this version check also covers
            // children that are not yet loaded.
            return GetTypeVersionWhenDataOrChildrenNotLoaded(item);
        }

        protected override string GetItemComment(IDataItem item)
        {
            var cmItem = item as DataItem;
            var sampleData = cmItem.BaseData as SampleData;
            return sampleData.Comment.UncheckedValue;
        }

        /// <summary>
        /// Marks sample items as link sources, which pairs with the GetLinks override that adds
        /// method links.
        /// </summary>
        protected override bool IsLinkSource
        {
            get {
                return true;
            }
        }

        protected override IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks(ItemData data)
        {
            if (data == null) throw new ArgumentNullException("data");
            var linkDictionary = base.GetLinks(data);
            var sampleData = data as SampleData;

            // A link is added only for a non-empty method name, so a sample with no processing
            // method gets no ContainsProcessingMethod entry.
            var processingMethodName = sampleData.ProcessingMethodName.Value;
            if (processingMethodName != string.Empty)
            {
                ItemLinkHelper.AddLink(linkDictionary, LinkUsage.ContainsProcessingMethod, processingMethodName);
            }

            var instrumentMethodName = sampleData.InstrumentMethodName.Value;
            if (instrumentMethodName != string.Empty)
            {
                ItemLinkHelper.AddLink(linkDictionary, LinkUsage.ContainsInstrumentMethod, instrumentMethodName);
            }
            return linkDictionary;
        }

        protected override bool HasCustomValues
        {
            get {
                return true;
            }
        }

        /// <summary>
        /// Because this is an iterator, the null and type checks run only when the result is first
        /// enumerated, not when the method is called.
        /// </summary>
        protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
        {
            if (data == null) throw new ArgumentNullException("data");
            var sampleData = data as SampleData;
            if (sampleData == null)    
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SampleData)));

            // Exactly one collection is yielded, keyed "Samples.CustomFieldCollection".
            yield return new KeyValuePair<string, ICustomFieldValueCollection>("Samples.CustomFieldCollection", sampleData.CustomFieldValues);
        }
    }
}
