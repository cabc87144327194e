/*
 * Maps sequence definition rows onto ISequenceDefinition items and loads their associated
 * instruments through a nested AssociatedInstrumentMapper registered in SimpleItemMappers.
 * HasFields, HasCustomValues and IsLinkSource all return true, and the matching overrides supply
 * what each flag needs. That is one custom-field collection and one value collection under the key
 * "SequenceDefinition.CustomFields", plus shortcut URIs copied from five link usages. New items
 * get one CustomFieldValue per custom field, and SequenceDefinitionExtensibleData serves as the
 * fallback and default extensible data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
	internal class SequenceDefinitionMapper : CacheItemMapper
	{
		public SequenceDefinitionMapper(DbConnectionAdapter connectionAdapter)
			: base(connectionAdapter, typeof(ISequenceDefinition))
		{
			// The adapter is checked here because it is also handed to the nested
			// AssociatedInstrumentMapper below; the base constructor has already received it
			// before this body runs.
			if (connectionAdapter == null)
			{
				throw new ArgumentNullException("connectionAdapter");
			}

			this.SimpleItemMappers.Add(new AssociatedInstrumentMapper(connectionAdapter));

			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.VersionCommentColumn, "Description"));
			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.SequenceDefinitionSequenceLocationColumn, "SequenceLocation"));
			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.SequenceDefinitionSequenceNameColumn, "SequenceName"));
			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.SequenceDefinitionPreferredChannelColumn, "PreferredChannel"));
			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.SequenceDefinitionPreferredReportDefinitionColumn, "PreferredReportDefinition"));
			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.SequenceDefinitionPreferredDataPresentationLayoutColumn, "PreferredDataPresentationLayout"));
			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.SequenceDefinitionDesignatedSignatureStatesColumn, "DesignatedSignatureStates"));
			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.SequenceDefinitionDescriptionColumn, "Description"));
			// Both this column and the one named obsolete feed PreferredDataPresentationLayout,
			// just as two columns feed Description.
			this.ColumnBindings.Add(new SimpleColumnBinding(
			  DatabaseSchema.SequenceDefinitionPreferredDataPresentationLayoutColumnObsolete, "PreferredDataPresentationLayout"));
		}

		protected override bool HasFields
		{
			get
			{
				return true;
			}
		}

		protected override bool HasCustomValues
		{
			get
			{
				return true;
			}
		}

		protected override IEnumerable<KeyValuePair<string, IFieldCollection>> GetFieldCollections(object data)
		{
			// Because this method is an iterator, the null and type checks run on the first
			// MoveNext, not when the method is called.
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			var sequenceDefinitionData = data as SequenceDefinitionData;
			if (sequenceDefinitionData == null)
			{
				throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SequenceDefinitionData)));
			}

			// Yields exactly one pair, and GetCustomFieldValueCollections uses the same key for
			// the value collection.
			yield return new KeyValuePair<string, IFieldCollection>("SequenceDefinition.CustomFields", sequenceDefinitionData.CustomFields);
		}

		protected override IEnumerable<KeyValuePair<string, ICustomFieldValueCollection>> GetCustomFieldValueCollections(object data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			var sequenceDefinitionData = data as SequenceDefinitionData;
			if (sequenceDefinitionData == null)
			{
				throw new ArgumentException(String.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.UnexpectedParameterType, typeof(SequenceDefinitionData)));
			}

			yield return new KeyValuePair<string, ICustomFieldValueCollection>("SequenceDefinition.CustomFields", sequenceDefinitionData.CustomFieldValues);
		}

		protected override bool IsLinkSource
		{
			get
			{
				return true;
			}
		}

		protected override void SetLinks(ItemData data, IDictionary<LinkUsage, IList<ItemLinkTransferData>> links, IDataSource dataSource)
		{
			// Base links are applied first. Then each of the five link usages is filtered by
			// GetCheckedLinks to URL link types, and every TargetUrl is parsed into a Uri appended
			// to the matching Shortcut list. For example, two checked report-definition links add
			// two entries to ShortcutReportDefinitions. A TargetUrl that is not an absolute URI
			// makes the Uri constructor throw UriFormatException.
			base.SetLinks(data, links, dataSource);

			SequenceDefinitionData sequenceDefinitionData = data as SequenceDefinitionData;

			foreach (var link in ItemLinkHelper.GetCheckedLinks(links, LinkUsage.SequenceDefinitionInstrumentMethod, ItemLinkHelper.UrlLinkTypes))
			{
				sequenceDefinitionData.ShortcutInstrumentMethods.Add(new Uri(link.TargetUrl));
			}
			foreach (var link in ItemLinkHelper.GetCheckedLinks(links, LinkUsage.SequenceDefinitionProcessingMethod, ItemLinkHelper.UrlLinkTypes))
			{
				sequenceDefinitionData.ShortcutProcessingMethods.Add(new Uri(link.TargetUrl));
			}
			foreach (var link in ItemLinkHelper.GetCheckedLinks(links, LinkUsage.SequenceDefinitionReportDefinition, ItemLinkHelper.UrlLinkTypes))
			{
				sequenceDefinitionData.ShortcutReportDefinitions.Add(new Uri(link.TargetUrl));
			}
			foreach (var link in ItemLinkHelper.GetCheckedLinks(links, LinkUsage.SequenceDefinitionDataPresentationLayout, ItemLinkHelper.UrlLinkTypes))
			{
				sequenceDefinitionData.ShortcutDataPresentationLayouts.Add(new Uri(link.TargetUrl));
			}
			foreach (var link in ItemLinkHelper.GetCheckedLinks(links, LinkUsage.SequenceDefinitionSpectralLibrary, ItemLinkHelper.UrlLinkTypes))
			{
				sequenceDefinitionData.ShortcutSpectralLibraries.Add(new Uri(link.TargetUrl));
			}
		}

		protected override void CreateCustomPropertyValues(IDataItem item)
		{
			// Runs after the base values are created, then adds one CustomFieldValue per entry in
			// CustomFields. A definition with three custom fields therefore gains three values in
			// CustomFieldValues.
			base.CreateCustomPropertyValues(item);

			var sd = item as SequenceDefinition;
			var fields = sd.CustomFields;
			var fieldValues = sd.CustomFieldValues as CustomFieldValueCollection;
			foreach (ICustomField field in fields)
			{
				fieldValues.Add(new CustomFieldValue(field));
			}
		}

		protected override Type ExtensibleDataUnknownType
		{
			get
			{
				return typeof(SequenceDefinitionExtensibleData);
			}
		}

		protected override ExtensibleItemData CreateDefaultExtensibleData()
		{
			return new SequenceDefinitionExtensibleData();
		}
	}
}
