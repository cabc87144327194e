/*
 * Static helpers that console extensions call for selection lookup, feature dispatch, data checks,
 * printing and export, item creation and data vault reloading. Selection helpers walk the parent
 * chain from the selected item or control until they reach a usable ancestor, with vault fallbacks
 * when none is found. Print and export entry points catch and report every exception; they pick a
 * single-sequence path or a batch path, show a settings dialog, run an engine behind a progress
 * dialog and then show its log. Item creation makes a unique name, checks privileges and, outside
 * sequences, wraps the new item in a commented transaction. Vault reloading caches discovery data,
 * compares it with the item cache, closes work on dismounted vaults and refreshes consoles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Transactions;
using System.Windows.Forms;
using System.Xml;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.ConsoleFramework.Properties;
using Mivotor.CustomFormulaManager.Views;
using Mivotor.Chromeleon.CustomVariableManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Commands;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Discovery.Client;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserManager.UserInterface.PrivilegedAction;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.ProgressControls;
using Mivotor.Common.Utilities;
using Brimerel.DataImport.Utilities;
using IReportDefinition = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Provides a set of static helper methods to the Chromeleon console extensions.
    /// </summary>
    public static class ConsoleHelper
    {
        #region Fields

        /// <summary>
        /// Every value defined by the ConsoleFeatures enum, read once when the type loads.
        /// IsSingleValueFeature checks membership in this list, so an OR-combination of flags that
        /// is not itself a defined member is rejected.
        /// </summary>
        private static readonly List<ConsoleFeatures> s_FeatureValues =
            new List<ConsoleFeatures>(Enum.GetValues(typeof(ConsoleFeatures)).Cast<ConsoleFeatures>());

        #endregion Fields

        #region Methods

        /// <summary>
        /// Walks up from the given item and returns the first ancestor that is a folder, sequence
        /// or injection query. If the walk reaches an item with no parent, the result is null.
        /// Throws ArgumentNullException for a null item.
        /// </summary>
        public static IParentItem FindNavigableParentItem(IDataItem dataItem)
        {
            // Only return navigable parent items
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            // Stays null if the starting item has no parent at all.
            IParentItem parentItem = null;
            IDataItem childItem = dataItem;

            while (childItem != null)
            {
                parentItem = childItem.Parent;

                // The recycle-bin test uses the starting item, not the current ancestor. If the
                // starting item is a recycle bin, no ancestor can match, so the loop climbs to the
                // top and the method returns null.
                if ((parentItem is IFolder || parentItem is ISequence || parentItem is IInjectionQueryDataItem)
                    && !RecycleBin.IsRecycleBin(dataItem))
                {
                    break; // found on of our types
                }

                // Moves one level up. When parentItem is null this ends the loop with a null
                // result.
                childItem = parentItem;
            }
            // when the loop exits, parentItem will be the parent of the first dataItem that is one of our navigable IParentItem types
            // if we get to the end of the Url path without finding one, parentItem will be null
            // if the "dataItem" is a recycle bin, also break, so the parentItem will be null

            return parentItem;
        }

        /// <summary>
        /// Returns the parent item of the currently selected data item if such exists; 
        /// otherwise, returns <c>null</c>.
        /// </summary>
        /// <param name="consoleEnvironment"></param>
        /// <returns>The parent item of the currently selected data item if such exists; 
        /// otherwise, returns <c>null</c>.</returns>
        /// <exception cref="System.ArgumentNullException"> when <paramref name="consoleEnvironment"/> is <c>null</c>.</exception>
        public static IParentItem GetSelectedParentItem(this IConsoleEnvironment consoleEnvironment)
        {
            // Passes a null child type, so any ancestor that is not a recycle bin and not signed
            // is accepted.
            return GetSelectedParentItem(consoleEnvironment, null);
        }

        /// <summary>
        /// Returns the parent item of the currently selected data item if such exists and the child type is matching;
        /// otherwise, returns <c>null</c>.
        /// </summary>
        /// <param name="childType">The type for the children of the parent item.</param>
        /// <param name="consoleEnvironment"></param>
        /// <returns>The parent item of the currently selected data item if such exists and the child type is matching;
        /// otherwise, returns <c>null</c>.</returns>
        public static IParentItem GetSelectedParentItem(this IConsoleEnvironment consoleEnvironment, Type childType)
        {
            if (consoleEnvironment == null)
            {
                throw new ArgumentNullException("consoleEnvironment");
            }

            // A selected item that can hold children is a candidate itself. Any other selection
            // starts from its parent. With no selection, the loop is skipped and the vault
            // fallback below is used.
            IParentItem selectedParentItem = consoleEnvironment.SelectedDataItem as IParentItem;
            if (selectedParentItem == null && consoleEnvironment.SelectedDataItem != null)
            {
                selectedParentItem = consoleEnvironment.SelectedDataItem.Parent;
            }

            while (selectedParentItem != null)
            {
                // An ancestor is accepted only if it is not a recycle bin, is not signed, and,
                // when childType is given, its runtime type can parent that type. Otherwise the
                // search moves one level up.
                if (!RecycleBin.IsRecycleBin(selectedParentItem)
                    && !selectedParentItem.IsSigned()
                    && (childType == null || DataItem.IsParentOfType(selectedParentItem.GetType(), childType)))
                {
                    break;
                }
                selectedParentItem = selectedParentItem.Parent;
            }

            // No acceptable ancestor was found. The method falls back to the first non-controller
            // vault returned by LocalDataVaults over a fresh vault list, and then to the first
            // non-controller vault in that list itself. If both searches find nothing, the result
            // is still null.
            if (selectedParentItem == null)
            {
                DataVaultBindingList vaultList = new DataVaultBindingList();
                selectedParentItem = DataVaultFavorites.LocalDataVaults(vaultList)
                    .FirstOrDefault(vault => !vault.IsControllerVault)
                    ?? vaultList.FirstOrDefault(vault => !vault.IsControllerVault);
            }

            return selectedParentItem;
        }

        /// <summary>
        /// Returns the Chromeleon console that contains the specified control.
        /// </summary>
        /// <param name="control">The control to search the console for.</param>
        /// <returns>The console that contains the specified control, if such exists; otherwise, <c>null</c></returns>
        public static IConsoleEnvironment GetConsoleEnvironment(Control control)
        {
            // A null control throws instead of returning null.
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            IConsoleEnvironment consoleEnvironment = null;
            // The search starts at the control's parent, so a control that itself implements
            // IConsoleEnvironment is not returned for itself.
            Control parent = control.Parent;
            while (parent != null)
            {
                // Returns the nearest enclosing container that implements IConsoleEnvironment. The
                // result is null once the top of the control tree is passed without a match.
                consoleEnvironment = parent as IConsoleEnvironment;
                if (consoleEnvironment != null)
                {
                    break;
                }
                parent = parent.Parent;
            }
            return consoleEnvironment;
        }

        /// <summary>
        /// Queries a console object.
        /// </summary>
        public static T QueryObjectStatus<T>(this IConsoleEnvironment consoleEnvironment, ConsoleObjectId objectId, ConsoleObjectStatus status) where T : class
        {
            if (consoleEnvironment == null)
            {
                throw new ArgumentNullException("consoleEnvironment");
            }

            IConsoleObject consoleObject = consoleEnvironment.GetConsoleObject(objectId);
            // The status object is converted with 'as', so a result of another type comes back as
            // null rather than throwing.
            return consoleObject.QueryStatus(status) as T;
        }

        /// <summary>
        /// Gets the original Url of a data item, if one exists.  Otherwise, gets the data item's Url.
        /// </summary>
        ///<param name="dataItem">A <see cref="IDataItem"/> whose original Uri is requested.</param>
        ///<returns>
        ///The original Url of a data item, if one exists.  Otherwise, the data item's Url.
        ///Exceptions: Under some circumstances, querying RedirectInfo for a deleted item may throw an exception.
        ///Therefore, only query RedirectInfo for the original Url when the item is not deleted.
        /// </returns>
        ///<exception cref="System.ArgumentNullException">When <paramref name="dataItem">dataItem</paramref> is <b>null</b>.</exception>
        ///<remarks>
        ///Exceptions: Under some circumstances, querying RedirectInfo for a deleted item may throw an exception.
        ///Therefore, only query RedirectInfo for the original Url when the item is not deleted.
        ///</remarks>
        public static Uri GetOriginalUri(this IDataItem dataItem)
        {
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            try
            {
                // Only sequences that are not deleted are checked for redirect information. The
                // deleted check comes first, so RedirectInfo is never read for a deleted item.
                // Every other item gets its own Url.
                if (!dataItem.Deleted
                    && dataItem is ISequence
                    && dataItem.RedirectInfo != null
                    && dataItem.RedirectInfo.OriginalUrl != null)
                {
                    return dataItem.RedirectInfo.OriginalUrl;
                }
            }
            catch
            {
            }

            // Also reached when reading the redirect information throws, because the catch block
            // above swallows the exception.
            return dataItem.Url;
        }

        /// <summary>
        /// Gets the parent url of the dataitem
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        public static Uri GetParentUrl(this IDataItem dataItem)
        {
            // Returns the Url of the nearest item, the item itself included, whose declared child
            // types include ISequence. Each recursive call moves one level up. Null is returned
            // when the top of the chain is reached without such an item.
            IParentItem parent = dataItem as IParentItem;
            if (parent != null && parent.ChildTypes.Contains(typeof(ISequence)))
            {
                return dataItem.Url;
            }
            else
            {
                parent = dataItem.Parent;
                if (parent == null)
                {
                    return null;
                }
                return GetParentUrl(parent);
            }
        }

        /// <summary>
        /// Prepares the data for deselection, optionaly saving it.
        /// </summary>
        ///<param name="dataItem">The data item for checking/saving.</param>
        /// <returns><b>true</b> when data item prepared for the deselecting, otherwise <b>false</b></returns>
        public static bool PrepareDeselection(this IDataItem dataItem)
        {
            // Returns true when the caller may move the selection away from this item. False comes
            // only from the save dialog below, for example when the user cancels.
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            // check only when item is selected once
            if (DataTransactionContext.OpenCount(dataItem) == 1 && !dataItem.Deleted
                && dataItem.DataSource != null
                && DataVaultStatusManagerHelper.IsAccessible(dataItem.DataSource))
            {
                FrameTransactionContext txContext = DataTransactionContext.GetTxContext(dataItem);
                if(txContext == null)
                {
                    // there is no context for the item to be modifed, so return success
                    return true;
                }
                // The result of the save dialog decides whether deselection may go ahead.
                return DataTransactionContext.DoSaveDialog(txContext, true, false);
            }

            return true;
        }

        /// <summary>
        /// Exports the batch of injections according to specified settings.
        /// </summary>
        /// <param name="injectionCollection">Injection collection.</param>
        /// <param name="owner">The owner window.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="injectionCollection"/> is <b>null</b>.</exception>
        public static void ExportInjections(BatchReportInjectionCollection injectionCollection,
                                          IWin32Window owner)
        {
            // Argument check happens before the try block, so this exception reaches the caller.
            // Anything thrown during the export itself is shown in an exception dialog and not
            // rethrown.
            if (injectionCollection == null)
            {
                throw new ArgumentNullException("injections");
            }

            try
            {
                ExportInjectionsInternal(injectionCollection, owner);

            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
            }
        }

        /// <summary>
        /// Exports all injections in a <see cref="ISequence"/> object.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <param name="owner">The owner window.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="sequence"/> is <b>null</b>.</exception>
        public static void ExportSequence(ISequence sequence, IWin32Window owner)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }

            // The collection is disposed as soon as the export dialog and engine have finished.
            using (BatchReportInjectionCollection injCollection = new BatchReportInjectionCollection(sequence))
            {
                ExportInjections(injCollection, owner);
            }
        }

        /// <summary>
        /// Exports all injections in a sequences specified by enumerable collection of sequences.
        /// </summary>
        /// <param name="sequenceList">The sequence enumrable list.</param>
        /// <param name="owner">The owner window.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="sequenceList"/> is <b>null</b>.</exception>
        public static void ExportSequence(IEnumerable<ISequence> sequenceList, IWin32Window owner)
        {
            // A null list throws. An empty list is not rejected; it takes the batch path because
            // its count is not 1.
            if (sequenceList == null)
            {
                throw new ArgumentNullException("sequenceList");
            }
            // Count() enumerates the sequence, and FirstOrDefault below enumerates it again. A
            // lazily built sequence is therefore evaluated twice.
            if (sequenceList.Count() == 1)
            {
                // Legacy Mode: One sequence
                var sequence = sequenceList.FirstOrDefault();
                // A single sequence uses the per-sequence export with its own report and channel
                // selection, which also catches and reports exceptions.
                ExportSequence(sequence, owner);
            }
            else
            {
                // Batch Mode: Multiple sequences
                using (BatchReportExportSequenceCollection seqCollection =
                    new BatchReportExportSequenceCollection(sequenceList))
                {
                    // The batch path calls the internal export directly, so an exception thrown
                    // here is not caught by this helper and reaches the caller.
                    ExportInjectionsInternal(seqCollection, owner);
                }
            }
        }

        /// <summary>
        /// Invokes a single-value console object feature.
        /// </summary>
        /// <param name="arguments">The arguments, if any, that are passed to the feature. May not contain <c>null</c>.</param>
        /// <exception cref="System.ArgumentNullException"> 
        /// 	<para> when <paramref name="consoleEnvironment"/> is <c>null</c>.</para>
        /// 	<para> when one of <paramref name="arguments"/> is <c>null</c>.</para>  
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">when <paramref name="feature"/> is not a single-value feature.</exception>
        public static void InvokeObjectFeature(this IConsoleEnvironment consoleEnvironment,
                                               ConsoleObjectId objectId,
                                               ConsoleFeatures feature,
                                               params object[] arguments)
        {
            // The checks run in order: null environment, then feature validity, then the object
            // lookup. An invalid feature therefore throws before any console object is touched.
            if (consoleEnvironment == null)
            {
                throw new ArgumentNullException("consoleEnvironment");
            }

            // Only values that are defined members of the enum are allowed. A combination of
            // several flags throws ArgumentOutOfRangeException.
            if (!IsSingleValueFeature(feature))
            {
                throw new ArgumentOutOfRangeException("feature");
            }

            IConsoleObject consoleObject = consoleEnvironment.GetConsoleObject(objectId);
            // Runs synchronously on the calling thread.
            consoleObject.InvokeFeature(feature, arguments);
        }

        /// <summary>
        /// Invokes a single-value console object feature with the lowest practical priority.
        /// </summary>
        /// <param name="arguments">The arguments, if any, that are passed to the feature. May not contain <c>null</c>.</param>
        /// <exception cref="System.ArgumentNullException"> 
        /// 	<para> when <paramref name="consoleEnvironment"/> is <c>null</c>.</para>
        /// 	<para> when one of <paramref name="arguments"/> is <c>null</c>.</para>  
        /// </exception>
        /// <exception cref="System.ArgumentOutOfRangeException">when <paramref name="feature"/> is not a single-value feature.</exception>
        public static void LazyInvokeObjectFeature(this IConsoleEnvironment consoleEnvironment,
                                                   ConsoleObjectId objectId,
                                                   ConsoleFeatures feature,
                                                   params object[] arguments)
        {
            if (consoleEnvironment == null)
            {
                throw new ArgumentNullException("consoleEnvironment");
            }

            if (!IsSingleValueFeature(feature))
            {
                throw new ArgumentOutOfRangeException("feature");
            }

            // The console object is looked up now, while the feature call is only queued. The
            // deferred call runs against the object found at this moment, even if the environment
            // changes before it runs.
            IConsoleObject consoleObject = consoleEnvironment.GetConsoleObject(objectId);
            LazyMethodInvoker.Invoke(() => { consoleObject.InvokeFeature(feature, arguments); });
        }

        /// <summary>
        /// Checks if the data can be edited in Studio
        /// </summary>
        /// <param name="dataItem">The item to be edited</param>
        /// <returns></returns>
        ///<exception cref="System.ArgumentNullException">when <paramref name="dataItem"/> is <c>null</c>.</exception>
        public static bool IsDataEditable(this IDataItem dataItem)
        {
            // The item counts as editable only when every condition holds: it belongs to a
            // current-format database data source, its vault is reachable, its data can be
            // accessed, and it is neither locked nor signed. A missing data source returns false.
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            return dataItem.DataSource != null
                && dataItem.DataSource.Type == DataSourceType.Chromeleon7Database
                && DataVaultStatusManagerHelper.IsAccessible(dataItem.DataSource)
                && ContainedObjectsHelper.CanAccessData(dataItem)
                && !dataItem.Locked && !dataItem.IsSigned();
        }

        /// <summary>
        /// Checks if the data item can be moved in Studio
        /// </summary>
        /// <param name="item">The data item that has to be moved</param>
        /// <returns>True if the item is movable</returns>
        public static bool IsDataMoveable(this IDataItem item)
        {
            // Any failed basic condition shows one generic "not moveable" error box and returns
            // false, without giving the specific reason. A deleted item also fails here, unlike in
            // IsDataEditable.
            if (item.DataSource == null
                || item.DataSource.Type != DataSourceType.Chromeleon7Database
                || !DataVaultStatusManagerHelper.IsAccessible(item.DataSource)
                || !ContainedObjectsHelper.CanAccessData(item)
                || item.Deleted
                || item.Locked)
            {
                MessageBox.Show(Resources.DataNotMoveable, Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }

            // The transaction context decides the rest. When it refuses the move, its own reason
            // text is shown to the user.
            var result = DataTransactionContext.CanPerform(item, DataItemAction.Move);
            if (!result.Success)
            {
                MessageBox.Show(result.Reason, Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the data item can be copied in Studio
        /// </summary>
        /// <param name="item">The data item that has to be copied</param>
        /// <returns>True if the item is copyable</returns>
        public static bool IsDataCopyable(this IDataItem item)
        {
            // Copying skips the data-source checks that moving uses. Only the transaction context
            // is asked, and its reason is shown when it refuses.
            var result = DataTransactionContext.CanPerform(item, DataItemAction.Copy);
            if (!result.Success)
            {
                MessageBox.Show(result.Reason, Application.ProductName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks if the data item is a legacy data item
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        ///<exception cref="System.ArgumentNullException">when <paramref name="dataItem"/> is <c>null</c>.</exception>
        public static bool IsDataLegacy(IDataItem dataItem)
        {
            // An item whose data source is missing is not treated as legacy. Only the legacy data
            // source type returns true.
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            return dataItem.DataSource != null && dataItem.DataSource.Type == DataSourceType.Chromeleon6Legacy;
        }

        /// <summary>
        /// Determines whether a specified single-value feature is supported.
        /// </summary>
        /// <returns><c>True</c> when the feature is supported, otherwise <c>false</c>.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException">when <paramref name="feature"/> is not a single-value feature.</exception>
        /// <exception cref="System.ArgumentNullException">when <paramref name="consoleObject"/> is <c>null</c>.</exception>
        public static bool IsFeatureSupported(this IConsoleObject consoleObject, ConsoleFeatures feature)
        {
            if (consoleObject == null)
            {
                throw new ArgumentNullException("consoleObject");
            }

            // Validity is checked before the support test, so an invalid combined value throws
            // instead of returning false.
            if (!IsSingleValueFeature(feature))
            {
                throw new ArgumentOutOfRangeException("feature");
            }

            // Bitwise subset test. For example, if SupportedFeatures is A|B and the feature is A,
            // then (A|B)&A equals A and the result is true; a feature of C gives 0 and the result
            // is false.
            return (consoleObject.SupportedFeatures & feature) == feature;
        }

        /// <summary>
        /// Determines whether the specified console feature is a single-value feature
        /// (as defined by the <see cref="ConsoleFeatures"/> enumaration.
        /// </summary>
        /// <param name="feature">The console feature</param>
        /// <returns>True if the feature value is defined by the <see cref="ConsoleFeatures"/>.</returns>
        public static bool IsSingleValueFeature(this ConsoleFeatures feature)
        {
            // Linear search over the defined enum values. The result is true only for a value that
            // is exactly one of the defined members.
            return s_FeatureValues.Contains(feature);
        }

        /// <summary>
        /// Prints all injections using the parameters in the <see cref="BatchReportInjectionCollection"/>.
        /// </summary>
        /// <param name="injectionCollection">Injection collection to print.</param>
        /// <param name="owner">The owner window.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="injectionCollection"/> is <b>null</b>.</exception>
        public static void PrintInjections(BatchReportInjectionCollection injectionCollection,
                                           IWin32Window owner)
        {
            // Argument check sits outside the try block, so it reaches the caller. Everything
            // thrown while printing is reported in an exception dialog and not rethrown.
            if (injectionCollection == null)
            {
                throw new ArgumentNullException("injectionCollection");
            }

            try
            {
                PrintInjectionsInternal(injectionCollection, owner);

            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
            }
        }

        /// <summary>
        /// Prints all injections in a <see cref="ISequence"/> object.
        /// </summary>
        /// <param name="sequence">The sequence.</param>
        /// <param name="owner">The owner window.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="sequence"/> is <b>null</b>.</exception>
        public static void PrintSequence(ISequence sequence, IWin32Window owner)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException("sequence");
            }

            // The collection is built from the sequence and disposed when printing returns.
            using (BatchReportInjectionCollection injCollection = new BatchReportInjectionCollection(sequence))
            {
                PrintInjections(injCollection, owner);
            }
        }

        /// <summary>
        /// Prints all injections in a sequences specified by enumerable collection of sequences.
        /// </summary>
        /// <param name="sequenceList">The sequence enumrable list.</param>
        /// <param name="owner">The owner window.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="sequenceList"/> is <b>null</b>.</exception>
        public static void PrintSequence(IEnumerable<ISequence> sequenceList, IWin32Window owner)
        {
            if (sequenceList == null)
            {
                throw new ArgumentNullException("sequenceList");
            }
            // One sequence uses the single-sequence print path with report and channel selection
            // and exception reporting. An empty list or several sequences use the batch
            // collection.
            if (sequenceList.Count() == 1)
            {
                // Legacy Mode: One sequence
                var sequence = sequenceList.FirstOrDefault();
                PrintSequence(sequence, owner);
            }
            else
            {
                // Batch Mode: Multiple sequences
                using (BatchReportPrintSequenceCollection seqCollection =
                    new BatchReportPrintSequenceCollection(sequenceList))
                {
                    // The batch path is not wrapped in exception reporting, so its failures reach
                    // the caller.
                    PrintInjectionsInternal(seqCollection, owner);
                }
            }
        }

        /// <summary>
        /// Shows the custom variable editor.
        /// </summary>
        /// <param name="dataVault">The data vault containing variables.</param>
        /// <param name="ownerWindow">The owner window.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="dataVault"/> is <b>null</b>.</exception>
        public static void ShowCustomVariableEditor(IDataSource dataVault, IWin32Window ownerWindow)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }

            // The dialog is modal and disposed when it closes. The variables are edited at the
            // global custom-field scope of the given vault.
            using (CustomVariablesDialog customVariablesDialog
                = new CustomVariablesDialog(dataVault, CustomFieldContext.Global))
            {
                customVariablesDialog.ShowDialog(ownerWindow);
            }
        }

        /// <summary>
        /// Shows the custom formula editor.
        /// </summary>
        /// <param name="dataVault">The data vault containing formulas.</param>
        /// <param name="ownerWindow">The owner window.</param>
        /// <exception cref="ArgumentNullException">When <paramref name="dataVault"/> is <b>null</b>.</exception>
        public static void ShowCustomFormulasEditor(IDataSource dataVault, IWin32Window ownerWindow)
        {
            if (dataVault == null)
            {
                throw new ArgumentNullException("dataVault");
            }

            // Shown modally and disposed when it closes.
            using (CustomFormulaTemplatesManager manager
                = new CustomFormulaTemplatesManager(dataVault))
            {
                manager.ShowDialog(ownerWindow);
            }
        }

        /// <summary>
        /// Creates a new spectral library.
        /// </summary>
        /// <param name="parent">a parent item or null for no parent.</param>
        public static void CreateSpectralLibrary(IParentItem parent)
        {
            // Returns silently when there is no parent or when the current user lacks the creation
            // privilege on it.
            if (parent == null)
                return;

            if (!parent.HasItemPrivilege("CreateSpectralLibrary"))
                return;

            // Makes a name that is unique among spectral libraries in this parent. If the default
            // name is taken, the loop tries "(2)", then "(3)", and so on, so the first suffix used
            // is never "(1)".
            string name = Resources.SpectralLibraryDefaultName;
            int num = 1;
            while (parent.Children.Contains(name, typeof(SpectraLibrary), ParentChildRelationType.GeneralChild))
            {
                num++;
                name = Resources.SpectralLibraryDefaultName + " (" + num.ToString() + ")";
            }
            string comment = null;
            TransactionScope ts = null;

            // Creating directly under a sequence skips authorization and transaction handling. Any
            // other parent requires authorization, which may also collect a comment, and the
            // creation then happens inside a new ambient TransactionScope.
            if (!(parent is ISequence))
            {
                var res = parent.AuthorizeAndComment(new List<string> { "CreateSpectralLibrary" }, null);
                if (!res.IsAuthorized)
                {
                    // Authorization was refused or cancelled, so nothing is created.
                    return;
                }
                else
                {
                    comment = res.Comment;
                    ts = new TransactionScope();
                }
            }

            try
            {
                // The constructor attaches the new library to the parent. Only its side effect is
                // needed, so the object is not kept.
                new SpectraLibrary(name, parent);
            }
            catch
            {
                // Disposing the scope without Complete rolls back the transaction before the
                // exception is rethrown.
                if (ts != null)
                    ts.Dispose();
                throw;
            }

            // Set comment on transaction.
            if (ts != null)
            {
                try
                {
                    // The comment is attached to the current ambient transaction before Complete,
                    // so it is stored with the commit. An empty or null comment is skipped.
                    if (comment != null && comment.Length > 0)
                        TransactionHelper.SetTransactionComment(Transaction.Current, comment);
                    ts.Complete();
                }
                catch (Exception ex)
                {
                    // Commit errors are reported rather than thrown. The finally block still
                    // disposes the scope.
                    ChromeleonExceptionHandler.ReportError(ex);
                }
                finally
                {
                    ts.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates new view settings.
        /// </summary>
        /// <param name="parent">a parent item or null for no parent.</param>
        public static void CreateViewSettings(IParentItem parent)
        {
            // Silent return when there is no parent or when the CreateViewSettings privilege is
            // missing.
            if (parent == null)
                return;

            if (!parent.HasItemPrivilege("CreateViewSettings"))
                return;

            // Same unique-name scheme as for spectral libraries: the default name first, then
            // "(2)", "(3)" and so on among existing layout children.
            string defaultName = Resources.ViewSettingsDefaultName;
            int num = 1;
            while (parent.Children.Contains(defaultName, typeof(DataPresentationLayout),
                ParentChildRelationType.GeneralChild))
            {
                num++;
                defaultName = Resources.ViewSettingsDefaultName + " (" + num.ToString() + ")";
            }
            XmlDocument doc = new XmlDocument();

            // The default layout file is looked up next to the executing assembly. Sequences and
            // other parents may get different files, as chosen by DefaultStudioLayoutHelper.
            string appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            try
            {
                // If the layout file is missing, the document stays unloaded and its OuterXml is
                // passed on as the layout content. Other load errors, such as malformed XML, are
                // not caught and reach the caller.
                doc.Load(Path.Combine(appPath, DefaultStudioLayoutHelper.GetDefaultLayout(parent as ISequence)));
            }
            catch (FileNotFoundException)
            { }

            string comment = null;
            TransactionScope ts = null;
            // Sequences and injection queries skip authorization and transaction handling. Other
            // parents go through the authorization step below, and the creation is wrapped in a
            // TransactionScope.
            if (!(parent is ISequence || parent is IInjectionQueryDataItem))
            {
                bool exists = false;
                try
                {
                    // Builds the expected Url of the new layout as parent Url plus "/" plus name
                    // plus ".layout". Any error while building or checking it is ignored and
                    // treated as "does not exist".
                    var itemUrl = parent.Url.ToString() + Path.AltDirectorySeparatorChar + defaultName + ".layout";
                    var url = new Uri(itemUrl);
                    exists = ItemCache.Exists(url);
                }
                catch (Exception) { }
                var roles = new List<string> { "CreateViewSettings" };
                // If an item already exists at that Url, the authorization also asks for the
                // DeleteViewSettings role in addition to CreateViewSettings.
                if (exists)
                {
                    roles.Add("DeleteViewSettings");
                }
                var res = parent.AuthorizeAndComment(roles, null);
                if (!res.IsAuthorized)
                {
                    return;
                }
                else
                {
                    comment = res.Comment;
                    ts = new TransactionScope();
                }
            }

            try
            {
                // The constructor attaches the layout to the parent. The XML becomes the content
                // of the new view settings.
                new DataPresentationLayout(defaultName, doc.OuterXml, parent);
            }
            catch
            {
                // Without Complete, disposing the scope rolls back whatever the failed constructor
                // had started.
                if (ts != null)
                    ts.Dispose();
                throw;
            }

            // Set comment on transaction.
            if (ts != null)
            {
                try
                {
                    // The transaction comment must be set while the scope is still current, that
                    // is, before Complete and Dispose.
                    if (comment != null && comment.Length > 0)
                        TransactionHelper.SetTransactionComment(Transaction.Current, comment);
                    ts.Complete();
                }
                catch (Exception ex)
                {
                    ChromeleonExceptionHandler.ReportError(ex);
                }
                finally
                {
                    ts.Dispose();
                }
            }
        }

        /// <summary>
        /// Tries to create injection query for folder (sequence or subfolder).
        /// </summary>
        /// <param name="dataItem">The base dataitem, the new query will be created related to.</param>
        /// <param name="query">The created query.</param>
        /// <returns>true if query created successfully; false - otherwise. The query can be created if there is "CreateQuery" privilege</returns>
        /// <exception cref="ArgumentNullException">When <paramref name="dataItem"/> is <b>null</b>.</exception>
        public static bool TryCreateInjectionQuery(IConsoleEnvironment consoleEnvironment,
                                                   IDataItem dataItem,
                                                   out IInjectionQueryDataItem query)
        {
            // Only the data item is checked for null. The console environment is passed on to
            // CreateTxContext as it is.
            if (dataItem == null)
            {
                throw new ArgumentNullException("dataItem");
            }

            // The query is placed in the item itself when it is a folder. Otherwise it goes into
            // the item's parent, provided that parent is a folder.
            IFolder folder = dataItem as IFolder; // maybe a sequence or query item
            if (folder == null)
            {
                folder = dataItem.Parent as IFolder; // if there exist foler, contains this item
            }

            // With no suitable folder or no CreateQuery privilege, the out value is null and the
            // result is false, with no message shown.
            if (folder == null || !folder.HasItemPrivilege("CreateQuery"))
            {
                query = null;
                return false;
            }

            // Create an unique query name
            string name = Resources.NewQuery;
            int counter = 1;
            while (folder.Children.Contains(name, typeof(InjectionQueryDataItem), ParentChildRelationType.GeneralChild))
            {
                counter++;
                name = Resources.NewQuery + " (" + counter + ")";
            }

            InjectionQueryDataItem info = null;
            try
            {
                // The query is created under an immediately locking cache scope. The scope commits
                // only when Complete runs after a successful constructor, and it is disposed in
                // every case.
                CacheTransactionScope scope
                    = new CacheTransactionScope(CacheTransactionScopeLockingOption.Immediate);
                try
                {
                    info = new InjectionQueryDataItem(name, string.Empty, folder);
                    scope.Complete();
                }
                finally
                {
                    if (scope != null)
                    {
                        scope.Dispose();
                    }
                }
            }
            catch (Exception exception)
            {
                // A creation failure is shown in an exception dialog. The method then returns
                // false with a null query.
                ChromeleonExceptionHandler.ReportError(exception, ErrorReportMode.ExceptionDlg);
                info = null;
            }

            if (info != null)
            {
                try
                {
                    // The query is marked as temporary and given a transaction context bound to
                    // the console before its content is set.
                    info.SetTemporaryQuery(true);
                    DataTransactionContext.CreateTxContext(info, consoleEnvironment);

                    // A sequence gets a rule matching sequence names that start with its own name.
                    // Any other item gets the folder quick-search model. Both are saved together
                    // with a default computed-results model into the query's XML.
                    IInjectionQueryDataModel queryModel = dataItem is ISequence
                        ? CreateSequenceDefaultQueryModel(folder, dataItem.Name)
                        : CreateDefaultQuickSearchQueryModel(folder);
                    IInjectionQueryDataModel computedModel = CreateDefaultComputedQueryModel(folder.DataSource);
                    info.XmlData = InjectionQueryDataModel.SaveInjectionQueryToXml(queryModel, computedModel);
                }
                catch (Exception queryInitException)
                {
                    // Initialization errors are only reported. The query already exists, so the
                    // method still returns true with it.
                    ChromeleonExceptionHandler.ReportError(queryInitException, ErrorReportMode.ExceptionDlg);
                }
            }

            query = info;
            return query != null;
        }

        /// <summary>
        /// Creates a default calculated data query model.
        /// </summary>
        public static IInjectionQueryDataModel CreateDefaultComputedQueryModel(IDataSource searchDataSource)
        {
            // A single Result rule with an empty name and the Equal operator, combined with And,
            // on the given data source.
            return CreateDefaultQueryModel(searchDataSource,
                new InjectionQueryRule(RuleType.Result, string.Empty,
                    ComparisonOperator.Equal));
        }

        /// <summary>
        /// Creates a default folder query.
        /// </summary>
        public static IInjectionQueryDataModel CreateDefaultQuickSearchQueryModel(IParentItem parentItem)
        {
            // Searches the parent's own data source. A null parent throws NullReferenceException
            // here.
            return CreateDefaultQuickSearchQueryModel(parentItem, parentItem.DataSource);
        }

        /// <summary>
        /// Creates a folder specific default query.
        /// </summary>
        public static IInjectionQueryDataModel CreateDefaultQuickSearchQueryModel(IParentItem parentItem,
                                                                                  IDataSource searchDataSource)
        {
            IInjectionQueryRule defaultRule;
            // At vault level, the rule is seqfolder StartsWith with no value assigned. For a
            // subfolder, the rule is seqfolder Equal to the folder's path relative to the vault.
            // Any other parent gets no rule.
            if (parentItem is IDataSource)
            {
                defaultRule = new InjectionQueryRule(RuleType.Sequence, "seqfolder",
                                                     ComparisonOperator.StartsWith);
            }
            else if (parentItem is ISubFolder)
            {
                // Builds the relative path by removing the vault's local path from the subfolder's
                // local path. For example, "/V/A/B" minus "/V" leaves "/A/B", and the Trim below
                // turns it into "A/B". Replace removes every occurrence of the vault path, not
                // only the leading one.
                var subFolder = parentItem.Url.LocalPath.Replace(parentItem.DataSource.Url.LocalPath, string.Empty);
                defaultRule = new InjectionQueryRule(RuleType.Sequence, "seqfolder",
                                                     ComparisonOperator.Equal);
                defaultRule.Values.AssignValues(new object[] { subFolder.Trim('/') });
            }
            else
            {
                defaultRule = null;
            }

            return CreateDefaultQueryModel(searchDataSource, defaultRule);
        }

        /// <summary>
        /// Starts the external data import.
        /// </summary>
        /// <param name="parentUrl">The parent item url.</param>
        public static void PerformExternalDataImport(Uri parentUrl)
        {
            // Starts the import with no file list, so the importer is launched with only the
            // parent Url.
            PerformExternalDataImport(parentUrl, null);
        }

        /// <summary>
        /// Starts the external data import.
        /// </summary>
        /// <param name="parentUrl">The parent item url.</param>
        /// <param name="files">The list of files to import.</param>
        public static void PerformExternalDataImport(Uri parentUrl, string[] files)
        {
            var exePath = Application.ExecutablePath;
            var exeFolder = Path.GetDirectoryName(exePath);
            // The importer is expected next to the running executable. If it is missing,
            // Process.Start throws.
            var dataImporterPath = Path.Combine(exeFolder, "DataImporter.exe");

            ImportArguments arguments;
            // A null or empty file list produces arguments that carry only the parent Url.
            if (files != null && files.Length > 0)
            {
                arguments = new ImportArguments(parentUrl, files);
            }
            else
            {
                arguments = new ImportArguments(parentUrl);
            }

            var argString = arguments.ToString();
            ProcessStartInfo psi = new ProcessStartInfo(dataImporterPath, argString);

            // The importer runs as a separate process. This method does not wait for it or check
            // its exit code.
            Process.Start(psi);
        }

        /// <summary>
        /// Reloads the list of loaded data vaults according to the discovery data.
        /// </summary>
        public static void ReloadDataVaultList()
        {
            try
            {
                // Discovery data is cached for the duration of the reload, so the discovery calls
                // below use one snapshot. The finally block always clears that cache, even when
                // the reload fails.
                DataDiscoveryClient.CacheDiscoveryData(DiscoveryAccess.Instance);

                var discoveryInfos = GetDataVaultListDiscoveryData();
                ReloadDataVaultList(discoveryInfos);
            }
            finally
            {
                DataDiscoveryClient.ClearDiscoveryDataCache();
            }
        }

        /// <summary>
        /// Ensures the specified sequence is not edited and has no lock set on it.
        /// </summary>
        public static bool EnsureSequenceValidForInstrumentOperation(ISequence sequence)
        {
            // A null sequence returns false.
            if (sequence != null)
            {
                // force saving of edited sequence
                var txContext = DataTransactionContext.GetTxContext(sequence);
                // A sequence with unsaved edits first goes through the save dialog. Its result is
                // returned directly, so the lock check below is skipped on this path.
                if (txContext != null && txContext.SaveableState.State == ModificationState.Edited)
                {
                    return DataTransactionContext.DoSaveDialog(txContext, true, false);
                }

                // Unedited sequences, and those with no transaction context, are checked for locks
                // instead.
                return EnsureSequenceLockFree(sequence);
            }

            return false;
        }

        #endregion Methods

        #region Implementation

        private static IInjectionQueryDataModel CreateSequenceDefaultQueryModel(IFolder folder, string sequenceName)
        {
            // The rule matches sequences whose name starts with the given sequence name. It is
            // searched on the folder's data source.
            IInjectionQueryRule activeRule =
                new InjectionQueryRule(RuleType.Sequence, "seqname",
                    ComparisonOperator.StartsWith);
            activeRule.Values.AssignValues(new object[] { sequenceName });

            return CreateDefaultQueryModel(folder.DataSource, activeRule);
        }

        private static IInjectionQueryDataModel CreateDefaultQueryModel(IDataSource searchDataSource,
                                                                        IInjectionQueryRule defaultRule)
        {
            // Rules are combined with And. The data source is converted with 'as', so a source
            // that does not support database queries leaves QueryDataSource null.
            IInjectionQueryDataModel queryDataModel
                = new InjectionQueryDataModel(
                    LogicalOperator.And) { QueryDataSource = searchDataSource as ISupportDataBaseQuery };
            // A null rule produces a model with no rules at all.
            if (defaultRule != null)
            {
                queryDataModel.QueryRules.Add(defaultRule);
            }

            return queryDataModel;
        }

        private static void ExportInjectionsInternal(BatchReportInjectionCollection injectionCollection,
                                                     IWin32Window owner)
        {
            // The user is told first if the preferred report template is missing or not
            // accessible. The export settings dialog still opens afterwards.
            CheckReportTemplateAvailability(injectionCollection);
            var mode = ExportSettingsControl.EditMode.EditAndExport;

            using (
                ExportSettingsFormExtended exportSettingsForm = new ExportSettingsFormExtended(mode,
                    injectionCollection, BatchMode.Legacy))
            {
                if (exportSettingsForm.ShowDialog(owner) == DialogResult.OK)
                {
                    // The report chosen in the dialog wins. Otherwise the preferred report of the
                    // first injection's sequence is used. With neither, nothing is exported and no
                    // log is shown.
                    IReportDefinition report = exportSettingsForm.SelectedReportDefinition ??
                        GetPreferredReport(injectionCollection, exportSettingsForm.GetPreferredReport);

                    if (report != null)
                    {
                        // An empty channel selection falls back to the sequence's preferred
                        // channel. That value is an empty string when the first injection has no
                        // sequence parent.
                        string channel = !string.IsNullOrEmpty(exportSettingsForm.SelectedChannel)
                            ? exportSettingsForm.SelectedChannel
                            : GetPreferredChannel(injectionCollection);
                        // Settings edited in the dialog take precedence over the report's stored
                        // export settings.
                        IExportSettings exportSettings = exportSettingsForm.EditingExportSettings ??
                            report.ExportSettings;
                        // The algorithm version check runs only when at least one output or the
                        // external program call is enabled. If data was processed with a newer
                        // algorithm version, the method returns without exporting.
                        if (exportSettings.ExportResultsToText ||
                            exportSettings.ExportResultsToPDF ||
                            exportSettings.ExportResultsToGAML ||
                            exportSettings.ExportResultsToExcel ||
                            exportSettings.ExportResultsToAnDI ||
                            exportSettings.ExportDataToRaw ||
                            exportSettings.ExportResultsToCmbx ||
                            exportSettings.CallExternalProgram)
                        {
                            var algorithmVersionList = injectionCollection.GetAlgorithmVersionInjections();
                            if (AlgorithmVersionHelper.CheckForFutureAlgorithmVersion(algorithmVersionList, true))
                            {
                                return;
                            }
                        }
                        BatchExportEngine exportEngine = null;
                        // The progress dialog is shown modelessly for the export and disposed as
                        // soon as the export returns. After that, only the engine's log is used.
                        using (WindowsExportFileProgressDialog progressDialog
                            = new WindowsExportFileProgressDialog())
                        {
                            progressDialog.Show(owner);
                            exportEngine = new BatchExportEngine(progressDialog);
                            exportEngine.Export(report, injectionCollection, channel, exportSettings,
                                BatchMode.Legacy);
                        }

                        // The log dialog is shown only when the export produced log entries.
                        if (exportEngine != null && exportEngine.Log.LogItems.Count() > 0)
                        {
                            using (ExportLogDialog exportLogForm = new ExportLogDialog(exportEngine.Log))
                            {
                                exportLogForm.ShowDialog(owner);
                            }
                        }

                        // Disposes the chosen report definition once the export and log display
                        // are done.
                        report.Dispose(true);
                    }
                }
            }
        }

        private static void ExportInjectionsInternal(BatchReportExportSequenceCollection sequenceCollection,
                                                     IWin32Window owner)
        {
            // The batch form works from the whole sequence collection. Report and channel choices
            // are handled by the form and the engine, not here.
            using (ExportSettingsFormExtended printSettingsForm = new ExportSettingsFormExtended(sequenceCollection))
            {
                if (printSettingsForm.ShowDialog(owner) == DialogResult.OK)
                {
                    // Unlike the single-sequence export, this check runs for every confirmed
                    // batch, whatever outputs are enabled.
                    var algorithmVersionList = sequenceCollection.GetAlgorithmVersionInjections();
                    if (AlgorithmVersionHelper.CheckForFutureAlgorithmVersion(algorithmVersionList, true))
                    {
                        return;
                    }

                    BatchExportEngine exportEngine = null;
                    using (WindowsExportFileProgressDialog progressDialog
                        = new WindowsExportFileProgressDialog())
                    {
                        progressDialog.Show(owner);
                        exportEngine = new BatchExportEngine(progressDialog);
                        // The engine takes all its settings from the collection that the dialog
                        // edited.
                        exportEngine.Export(sequenceCollection);
                    }

                    if (exportEngine != null && exportEngine.Log.LogItems.Count() > 0)
                    {
                        using (ExportLogDialog exportLogForm = new ExportLogDialog(exportEngine.Log))
                        {
                            exportLogForm.ShowDialog(owner);
                        }
                    }
                }
            }
        }

        private static string GetPreferredChannel(BatchReportInjectionCollection injCollection)
        {
            // Only the first injection is looked at. An empty collection, or a first injection
            // whose parent is not a sequence, gives an empty string.
            var injection = injCollection.FirstOrDefault();
            if (injection != null)
            {
                var sequence = injection.Parent as ISequence;
                return sequence == null ? String.Empty : sequence.PreferredChannel;
            }

            return String.Empty;
        }

        private static IReportDefinition GetPreferredReport(BatchReportInjectionCollection injCollection,
                                                            Func<ISequence, IReportDefinition> getPreferredReport)
        {
            // The preferred report comes from the first injection's sequence through the callback
            // supplied by the settings form. Null is returned for an empty collection or when the
            // parent is not a sequence.
            var injection = injCollection.FirstOrDefault();
            if (injection != null)
            {
                var sequence = injection.Parent as ISequence;
                if (sequence == null)
                {
                    return null;
                }

                return getPreferredReport(sequence);
            }

            return null;
        }

        private static IProcessingMethodList GetProcessingMethodList(IParentItem parentItem)
        {
            IProcessingMethodList result = null;

            // Folders are checked before sequences. Any other parent type gives null.
            IFolder folder = parentItem as IFolder;
            if (folder != null)
            {
                result = folder.ProcessingMethods;
            }
            else
            {
                ISequence sequence = parentItem as ISequence;
                if (sequence != null)
                {
                    result = sequence.ProcessingMethods;
                }
            }

            return result;
        }

        private static IReportDefinitionList GetReportDefinitionList(IParentItem parentItem)
        {
            // Folders, sequences and injection queries are checked in that order. Any other parent
            // type throws InvalidOperationException naming the item.
            IFolder folder = parentItem as IFolder;
            if (folder != null)
            {
                return folder.ReportDefinitions;
            }

            ISequence sequence = parentItem as ISequence;
            if (sequence != null)
            {
                return sequence.ReportDefinitions;
            }

            IInjectionQueryDataItem query = parentItem as IInjectionQueryDataItem;
            if (query != null)
            {
                return query.ReportDefinitions;
            }

            throw new InvalidOperationException(
                string.Format("Parent item '{0}' does not contain report definitions", parentItem.Name));
        }

        private static void CheckReportTemplateAvailability(BatchReportInjectionCollection injCollection)
        {
            // A null collection is simply ignored.
            if (injCollection == null)
            {
                return;
            }

            var reportName = string.Empty;
            var sequence = injCollection.Sequence;
            if (sequence != null)
            {
                // A message is due when a preferred report name is set but the definition cannot
                // be resolved or the user has no access to it. The sequence is checked first, and
                // the query only when the collection has no sequence.
                if (!string.IsNullOrEmpty(sequence.PreferredReportDefinitionName)
                    && (sequence.PreferredReportDefinition == null
                    || !AccessCheck.HasAccess(sequence.PreferredReportDefinition)))
                {
                    // Stored names are Uri-escaped. They are unescaped for display, so "%20" is
                    // shown as a space.
                    reportName = Uri.UnescapeDataString(sequence.PreferredReportDefinitionName);
                }
            }
            else
            {
                var query = injCollection.InjectionQuery;
                if (query != null && !string.IsNullOrEmpty(query.PreferredReportDefinitionName))
                {
                    if (query.PreferredReportDefinition == null
                        || !AccessCheck.HasAccess(query.PreferredReportDefinition))
                    {
                        reportName = Uri.UnescapeDataString(query.PreferredReportDefinitionName);
                    }
                }
            }

            // This message only informs the user and does not stop the print or export that
            // follows.
            if (!string.IsNullOrEmpty(reportName))
            {
                MessageBox.Show(
                    string.Format(Resources.DefaultReportTemplate_NotAvailable, reportName),
                    Application.ProductName,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
        }

        private static void PrintInjectionsInternal(BatchReportInjectionCollection injectionCollection,
                                                    IWin32Window owner)
        {
            // Null when the collection comes from a query rather than a sequence. That disables
            // the external library check and electronic report creation below.
            var sequence = injectionCollection.Sequence;

            var algorithmVersionList = injectionCollection.GetAlgorithmVersionInjections(); ;
            // Here the algorithm version check runs before the settings dialog, so the user is
            // stopped before choosing any options.
            if (AlgorithmVersionHelper.CheckForFutureAlgorithmVersion(algorithmVersionList, true))
            {
                return;
            }

            CheckReportTemplateAvailability(injectionCollection);
            var mode = PrintSettingsControl.EditMode.EditAndPrint;

            using (PrintSettingsFormExtended printSettingsForm =
                new PrintSettingsFormExtended(mode, injectionCollection))
            {
                if (printSettingsForm.ShowDialog(owner) == DialogResult.OK)
                {
                    // The report is chosen in the same order as for export: the dialog's selection
                    // first, then the sequence's preferred report. Without either, nothing is
                    // printed.
                    IReportDefinition report = printSettingsForm.SelectedReportDefinition ??
                        GetPreferredReport(injectionCollection, printSettingsForm.GetPreferredReport);

                    if (report != null)
                    {
                        string channel = !string.IsNullOrEmpty(printSettingsForm.SelectedChannel)
                            ? printSettingsForm.SelectedChannel
                            : GetPreferredChannel(injectionCollection);
                        // Settings edited in the dialog override the report's own print settings.
                        IPrintSettings printSettings = printSettingsForm.EditingObject ?? report.PrintSettings;

                        // check for external spectral libraries
                        if (sequence != null && printSettings.CreateElectronicReport)
                        {
                            var result = ExternalReferenceHelper.CheckForExternalSpectralLibraries(sequence);
                            if (result.AffectedItemsFound)
                            {
                                // warn the user if affected items where found
                                var warningResult = Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.Utilities.ShowContinueWithExternalLibraryReferencesDlg(result.AffectedItems, owner);
                                if (warningResult == DialogResult.No)
                                    return; //printing/export not desired
                            }
                        }

                        BatchPrintEngine printEngine = null;
                        using (WindowsProgressDialog progressDialog = new WindowsProgressDialog())
                        {
                            progressDialog.Show(owner);
                            printEngine = new BatchPrintEngine(progressDialog);

                            // The electronic report path saves the report into the sequence rather
                            // than printing a document. It needs a sequence, so a query-based
                            // collection returns here without printing, without a log and without
                            // disposing the report.
                            if (printSettings.CreateElectronicReport)
                            {
                                // Create and export electronic report and do not open it.
                                // The new electronic reports have to be locked.

                                if (sequence == null)
                                {
                                    return; // no support for query remote vaults
                                }

                                try
                                {
                                    // The sequence is locked recursively before the report is
                                    // created. If no report is produced, or a general error
                                    // occurs, the lock is released again.
                                    sequence.LockRecursive();

                                    IElectronicReport eRep = null;
                                    // With no open edit context, the report is printed and
                                    // attached to the sequence inside its own new transaction,
                                    // which is committed at once. That transaction has an
                                    // unlimited timeout, because printing can take a long time.
                                    if (sequence.GetTxContext() == null)
                                    {
                                        using (TransactionScope ts = new TransactionScope(TransactionScopeOption.RequiresNew, TimeSpan.MaxValue))
                                        {
                                            eRep = printEngine.Print(report,
                                                injectionCollection,
                                                channel,
                                                printSettings,
                                                BatchMode.Legacy);
                                            if (eRep != null)
                                            {
                                                eRep.Parent = sequence;
                                            }
                                            ts.Complete();
                                        }
                                    }
                                    else
                                    {
                                        // When the sequence is being edited, the report joins the
                                        // existing edit context. It is attached and locked
                                        // directly, and is stored when that context is saved.
                                        eRep = printEngine.Print(report,
                                        injectionCollection,
                                        channel,
                                        printSettings,
                                        BatchMode.Legacy);
                                        if (eRep != null)
                                        {
                                            eRep.Parent = sequence;
                                            eRep.Lock();
                                        }
                                    }

                                    // If concurrency protection prevented the save of the report with the report being discarded:
                                    if (eRep == null)
                                    {
                                        sequence.TryReleaseRecursiveLock();
                                    }
                                }
                                catch (RecursiveLockException ex)
                                {
                                    // A failure to take the recursive lock is shown in a message
                                    // box. The lock is not released here, because it was not
                                    // obtained.
                                    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.MessageBox);
                                }
                                catch (Exception ex)
                                {
                                    // For any other failure, the lock is released first and the
                                    // error is then shown in an exception dialog.
                                    sequence.TryReleaseRecursiveLock();
                                    ChromeleonExceptionHandler.ReportError(ex, ErrorReportMode.ExceptionDlg);
                                }
                            }
                            else
                            {
                                // Without electronic report creation, the engine simply prints.
                                // Its return value is not needed.
                                printEngine.Print(report,
                                    injectionCollection,
                                    channel,
                                    printSettings,
                                    BatchMode.Legacy);
                            }
                        }

                        // Print log entries are shown after the progress dialog has closed.
                        if (printEngine != null && printEngine.Log.LogItems.Count() > 0)
                        {
                            using (PrintLogDialog printLogForm = new PrintLogDialog(printEngine.Log))
                            {
                                printLogForm.ShowDialog(owner);
                            }
                        }

                        // Disposes the report definition once printing and the log display are
                        // done.
                        report.Dispose(true);
                    }
                }
            }
        }

        private static void PrintInjectionsInternal(BatchReportPrintSequenceCollection sequenceCollection,
                                                    IWin32Window owner)
        {
            // A newer algorithm version in any injection of the batch cancels printing before the
            // dialog opens.
            var algorithmVersionList = sequenceCollection.GetAlgorithmVersionInjections();
            if (AlgorithmVersionHelper.CheckForFutureAlgorithmVersion(algorithmVersionList, true))
            {
                return;
            }

            using (PrintSettingsFormExtended printSettingsForm = new PrintSettingsFormExtended(sequenceCollection))
            {
                if (printSettingsForm.ShowDialog(owner) == DialogResult.OK)
                {
                    BatchPrintEngine printEngine = null;
                    using (WindowsProgressDialog progressDialog = new WindowsProgressDialog())
                    {
                        progressDialog.Show(owner);
                        printEngine = new BatchPrintEngine(progressDialog);
                        // The batch engine takes report, channel and settings from the collection
                        // that the dialog edited.
                        printEngine.Print(sequenceCollection);
                    }

                    if (printEngine != null && printEngine.Log.LogItems.Count() > 0)
                    {
                        using (PrintLogDialog printLogForm = new PrintLogDialog(printEngine.Log))
                        {
                            printLogForm.ShowDialog(owner);
                        }
                    }
                }
            }
        }


        private static Dictionary<Guid, List<Guid>> GetDataVaultListDiscoveryData()
        {
            // Maps each discovered vault server id to the ids of the vaults it hosts.
            Dictionary<Guid, List<Guid>> discoveryInfos = new Dictionary<Guid, List<Guid>>();

            DataDiscoveryClient dataDiscClient = new DataDiscoveryClient(false);
            var dataVaultServers = dataDiscClient.GetDataVaultServers();
            foreach (var server in dataVaultServers)
            {
                // A server id reported twice keeps the vault list from its first occurrence.
                if (!discoveryInfos.ContainsKey(server.Id))
                {
                    var vaultIds = dataDiscClient.GetDataVaults(server.Id).Select(item => item.Id).ToList();
                    discoveryInfos.Add(server.Id, vaultIds);
                }
            }

            return discoveryInfos;
        }

        private static void ReloadDataVaultList(Dictionary<Guid, List<Guid>> discoveryInfos)
        {
            // Nothing is changed when discovery found no servers at all.
            if (discoveryInfos == null || discoveryInfos.Count <= 0)
            {
                return;
            }

            try
            {
                // Console environments are collected from every open form that provides one. With
                // none open there is nothing to refresh, and the method returns.
                var consoleEnvironments = Application.OpenForms.OfType<IConsoleEnvironmentProvider>().Select(provider => provider.ConsoleEnvironment).ToList();
                if (consoleEnvironments.Count > 0)
                {
                    // If any console is still loading, the whole reload is skipped, so the item
                    // cache is not changed underneath it.
                    if (consoleEnvironments.Any(item => item.IsConsoleLoading))
                    {
                        return;
                    }

                    var changedExistingItems = false;
                    var missingDataVaultHosts = new List<IDataSourceHost>();
                    var existingDataVaults = new List<IDataSource>();

                    // Sorts the discovery results. Vaults that the cached host already has count
                    // as existing. A vault missing from a cached host marks that host for reload.
                    // A discovered host that is not cached at all sets changedExistingItems.
                    foreach (var info in discoveryInfos)
                    {
                        var hostInDataVaultList = ItemCache.RootItem.DataSourceHosts.FirstOrDefault(item => item.Id == info.Key);
                        if (hostInDataVaultList != null)
                        {
                            foreach (var dataVaultId in info.Value)
                            {
                                var dataVaultInHost = hostInDataVaultList.DataSources.FirstOrDefault(item => item.Id == dataVaultId);
                                if (dataVaultInHost != null)
                                {
                                    existingDataVaults.Add(dataVaultInHost);
                                }
                                else
                                {
                                    if (!missingDataVaultHosts.Contains(hostInDataVaultList))
                                    {
                                        missingDataVaultHosts.Add(hostInDataVaultList);
                                    }
                                }
                            }
                        }
                        else
                        {
                            changedExistingItems = true;
                        }
                    }

                    DataVaultBindingList localVaults = new DataVaultBindingList();
                    // A vault counts as dismounted when it is a local, non-legacy vault that was
                    // not matched above. Except also drops duplicates and compares with default
                    // equality.
                    var dismountedDataVaults = localVaults.Where(item => item.Type != DataSourceType.Chromeleon6Legacy).ToList().Except(existingDataVaults).ToList();
                    if (dismountedDataVaults.Count > 0)
                    {
                        // Pending edits, open frames and selections on dismounted vaults must be
                        // closed first. If the user cancels that prompt, the reload stops and
                        // nothing is reloaded.
                        if (!CloseDismountedDataItems(dismountedDataVaults, consoleEnvironments))
                        {
                            return;
                        }
                    }

                    // A cached host that discovery no longer reports also requires a reload of the
                    // whole tree.
                    var hasMissingHost = ItemCache.RootItem.DataSourceHosts.Any<IDataSourceHost>(host => !discoveryInfos.ContainsKey(host.Id));
                    var missingItemsExist = (changedExistingItems || hasMissingHost || missingDataVaultHosts.Count > 0);
                    if (missingItemsExist || dismountedDataVaults.Count > 0)
                    {
                        var dataVaultNames = new List<string>();
                        foreach (var dataVault in dismountedDataVaults)
                        {
                            var hostOfDismountedItem = dataVault.Host;
                            // A dismounted vault's host is reloaded only if discovery still
                            // reports that host. Hosts that have vanished are covered by the root
                            // reload. Only vaults that were connected are named in the message.
                            if (!missingDataVaultHosts.Contains(hostOfDismountedItem) && discoveryInfos.ContainsKey(hostOfDismountedItem.Id))
                            {
                                missingDataVaultHosts.Add(dataVault.Host);
                            }

                            if (dataVault.Connected)
                            {
                                dataVaultNames.Add(DataVaultFavorites.DisplayName(dataVault));
                            }
                        }

                        // The root is reloaded only when the set of hosts changed. Otherwise only
                        // the affected hosts are reloaded, one by one.
                        if (changedExistingItems || hasMissingHost)
                        {
                            ItemCache.RootItem.Reload(ItemReloadOptions.Recursive);
                        }

                        foreach (var hostToReload in missingDataVaultHosts)
                        {
                            hostToReload.Reload(ItemReloadOptions.Recursive);
                        }

                        var message = GetDataVaultDismountedMessage(dataVaultNames);
                        // Every console showing the data category gets a navigator refresh at the
                        // root Url. Every console with a message bar receives the dismount
                        // message, if there is one.
                        foreach (var consoleEnv in consoleEnvironments)
                        {
                            if (consoleEnv.SelectedCategory == ConsoleCategory.Data)
                            {
                                consoleEnv.InvokeObjectFeature(ConsoleObjectId.DataNavigator, ConsoleFeatures.Refresh, ItemCache.RootItem.Url);
                            }

                            if (!string.IsNullOrEmpty(message) && consoleEnv.MessageBarController != null)
                            {
                                consoleEnv.MessageBarController.AddMessage(message);
                            }
                        }
                    }
                }
            }
            catch
            {
                // safety exception handling
            }
        }

        private static string GetDataVaultDismountedMessage(List<string> dataVaultNames)
        {
            // For example, ["V1","V2"] gives the multiple-vault text with both names joined by
            // ToDelimitedString. ["V1"] gives the single-vault text. An empty list gives an empty
            // string, and then no message-bar entry is added.
            if (dataVaultNames.Count > 1)
            {
                return string.Format(CultureInfo.CurrentCulture,
                                     Resources.MultipleDataVaultDismounted,
                                     dataVaultNames.ToDelimitedString());
            }
            else if (dataVaultNames.Count == 1)
            {
                return string.Format(CultureInfo.CurrentCulture, Resources.SingleDataVaultDismounted,
                                     dataVaultNames[0]);
            }

            return string.Empty;
        }

        private static bool CloseDismountedDataItems(List<IDataSource> dismountedDataVaults, List<IConsoleEnvironment> consoleEnvironments)
        {
            // Gathers three kinds of affected work: unsaved items in pending transactions, open
            // frames, and console selections, each limited to items whose data source is one of
            // the dismounted vaults.
            var dirtyItems = new List<IDataItem>();
            foreach (var transaction in TransactionHelper.PendingTransactions)
            {
                dirtyItems.AddRange(TransactionHelper.PendingItems(transaction)
                    .Where(item => item.DataSource != null && dismountedDataVaults.Contains(item.DataSource)));
            }

            var affectedFrames = new List<FrameInfo>();
            // The open frame list is copied first, because frames are closed later while this list
            // is still in use.
            foreach (var frame in FrameManager.OpenFrames.ToList())
            {
                if (frame.DataItem != null && frame.DataItem.DataSource != null
                    && dismountedDataVaults.Contains(frame.DataItem.DataSource))
                {
                    affectedFrames.Add(frame);
                }
            }

            var affectedConsoles = new List<IConsoleEnvironment>();
            foreach (var console in consoleEnvironments)
            {
                var selectedItem = console.SelectedDataItem;
                if (selectedItem != null && selectedItem.DataSource != null
                    && dismountedDataVaults.Contains(selectedItem.DataSource))
                {
                    affectedConsoles.Add(console);
                }
            }

            // The user is asked only when something is affected. Otherwise the method returns true
            // without any prompt.
            if (dirtyItems.Any() || affectedFrames.Any() || affectedConsoles.Any())
            {
                // Union already removes duplicate names, so a vault that is both edited and open
                // is listed once. More than one name selects the plural message text.
                var dataVaultNames = dirtyItems.Select(item => DataVaultFavorites.DisplayName(item.DataSource))
                    .Union(affectedFrames.Select(frame => DataVaultFavorites.DisplayName(frame.DataItem.DataSource)))
                    .Union(affectedConsoles.Select(console => DataVaultFavorites.DisplayName(console.SelectedDataItem.DataSource)))
                    .Distinct();
                var text = (dataVaultNames.Count() > 1)
                    ? string.Format(CultureInfo.CurrentCulture, Resources.MultipleDataVaultsUnavailable, dataVaultNames.ToDelimitedString())
                    : string.Format(CultureInfo.CurrentCulture, Resources.SingleDataVaultUnavailable, dataVaultNames.ToDelimitedString());
                text += Resources.DataVaultsUnavailableEndText;
                // Cancel returns false, so the caller stops the reload and leaves all edits,
                // frames and selections as they are.
                if (MessageBox.Show(text, Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    return false;
                }

                foreach (var item in dirtyItems)
                {
                    // OK discards all pending changes for every affected item before its frame is
                    // closed.
                    DataTransactionContext.RollbackAllItems(item);
                }

                foreach (var frame in affectedFrames)
                {
                    frame.Close(CloseReason.UserClosing);
                }

                // Only change navigation in consoles when closing open frames was successful.
                var newTreeViewSelection = ItemCache.RootItem.Url;
                // The new selection is computed once and shared by all affected consoles. It is
                // the first vault in a fresh vault list that is not dismounted, or the root Url
                // when no such vault exists.
                Uri newStudioSelection = null;
                foreach (var console in affectedConsoles)
                {
                    // The selection is checked again because closing frames may already have
                    // changed it.
                    if (console.SelectedDataItem != null
                        && console.SelectedDataItem.DataSource != null
                        && dismountedDataVaults.Contains(console.SelectedDataItem.DataSource))
                    {
                        if (newStudioSelection == null)
                        {
                            var vaultBindingList = new DataVaultBindingList();
                            var newSelection = vaultBindingList.FirstOrDefault(item => !dismountedDataVaults.Contains(item));
                            newStudioSelection = newSelection != null ? newSelection.Url : newTreeViewSelection;
                        }

                        // If the fallback is the root Url itself, the console is not navigated.
                        // Its selection is then left to the navigator refresh done by the caller.
                        if (newStudioSelection != null && newStudioSelection != newTreeViewSelection)
                        {
                            console.NavigateToItem(newStudioSelection);
                        }
                    }
                }
            }

            return true;
        }

        private static bool EnsureSequenceLockFree(ISequence sequence)
        {
            // Check if there is a sequence lock.
            try
            {
                // For a load-balanced vault whose master load balancer is offline, the lock check
                // is skipped and the sequence is treated as free.
                if (sequence.DataSource != null && sequence.DataSource.IsLoadBalanced
                    && !sequence.DataSource.IsMasterLoadBalancerOnline())
                {
                    return true;
                }

                GetInfoResultItem infoResult;
                using (new WaitCursor())
                {
                    // The lock query runs under a wait cursor. A null result, or a lock type of
                    // None, means the sequence is free.
                    infoResult = LockingComponent.GetInformation(sequence);
                }

                if (infoResult != null && infoResult.LockType != GetInfoLockType.None)
                {
                    StringBuilder strLock = new StringBuilder();
                    if (infoResult.Owner != null)
                    {
                        // The message names the sequence, the lock owner's host name in upper
                        // case, and the owner's user name. Without owner information, only the
                        // sequence name is given.
                        strLock.AppendFormat(CultureInfo.CurrentCulture, Resources.SequenceLockedByOwnerFormat,
                                             sequence.Name, infoResult.Owner.HostName.ToUpper(), infoResult.Owner.UserName);
                    }
                    else
                    {
                        strLock.AppendFormat(CultureInfo.CurrentCulture, Resources.SequenceLockedFormat, sequence.Name);
                    }

                    // Only authorized users can revoke a lock
                    if (sequence.HasPrivilege("RevokeLock"))
                    {
                        strLock.AppendLine();
                        strLock.AppendLine();
                        strLock.Append(Resources.SequenceLockedRetryText);
                        DialogResult dlgResult = MessageBox.Show(strLock.ToString(), Application.ProductName,
                                                                 MessageBoxButtons.RetryCancel, MessageBoxIcon.Question);
                        if (dlgResult == DialogResult.Retry)
                        {
                            using (new WaitCursor())
                            {
                                LockingComponent.RevokeLocksRecursive(new[] { sequence });
                            }

                            return true;
                        }
                    }
                    else
                    {
                        // no privilege to revoke the lock
                        MessageBox.Show(strLock.ToString(), Application.ProductName, MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                    }

                    return false;
                }
            }
            catch
            {
            }

            // Reached when no lock was found or when the lock check failed.
            return true;
        }
        #endregion Implementation
    }
}
