/*
 * Validates a proposed name for a new data item. It either returns whether an existing item will
 * be overwritten or throws ArgumentException with a localized message. CheckItemName trims the
 * name and rejects it if empty. It then looks for a duplicate in the parent's child collection
 * that matches the item type, optionally asking the user whether to overwrite. Finally it rejects
 * characters that are invalid in file names and defers to the data layer's name validator.
 */
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.WizardControl
{
    public enum CheckItemNameResult
    {
        OverwriteExistingItem,
        NotInUse
    }

    public class WizardHelper
    {
        public static CheckItemNameResult CheckItemName(IParentItem parentItem, ItemTypeId itemTypeId, string name, bool askForOverwriting)
        {
            // The type is looked up first so that its Name can fill the warning and error
            // messages.
            ItemType itemType = ItemTypeCollection.KnownTypes[itemTypeId];
            CheckItemNameResult result = CheckItemNameResult.NotInUse;

            // Trimming comes before every check, so "  abc " is tested and searched for as "abc".
            // A null name fails here, before the empty check.
            name = name.Trim();
            if (String.IsNullOrEmpty(name))
            {
                throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.Wizard_EmptyDataItemName, itemType.Name));
            }

            // With no parent, the duplicate check is skipped, so the result stays NotInUse unless
            // a later check throws.
            if(parentItem != null)
            {
                bool exists = false;
                // Only six item types are looked up; for any other type, exists stays false and
                // the name counts as unused.
                switch(itemType.ItemTypeId)
                {
                    case ItemTypeId.ReportDefinition:
                        exists = parentItem.Children.ReportDefinitions.ContainsKey(name);
                        break;
                    case ItemTypeId.ProcessingMethod:
                        exists = parentItem.Children.ProcessingMethods.ContainsKey(name);
                        break;
                    case ItemTypeId.InstrumentMethod:
                        exists = parentItem.Children.InstrumentMethods.ContainsKey(name);
                        break;
                    case ItemTypeId.DataPresentationLayout:
                        exists = parentItem.Children.DataPresentationLayouts.ContainsKey(name);
                        break;
                    case ItemTypeId.SpectraLibrary:
                        exists = parentItem.Children.SpectraLibraries.ContainsKey(name);
                        break;
                    case ItemTypeId.ElectronicReport:
                        exists = parentItem.Children.ElectronicReports.ContainsKey(name);
                        break;
                }

                if (exists)
                {
                    // OK turns a clash into OverwriteExistingItem. Cancel, or askForOverwriting
                    // being false, throws the same name-already-used error.
                    if (askForOverwriting)
                    {
                        DialogResult dr = MessageBox.Show(string.Format(CultureInfo.CurrentCulture,
                                                    Resources.Wizard_OverwriteWarningMessage,
                                                    itemType.Name),
                                                string.Format(CultureInfo.CurrentCulture,
                                                    Resources.Wizard_OverwriteWarningCaption,
                                                    itemType.Name),
                                                MessageBoxButtons.OKCancel,
                                                MessageBoxIcon.Warning);
                        if (dr == DialogResult.OK)
                        {
                            result = CheckItemNameResult.OverwriteExistingItem;
                        }
                        else
                        {
                            throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.Wizard_NameIsAlreadyUsed, itemType.Name));
                        }
                    }
                    else
                    {
                        throw new System.ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.Wizard_NameIsAlreadyUsed, itemType.Name));
                    }
                }
            }

            // These checks run after the duplicate check, so a name the user agreed to overwrite
            // still throws if it holds a character that is illegal in file names.
            char[] invalidChars = Path.GetInvalidFileNameChars();
            if (name.IndexOfAny(invalidChars) != -1)
            {
                throw new System.ArgumentException(Resources.Wizard_NameContainsInvalidCharacters);
            }

            // The type is fully qualified because this namespace has its own ValidationResult
            // enum. The data layer validator has the final say, and its message becomes the
            // exception text.
            Mivotor.Chromeleon.Data.Common.ValidationResult itemNameResult = DataItemArgumentTester.ValidateItemName(name, false);
            if (!itemNameResult.Successful)
            {
                throw new ArgumentException(itemNameResult.Message);
            }

            // Reaching this line means every check passed. The result is NotInUse, or
            // OverwriteExistingItem when the user confirmed.
            return result;
        }
    }
}
