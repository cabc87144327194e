/*
 * Response carrying a list of InstrumentsItemStatusInfo objects with hand-written serialization.
 * WriteTo writes an "InstrumentsItemStatusInfos" sub-target holding one "Item" sub-target per
 * entry, named by the entry's runtime type. ReadFrom rebuilds the list from that structure, and
 * GetKnownTypes, named in the data contract attribute, supplies the type used for reading.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings;
    using Mivotor.Common.Serialization;

    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class AllItemStatusResponse : ICmExtensibleDataObject, ICmSerializable
    {
        /// <summary>
        /// Settable and null until assigned or read; it is an IList, so any list type can be
        /// assigned.
        /// </summary>
        public IList InstrumentsItemStatusInfos { get; set; }

        private const string SubItemStatusInfosTargetName = "InstrumentsItemStatusInfos";
        private const string SubTargetItem = "Item";

        public CmExtensionDataObject ExtensionData { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            // The container is written even when the list is null or empty, giving an empty node
            // in both cases.
            var subItemsTarget = target.AddSubTarget(SubItemStatusInfosTargetName);

            if (InstrumentsItemStatusInfos != null)
            {
                foreach (var instrumentsItemStatusInfo in InstrumentsItemStatusInfos)
                {
                    var subItemTarget = subItemsTarget.AddSubTarget(SubTargetItem);
                    subItemTarget.WriteObject(instrumentsItemStatusInfo.GetType().Name, instrumentsItemStatusInfo);
                }
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            var subItemsSource = source.GetSubSource(SubItemStatusInfosTargetName);

            if (subItemsSource != null)
            {
                // When the sub-source exists, the property is replaced with a new list, dropping
                // any earlier entries; when it is missing, the property keeps its previous value.
                InstrumentsItemStatusInfos = new List<InstrumentsItemStatusInfo>();

                foreach (var item in subItemsSource.SubSources)
                {
                    InstrumentsItemStatusInfos.Add(item.ReadKnownObject<InstrumentsItemStatusInfo>(typeof(InstrumentsItemStatusInfo).Name, true));
                }
            }
            subItemsSource = source.GetSubSource(SubItemStatusInfosTargetName);
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            var ktypes = new List<Type>
            {
                typeof(InstrumentsItemStatusInfo),
            };
            return ktypes;
        }
    }
}
