using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    /// <summary>
    /// Contains logic to serialize and deserialize a Sequence.
    /// </summary>
    internal class SequenceTransferMapper : LockableItemTransferMapper
    {
        #region construction

        /// <summary>
        /// Initializes a new instance of the SequenceTransferMapper class.
        /// </summary>
        public SequenceTransferMapper()
            : base(ItemTypeId.Sequence) 
        {
            // One signature mapper per instance, reused for every signed sequence this mapper
            // converts.
            this.SignatureMapper = new ElectronicSignatureTransferMapper();
        }

        #endregion

        #region protected overrides

        private ElectronicSignatureTransferMapper SignatureMapper { get; set; }

        /// <summary>
        /// Gets the current type version.
        /// </summary>
        /// <param name="item">The item to get the version from.</param>
        /// <returns>The current type version.</returns>
        protected override Version SafeGetTypeVersion(DataItem item)
        {
            // Either the sequence data or its children may still be unloaded when the version is
            // asked for.
            return GetTypeVersionWhenDataOrChildrenNotLoaded(item);
        }

        /// <summary>
        /// Gets the item comment from an item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The item comment.</returns>
        protected override string GetItemComment(IDataItem item)
        {
            Sequence sq = item as Sequence;
            // The record's comment is the sequence title, so a non-Sequence item fails here.
            return sq.Data.Title;
        }

        #endregion

        #region public overrides

        /// <summary>
        /// Creates and initializes a VersionTransferData object given an ItemData object.
        /// </summary>
        /// <param name="item">The ObjectDataItem we want to transfer.</param>
        /// <param name="versionInfo">The DataItemVersionInfo. (ignored)</param>
        /// <param name="fullData">True if all data should be transfered.</param>
        /// <returns>The VersionTransferData object.</returns>        
        public override VersionTransferData CreateVersionTransferData(IDataItem item, IDataItemVersionInfo versionInfo, bool fullData)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            Sequence sequence = item as Sequence;
            SequenceTransferData data = base.CreateVersionTransferData(item, versionInfo, fullData) as SequenceTransferData;

            if (fullData)
            {
                SequenceData baseData = sequence.BaseData as SequenceData;
                data.Instrument = baseData.Instrument;
                data.Server = baseData.Server;
                data.PreferredChannel = baseData.PreferredChannel;
                // Every assignment below runs only for full data, so summary records carry none of
                // these fields.
                data.DesignatedSignatureStates = baseData.DesignatedSignatureStates;

                // Set the OriginalProcedure
                // Already used for the Chromeleon 6.80 SP1
                // to remember the original procedure during the migration
                IProcedure originalProcedure = sequence.OriginalProcedure;
                // A loaded procedure wins; the temporary name is the fallback, and an empty string
                // is stored when neither exists.
                if (originalProcedure != null)
                {
                    data.OriginalProcedure = originalProcedure.Name;
                }
                else if (!string.IsNullOrEmpty(baseData.TempOriginalProcedureName)) 
                {
                    data.OriginalProcedure = baseData.TempOriginalProcedureName;
                }
                else
                {
                    data.OriginalProcedure = string.Empty;
                }

                // Set the RedirectInfo data
                // Already used for the Chromeleon 6.80 SP1
                // to remember the redirect info during the migration
                Uri redirectUrl = baseData.RedirectInfo.RedirectUrl;
                // Missing URLs and users are stored as empty strings or Guid.Empty rather than
                // null.
                if (redirectUrl != null)
                {
                    data.RedirectUrl = redirectUrl.ToString();
                }
                else
                {
                    data.RedirectUrl = string.Empty;
                }

                Uri originalUrl = baseData.RedirectInfo.OriginalUrl;
                if (originalUrl != null)
                {
                    data.OriginalUrl = originalUrl.ToString();
                }
                else
                {
                    data.OriginalUrl = string.Empty;
                }

                var user = baseData.RedirectInfo.User;
                if (user != null)
                {
                    data.RedirectUser = user.Id;
                }
                else
                {
                    data.RedirectUser = Guid.Empty;
                }

                // This reads the redirect info from the sequence, while the fields above read it
                // from baseData.
                data.OriginalDataVaultInfo = sequence.RedirectInfo.OriginalDataVaultSettings.SerializeDataVaultSetting();

                // An undefined status means the sequence is unsigned, so no signature record is
                // built.
                if (baseData.ElectronicSignature.Status == SignatureStatus.Undefined)
                {
                    // When the sequence is not signed, we pass null as the signature transfer data
                    // This ensures the column will be NULL in the DB
                    data.Signature = null;
                }
                else
                {
                    // When the sequence is signed, we create a transfer data object with that signature.
                    data.Signature = this.SignatureMapper.ObjectToTransfer(baseData.ElectronicSignature);
                }
            }
            return data;
        }

        /// <summary>
        /// Creates an empty VersionTransferData object.
        /// </summary>
        /// <returns>The empty VersionTransferData.</returns>
        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new SequenceTransferData();
        }

        #endregion

        #region Linking


        /// <summary>
        /// Returns whether the item of this transfer mapper
        /// is a link source.
        /// </summary>
        protected override bool IsLinkSource
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the links of the Sequence.
        /// </summary>
        /// <param name="data">The Sequence data.</param>
        /// <returns>The dictionary with links.</returns>
        protected override IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks(ItemData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Links from the base class are kept, and the preferred report definition and plot
            // layout are added to them.
            IDictionary<LinkUsage, IList<ItemLinkTransferData>> result = base.GetLinks(data);
            SequenceData itemData = data as SequenceData;
            string drdName = itemData.PreferredReportDefinitionName;
            // An empty name adds no link; the comparison is to string.Empty, so a null name would
            // still be passed to AddLink.
            if (drdName != string.Empty)
            {
                ItemLinkHelper.AddLink(result, LinkUsage.ReportDefinition, drdName);
            }
            string displayLayoutName = itemData.PreferredDataPresentationLayoutName;
            if (displayLayoutName != string.Empty)
            {
                ItemLinkHelper.AddLink(result, LinkUsage.PlotLayout, displayLayoutName);
            }
            return result;
        }

        #endregion

        #region Data fields and custom properties

        /// <summary>
        /// Returns if the item of this type mapper contains data fields or not.
        /// </summary>
        protected override bool HasFields
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the default field collections of a sequence.
        /// </summary>
        /// <returns>The default data field collections.</returns>
        protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetDefaultFieldCollections()
        {
            /* ATTENTION: When changing the name used in CollectionId
             * the migration packages have to be updated accordingly!
             * Search for 'Samples.FieldCollection' in SourceCode\Tools\DB_Migration
             */

            yield return new KeyValuePair<string, IFieldCollection>("Samples.FieldCollection", SampleDefaults.OriginalPropertyFields);
        }

        /// <summary>
        /// Gets all field collections of the specified data object.
        /// Returns the collections of the object and childs if the object has children.
        /// </summary>
        /// <param name="data">The object with field collections.</param>
        /// <returns>The data field collections of the specified object.</returns>
        /// <exception cref="ArgumentNullException">data is null.</exception>
        protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Anything other than SequenceData is rejected with an ArgumentException rather than
            // being skipped.
            SequenceData seqData = data as SequenceData;
            if (seqData == null)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SequenceData)));
            }

            /* ATTENTION: When changing the name used in CollectionId
             * the migration packages have to be updated accordingly!
             * Search for 'Samples.FieldCollection' in SourceCode\Tools\DB_Migration
             */

            yield return new KeyValuePair<string, IFieldCollection>("Samples.FieldCollection", seqData.InjectionFields);
            // The order is fixed: injection fields, then injection custom fields, then sequence
            // custom fields, and these keys are the stored collection ids.
            yield return new KeyValuePair<string, IFieldCollection>("Samples.CustomFieldCollection", seqData.InjectionCustomFields);
            // The same key names a field collection here and a custom value collection below.
            yield return new KeyValuePair<string, IFieldCollection>("Sequence.CustomFieldCollection", seqData.SequenceCustomFields);
        }

        /// <summary>
        /// Returns if the item of this type mapper contains custom properties or not.
        /// </summary>
        protected override bool HasCustomValues
        {
            get { return true; }
        }

        /// <summary>
        /// Gets all custom value collections of the specified data object.
        /// Returns the collections of the object and childs if the object has children.
        /// </summary>
        /// <param name="data">The object with custom value collections.</param>
        /// <returns>The data custom value collections of the specified object.</returns>
        /// <exception cref="ArgumentNullException">data is null.</exception>
        protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Because this is an iterator, both checks run only when enumeration starts, not at
            // the call.
            SequenceData seqData = data as SequenceData;
            if (seqData == null)
            {
                throw new ArgumentException(string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SequenceData)));
            }

            /* ATTENTION: When changing the name used in CollectionId
             * the migration packages have to be updated accordingly!
             * Search for 'Sequence.CustomFieldCollection' in SourceCode\Tools\DB_Migration
             */

            yield return new KeyValuePair<string, ICustomFieldValueCollection>("Sequence.CustomFieldCollection", seqData.SequenceCustomFieldValues);
        }

        #endregion
    }
}
