// Written from the callers in 038 (MethodsWizardInvokeHelper), 034 (MethodConfiguration) and 005
// (WizardInvokeHelper): what the processing method wizard collects, and the processing method it makes.
using System;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ProcessingMethodControls.ProcessingMethodCreationWizard
{
    /// <summary>
    /// The choices of the processing method wizard: the new method's name, the item it is created in
    /// (null for a method kept outside a vault) and the instrument it is meant for.
    /// </summary>
    public class ProcessingMethodCreationWizardContext
    {
        public ProcessingMethodCreationWizardContext(IParentItem parentItem, Uri instrumentUri, bool allowReplace)
        {
            ParentItem = parentItem;
            InstrumentUri = instrumentUri;
            AllowReplace = allowReplace;
            SelectedName = string.Empty;
        }

        /// <summary>The item the method is created in; null for a method outside a vault.</summary>
        public IParentItem ParentItem { get; private set; }

        /// <summary>The instrument the method is meant for; null when none was given.</summary>
        public Uri InstrumentUri { get; private set; }

        /// <summary>Whether a method of the same name in the parent item may be replaced.</summary>
        public bool AllowReplace { get; private set; }

        /// <summary>The name the user gave the method.</summary>
        public string SelectedName { get; set; }

        /// <summary>The method of the selected name the parent item holds already; null when none.</summary>
        public IProcessingMethod ExistingProcessingMethod
        {
            get
            {
                if (ParentItem == null)
                    return null;
                string name = SelectedName.Trim();
                return ParentItem.Children.OfType<IProcessingMethod>()
                    .FirstOrDefault(method => string.Equals(method.Name, name, StringComparison.CurrentCultureIgnoreCase));
            }
        }

        /// <summary>Why the selected name cannot be used; null when it can.</summary>
        public string ValidateName()
        {
            string name = SelectedName.Trim();
            if (!DataItemArgumentTester.IsValidItemName(name))
                return string.Format(CultureInfo.CurrentCulture, "\"{0}\" is not a valid name for a processing method.", name);
            if (!AllowReplace && ExistingProcessingMethod != null)
                return string.Format(CultureInfo.CurrentCulture, "A processing method named \"{0}\" exists already.", name);
            return null;
        }

        /// <summary>Creates the processing method of the selected name in the parent item (outside a vault when there is none).</summary>
        public IProcessingMethod CreateProcessingMethod()
        {
            string name = SelectedName.Trim();
            return ParentItem != null ? new ProcessingMethod(name, ParentItem) : new ProcessingMethod(name);
        }

        /// <summary>
        /// Creates the processing method in the parent item in a transaction of its own. A method of
        /// the same name the parent holds is replaced: it keeps its place, and its content becomes that
        /// of a new method (an item list holds one item of a name, deleted or not, until the
        /// transaction commits). The transaction commits the method.
        /// </summary>
        public IProcessingMethod CreateOrReplaceProcessingMethodUsingTransaction()
        {
            if (ParentItem == null)
                throw new InvalidOperationException("The processing method needs a parent item to be stored in.");

            using (var scope = new CacheTransactionScope())
            {
                IProcessingMethod processingMethod = ExistingProcessingMethod;
                if (processingMethod != null)
                {
                    if (!AllowReplace)
                        throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "A processing method named \"{0}\" exists already.", processingMethod.Name));
                    processingMethod.UpdateFrom(new ProcessingMethod(processingMethod.Name));
                }
                else
                {
                    processingMethod = CreateProcessingMethod();
                }
                scope.Complete();
                return processingMethod;
            }
        }
    }
}
