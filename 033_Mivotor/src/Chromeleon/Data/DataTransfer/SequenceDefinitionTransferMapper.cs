/*
 * Builds transfer records for sequence definition items on top of ItemTransferMapper.
 * CreateVersionTransferData takes the base record and casts it to SequenceDefinitionTransferData,
 * the type that CreateEmptyVersionTransferData returns. On a full-data request it copies the
 * sequence location, name, preferred channel, preferred report definition, preferred layout and
 * designated signature states from the item's SequenceDefinitionData. The other overrides supply
 * the item's description as its comment, its custom field definitions and values under one shared
 * key, and its links. Every shortcut URI from five lists is added as a string on top of the base
 * links.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
    internal class SequenceDefinitionTransferMapper : ItemTransferMapper
    {
        // Constructor

        public SequenceDefinitionTransferMapper()
            : base( ItemTypeId.SequenceDefinition )
        {
            // Registers a mapper for associated instruments in SimpleItemMappers during
            // construction, so every instance starts with it in that list.
            SimpleItemMappers.Add(new AssociatedInstrumentTransferMapper());
        }

        // Methods

        public override VersionTransferData CreateVersionTransferData( IDataItem item, IDataItemVersionInfo versionInfo, bool fullData )
        {
            if ( item == null )
            {
                throw new ArgumentNullException( "item" );
            }

            DataItem dataItem = item as DataItem;
            SequenceDefinitionTransferData transferData = base.CreateVersionTransferData( item, versionInfo, fullData ) as SequenceDefinitionTransferData;
            // Sequence-specific properties are copied only on a full-data request; otherwise the
            // record holds only what the base call set.
            if ( fullData )
            {
                SequenceDefinitionData data = dataItem.BaseData as SequenceDefinitionData;
                transferData.SequenceLocation = data.SequenceLocation;
                transferData.SequenceName = data.SequenceName;
                transferData.PreferredChannel = data.PreferredChannel;
                transferData.PreferredReportDefinition = data.PreferredReportDefinition;
                transferData.PreferredDataPresentationLayout = data.PreferredDataPresentationLayout;
                transferData.DesignatedSignatureStates = data.DesignatedSignatureStates;
            }
            return transferData;
        }

        protected override VersionTransferData CreateEmptyVersionTransferData()
        {
            // Returns the concrete record type that CreateVersionTransferData casts the base
            // result to.
            return new SequenceDefinitionTransferData();
        }

        protected override Version SafeGetTypeVersion( DataItem item )
        {
            return base.GetTypeVersionWhenDataNotLoaded( item );
        }

        protected override string GetItemComment( IDataItem item )
        {
            SequenceDefinition sequenceDefinition = item as SequenceDefinition;

            // The item comment is the sequence definition's description text.
            return sequenceDefinition.Data.Description;
        }

        protected override bool IsLinkSource
        {
            get { return true; }
        }

        protected override bool HasFields
        {
            get
            {
                return true;
            }
        }

        // Methods

        protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections( object data )
        {
            // Because this method is an iterator, these argument checks run only when the caller
            // starts enumerating the result, not when the method is called.
            if ( data == null )
            {
                throw new ArgumentNullException( "data" );
            }

            SequenceDefinitionData procedureData = data as SequenceDefinitionData;
            if ( procedureData == null )
            {
                throw new ArgumentException(string.Format( CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof( SequenceDefinitionData ) ));
            }


            // Yields exactly one pair, under the same key that GetCustomFieldValueCollections uses
            // for the matching values.
            yield return new KeyValuePair<string, IFieldCollection>( "SequenceDefinition.CustomFields", procedureData.CustomFields );
        }

        protected override bool HasCustomValues
        {
            get { return true; }
        }

        // Methods

        protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections( object data )
        {
            if ( data == null )
            {
                throw new ArgumentNullException( "data" );
            }

            SequenceDefinitionData procedureData = data as SequenceDefinitionData;
            if ( procedureData == null )
            {
                throw new ArgumentException(string.Format( CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof( SequenceDefinitionData ) ));
            }

            // Uses the same key that GetFieldCollections uses for the field definitions.
            yield return new KeyValuePair<string, ICustomFieldValueCollection>( "SequenceDefinition.CustomFields", procedureData.CustomFieldValues );
        }

        protected override IDictionary<LinkUsage, IList<ItemLinkTransferData>> GetLinks( ItemData data )
        {
            if ( data == null )
            {
                throw new ArgumentNullException( "data" );
            }

            // Starts from the base link table and adds to it, so links found by the base are kept.
            IDictionary<LinkUsage, IList<ItemLinkTransferData>> links = base.GetLinks( data );

            SequenceDefinitionData sequenceDefinitionData = data as SequenceDefinitionData;
            // Each of the five shortcut lists is added under its own LinkUsage, with each URI
            // stored as a string. For example, two instrument method shortcuts and one report
            // definition shortcut add three links under two usages.
            foreach( Uri uri in sequenceDefinitionData.ShortcutInstrumentMethods )
            {
                ItemLinkHelper.AddLink( links, LinkUsage.SequenceDefinitionInstrumentMethod, uri.ToString() );
            }
            foreach (Uri uri in sequenceDefinitionData.ShortcutProcessingMethods)
            {
                ItemLinkHelper.AddLink( links, LinkUsage.SequenceDefinitionProcessingMethod, uri.ToString() );
            }
            foreach(Uri uri in sequenceDefinitionData.ShortcutReportDefinitions)
            {
                ItemLinkHelper.AddLink( links, LinkUsage.SequenceDefinitionReportDefinition, uri.ToString() );
            }
            foreach(Uri uri in sequenceDefinitionData.ShortcutDataPresentationLayouts)
            {
                ItemLinkHelper.AddLink( links, LinkUsage.SequenceDefinitionDataPresentationLayout, uri.ToString() );
            }
            foreach (Uri uri in sequenceDefinitionData.ShortcutSpectralLibraries)
            {
                ItemLinkHelper.AddLink(links, LinkUsage.SequenceDefinitionSpectralLibrary, uri.ToString());
            }

            return links;
        }
    }
}
