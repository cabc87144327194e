/*
 * Builds IBaseNode trees that describe folders, data vaults, injections and their access control
 * lists for formatted export. Each public export creates a fresh CmUnifiedDataWriter, adds one
 * root sub-object named after the item, writes properties beneath it through
 * ICmFormattedSerializationTarget calls, and returns the writer's RootNode. For folders and data
 * vaults the ACL is exported as a separate tree, and its Acl node is grafted under the item's
 * node. For data vaults, the custom variables and custom formulas nodes are also grafted in from a
 * third tree. When original is true, stored original trees or saved states are used where present;
 * otherwise the current state is exported.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Resources;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Implementation;
    using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.Data.Configuration;
    using Mivotor.Chromeleon.Data.Properties;
    using Db = System.Diagnostics.Debug;
    using Mivotor.Chromeleon.Common.DataTypes;

    /// <summary>
    /// All members are static; the only shared state is the lazily built resource list used for
    /// localization.
    /// </summary>
    public class FormattedExportUtils
    {
        public const string m_AclObjectType = "AccessControlList";
        /// <summary>
        /// Cached copy of the FormattedSerializationIDs resource entries; it stays null until
        /// ResourceSet is first read.
        /// </summary>
        static private IList<DictionaryEntry> m_ResourceSet;

        static private IList<DictionaryEntry> ResourceSet
        {
            get
            {
                // Filled once, on first access, with the resources for the UI culture current at
                // that moment, with creation and parent-culture fallback enabled; later culture
                // changes do not refresh the cached list.
                if (m_ResourceSet == null)
                {
                    m_ResourceSet = FormattedSerializationIDs.ResourceManager.GetResourceSet(
                        CultureInfo.CurrentUICulture, true, true).OfType<DictionaryEntry>().ToList();
                }
                return m_ResourceSet;
            }
        }

        /// <summary>
        /// Exports a folder's readonly state and its ACL as one tree.
        /// </summary>
        public static IBaseNode GetFormattedExport(SubFolder item, bool original)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // The writer is used as a CmUnifiedDataWriter: Target receives the written objects and
            // RootNode exposes the resulting tree.
            CmUnifiedDataWriter exTarget = CmFormattedDataWriterFactory.GetFormattedDataWriter() as CmUnifiedDataWriter;
            string folderType = item.GetType().Name;
            // The item's node is named after the item, typed with its runtime class name and
            // identified by its CopiedId; all further output for the item goes beneath it.
            ICmFormattedSerializationTarget serTarget = exTarget.Target.AddSubObject(item.Name, folderType, item.CopiedId.ToString());

            CreateFormattedFolderExport(item, original, serTarget);

            IBaseNode resultTreeRoot = exTarget.RootNode;
            // The ACL comes from a separate tree, either the stored original ACL or a freshly
            // built one, and only its Acl node is moved into this result.
            IBaseNode mergeTreeSourceRoot = GetFormattedAclExport(item, original);
            MergeAclData(resultTreeRoot, mergeTreeSourceRoot);

            return resultTreeRoot;
        }

        public static IBaseNode GetFormattedExport(DataSource item, bool original)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            CmUnifiedDataWriter exTarget = CmFormattedDataWriterFactory.GetFormattedDataWriter() as CmUnifiedDataWriter;
            string folderType = item.GetType().Name;
            ICmFormattedSerializationTarget serTarget = exTarget.Target.AddSubObject(item.Name, folderType, item.CopiedId.ToString());

            CreateFormattedDataVaultExport(item, original, serTarget);

            // These resolve to the member names CustomVariables and CustomFormulas, which are also
            // the display names GetCustomFieldCollectionFormattedExport and the formula WriteTo
            // give their collection nodes.
            string customVariables = GetNameOf(() => FormattedSerializationIDs.CustomVariables);
            string customFormulas = GetNameOf(() => FormattedSerializationIDs.CustomFormulas);
            // This tree is either the stored original data tree or a fresh export of the vault's
            // global custom fields and formulas; only its first CustomVariables and first
            // CustomFormulas nodes are taken from it.
            IBaseNode dataVaultExport = GetFormattedDataVaultDataExport(item, original);
            IBaseNode firstCustomVariableNode = IBaseNodeTreeUtils.FindFirstNodeByDisplayName(customVariables, dataVaultExport);
            IBaseNode firstCustomFormulaNode = IBaseNodeTreeUtils.FindFirstNodeByDisplayName(customFormulas, dataVaultExport);

            IBaseNode resultTreeRoot = exTarget.RootNode;
            IBaseNode mergeTreeSourceRoot = GetFormattedAclExport(item, original);
            MergeAclData(resultTreeRoot, mergeTreeSourceRoot);

            // The first child of the writer's root is the vault node added above, so after
            // MergeAclData has appended the Acl node, the custom variables and then the custom
            // formulas nodes follow it in that order.
            IBaseNode firstRootNode = resultTreeRoot.ChildNodes.First();

            firstRootNode.AppendChild(firstCustomVariableNode);
            firstRootNode.AppendChild(firstCustomFormulaNode);

            return resultTreeRoot;
        }


        public static IBaseNode GetFormattedExport(Injection item, bool original)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // The stored original tree is returned as is only when all three conditions hold:
            // original was requested, the data is loaded, and an original tree exists; otherwise
            // the current acquisition properties are exported.
            if (original && item.DataLoadedNoRenew && item.Data.OriginalData != null)
                return item.Data.OriginalData;

            return GetFormattedInjectionDataExport(item);
        }

        /// <summary>
        /// Builds a standalone tree holding the item node and, beneath it, an Acl node with the
        /// item's access control entries.
        /// </summary>
        public static IBaseNode GetFormattedAclExport(ISecurableItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            CmUnifiedDataWriter exTarget = CmFormattedDataWriterFactory.GetFormattedDataWriter() as CmUnifiedDataWriter;
            string aclType = item.GetType().Name;
            // ISecurableItem is cast to IDataItem for its name and CopiedId, so the item must
            // implement both interfaces.
            ICmFormattedSerializationTarget serTarget = exTarget.Target.AddSubObject(((IDataItem)item).Name, aclType, ((IDataItem)item).CopiedId.ToString());
            // The Acl container uses the same member name as display name and object type;
            // MergeAclData later finds it by that object type.
            ICmFormattedSerializationTarget rootTarget = serTarget.AddSubObject(
                GetNameOf(() => FormattedSerializationIDs.Acl),
                GetNameOf(() => FormattedSerializationIDs.Acl));
            WriteTo(rootTarget, item.AccessControlList);

            return exTarget.RootNode;
        }

        public static IBaseNode GetFormattedDataVaultDataExport(DataSource item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // Writes the vault's global custom fields, then its custom formulas, as two sibling
            // collection nodes beneath the vault node.
            CmUnifiedDataWriter exTarget = CmFormattedDataWriterFactory.GetFormattedDataWriter() as CmUnifiedDataWriter;
            string folderType = item.GetType().Name;
            ICmFormattedSerializationTarget serTarget = exTarget.Target.AddSubObject(item.Name, folderType, item.CopiedId.ToString());

            GetCustomFieldCollectionFormattedExport(serTarget, item.GlobalCustomFields);
            GetCustomFormulasFormattedExport(serTarget, item.GetCustomFormulas());

            IBaseNode resultTreeRoot = exTarget.RootNode;
            return resultTreeRoot;
        }

        public static IBaseNode GetFormattedInjectionDataExport(Injection item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            CmUnifiedDataWriter exTarget = CmFormattedDataWriterFactory.GetFormattedDataWriter() as CmUnifiedDataWriter;
            string folderType = item.GetType().Name;
            ICmFormattedSerializationTarget serTarget = exTarget.Target.AddSubObject(item.Name, folderType, item.CopiedId.ToString());

            // The Injection writes its own acquisition properties into the target; nothing else is
            // added here.
            item.WriteAcquisitionProperties(serTarget);

            IBaseNode resultTreeRoot = exTarget.RootNode;
            return resultTreeRoot;
        }

        private static IBaseNode GetFormattedAclExport(DataSource dataVault, bool original)
        {
            // A stored original ACL tree takes precedence when original is requested; if none is
            // stored, the current ACL is exported instead.
            if (original)
            {
                IBaseNode originalAcl = dataVault.OriginalAccessControlList;
                if (originalAcl != null)
                    return originalAcl;
            }

            return GetFormattedAclExport(dataVault);
        }

        private static IBaseNode GetFormattedAclExport(SubFolder folder, bool original)
        {
            // Same precedence as for data vaults: a stored original ACL wins when requested and
            // present, otherwise the current ACL is built.
            if (original)
            {
                IBaseNode originalAcl = folder.OriginalAccessControlList;
                if (originalAcl != null)
                    return originalAcl;
            }

            return GetFormattedAclExport(folder);
        }

        private static IBaseNode GetFormattedDataVaultDataExport(DataSource item, bool original)
        {
            // Same rule as for injections: the stored original tree is used only when it is
            // requested, the data is loaded and the tree exists.
            if (original && item.DataLoadedNoRenew && item.Data.OriginalData != null)
                return item.Data.OriginalData;

            return GetFormattedDataVaultDataExport(item);
        }

        private static void CreateFormattedFolderExport(ISecurableItem item, bool original, ICmFormattedSerializationTarget target)
        {
            DataItem dataItem = item as DataItem;

            // The item is used as a DataItem whose BaseData is FolderData. Original exports write
            // the lock state saved in that folder data, current ones the item's SelfLocked flag,
            // in both cases as the text True or False.
            FolderData dataBackup = dataItem.BaseData as FolderData;
            bool isLocked = original ? dataBackup.SavedLockedState : item.SelfLocked;
            string readOnlyPropertyName = GetNameOf(() => FormattedSerializationIDs.Readonly);
            target.WriteProperty(readOnlyPropertyName, isLocked.ToString());
        }

        private static void CreateFormattedDataVaultExport(DataSource item, bool original, ICmFormattedSerializationTarget target)
        {
            CreateFormattedFolderExport(item, original, target);

            // Original exports describe the effective settings, current ones the configured
            // settings.
            Chromeleon7DataVaultSettings settings;
            if (original)
            {
                settings = item.EffectiveSettings as Chromeleon7DataVaultSettings;
            }
            else
            {
                settings = item.ConfiguredSettings as Chromeleon7DataVaultSettings;
            }

            // Settings of any type other than Chromeleon7DataVaultSettings become null here, so
            // the two flags are skipped and only the readonly property is written.
            if (settings != null)
            {
                string versioningEnabledPropertyName = GetNameOf(() => FormattedSerializationIDs.VersioningEnabled);
                target.WriteProperty(versioningEnabledPropertyName, settings.VersioningEnabled.ToString());

                string privilegedActionsEnabledPropertyName = GetNameOf(() => FormattedSerializationIDs.EnablePrivilegedActions);
                target.WriteProperty(privilegedActionsEnabledPropertyName, settings.PrivilegedActionsEnabled.ToString());
            }
        }

        private static void MergeAclData(IBaseNode mainRootNode, IBaseNode aclRootNode)
        {
            // The Acl node is looked up by its object type in the ACL tree and attached to the
            // item node, which is the first child of the main root.
            IBaseNode aclNode = IBaseNodeTreeUtils.FindFirstChildByObjectType(GetNameOf(() => FormattedSerializationIDs.Acl), aclRootNode);
            IBaseNode firstChild = mainRootNode.ChildNodes.First();
            firstChild.AppendChild(aclNode);
        }

        internal static void GetCustomFieldCollectionFormattedExport(ICmFormattedSerializationTarget target, ICustomFieldCollection customFields)
        {
            // FormattedSerialization::CustomVariables
            ICmFormattedSerializationTarget customFieldNode = target.AddSubObject(GetNameOf(() => FormattedSerializationIDs.CustomVariables),
                GetNameOf(() => FormattedSerializationIDs.CustomVariables));

            // Each field becomes a child named by its ShortName, with object type customfield and
            // its MappingName as id, so the mapping name rather than the short name identifies it.
            foreach (IField field in customFields)
            {
                ICustomField customField = field as ICustomField;
                ICmFormattedSerializationTarget customVariableSubNode = customFieldNode.AddSubObject(customField.ShortName, "customfield", customField.MappingName);
                // FormattedSerialization::Name
                string shortNamePropertyName = GetNameOf(() => FormattedSerializationIDs.Name);
                customVariableSubNode.WriteProperty(shortNamePropertyName, customField.ShortName);
                // An empty context is written when the field has no value item type; otherwise the
                // type is looked up among the known item types and its ItemTypeId is written.
                string typePropertyName = string.Empty;
                if (customField.ValueItemType != null)
                {
                    // the context is written as the item type id
                    typePropertyName = ItemTypeCollection.KnownTypes[customField.ValueItemType].ItemTypeId.ToString();
                }
                string customVariablePropertyName = GetNameOf(() => FormattedSerializationIDs.CustomVariableContext);
                customVariableSubNode.WriteProperty(customVariablePropertyName, typePropertyName);
                // The long name, with its trailing mapping name stripped by UnmaskDescription, is
                // written as the description.
                string editedDescription = UnmaskDescription(customField.LongName, customField.MappingName);
                string descriptionPropertyName = GetNameOf(() => FormattedSerializationIDs.Description);
                customVariableSubNode.WriteProperty(descriptionPropertyName, editedDescription);
                // Only the first type definition of the field is exported as its value type.
                WriteTo(customVariableSubNode, customField.TypeDefinitionCollection.First().Value);
            }
        }

        /// <summary>
        /// Exposes the private formula writer to other code in the assembly.
        /// </summary>
        internal static void GetCustomFormulasFormattedExport(ICmFormattedSerializationTarget target, IEnumerable<ICustomFormula> customFormulas)
        {
            WriteTo(target, customFormulas);
        }

        private static void WriteTo(ICmFormattedSerializationTarget target, IEnumerable<ICustomFormula> customFormulas)
        {
            ICmFormattedSerializationTarget rootTarget = target.AddSubObject(GetNameOf(() => FormattedSerializationIDs.CustomFormulas),
                GetNameOf(() => FormattedSerializationIDs.CustomFormulas));
            // Each formula becomes a child named by its Name, typed with its runtime class name
            // and identified by its TemplateId. It carries the Name, Formula, Header, Unit, Format
            // and Description properties in that order.
            foreach (ICustomFormula customFormula in customFormulas)
            {
                ICmFormattedSerializationTarget formulaTarget = rootTarget.AddSubObject(customFormula.Name, customFormula.GetType().Name, customFormula.TemplateId.ToString());
                string customFormulaNamePropertyName = GetNameOf(() => FormattedSerializationIDs.Name);
                formulaTarget.WriteProperty(customFormulaNamePropertyName, customFormula.Name);
                string customFormulaFormulaPropertyName = GetNameOf(() => FormattedSerializationIDs.Formula);
                formulaTarget.WriteProperty(customFormulaFormulaPropertyName, customFormula.Formula);
                string customFormulaHeaderPropertyName = GetNameOf(() => FormattedSerializationIDs.Header);
                formulaTarget.WriteProperty(customFormulaHeaderPropertyName, customFormula.Header);
                string customFormulaUnitPropertyName = GetNameOf(() => FormattedSerializationIDs.Unit);
                formulaTarget.WriteProperty(customFormulaUnitPropertyName, customFormula.Unit);
                string customFormulaFormatPropertyName = GetNameOf(() => FormattedSerializationIDs.Format);
                // The format is wrapped with MakeLocalizableStringWithFormat, which receives the
                // format string both as the value and as its format.
                formulaTarget.WriteProperty(customFormulaFormatPropertyName, DefaultBaseNodeTextLocalizer.MakeLocalizableStringWithFormat(customFormula.Format, customFormula.Format));
                string customFormulaDescriptionPropertyName = GetNameOf(() => FormattedSerializationIDs.Description);
                formulaTarget.WriteProperty(customFormulaDescriptionPropertyName, customFormula.Description);
            }
        }

        public static void WriteTo(ICmFormattedSerializationTarget target, IList<IAccessControlEntry> aclList)
        {
            // Entries are grouped by identity, so each identity gets one node holding one child
            // per role entry. For example, two entries for the same identity, role A allowed and
            // role B denied, give one identity node with two role nodes. GroupBy keeps the
            // first-seen order of identities and of the entries within each group.
            var acl = aclList.GroupBy(entry => entry.Identity, entry => new { entry.Role, entry.EntryType });

            foreach (var identityGroup in acl)
            {
                // The identity node takes the identity's ToString as its name and AclId as its
                // object type, with no id argument.
                ICmFormattedSerializationTarget aclTarget = target.AddSubObject(identityGroup.Key.ToString(),
                    GetNameOf(() => FormattedSerializationIDs.AclId)
                    );

                foreach (var roleAcl in identityGroup)
                {
                    ICmFormattedSerializationTarget roleTarget = aclTarget.AddSubObject(roleAcl.Role.Name,
                        GetNameOf(() => FormattedSerializationIDs.Role),
                        roleAcl.Role.Id.ToString()
                        );

                    {
                        string roleNamePropertyName = GetNameOf(() => FormattedSerializationIDs.RoleName);
                        roleTarget.WriteProperty(roleNamePropertyName, roleAcl.Role.Name);
                    }

                    {
                        string entryTypePropertyName = GetNameOf(() => FormattedSerializationIDs.EntryType);
                        string entryTypePropertyValue = roleAcl.EntryType.ToString();
                        // Allow and Deny are written as their resource member names; any other
                        // entry type falls back to the enum value's own name.
                        if (roleAcl.EntryType == AccessControlEntryType.Allow)
                            entryTypePropertyValue = GetNameOf(() => FormattedSerializationIDs.Allow);
                        else if (roleAcl.EntryType == AccessControlEntryType.Deny)
                            entryTypePropertyValue = GetNameOf(() => FormattedSerializationIDs.Deny);
                        roleTarget.WriteProperty(entryTypePropertyName, entryTypePropertyValue);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the Type property and the type-specific settings for string, numeric and
        /// date-time types; any other IType writes nothing.
        /// </summary>
        static private void WriteTo(ICmFormattedSerializationTarget target, IType type)
        {
            string typePropertyName = GetNameOf(() => FormattedSerializationIDs.Type);

            if (type is ITypeString)
            {
                ITypeString typeString = type as ITypeString;
                string textValueTypePropertyName = GetNameOf(() => FormattedSerializationIDs.TextValueType);
                target.WriteProperty(typePropertyName, textValueTypePropertyName);
                string defaultPropertyName = GetNameOf(() => FormattedSerializationIDs.Default);
                target.WriteProperty(defaultPropertyName, typeString.Default);
                string allowEmptyValuePropertyName = GetNameOf(() => FormattedSerializationIDs.AllowEmptyValue);
                target.WriteProperty(allowEmptyValuePropertyName, typeString.AllowEmptyString.ToString());
                string maxLengthPropertyName = GetNameOf(() => FormattedSerializationIDs.MaxLength);
                // MaxLength is formatted with the invariant culture so its digits do not depend on
                // the current culture.
                target.WriteProperty(maxLengthPropertyName, typeString.MaxLength.ToString(CultureInfo.InvariantCulture));
                return;
            }

            if (type is ITypeNumeric)
            {
                ITypeNumeric typeNumeric = type as ITypeNumeric;

                // A numeric type with no discrete values is written as a plain number; with one or
                // more it is written as a list type.
                if (typeNumeric.DiscreteValues.Count == 0)
                {
                    string numericValueTypePropertyName = GetNameOf(() => FormattedSerializationIDs.NumericValueType);
                    target.WriteProperty(typePropertyName, numericValueTypePropertyName);
                }
                else
                {
                    string listValueTypePropertyName = GetNameOf(() => FormattedSerializationIDs.ListValueType);
                    target.WriteProperty(typePropertyName, listValueTypePropertyName);
                }

                // For lists of more than one value, the default is written as the name of the
                // matching discrete value. For plain numbers it is written as the number with
                // Digits decimals. A one-entry list gets no Default property, and a missing
                // default writes an empty string.
                if (typeNumeric.DiscreteValues.Count > 1)
                {
                    string defaultPropertyName = GetNameOf(() => FormattedSerializationIDs.Default);
                    target.WriteProperty(defaultPropertyName, typeNumeric.Default.HasValue ? typeNumeric.DiscreteValues.Find(typeNumeric.Default.Value).Name : string.Empty);
                }
                else if (typeNumeric.DiscreteValues.Count == 0)
                {
                    string defaultPropertyName = GetNameOf(() => FormattedSerializationIDs.Default);
                    // With Digits of 3 the format is F3, so a default of 2.5 is formatted with
                    // three decimals, as 2.500.
                    string format = string.Format("{0}{1}", "F", typeNumeric.Digits);
                    target.WriteProperty(defaultPropertyName, typeNumeric.Default.HasValue ? DefaultBaseNodeTextLocalizer.MakeLocalizableDoubleWithFormat(typeNumeric.Default.Value,format) : string.Empty);
                }

                string allowEmptyValuePropertyName = GetNameOf(() => FormattedSerializationIDs.AllowEmptyValue);
                target.WriteProperty(allowEmptyValuePropertyName, typeNumeric.AllowNullValue.ToString());
                // With a range, both bounds use the same F-format as the default, and Precision
                // repeats Digits. Without one, each discrete value's name is written under the
                // same ListValue property name, once per value.
                if (typeNumeric.Range != null)
                {
                    // write Min, Max, Unit & Precision
                    string minPropertyName = GetNameOf(() => FormattedSerializationIDs.Min);
                    string format = string.Format("{0}{1}", "F", typeNumeric.Digits);
                    target.WriteProperty(minPropertyName, DefaultBaseNodeTextLocalizer.MakeLocalizableDoubleWithFormat(typeNumeric.Range.Minimum, format));
                    string maxPropertyName = GetNameOf(() => FormattedSerializationIDs.Max);
                    target.WriteProperty(maxPropertyName, DefaultBaseNodeTextLocalizer.MakeLocalizableDoubleWithFormat(typeNumeric.Range.Maximum, format));
                    string unitPropertyName = GetNameOf(() => FormattedSerializationIDs.Unit);
                    target.WriteProperty(unitPropertyName, typeNumeric.DefaultUnit);
                    string precisionPropertyName = GetNameOf(() => FormattedSerializationIDs.Precision);
                    target.WriteProperty(precisionPropertyName, typeNumeric.Digits.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    // write out the list values
                    foreach (IDiscreteValue<double> list in typeNumeric.DiscreteValues)
                    {
                        string discreteValuePropertyName = GetNameOf(() => FormattedSerializationIDs.ListValue);
                        target.WriteProperty(discreteValuePropertyName, list.Name);
                    }
                }
                return;
            }

            if (type is ITypeDateTime)
            {
                ITypeDateTime typeDateTime = type as ITypeDateTime;

                string timeDateValueTypePropertyName = GetNameOf(() => FormattedSerializationIDs.TimeDateValueType);
                target.WriteProperty(typePropertyName, timeDateValueTypePropertyName);
                string defaultPropertyName = GetNameOf(() => FormattedSerializationIDs.Default);
                // The default date is turned into an invariant-culture string and handed to the
                // localizer with the general G pattern; with no default, an empty string is
                // written.
                target.WriteProperty(defaultPropertyName, typeDateTime.Default.HasValue ? DefaultBaseNodeTextLocalizer.MakeLocalizableStringWithDate(typeDateTime.Default.Value.ToString(CultureInfo.InvariantCulture), "G") : string.Empty);
                string allowEmptyValuePropertyName = GetNameOf(() => FormattedSerializationIDs.AllowEmptyValue);
                target.WriteProperty(allowEmptyValuePropertyName, typeDateTime.AllowNullValue.ToString());
            }
        }

        public static string UnmaskDescription(string description, string mappingName)
        {
            // An empty mapping name also throws ArgumentNullException, not only a null one.
            if (String.IsNullOrEmpty(mappingName))
                throw new ArgumentNullException("mappingName");

            // Description always ends with MappingName; starts with "Custom field created on..."
            if (description != null && description.EndsWith(mappingName, StringComparison.CurrentCulture))
            {
                // IndexOf finds the first occurrence, so the cut starts there and also drops the
                // character just before it. For "x abc y abc" with mapping abc, the index is 2 and
                // the result is "x". A match at index 0, such as a description equal to the
                // mapping name, leaves it unchanged; a null or non-matching description is
                // returned as given.
                int index = description.IndexOf(mappingName, StringComparison.CurrentCulture);
                if (index > 0)
                    description = description.Remove(index - 1);
            }

            return description;
        }

        public static void LocalizeFormattedDataTree(IBaseNode subTree)
        {
            // Localizes the tree's texts with the cached FormattedSerializationIDs resources of
            // the culture captured on first use.
            IBaseNodeTreeUtils.LocalizeIBaseNodeTree(ResourceSet, subTree);
        }

        static internal string GetNameOf<T>(Expression<Func<T>> property)
        {
            // Returns the accessed member's name, for example Acl for () =>
            // FormattedSerializationIDs.Acl, without reading the resource value. A lambda whose
            // body is not a member access makes the cast yield null and the call throw
            // NullReferenceException.
            return (property.Body as MemberExpression).Member.Name;
        }
    }
}
