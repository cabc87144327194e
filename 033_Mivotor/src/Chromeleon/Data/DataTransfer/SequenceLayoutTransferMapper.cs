/*
 * Builds transfer records for sequence layout items on top of ItemTransferMapper. On a full-data
 * request, CreateVersionTransferData copies four bracket settings from the item's
 * SequenceLayoutData onto the SequenceLayoutTransferData that the base returns. These are the
 * samples per bracket, the bracket count, the alternating bracket count and the
 * bracket-after-header flag. Field collections come in two forms: the type's default set from
 * SequenceLayout.OriginalDefaultFieldCollection, and the item's own layout fields plus its custom
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    internal class SequenceLayoutTransferMapper : ItemTransferMapper
    {
        // Constructor

        public SequenceLayoutTransferMapper()
            : base(ItemTypeId.SequenceLayout)
        {
        }

        // Methods

        public override VersionTransferData CreateVersionTransferData( IDataItem item, IDataItemVersionInfo versionInfo, bool fullData )
        {
            if ( item == null )
            {
                throw new ArgumentNullException( "item" );
            }

            DataItem dataItem = item as DataItem;
            var transferData = base.CreateVersionTransferData( item, versionInfo, fullData ) as SequenceLayoutTransferData;
            // The four bracket settings are copied only when fullData is true.
            if ( fullData )
            {
                var sequenceLayoutData = dataItem.BaseData as SequenceLayoutData;
                
                transferData.MaxSamplesPerBracket = sequenceLayoutData.MaxSamplesPerBracket;
                transferData.MaxBrackets = sequenceLayoutData.MaxBrackets;
                transferData.NumberOfAlternatingBrackets = sequenceLayoutData.NumberOfAlternatingBrackets;
                transferData.UseBracketAfterSequenceHeader = sequenceLayoutData.UseBracketAfterSequenceHeader;
            }
            return transferData;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            return new SequenceLayoutTransferData();
        }

        protected override bool HasFields
        {
            get
            {
                return true;
            }
        }

        protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetDefaultFieldCollections()
        {
            // Uses the same key as the item's layout fields in GetFieldCollections, so the
            // defaults and the per-item fields share a name.
            yield return new KeyValuePair<string, IFieldCollection>( "SequenceLayout.Fields", SequenceLayout.OriginalDefaultFieldCollection );
        }

        protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections( object data )
        {
            // This is an iterator, so the argument checks run only when enumeration begins.
            if ( data == null )
            {
                throw new ArgumentNullException( "data" );
            }

            SequenceLayoutData sequenceLayoutData = data as SequenceLayoutData;
            if ( sequenceLayoutData == null )
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SequenceLayoutData)));
            }

            // Yields two pairs in this order: the layout fields first, then the custom sample
            // fields under the key Samples.CustomFieldCollection.
            yield return new KeyValuePair<string, IFieldCollection>( "SequenceLayout.Fields", sequenceLayoutData.Fields );
            
            yield return new KeyValuePair<string, IFieldCollection>( "Samples.CustomFieldCollection", sequenceLayoutData.CustomFields );
        }
    }
}
