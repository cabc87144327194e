/*
 * Response carrying a list of CustomizedSyncParameters with hand-written serialization. WriteTo
 * writes a "CustomizedSyncParameterList" sub-target holding one "Item" sub-target per entry.
 * ReadFrom walks the same structure and appends each item read as a known CustomizedSyncParameters
 * object. GetKnownTypes, named in the data contract attribute, supplies the type list for that
 * reading.
 */
namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Mivotor.Common.Serialization;

    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class AllCustomizedSyncParameterResponse : ICmExtensibleDataObject, ICmSerializable
    {
        /// <summary>
        /// Created once and never replaced; exposed as a non-generic IList but backed by
        /// List&lt;CustomizedSyncParameters&gt;, so adding an object of another type throws
        /// ArgumentException.
        /// </summary>
        private readonly IList m_CustomizedSyncParameters;

        public AllCustomizedSyncParameterResponse()
        {
            m_CustomizedSyncParameters = new List<CustomizedSyncParameters>();
        }

        public IList CustomizedSyncParameters
        {
            get { return m_CustomizedSyncParameters; }
        }

        private const string SubItemCustomizedParamTargetName = "CustomizedSyncParameterList";
        private const string SubTargetItem = "Item";

        public CmExtensionDataObject ExtensionData { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            // The list sub-target is added even when there are no entries, so an empty list is
            // still written as an empty node.
            var subItemsTarget = target.AddSubTarget(SubItemCustomizedParamTargetName);

            if (CustomizedSyncParameters != null)
            {
                foreach (var info in CustomizedSyncParameters)
                {
                    var subItemTarget = subItemsTarget.AddSubTarget(SubTargetItem);
                    // Each entry is written with its runtime type name, so a derived type's name
                    // is used rather than the base name.
                    subItemTarget.WriteObject(info.GetType().Name, info);
                }
            }
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            var subItemsSource = source.GetSubSource(SubItemCustomizedParamTargetName);

            if (subItemsSource != null)
            {
                // Items are appended without clearing, so reading into an instance that already
                // holds entries keeps them; if the sub-source is missing, the list is left
                // unchanged.
                foreach (var item in subItemsSource.SubSources)
                {
                    CustomizedSyncParameters.Add(item.ReadKnownObject<CustomizedSyncParameters>(typeof(CustomizedSyncParameters).Name, true));
                }
            }
            subItemsSource = source.GetSubSource(SubItemCustomizedParamTargetName);
        }

        private static IEnumerable<Type> GetKnownTypes()
        {
            var ktypes = new List<Type>
            {
                typeof(CustomizedSyncParameters),
            };
            return ktypes;
        }
    }
}
