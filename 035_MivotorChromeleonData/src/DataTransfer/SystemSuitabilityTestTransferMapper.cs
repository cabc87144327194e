using System;
using System.Collections;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Class to transfer processing method system suitability tests to and from 
    /// Chromeleon SQL server content databases.
    /// </summary>
    internal class SystemSuitabilityTestTransferMapper : SimpleItemTransferMapper
    {
        /// <summary>
        /// Test
        /// </summary>
        public const string TestId = "SytemSuitabilityTest";

        /// <summary>
        /// Construction
        /// </summary>
        public SystemSuitabilityTestTransferMapper()
            : base(ItemTypeId.SystemSuitabilityTest)
        {
        }

        /// <summary>
        /// Get the item list of the specified data
        /// </summary>
        /// <param name="data">Processing method data</param>
        /// <returns>System suitability tests</returns>
        public override IList GetItemList(ItemData data)
        {
            // Same argument checks as the other mappers: null and wrong type raise different
            // exceptions.
            if (data == null)
                throw new ArgumentNullException("data");

            ProcessingMethodData procMethodData = data as ProcessingMethodData;
            if (procMethodData == null)
                throw new ArgumentException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType,
                    typeof(ProcessingMethodData)));

            // The returned list is the method's own collection, so the base mapper sees its
            // current items.
            return procMethodData.SystemSuitabilityTests;
        }

        /// <summary>
        /// Simple item transfer data with data stored in the specified simple item.
        /// </summary>
        /// <param name="simpleItem">Simple item</param>
        /// <param name="createTxn">Create txn</param>
        /// <param name="invalidateTxn">Invalidate txn</param>
        /// <param name="createTxnNumber">Create txn number</param>
        /// <param name="invalidateTxnNumber">Invalidate txn number</param>
        /// <returns></returns>
        public override SimpleVersionTransferData CreateVersionTransferData(ISimpleItem simpleItem,
            ITransactionLogEntry createTxn, ITransactionLogEntry invalidateTxn,
            long createTxnNumber, long invalidateTxnNumber)
        {
            SimpleVersionTransferData simpleData = base.CreateVersionTransferData(simpleItem,
                createTxn, invalidateTxn, createTxnNumber, invalidateTxnNumber);
            // The base result is expected to be the instance made by
            // CreateEmptyVersionTransferData below, so this cast only holds while the two stay
            // paired.
            SystemSuitabilityTestTransferData simpleDataItem = simpleData as SystemSuitabilityTestTransferData;
            SystemSuitabilityTest systemSuitabilityTest = simpleItem as SystemSuitabilityTest;

            // UncheckedValue reads the name without validation so that an invalid test can still
            // be stored.
            simpleDataItem.TestName = systemSuitabilityTest.Name.UncheckedValue;
            var wr = new CmDataWriter();
            // The whole test is serialized under TestId; readers must use the same key, so the
            // spelling of the constant must not change.
            wr.Target.WriteObject(TestId, systemSuitabilityTest);
            var xml = wr.XmlDocument.OuterXml;
            // The XML is stored compressed; the same compressor is needed to read the record back.
            simpleDataItem.XmlData = StringCompressor.Compress(xml);

            return simpleDataItem;
        }

        /// <summary>
        /// Create an empty system suitability test transfer data
        /// </summary>
        /// <returns>New empty system suitability test transfer data</returns>
        protected override SimpleVersionTransferData CreateEmptyVersionTransferData()
        {
            return new SystemSuitabilityTestTransferData();
        }
    }
}
