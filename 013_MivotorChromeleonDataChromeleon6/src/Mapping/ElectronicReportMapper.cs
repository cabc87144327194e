/*
 * Maps electronic reports over CM6 data. LoadData fills the report XML and the submit, review and
 * approve log entries. It then derives the creation and last-update entries from those three.
 * LoadChildren yields one electronic injection report per DirInfo element of a results file. Each
 * child's location is matched to its injection by sample name. Users and transactions get ids from
 * MappingHelper's deterministic builders. Those ids are built from user data, time, comment and
 * data source name, so the same source data gives the same ids on every load.
 */
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;
using System.Collections.Generic;
using System;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using CM6SDKLib;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Globalization;
using Mivotor.Chromeleon.Common.UserManagement;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    /// <summary>
    /// Maps IElectronicReport.
    /// </summary>
    class ElectronicReportMapper : BaseChromeleon6Mapper
    {
        #region Initialization

        public ElectronicReportMapper(Chromeleon6ConnectionAdapter connectionAdapter)
            : base(connectionAdapter, typeof(IElectronicReport))
        {
        }

        #endregion

        #region Load data

        /// <summary>
        /// A signed results file carries the report's XML and its signatures; a report over a
        /// sequence (its own signature) starts from the empty report and takes the signatures
        /// recorded with the sequence.
        /// </summary>
        public override void LoadData(IDataItem item)
        {
            var data = ((ElectronicReport)item).Data;
            // Released in the outer finally, after both branches have finished with it.
            var cm6Location = GetObjLocation(item);
            try
            {
                if (cm6Location.Type == CmDirType.CM_DIR_TYPE_SOR_FILE)
                {
                    data.XmlData = GetXmlMetadataOfSorFile(cm6Location);
                    LoadSignatureFromXml(data.ElectronicSignature, data.XmlData);
                }
                else
                {
                    data.XmlData = CreateEmptyElectronicReportXml();
                    CmSequence cm6Sequence = cm6Location.Sequence();
                    try
                    {
                        LoadSignatureFromSequence(data.ElectronicSignature, cm6Sequence);
                    }
                    finally
                    {
                        // Releases the sequence even if reading its signature fields throws.
                        SafeReleaseComObject(cm6Sequence);
                    }
                }
                // Must run after the signature is loaded, because it only copies the entries that
                // loading produced.
                LoadCreationAndLastUpdateLogEntries(data);
            }
            finally
            {
                SafeReleaseComObject(cm6Location);
            }
        }

        #region Signatures

        internal void LoadSignatureFromXml(ElectronicSignature signature, string xmlMetadataAsString)
        {
            XmlDocument metaData = CreateXmlDocument(xmlMetadataAsString);
            LoadSignature(signature, metaData);
        }

        internal void LoadSignatureFromSequence(ElectronicSignature signature, CmSequence cm6Sequence)
        {
            // The nested comparisons rely on the status values being ordered submitted < reviewed
            // < approved. A sequence that is reviewed but not approved therefore gets submit and
            // review entries, and no approve entry.
            var signStatus = cm6Sequence.SignStatus;

            if (signStatus >= CmSignStatus.CM_SIG_STAT_SUBMITTED)
            {
                signature.SubmitLogEntry = CreateSignatureLogEntry(cm6Sequence.SubmitUserID, cm6Sequence.SubmitUserName, cm6Sequence.SubmitUserJobTitle, cm6Sequence.SubmitDate, cm6Sequence.SubmitComment);

                if (signStatus >= CmSignStatus.CM_SIG_STAT_REVIEWED)
                {
                    signature.ReviewLogEntry = CreateSignatureLogEntry(cm6Sequence.ReviewUserID, cm6Sequence.ReviewUserName, cm6Sequence.ReviewUserJobTitle, cm6Sequence.ReviewDate, cm6Sequence.ReviewComment);

                    if (signStatus >= CmSignStatus.CM_SIG_STAT_APPROVED)
                    {
                        signature.ApproveLogEntry = CreateSignatureLogEntry(cm6Sequence.ApproveUserID, cm6Sequence.ApproveUserName, cm6Sequence.ApproveUserJobTitle, cm6Sequence.ApproveDate, cm6Sequence.ApproveComment);
                    }
                }
            }

            // The status is recomputed from which entries exist rather than copied from
            // SignStatus. An entry whose user id is empty stays null and lowers the result.
            signature.Status = GetSignatureStatus(signature);
        }

        private ITransactionLogEntry CreateSignatureLogEntry(string userId, string userName, string jobTitle, DateTime dateTime, string comment)
        {
            TransactionLogEntry logEntry = null;
            // An empty or null user id yields no entry, and callers treat that as "step not
            // signed".
            if (!string.IsNullOrEmpty(userId))
            {
                var user = new UserData
                               {
                                   Name = userId,
                                   FullName = userName,
                                   JobTitle = jobTitle,
                               };
                user.Id = MappingHelper.CreateDeterministicUserId(user.Name, user.FullName, user.JobTitle);

                // The SDK time is fixed to a zero offset, so it is treated as UTC.
                var timeStamp = new DateTimeOffset(dateTime, TimeSpan.Zero);
                var transactionNumber = TransactionLogMapper.GetTransactionNumberFromTime(timeStamp);
                var dataSourceName = ConnectionAdapter.Name;
                var transactionId = MappingHelper.CreateDeterministicTransactionId(user, timeStamp, comment, dataSourceName);
                logEntry = new TransactionLogEntry
                {
                    User = user,
                    StartTime = timeStamp,
                    Id = transactionId,
                    Number = transactionNumber,
                    Duration = TimeSpan.Zero,
                    DataSourceName = dataSourceName,
                    ClientComputer = string.Empty,
                    Comment = comment,
                };
            }
            return logEntry;
        }

        private void LoadSignature(ElectronicSignature signature, XmlDocument metadata)
        {
            // A missing node, or a node with an empty UserID, leaves the corresponding entry null.
            signature.SubmitLogEntry = CreateTransactionLogEntry(metadata, "/SOR/Directory/SorSignUserInfo_Submit");
            signature.ReviewLogEntry = CreateTransactionLogEntry(metadata, "/SOR/Directory/SorSignUserInfo_Review");
            signature.ApproveLogEntry = CreateTransactionLogEntry(metadata, "/SOR/Directory/SorSignUserInfo_Approve");
            signature.Status = GetSignatureStatus(signature);
        }

        private static SignatureStatus GetSignatureStatus(ElectronicSignature signature)
        {
            return GetSignatureStatus(signature.SubmitLogEntry != null, signature.ReviewLogEntry != null, signature.ApproveLogEntry != null, SignatureStatus.None);
        }

        /// <summary>
        /// With submit: review and approve give Approved, review alone gives Reviewed, approve
        /// without review gives ReviewApproved, and neither gives Submitted. Without submit,
        /// defaultValue is returned whatever the other flags are.
        /// </summary>
        internal static SignatureStatus GetSignatureStatus(bool hasSubmit, bool hasReview, bool hasApprove, SignatureStatus defaultValue)
        {
            SignatureStatus status = defaultValue;

            if (hasSubmit)
            {
                if (hasReview)
                {
                    status = hasApprove ? SignatureStatus.Approved : SignatureStatus.Reviewed;
                }
                else
                {
                    status = hasApprove ? SignatureStatus.ReviewApproved : SignatureStatus.Submitted;
                }
            }

            return status;
        }

        private ITransactionLogEntry CreateTransactionLogEntry(XmlDocument metadata, string xpath)
        {
            // The as-cast turns a missing or non-element node into null, so no entry is created.
            var element = metadata.SelectSingleNode(xpath) as XmlElement;
            TransactionLogEntry logEntry = null;

            if (element != null)
            {
                var user = GetUser(element);
                if (user != null)
                {
                    logEntry = new TransactionLogEntry();
                    logEntry.User = user;
                    logEntry.StartTime = GetTimeStamp(element);
                    logEntry.Duration = TimeSpan.Zero;
                    logEntry.Number = TransactionLogMapper.GetTransactionNumberFromTime(logEntry.StartTime);
                    logEntry.Comment = GetAttributeString(element, "Comment");
                    logEntry.ClientComputer = string.Empty;
                    logEntry.DataSourceName = ConnectionAdapter.Name;
                    logEntry.Id = MappingHelper.CreateDeterministicTransactionId(user, logEntry.StartTime, logEntry.Comment, logEntry.DataSourceName);
                }
            }

            return logEntry;
        }

        private static DateTimeOffset GetTimeStamp(XmlElement element)
        {
            DateTimeOffset timeStamp;
            string value = GetAttributeString(element, "TimeStamp");
            // If neither pattern matches, the stamp falls back to default(DateTimeOffset) instead
            // of failing the load.
            if (!DateTimeOffset.TryParseExact(value, "yyyyMMddHHmmsszzz", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out timeStamp))
            {
                //examples in the SDK are not valid. e.g. '20110716092231020':
                if (!DateTimeOffset.TryParseExact(value, "yyyyMMddHHmmsszz00", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out timeStamp))
                {
                    timeStamp = default(DateTimeOffset);
                }
            }
            return timeStamp;
        }

        private static UserData GetUser(XmlElement element)
        {
            UserData user = null;

            string userId = GetAttributeString(element, "UserID");
            if (!string.IsNullOrEmpty(userId))
            {
                user = new UserData
                    {
                        Name = userId,
                        FullName = GetAttributeString(element, "UserName"),
                        JobTitle = GetAttributeString(element, "UserJobTitle")
                    };
                user.Id = MappingHelper.CreateDeterministicUserId(user.Name, user.FullName, user.JobTitle);
            }

            return user;
        }

        private static string GetAttributeString(XmlElement element, string attributeName)
        {
            // Requires the attribute to exist; an absent attribute gives a null node, and reading
            // Value then throws NullReferenceException.
            return element.Attributes[attributeName].Value;
        }

        #endregion

        #region Child item mapping

        public override IEnumerable<DataItemInfo> LoadChildren(IParentItem item)
        {
            var infos = new List<DataItemInfo>();

            // Both lookup tables come from the item's sequence and are built before the location
            // type is checked, so they are built even when no children result.
            var sequence = MappingHelper.GetSequence(item);
            var nameToRelativeIdMapping = GetNameToRelativeIdMapping(sequence);
            var nameToInjectionIndex = GetNameToInjectionIndex(sequence);
            var cm6Location = GetObjLocation(item);
            // Only results files have children; any other location returns an empty list.
            if (cm6Location.Type == CmDirType.CM_DIR_TYPE_SOR_FILE)
            {
                string xml = GetXmlMetadataOfSorFile(cm6Location);
                var document = CreateXmlDocument(xml);
                int index = 0;
                // index counts DirInfo elements from 0, which matches the index+1 XPath that
                // ElectronicInjectionReportMapper uses to find the same element again.
                foreach (XmlElement element in document.SelectNodes("/SOR/Directory/SorSampleDirInfo_Vec/DirInfo"))
                {
                    string sampleMoniker = GetAttributeString(element, "Sample");
                    string name = GetNameOfMoniker(sampleMoniker);
                    // A sample name missing from the sequence's injections throws
                    // KeyNotFoundException and stops the whole enumeration.
                    int relativeId = nameToRelativeIdMapping[name];
                    int injectionIndex = nameToInjectionIndex[name];

                    // GetOrCreateGuid ties the id to this location; the id is passed as both of
                    // the first two DataItemInfo arguments.
                    Guid id = ConnectionAdapter.ObjLocationGuidMapping.GetOrCreateGuid(new ElectronicInjectionReportObjLocation(cm6Location, relativeId, injectionIndex, index));
                    const int modDbRelativeId = 10000;
                    // The absolute id is offset by position, so the third DirInfo (index 2) gets
                    // 10002.
                    var absoluteId = modDbRelativeId + index;

                    // The child's name is its position as text, for example "0".
                    var info = new DataItemInfo(id, id, ItemTypeId.ElectronicInjectionReport, index.ToString(CultureInfo.InvariantCulture), item.Id, absoluteId, ParentChildRelationType.SharesProperties);
                    infos.Add(info);

                    index++;
                }
            }

            return infos;
        }

        private static string GetNameOfMoniker(string sampleMoniker)
        {
            CmObjLocation cm6Location = null;
            try
            {
                cm6Location = SharedCmInt.Instance.CreateObjLocationFromMoniker(sampleMoniker);
                return cm6Location.Name;
            }
            finally
            {
                SafeReleaseComObject(cm6Location);
            }
        }

        /// <summary>
        /// If two injections share a location name, the later one overwrites the earlier entry.
        /// </summary>
        private IDictionary<string, int> GetNameToRelativeIdMapping(ISequence sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }

            var dictionary = new Dictionary<string, int>();

            foreach (var sampleItem in sequence.Injections)
            {
                var cm6Location = GetObjLocation(sampleItem);
                dictionary[cm6Location.Name] = sampleItem.RelativeId;
            }

            return dictionary;
        }

        private IDictionary<string, int> GetNameToInjectionIndex(ISequence sequence)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }

            var dictionary = new Dictionary<string, int>();

            int index = 0;
            foreach (var sampleItem in sequence.Injections)
            {
                var cm6Location = GetObjLocation(sampleItem);
                // The value is the zero-based position in sequence.Injections order, so the third
                // injection maps to 2.
                dictionary[cm6Location.Name] = index;
                index++;
            }

            return dictionary;
        }

        #endregion

        private static XmlDocument CreateXmlDocument(string xml)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xml);

            return xmlDocument;
        }

        private static void LoadCreationAndLastUpdateLogEntries(ElectronicReportData data)
        {
            ElectronicSignature signature = data.ElectronicSignature;
            var logs = new[] { signature.SubmitLogEntry, signature.ReviewLogEntry, signature.ApproveLogEntry };
            // The entries are scanned in submit, review, approve order. If only review and approve
            // exist, creation is the review entry and the last update is the approve entry. If
            // none exist, both are null.
            data.CreationLogEntry = logs.FirstOrDefault(e => e != null);
            var lastUpdateLogEntry = logs.LastOrDefault(e => e != null);
            data.LastReportUpdateLogEntry = lastUpdateLogEntry;
            data.LastUpdateLogEntry = lastUpdateLogEntry;
        }

        private static string GetXmlMetadataOfSorFile(CmObjLocation cm6Location)
        {
            CmSorFile cm6SorFile = null;
            try
            {
                cm6SorFile = cm6Location.SorFile();
                return cm6SorFile.Data(0);
            }
            finally
            {
                SafeReleaseComObject(cm6SorFile);
            }
        }

        private static string CreateEmptyElectronicReportXml()
        {
            Assembly assembly = typeof(ElectronicReportMapper).Assembly;
            // GetManifestResourceStream returns null when the resource name does not match, and
            // the StreamReader constructor then throws ArgumentNullException.
            using (Stream stream = assembly.GetManifestResourceStream("Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Data.EmptyElectronicReport.xml"))
            {
                var reader = new StreamReader(stream);
                return reader.ReadToEnd();
            }
        }
        #endregion
    }
}
