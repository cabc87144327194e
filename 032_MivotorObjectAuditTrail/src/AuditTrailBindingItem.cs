/*
 * Turns one audit trail log entry into a display row, with name, type, operation, extra info and
 * what the user may do with the row. The constructor loads the logged item from ItemCache and
 * picks names, an image key and the compare, restore and detail flags by the entry's ItemType and
 * the loaded item's runtime type. Then it clears the restore flag for signed or locked data and
 * takes the display name from metadata embedded in the entry description. Later AddInvolvedItem
 * calls merge more entries of the same transaction into the row, and the Operation and
 * AdditionalInfo getters turn those into counts and an affected-items list. The Load methods
 * rebuild item URLs with a "?transaction=" query so a given version, the previous version or the
 * current one can be read back, and WriteTo exports the row's visible columns in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;
using Mivotor.ObjectAuditTrail.Utilities;

namespace Mivotor.ObjectAuditTrail
{
	public class AuditTrailBindingItem : ICmFormattedSerializable
	{
		/// <summary>
		/// Entry the row was built from; the Operation, AdditionalInfo, StartTime, User and
		/// TransactionNumber getters and the URL builders read its type, operation, relative path
		/// and transaction data.
		/// </summary>
		private readonly IItemAuditTrailEntry m_LogEntry;
		private AuditTrailBindingList m_Parent;
		private Type m_ItemType;

	    /// <summary>
	    /// Distinct item types of every entry merged in by AddInvolvedItem(IItemAuditTrailEntry);
	    /// the Operation getter checks how many there are and whether IInjection is one of them.
	    /// </summary>
	    private readonly List<Type> m_InvolvedTypes = new List<Type>();
		/// <summary>
		/// Merged child items, keyed by type plus name, each with a running count; it feeds
		/// NumberOfSameItemTypes, Operation, AdditionalInfo and GetInvolvedItemsDisplayText.
		/// </summary>
		private readonly List<InvolvedItem> m_InvolvedItems = new List<InvolvedItem>();

		/// <summary>
		/// Every log entry folded into this row, starting with the constructor's own entry;
		/// AddInvolvedItem adds others only if the list does not already contain them.
		/// </summary>
		private IList<IItemAuditTrailEntry> m_RelatedEntries = new List<IItemAuditTrailEntry>();

        private int m_Version;
	    private int m_Number;
	    private string m_ItemName = string.Empty;
	    private string m_ItemImageKey;
		private string m_DisplayName = string.Empty;
	    private string m_DisplayType = string.Empty;

	    private bool m_CanShowObjectAudittrail;
	    private bool m_IsComparable;
	    private bool m_CanHaveDetails;
        private bool m_HasDetails;
	    private bool m_HasPartialDetails;
	    private bool m_IsRestorable;

		private string m_Operation;
		private string m_Comment;
		private string m_AdditionalInfo;
		private string m_RelativeItemPath;
		private Uri m_AudittrailObjectUrl;
		private Uri m_RootAudittrailObjectUrl;
		private string m_NotRestorableHint;
		private string m_NotComparableHint;
		private string m_NoDetailsHint;
		/// <summary>
		/// Read from the description metadata in the constructor; when set, the ISignal branch is
		/// skipped so the entry is handled as a chromatogram, and AddInvolvedItem stops before
		/// recording children.
		/// </summary>
		private bool m_IsMSSignal;

		/// <summary>
		/// Not read anywhere in this class.
		/// </summary>
		internal const string ProcessingMethodExtension = ".procmeth";

        #region Large Image Keys
        internal const string ImageKey_AuditTrail = "AuditTrail";
        internal const string ImageKey_Chromatogram = "Chromatogram";
        internal const string ImageKey_Cm6HistoryEntry = "Cm6HistoryEntry";
        internal const string ImageKey_Datasource = "Datasource";
        internal const string ImageKey_ElectronicReport = "ElectronicReport";
        internal const string ImageKey_EWorkflow = "EWorkflow";
        internal const string ImageKey_Folder = "Folder";
        internal const string ImageKey_Injection = "Injection";
        internal const string ImageKey_InjectionQuery = "InjectionQuery";
        internal const string ImageKey_InstrumentMethod = "InstrumentMethod";
        internal const string ImageKey_ProcessingMethod = "ProcessingMethod";
        internal const string ImageKey_ReportDefinition = "ReportDefinition";
        internal const string ImageKey_Sequence = "Sequence";
        internal const string ImageKey_Signal = "Signal";
        internal const string ImageKey_SpectralField = "SpectralField";
        internal const string ImageKey_SpectralLibrary = "SpectralLibrary";
        internal const string ImageKey_ViewSettings = "ViewSettings";
        #endregion

		/// <summary>
		/// Fills every display field from the log entry and the cached item at audittrailObjectUrl.
		/// Steps run in a set order: type-specific branch first, then deletion and folder/procedure
		/// overrides, then the restore locks, then the metadata display name, then the relative
		/// path. When the item is not in the cache the constructor returns early, so the type,
		/// operation, comment and additional info stay null and every flag stays false.
		/// </summary>
		public AuditTrailBindingItem( AuditTrailBindingList parent
			, Uri audittrailObjectUrl
			, Uri rootAudittrailObjectUrl
			, int number
			, int version
			, IItemAuditTrailEntry logEntry)
		{
			m_Parent = parent;
			m_AudittrailObjectUrl = audittrailObjectUrl;
		    m_RootAudittrailObjectUrl = rootAudittrailObjectUrl;
			m_Number = number;
			m_Version = version;
			m_LogEntry = logEntry;
			// The row's own entry is always the first related entry, even before the cache lookup.
			m_RelatedEntries.Add(logEntry);

		    var item = LoadDataItem(audittrailObjectUrl);
       
		    if (item == null)
		    {
		        return;
		    }
         
            // The interface type registered for the loaded item's runtime class, not the entry's
            // ItemType; for a chromatogram entry logged on a sequence the two can differ.
            m_ItemType = ItemTypeCollection.KnownTypes[item.GetType()].InterfaceType;
            
		    m_AdditionalInfo = string.Empty;
		    m_Comment = string.Empty;

            ItemAuditTrailMetaData metaData = null;
		    string description = logEntry.Description;
		    if (!string.IsNullOrEmpty(description))
		    {
		        // The description carries free text and, optionally, structured metadata; the text
		        // becomes the additional info and the metadata later drives the MS flag and the
		        // display name.
		        Tuple<string, ItemAuditTrailMetaData> textAndMetaData = ItemAuditTrailMetaData.SeparateTextAndMetaData(description);

		        m_AdditionalInfo = string.Format(CultureInfo.CurrentCulture, "{0}", textAndMetaData.Item1).Trim();
		        metaData = textAndMetaData.Item2;
		    }

            if (!string.IsNullOrEmpty(logEntry.TransactionLogEntry.Comment))
            {
                m_Comment = string.Format(CultureInfo.CurrentCulture, "{0}", logEntry.TransactionLogEntry.Comment).Trim();
            }

            if (metaData != null)
            {
                m_IsMSSignal = metaData.IsMSSignal;
            }

            // The entry's ItemType picks exactly one branch, tested in this order. Each branch
            // sets name, display name, localized type, image key and operation. Where the loaded
            // item is not the entry's own type (the entry was logged on a parent), the name comes
            // from the unescaped RelativePath with its extension removed, and the object audit
            // trail link is enabled.
            if (logEntry.ItemType == typeof(IDataSource))
            {
	            m_ItemName = item.Name;
	            m_DisplayName = m_ItemName;
	            m_DisplayType = GetLocalizedType(logEntry.ItemType);
	            m_ItemImageKey = ImageKey_Datasource;
	            m_Operation = GetOperation(logEntry, false);
				m_HasDetails = logEntry.HasDetails;
				m_CanHaveDetails = true;
				m_NoDetailsHint = Properties.Resources.NoDetailsAvailableHint;
			}
			else if (logEntry.ItemType == typeof(IFolder))
	        {
		        m_ItemName = item.Name;
	            m_DisplayName = m_ItemName;
	            m_DisplayType = GetLocalizedType(logEntry.ItemType);
	            m_ItemImageKey = ImageKey_Folder;
	            m_Operation = GetOperation(logEntry, false);
                m_HasDetails = logEntry.HasDetails;
                m_CanHaveDetails = true;
                m_NoDetailsHint = Properties.Resources.NoDetailsAvailableHint;
			}
            else if (logEntry.ItemType == typeof(ISubFolder))
            {
                // A sub folder entry without a relative path refers to the loaded item itself, so
                // its own name is used.
                if (string.IsNullOrEmpty(logEntry.RelativePath))
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                    m_Operation = GetOperation(logEntry, false);
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_Operation = GetOperation(logEntry, false);
                }

                m_DisplayType = GetLocalizedType(logEntry.ItemType);
                m_ItemImageKey = ImageKey_Folder;
                m_HasDetails = logEntry.HasDetails;
                m_CanHaveDetails = true;
                m_NoDetailsHint = Properties.Resources.NoDetailsAvailableHint;
            }
            else if (logEntry.ItemType == typeof(ISequence))
            {
                // When the sequence itself is loaded, its audit trail is the one already shown, so
                // the link is turned off; a relative path means a nested sequence that has its own
                // trail.
                if ((item) is ISequence)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                    m_CanShowObjectAudittrail = false;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_DisplayType = GetLocalizedType(logEntry.ItemType);
                m_ItemImageKey = ImageKey_Sequence;
                m_IsRestorable = true;
                m_IsComparable = true;
                m_Operation = GetOperation(logEntry, false);
            }
            else if (logEntry.ItemType == typeof(IInjection))
            {
                m_ItemName = item.Name;
                m_DisplayName = m_ItemName;

                // An injection change logged on the sequence shows the sequence type and an
                // operation with the injection type appended, as in a changed operation followed
                // by the localized injection name.
                if (item is ISequence)
                {
                    m_DisplayType = GetLocalizedType(typeof(ISequence));
                    m_ItemImageKey = ImageKey_Sequence;
                    m_Operation = GetOperation(logEntry, true);
                }
                else
                {
                    m_DisplayType = GetLocalizedType(typeof(IInjection));
                    m_ItemImageKey = ImageKey_Injection;
                    m_Operation = GetOperation(logEntry, false);
                }

                m_CanShowObjectAudittrail = false;
                m_IsComparable = true;
                m_IsRestorable = true;
                m_HasPartialDetails = logEntry.HasDetails;
            }
            else if (logEntry.ItemType == typeof(IAuditTrail))
            {
                // On a folder the entry's relative path names the affected child; otherwise the
                // loaded item's own name is used.
                if ((item) is IFolder)
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                }
                else
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }

                if ((item) is ISequence)
                {
                    m_DisplayType = GetLocalizedType(typeof(ISequence));
                    m_ItemImageKey = ImageKey_Sequence;

                    // Deleting an audit trail under a sequence, or under an injection, is shown
                    // with the DeletedRawData text instead of the generic operation.
                    if (logEntry.Operation == ItemOperation.Deleted)
                    {
                        m_Operation = Properties.Resources.DeletedRawData;
                    }
                    else
                    {
                        m_Operation = GetOperation(logEntry, true);
                    }
                }
                else if ((item) is IInjection && (logEntry.Operation == ItemOperation.Deleted))
                {
                    m_DisplayType = GetLocalizedType(typeof(IInjection));
                    m_ItemImageKey = ImageKey_Injection;
                    m_Operation = Properties.Resources.DeletedRawData;
                }
                else
                {
                    m_DisplayType = GetLocalizedType(typeof(IAuditTrail));
                    m_ItemImageKey = ImageKey_AuditTrail;
                    m_Operation = GetOperation(logEntry, false);
                }

                m_CanShowObjectAudittrail = false;
                m_IsComparable = false;
                m_IsRestorable = false;
            }
            else if (logEntry.ItemType == typeof(ISignal) && !m_IsMSSignal)
            {
                m_ItemName = item.Name;
                m_DisplayName = m_ItemName;

                if (item is ISequence)
                {
                    m_DisplayType = GetLocalizedType(typeof(ISequence));
                    m_ItemImageKey = ImageKey_Sequence;
                    m_Operation = GetOperation(logEntry, true);
                }
                else
                {
                    m_DisplayType = GetLocalizedType(typeof (ISignal));
                    m_ItemImageKey = ImageKey_Signal;
                    m_Operation = GetOperation(logEntry, false);
                }

                m_CanShowObjectAudittrail = false;
                m_IsComparable = false;
                m_IsRestorable = false;
            }
            else if (logEntry.ItemType == typeof(IChromatogram) || m_IsMSSignal)
            {
                if ((item) is IInjection)
                {
                    // On an injection the relative path names the chromatogram file; only the file
                    // name without extension is kept, so a path of the form injection
                    // folder/channel.ext gives just the channel part.
                    m_ItemName = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(logEntry.RelativePath));
                    m_DisplayName = m_ItemName;
                    m_CanShowObjectAudittrail = true;
                }
                else if (item is IChromatogram)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_DisplayType = GetLocalizedType(typeof(IChromatogram));
                m_ItemImageKey = ImageKey_Chromatogram;
                m_IsRestorable = true;
                m_IsComparable = true;

                var op = logEntry.Operation;
                var isMSSignal = false;

                // A change to an MS channel is shown as a create, whether MS is known from
                // metadata or from ChromatogramHelper on the loaded chromatogram; every other
                // operation keeps the logged text.
                if (op == ItemOperation.Changed)
                {
                    if (m_IsMSSignal) // from meta data
                    {
                        isMSSignal = true;
                    }
                    else
                    {
                        var itemChromatogram = item as IChromatogram;

                        if (itemChromatogram != null && ChromatogramHelper.IsMSChannel(itemChromatogram))
                        {
                            isMSSignal = true;
                        }
                    }
                }

                if (isMSSignal)
                {
                    m_Operation = GetOperation(ItemOperation.Create);
                }
                else
                {
                    m_Operation = GetOperation(logEntry, false);
                }
            }
		    else if (logEntry.ItemType == typeof (ISpectralField))
		    {
                m_ItemName = item.Name;
                m_DisplayName = m_ItemName;

                if (item is ISequence)
                {
                    m_DisplayType = GetLocalizedType(typeof(ISequence));
                    m_ItemImageKey = ImageKey_Sequence;
                }
                else
                {
                    m_DisplayType = GetLocalizedType(typeof (ISpectralField));
                    m_ItemImageKey = ImageKey_SpectralField;
                }

                // The spectral field's localized type is always appended to the operation, even
                // when the row shows the spectral field itself.
                m_Operation = GetOperation(logEntry, true);
                m_CanShowObjectAudittrail = false;                
			}
            else if (logEntry.ItemType == typeof(IProcessingMethod))
            {
                if (item is IProcessingMethod)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_Operation = GetOperation(logEntry, false);
                m_DisplayType = GetLocalizedType(typeof(IProcessingMethod));
                m_ItemImageKey = ImageKey_ProcessingMethod;
                m_IsComparable = true;
                m_IsRestorable = true;
            }
            else if (logEntry.ItemType == typeof(IReportDefinition))
            {
                if (item is IReportDefinition)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_Operation = GetOperation(logEntry, false);
                m_DisplayType = GetLocalizedType(typeof(IReportDefinition));
                m_ItemImageKey = ImageKey_ReportDefinition;
                m_IsRestorable = true;
                m_IsComparable = true;
            }
            else if (logEntry.ItemType == typeof(IElectronicReport))
            {
                if (item is IElectronicReport)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_Operation = GetOperation(logEntry, false);
                m_DisplayType = GetLocalizedType(typeof(IElectronicReport));
                m_ItemImageKey = ImageKey_ElectronicReport;

                m_IsComparable = false;
				m_NotComparableHint = Properties.Resources.NotComparableHint_ElectronicReports;

				m_IsRestorable = true;
            }
            else if (logEntry.ItemType == typeof(IInstrumentMethod))
            {
                if (item is IInstrumentMethod)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_Operation = GetOperation(logEntry, false);
                m_DisplayType = GetLocalizedType(typeof(IInstrumentMethod));
                m_ItemImageKey = ImageKey_InstrumentMethod;
                m_IsRestorable = true;
                m_IsComparable = true;
            }
            else if (logEntry.ItemType == typeof(IDataPresentationLayout))
            {
                if (item is IDataPresentationLayout)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_Operation = GetOperation(logEntry, false);
                m_DisplayType = GetLocalizedType(typeof (IDataPresentationLayout));
                m_ItemImageKey = ImageKey_ViewSettings;
                m_IsRestorable = true;
                m_IsComparable = true;
            }
            else if (logEntry.ItemType == typeof(ISpectraLibrary))
            {
                if (item is ISpectraLibrary)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_Operation = GetOperation(logEntry, false);
                m_DisplayType = GetLocalizedType(typeof (ISpectraLibrary));
                m_ItemImageKey = ImageKey_SpectralLibrary;
                m_IsRestorable = true;
                m_IsComparable = true;
            }
            else if (logEntry.ItemType == typeof(ILibrarySpectrum))
            {
				// A library spectrum entry is shown as its library; when logged on a parent,
				// GetNameByRelativePath keeps only the first path segment, so a path like
				// LibA/Spec7 gives LibA.
				if (item is ISpectraLibrary)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = GetNameByRelativePath(Uri.UnescapeDataString(logEntry.RelativePath));
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_DisplayType = GetLocalizedType(typeof (ISpectraLibrary));
                m_ItemImageKey = ImageKey_SpectralLibrary;
                m_Operation = GetOperation(logEntry, true);
                m_IsComparable = true;
                m_IsRestorable = true;
            }
            else if (logEntry.ItemType == typeof(IProcedure))
            {
                if (item is IProcedure)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                m_Operation = GetOperation(logEntry, false);
                m_DisplayType = GetLocalizedType(typeof(IProcedure));
                m_ItemImageKey = ImageKey_EWorkflow;
                m_IsRestorable = true;
                m_IsComparable = true;
            }
            else if (logEntry.ItemType == typeof(IProcedureSample))
            {
                // Procedure samples take the procedure name when logged on the procedure, else the
                // first segment of the relative path, and never enable the object audit trail
                // link.
                if (item is IProcedure)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = GetNameByRelativePath(Uri.UnescapeDataString(logEntry.RelativePath));
                    m_DisplayName = RemoveExtension(m_ItemName);
                }

                m_DisplayType = GetLocalizedType(typeof(IProcedureSample));
                m_ItemImageKey = ImageKey_EWorkflow;
                m_Operation = GetOperation(logEntry, true);
                m_IsComparable = true;
                m_IsRestorable = true;
            }
            else if (logEntry.ItemType == typeof(IInjectionQueryDataItem))
            {
                if (item is IInjectionQueryDataItem)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = GetNameByRelativePath(Uri.UnescapeDataString(logEntry.RelativePath));
                    m_DisplayName = RemoveExtension(m_ItemName);
                }

                m_Operation = GetOperation(logEntry, true);
                m_DisplayType = GetLocalizedType(typeof(IInjectionQueryDataItem));
                m_ItemImageKey = ImageKey_InjectionQuery;
            }
            else if (logEntry.ItemType == typeof(IAssociatedFile))
            {
                if (item is IAssociatedFile)
                {
                    m_ItemName = item.Name;
                    m_DisplayName = m_ItemName;
                }
                else
                {
                    m_ItemName = Uri.UnescapeDataString(logEntry.RelativePath);
                    m_DisplayName = RemoveExtension(m_ItemName);
                    m_CanShowObjectAudittrail = true;
                }

                // Associated files are stored with a trailing ".file"; that is cut first so the
                // real extension shows. For example "notes.txt.file" gives ".txt", which is used
                // both in the display type text and as the image key.
                string extension = Path.GetExtension(RemoveFileExtension(m_ItemName));
                m_DisplayType = string.Format(CultureInfo.CurrentCulture, Properties.Resources.AssociatedFileWithExtension, extension);
                m_ItemImageKey = extension;

                m_Operation = GetOperation(logEntry, false);
            }
            else if (logEntry.ItemType == typeof(ICm6HistoryEntry))
            {
                m_ItemName = item.Name;
                m_DisplayName = m_ItemName;

                m_ItemImageKey = ImageKey_Cm6HistoryEntry;
                // This operation text is a literal and is not localized, unlike the other
                // branches.
                m_Operation = "Imported";
                m_DisplayType = GetLocalizedType(item.GetType());
                m_CanShowObjectAudittrail = true;
                m_IsComparable = false;
                m_IsRestorable = false;
            }

            // Applied after the type branches so that no deleted item offers a link to its own
            // audit trail.
            if (logEntry.Operation == ItemOperation.Deleted)
		    {
		        m_CanShowObjectAudittrail = false;
		    }

		    // Folders and procedures are never comparable or restorable, whatever their branch
		    // set.
		    if (item is IFolder || item is IProcedure)
		    {
		        m_IsComparable = false;
		        m_IsRestorable = false;
		    }

		    // The signature is checked on the item, or on its parent when the item is not signable
		    // itself.
		    var isignableItem = item as ISignableItem;

		    if (isignableItem == null)
		    {
		        isignableItem = item.Parent as ISignableItem;
		    }

		    // For a chromatogram, a locked injection blocks restore, and the signature check moves
		    // to the owning sequence.
		    var chromatogram = item as IChromatogram;

		    if (chromatogram != null)
		    {
		        if (chromatogram.Injection.SingleInjectionLocked)
		        {
		            m_IsRestorable = false;
		            m_NotRestorableHint = Properties.Resources.NotRestorableHint_ChmInjectionLocked;
		        }

		        isignableItem = chromatogram.Sequence;
		    }

            // Each blocking check below overwrites the hint, so when several apply, the last one
            // that matches in this order is shown.
            if (isignableItem != null && isignableItem.ElectronicSignature.Status != SignatureStatus.NotSigned)
            {
                m_IsRestorable = false;
                m_NotRestorableHint = Properties.Resources.NotRestorableHint_SignedDataItem;
            }

            var injection = item as IInjection;

			if (injection != null && injection.SingleInjectionLocked)
            {
                m_IsRestorable = false;
                m_NotRestorableHint = Properties.Resources.NotRestorableHint_LockedInjection;
            }

            // The sequence to check is the item, its parent, or the chromatogram's sequence, in
            // that order; any injection in it with SingleInjectionLocked blocks restore.
            var sequence = item as ISequence;

            if (sequence == null)
            {
                sequence = item.Parent as ISequence;
            }

            if (sequence == null && chromatogram != null)
            {
                sequence = chromatogram.Sequence;
            }

            if (sequence != null)
            {
                var injectionWithLockedChromatogram = sequence.Injections.FirstOrDefault(i => i.SingleInjectionLocked);

                if (injectionWithLockedChromatogram != null)
                {
                    m_IsRestorable = false;
                    m_NotRestorableHint = Properties.Resources.NotRestorableHint_SequenceWithLockedInjections;
                }
            }

            // Metadata, when present, replaces any name chosen above. For a sequence with an
            // injection name and an injection number other than -1 the name gets a suffix, so
            // "Seq" with number 3 and injection "Blank" becomes "Seq (#3 - Blank)".
            if (metaData != null)
		    {
		        m_DisplayName = metaData.DisplayName;

		        if (item is ISequence)
		        {
		            if (!string.IsNullOrEmpty(metaData.InjectionName) && metaData.InjectionNumber != -1)
		            {
		                m_DisplayName = string.Format(CultureInfo.CurrentCulture, "{0} (#{1} - {2})", m_DisplayName,
		                    metaData.InjectionNumber, metaData.InjectionName);
		            }
		        }
		    }
		    else
		    {
		        // Without metadata only chromatograms with MS extraction parameters get a computed
		        // display name from ChromatogramHelper.
		        if (chromatogram != null && chromatogram.Channel.MSSignalExtractionParameters != null)
		        {
		            m_DisplayName = ChromatogramHelper.GetChromatogramDisplayName(chromatogram);
		        }
		    }

		    // A relative path is stored only for items below the root object; for the root itself
		    // it stays null.
		    if (!m_RootAudittrailObjectUrl.Equals(m_AudittrailObjectUrl))
		    {
		        m_RelativeItemPath = GetRelativePath(m_RootAudittrailObjectUrl, m_AudittrailObjectUrl);
		    }
		}

		/// <summary>
		/// Builds a row for a different entry on the same item: the chained constructor runs with
		/// the source row's entry, then the entry and operation are replaced. RelatedEntries and
		/// every other field still come from the source entry. The number is one lower than the
		/// source's unless that is already 1 or less.
		/// </summary>
		internal AuditTrailBindingItem(AuditTrailBindingItem item, IItemAuditTrailEntry logEntry) :
			this(item.Parent, item.AudittrailObjectUrl, item.m_RootAudittrailObjectUrl, item.Number,
			item.Version, item.AuditTrailEntry)
		{
			m_LogEntry = logEntry;
			m_Operation = GetOperation(logEntry, false);
			if (item.Number > 1)
            {
                m_Number = item.Number - 1;
            }
		}

		[Browsable(false)]
		internal IItemAuditTrailEntry AuditTrailEntry
		{
			get
			{
				return m_LogEntry;
			}
		}

		/// <summary>
		/// the type of the item
		/// </summary>
		[Browsable(false)]
		internal Type ItemType
		{
			get
			{
				return m_ItemType;
			}
		}

	    [Browsable(false)]
	    internal IList<IItemAuditTrailEntry> RelatedEntries
	    {
	        get { return m_RelatedEntries; }
	    }

	    [Browsable(false)]
		internal long TransactionNumber
		{
			get
			{
				return m_LogEntry.TransactionNumber;
			}
		}

        [Browsable(false)]
        internal string ItemImageKey
        {
            get
            {
                return m_ItemImageKey;
            }
        }

        [Browsable(false)]
        internal bool CanShowObjectAudittrail
        {
            get
            {
                return m_CanShowObjectAudittrail;
            }
        }

		[Browsable(false)]
		internal bool HasDetails
		{
			get
			{
				return m_HasDetails;
			}
		}

        [Browsable(false)]
        internal bool HasPartialDetails
        {
            get
            {
                return m_HasPartialDetails;
            }
        }

        [Browsable(false)]
		internal bool CanHaveDetails
		{
			get
			{
				return m_CanHaveDetails;
			}
		}

		[Browsable(false)]
        internal bool IsComparable
        {
            get
            {
                return m_IsComparable;
            }
        }

		[Browsable(false)]
		internal string NotComparableHint
		{
			get
			{
				return m_NotComparableHint;
			}
		}

		[Browsable(false)]
		internal string NoDetailsHint
		{
			get
			{
				return m_NoDetailsHint;
			}
		}

        [Browsable(false)]
        internal bool IsRestorable
        {
            get
            {
                return m_IsRestorable;
            }
        }

        [Browsable(false)]
        internal string NotRestorableHint
        {
            get
            {
                return m_NotRestorableHint;
            }
        }

	    /// <summary>
	    /// The four Is... type checks below test the entry's logged ItemType, not the loaded item's
	    /// class.
	    /// </summary>
	    [Browsable(false)]
	    internal bool IsReportDefinition
	    {
            get
            {
                if (AuditTrailEntry.ItemType == typeof (IReportDefinition))
                {
                    return true;
                }

                return false;
            }	        
	    }

        [Browsable(false)]
        internal bool IsDataPresentationLayout
        {
            get
            {
                if (AuditTrailEntry.ItemType == typeof(IDataPresentationLayout))
                {
                    return true;
                }

                return false;
            }
        }

        [Browsable(false)]
		internal bool IsInstrumentMethod
	    {
            get
            {
                if (AuditTrailEntry.ItemType == typeof(IInstrumentMethod))
                {
                    return true;
                }

                return false;
            }	        
        }

        [Browsable(false)]
		internal bool IsChromatogram
	    {
            get
            {
                if (AuditTrailEntry.ItemType == typeof(IChromatogram))
                {
                    return true;
                }

                return false;
            }
        }

        [Browsable(false)]
        internal bool IsMSSignal
        {
            get
            {
                return m_IsMSSignal;
            }
        }

		[Browsable(false)]
		internal bool IsFolder
		{
			get
			{
				if (AuditTrailEntry.ItemType == typeof(IFolder) || AuditTrailEntry.ItemType == typeof(ISubFolder))
				{
					return true;
				}

				return false;
			}
		}


		/// <summary>
		/// Each merged child item once, with TotalNumber counting how often it was merged.
		/// </summary>
		internal IEnumerable<InvolvedItem> InvolvedItems
		{
            get { return m_InvolvedItems; }        
        }

        /// <summary>
        /// Merges the row's own entry, so its item counts among the involved items.
        /// </summary>
        internal void AddInvolvedItem()
		{
		    AddInvolvedItem(m_LogEntry);			
		}

        /// <summary>
        /// Merges one entry of the same transaction into this row. Null is ignored, related entries
        /// are kept unique, and for MS signal rows nothing more is recorded. Otherwise the entry
        /// type is remembered and the item is found by type plus name; a new pair starts at count 1
        /// and a known one is incremented. Two changed signals of one injection named UV and FLD
        /// give two items, while a second UV entry gives UV a count of 2.
        /// </summary>
        internal void AddInvolvedItem(IItemAuditTrailEntry logEntry)
        {
            if (logEntry == null)
            {
                return;
            }

            if (!m_RelatedEntries.Contains(logEntry))
            {
                m_RelatedEntries.Add(logEntry);
            }

            if (IsMSSignal) // don't show underlaying details
            {
                return;
            }

            var entryItemType = logEntry.ItemType;

            if (!m_InvolvedTypes.Contains(entryItemType))
                m_InvolvedTypes.Add(entryItemType);

            string entryItemName;

            // Without a relative path the entry is about the row's item, so the row's own name is
            // used.
            if (string.IsNullOrEmpty(logEntry.RelativePath))
            {
                entryItemName = m_ItemName;
            }
            else
            {
                entryItemName = Path.GetFileNameWithoutExtension(Uri.UnescapeDataString(logEntry.RelativePath));
            }

            var involvedItem = m_InvolvedItems.FirstOrDefault(item => item.Type == entryItemType
                                                                    && item.Name == entryItemName);

            if (involvedItem == null)
            {
                var displayType = GetLocalizedType(entryItemType);

                involvedItem = new InvolvedItem(entryItemType, displayType, entryItemName);

                m_InvolvedItems.Add(involvedItem);
            }
            else
            {
                involvedItem.TotalNumber += 1;
            }
        }

        /// <summary>
        /// Merges an item from another row by type plus name. A match is incremented by one,
        /// whatever the incoming TotalNumber; a new one is stored as the same instance, so both
        /// rows then share it.
        /// </summary>
        private void AddInvolvedItem(InvolvedItem item)
        {                       
            var involvedItem = m_InvolvedItems.FirstOrDefault(i => i.Type == item.Type
                                                               && i.Name == item.Name);

            if (involvedItem == null)
            {
                m_InvolvedItems.Add(item);
            }
            else
            {
                involvedItem.TotalNumber += 1;
            }
        }

        /// <summary>
        /// Only m_InvolvedItems is updated here; m_InvolvedTypes is not, so the Operation getter's
        /// type test sees only entries merged with AddInvolvedItem(IItemAuditTrailEntry).
        /// </summary>
        internal void AddInvolvedItems(IEnumerable<InvolvedItem> involvedItems)
        {
            foreach (var item in involvedItems)
            {
                AddInvolvedItem(item);
            }
        }

		/// <summary>
		/// Associated files carry their extension in DisplayType; this returns the plain
		/// associated-file text for them and DisplayType for every other type.
		/// </summary>
		internal string GetItemTypeWithoutFileExtension()
	    {
		    if (AuditTrailEntry.ItemType == typeof (IAssociatedFile))
		    {
		        return Properties.Resources.AssociatedFile;
		    }

		    return DisplayType;
	    }

        /// <summary>
        /// One when nothing has been merged yet; otherwise the number of distinct involved items of
        /// the entry's own type, which can be zero.
        /// </summary>
        private int NumberOfSameItemTypes
        {
            get { return m_InvolvedItems.Count > 0 ? m_InvolvedItems.Count(i => i.Type == m_LogEntry.ItemType) : 1; }
        }

        #region ICmFormattedSerializable members

        [Browsable(false)]
		public AuditTrailBindingList Parent
		{
			get
			{
				return m_Parent;
			}
		}

		[Browsable(false)]
		public Uri AudittrailObjectUrl
		{
			get
			{
				return m_AudittrailObjectUrl;
			}
		}

		[Browsable(false)]
		public Uri RootAudittrailObjectUrl
		{
			get
			{
				return m_RootAudittrailObjectUrl;
			}
		}

		public int Version
		{
			get
			{
				return m_Version;
			}
		}

		public string ItemName
		{
			get
			{
			    return m_ItemName;
			}
		}

	    public string DisplayName
	    {
	        get { return m_DisplayName; }
	    }

	    public string RelativeItemPath
		{
			get
			{
				return m_RelativeItemPath;
			}
		}

        public string DisplayType
        {
            get
            {
                return m_DisplayType;
            }
        }

        public int Number
		{
			get
			{
				return m_Number;
			}
          // Lets the owning list renumber rows after they are built.
          internal set { m_Number = value; }
		}

		public DateTimeOffset StartTime
		{
			get
			{
				return m_LogEntry.TransactionLogEntry.StartTime;
			}
		}

		public string User
		{
			get
			{
				return m_LogEntry.TransactionLogEntry.User.Name;
			}
		}

		/// <summary>
		/// With more than one involved item of the entry's type, the count is appended in
		/// parentheses. If several types are involved, and either no injection is among them or the
		/// entry is not a deletion, the operation is rebuilt from the entry without any sub-type
		/// suffix. For example, three changed injections on a sequence give the changed operation
		/// text followed by " (3)".
		/// </summary>
		public string Operation
		{
			get
			{
				var operation = m_Operation;

				if (NumberOfSameItemTypes > 1)
				{
                    // involved item count in Sequence parent transaction
					if (m_InvolvedTypes.Count > 1
                        && (!m_InvolvedTypes.Contains(typeof(IInjection)) || m_LogEntry.Operation != ItemOperation.Deleted))
                    {
                        operation = GetOperation(m_LogEntry, false) + " (" + NumberOfSameItemTypes.ToString() + ")";
                    }
                    else
                    {
                        operation = m_Operation + " (" + NumberOfSameItemTypes.ToString() + ")";
                    }
				}

				return operation;
			}
		}

		public string Comment
		{
			get
			{
				return m_Comment;
			}
		}

		/// <summary>
		/// Built on every read. A non-deleted injection entry shows only the description text.
		/// Otherwise, with more than one involved item, or a single signal, MS raw item or audit
		/// trail, the affected-items list is added after the description text. A deleted injection
		/// then gets a leading raw-data or no-raw-data note, depending on whether a signal or MS
		/// raw item was merged.
		/// </summary>
		public string AdditionalInfo
		{
			get
			{
				string additionalInfo;

				if (m_LogEntry.ItemType == typeof(IInjection) && m_LogEntry.Operation != ItemOperation.Deleted)
				{
					additionalInfo = m_AdditionalInfo;
				}
				else if (m_InvolvedItems.Count > 1 || (m_InvolvedItems.Count == 1
							&& (m_InvolvedItems[0].Type == typeof(ISignal)
							|| m_InvolvedItems[0].Type == typeof(IMSRawItem)
							|| m_InvolvedItems[0].Type == typeof(IAuditTrail))))
                {
                    var itemsDisplayText = GetInvolvedItemsDisplayText();

                    if (!string.IsNullOrEmpty(itemsDisplayText))
                    {
                        // The AffectedItems resource is a format string taking the joined list as
                        // its single argument.
                        itemsDisplayText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.AffectedItems, itemsDisplayText);
                    }

					if (string.IsNullOrEmpty(m_AdditionalInfo))
					{
						additionalInfo = itemsDisplayText;
					}
					else
					{
						additionalInfo = m_AdditionalInfo + " " + itemsDisplayText;
					}
				}
				else
				{
					additionalInfo = m_AdditionalInfo;
				}

				if (m_LogEntry.ItemType == typeof(IInjection) && m_LogEntry.Operation == ItemOperation.Deleted)
				{
					var isAdditionalInfoEmpty = string.IsNullOrEmpty(additionalInfo);

					if (!m_InvolvedItems.Any(i => i.Type == typeof(ISignal) || i.Type == typeof(IMSRawItem)))
                    {
                        if (string.IsNullOrEmpty(additionalInfo))
                        {
                            additionalInfo = Properties.Resources.NoRawDataContained;
                        }
                        else
                        {
                            additionalInfo = Properties.Resources.NoRawDataContained + ", " + additionalInfo;
                        }
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(additionalInfo))
                        {
                            additionalInfo = Properties.Resources.RawDataContained;
                        }
                        else
                        {
                            additionalInfo = Properties.Resources.RawDataContained + ", " + additionalInfo;
                        }
                    }

                    if (isAdditionalInfoEmpty && !string.IsNullOrEmpty(m_AdditionalInfo))
                    {
                        additionalInfo = string.Format(CultureInfo.CurrentCulture, "{0}, {1}",
                            additionalInfo, m_AdditionalInfo);
                    }
                }

                return additionalInfo;
			}
		}

		/// <summary>
		/// Lists involved items, except injections, as "Name (DisplayType - TotalNumber)" joined by
		/// ", "; a UV signal merged twice and an audit trail merged once give "UV (Signal - 2), AT
		/// (Audit Trail - 1)", with the localized type texts.
		/// </summary>
		private string GetInvolvedItemsDisplayText()
		{
			var sb = new StringBuilder();

			foreach (var item in m_InvolvedItems)
			{
			    if (item.Type != typeof (IInjection))
			    {
			        if (sb.Length != 0)
			        {
			            sb.Append(", ");
			        }

			        sb.Append(item.Name + " (" + item.DisplayType + " - " + item.TotalNumber.ToString() + ")");
			    }
			}

			return sb.ToString();
		}


        #endregion

        /// <summary>
        /// Returns the cached item at the row's object URL, or null when the cache has none.
        /// </summary>
        public IDataItem LoadAudittrailObject()
	    {
	        return LoadDataItem(m_AudittrailObjectUrl);
	    }

        /// <summary>
        /// Cache lookup only; a URL that is not cached yields null and nothing is loaded.
        /// </summary>
        internal static IDataItem LoadDataItem(Uri url)
        {
            IDataItem item;

            if (!ItemCache.TryGetItem(url, out item))
            {
                return null;
            }

            return item;
        }

		/// <summary>
        /// The methods are using transaction to be able to get the item of a certain version.
        /// </summary>
		/// <returns>The item itself.</returns>
    	public IDataItem LoadVersion()
	    {
            // Reads the item as it was at this row's transaction. A cached item under the
            // versioned URL is used first. Otherwise the current object is asked for
            // GetVersion(Version), except for sequences, where only chromatogram entries are
            // allowed. Signals are swapped for their chromatogram, and null is returned when no
            // version is found.
            IDataItem item = null;

			string dataItemUrl = GetDataItemUrlOfVersion();

		    Uri uriOfDataItem = new Uri(dataItemUrl);

            // If item was already loaded regardless of transaction, take the item from the cache
		    if (ItemCache.Exists(uriOfDataItem))
		    {
		        item = ItemCache.GetItem(uriOfDataItem);
		    }
            else
            {
                // try to find the version
                var currentItem = LoadAudittrailObject();

                if (currentItem != null && ((!(currentItem is ISequence)) || AuditTrailEntry.ItemType == typeof(IChromatogram)))                
                {
                    item = currentItem.GetVersion(Version);
                }
            }

			if (item is ISignal)
			{
				item = GetChromatogramInsteadSignal(item);
			}

			return item;
        }

        /// <summary>
	    /// The methods are using transaction to be able to get the item of a certain version.
	    /// </summary>
	    /// <returns>The item itself.</returns>
	    public IDataItem LoadPreviousVersion()
        {
            IDataItem item = null;

            // Only parent items are handled; any other object yields null.
            var auditTrailObject = LoadAudittrailObject() as IParentItem;

            if (auditTrailObject != null)
            {
                // Version 1 has no predecessor, so version 1 itself is returned.
                if (Version == 1)
                {
                    item = auditTrailObject.GetVersion(Version);
                }
                else
                {
                    var parentItem = auditTrailObject.GetVersion(Version - 1) as IParentItem;

                    if (parentItem != null)
                    {
                        // In the parent's previous version the child is looked up by the row's
                        // item name without extension and by the entry's item type; if no child
                        // matches, item stays null.
                        parentItem.Children.TryGetValue(RemoveExtension(ItemName), AuditTrailEntry.ItemType, ParentChildRelationType.Any, out item);
                    }
                }
            }

			if (item is ISignal)
			{
				item = GetChromatogramInsteadSignal(item);
			}
			return item;
	    }
	   
		/// <summary>
		/// Returns the cached item at the current (unversioned) URL, or null when it is not cached;
		/// signals are swapped for their chromatogram.
		/// </summary>
		public IDataItem LoadCurrentVersion()
		{
		    var dataItemUrl = GetDataItemUrlOfCurrentVersion();

		    var uriOfDataItem = new Uri(dataItemUrl);

			if (!ItemCache.Exists(uriOfDataItem))
			{
				return null;
			}

		    var item = ItemCache.GetItem(uriOfDataItem);
            
			if (item is ISignal)
			{
				item = GetChromatogramInsteadSignal(item);
			}

			return item;
		}

	    /// <summary>
	    /// Appends "?transaction=" and the transaction number to the current-version URL, for
	    /// example "...?transaction=42". Folders, procedures and injection queries get the bare
	    /// URL. When the object is not cached, the null item matches none of those types, so the
	    /// query is added.
	    /// </summary>
	    public string GetDataItemUrlOfVersion()
	    {
            var dataItemUrl = new StringBuilder( GetDataItemUrlOfCurrentVersion() );

            /*
             * All transactions are stored in respect to one data item. So if the a data item is
             * supposed to be loaded by its url, get the url of the data item without any transactions
             */
            int idx = dataItemUrl.ToString().IndexOf("?transaction=");

            if (idx >= 0)
            {
                dataItemUrl.Remove(idx, dataItemUrl.Length - idx);
            }

            var item = LoadAudittrailObject();

            /*
             * Add the transaction number unless the item is a folder, a procedure or an injection query.
             */
            if (!(item is IFolder || item is IProcedure || item is IInjectionQueryDataItem))
            {
                dataItemUrl.Append("?transaction=" + TransactionNumber);
            }
	     
            return dataItemUrl.ToString();
	    }

        /// <summary>
        /// Gets the url of the current version of the item.
        /// </summary>
        /// <returns type="string">The url as string.</returns>
        private string GetDataItemUrlOfCurrentVersion()
	    {
	        // Joins the object URL and the entry's relative path and removes any "?transaction="
	        // query. Injection entries and entries without a relative path use the object URL
	        // alone.
	        string relativePath;

            if (!string.IsNullOrEmpty(AuditTrailEntry.RelativePath) && AuditTrailEntry.ItemType != typeof(IInjection))
	        {
                var auditTrailObject = LoadAudittrailObject();

                // Spectral library entries always point at the library object itself.
                if (auditTrailObject is ISpectraLibrary)
                {
                    relativePath = string.Empty;
                }
                else
                {
                    // Procedure children sit below the procedure's sequence definition, so that
                    // segment is put before the relative path.
                    if (auditTrailObject is IProcedure)
                    {
                        relativePath = "/SequenceDefinition.seqdef/" + AuditTrailEntry.RelativePath;
                    }
                    else
                    {
                        relativePath = "/" + AuditTrailEntry.RelativePath;
                    }

                    // A library spectrum path is cut back to its parent by dropping everything
                    // from the last slash, so "/LibA/Spec7" becomes "/LibA".
                    if (AuditTrailEntry.ItemType == typeof(ILibrarySpectrum))
                    {
	                    var lidx = relativePath.LastIndexOf( "/" );

                        if (lidx >= 0)
                        {
                            relativePath = relativePath.Substring(0, lidx);
                        }
                    }
                }
	        }
	        else
	        {
	            relativePath = string.Empty;
	        }

	        var uriOfDataItem = new StringBuilder();

	        uriOfDataItem.Append(AudittrailObjectUrl.AbsoluteUri);
	        uriOfDataItem.Append(relativePath);

	        string uriOfDataItemString = uriOfDataItem.ToString();

	        // The query is cut only when it does not start the string, that is when idx is greater
	        // than zero.
	        var idx = uriOfDataItemString.IndexOf("?transaction=");

	        if (idx > 0)
	        {
	            uriOfDataItemString = uriOfDataItemString.Substring(0, idx);
	        }

	        return uriOfDataItemString;
	    }

	    /// <summary>
	    /// Returns the signal's chromatogram, or the argument unchanged when it is not a signal,
	    /// null included.
	    /// </summary>
	    private IDataItem GetChromatogramInsteadSignal(IDataItem dataItem)
		{
			var signal = dataItem as ISignal;

			if (signal == null)
			{
				return dataItem;
			}

	        return signal.Chromatogram;
	    }

		/// <summary>
		/// Cuts the text from the last dot: "a.b.c" gives "a.b", while ".hidden" and names without
		/// a dot are returned unchanged because idx must be greater than zero.
		/// </summary>
		private static string RemoveExtension(string fileName)
		{
			var idx = fileName.LastIndexOf(".");

			if (idx > 0)
			{
				fileName = fileName.Substring(0, idx);
			}

			return fileName;
		}

		/// <summary>
		/// Cuts from the last ".file": "notes.txt.file" gives "notes.txt"; text that begins with
		/// ".file" or lacks it is returned unchanged.
		/// </summary>
		internal static string RemoveFileExtension(string associatedFileName)
		{
			var idx = associatedFileName.LastIndexOf(".file");

			if (idx > 0)
			{
				associatedFileName = associatedFileName.Substring(0, idx);
			}

			return associatedFileName;
		}

		/// <summary>
		/// Maps an item interface type to its registered type id and returns that id's localized
		/// description.
		/// </summary>
		private static string GetLocalizedType(Type itemType)
		{
			var itemTypeInfo = ItemTypeCollection.KnownTypes[itemType];
			return ContainedObjectType.GetTypeIdDescription(itemTypeInfo.ItemTypeId);
		}

		/// <summary>
		/// Converts the operation enum through its TypeDescriptor converter. Values the converter
		/// reports as invalid give the ItemOperation_Unknown text. With isSubType the localized
		/// entry type is appended after a space.
		/// </summary>
		private static string GetOperation(IItemAuditTrailEntry logEntry, bool isSubType)
		{
			var operation = new StringBuilder();

			var convert = TypeDescriptor.GetConverter(typeof(ItemOperation));

			if (convert.IsValid(logEntry.Operation))
			{
				operation.Append(convert.ConvertToString(logEntry.Operation));

				if (isSubType)
				{
					operation.Append(" " + GetLocalizedType(logEntry.ItemType));
				}
			}
			else
			{
				operation.Append(Properties.Resources.ItemOperation_Unknown);
			}

			return operation.ToString();
		}

		/// <summary>
		/// Same conversion for a bare operation value, with no type suffix.
		/// </summary>
		private static string GetOperation(ItemOperation itemOperation)
		{
		    var operation = new StringBuilder();

			var convert = TypeDescriptor.GetConverter(typeof(ItemOperation));

			if (convert.IsValid(itemOperation))
			{
                operation.Append(convert.ConvertToString(itemOperation));
			}
			else
			{
				operation.Append(Properties.Resources.ItemOperation_Unknown);
			}

			return operation.ToString();
		}

		/// <summary>
		/// Returns the text before the first slash, so "LibA/Spec7" gives "LibA"; without a slash,
		/// or with one at position 0, the input is returned whole.
		/// </summary>
		private static string GetNameByRelativePath(string relPath)
		{
			var name = relPath;

			var idx = name.IndexOf("/");

			if (idx > 0)
			{
				return name.Substring(0, idx);
			}

			return relPath;
		}

		/// <summary>
		/// Compares the two arguments only, not this instance: display name, display type, comment,
		/// additional info and item name ordinally, plus operation text and version. The Operation
		/// and AdditionalInfo getters run again for each side, so merged involved items take part
		/// in the result.
		/// </summary>
		internal bool IsEqual(AuditTrailBindingItem itemA, AuditTrailBindingItem itemB)
		{
		    if ( string.Equals ( itemA.DisplayName, itemB.DisplayName, StringComparison.Ordinal )
		         && string.Equals ( itemA.DisplayType, itemB.DisplayType, StringComparison.Ordinal )
                 && string.Equals(itemA.Comment, itemB.Comment, StringComparison.Ordinal)
                 && string.Equals(itemA.AdditionalInfo, itemB.AdditionalInfo, StringComparison.Ordinal)
                 && string.Equals(itemA.ItemName, itemB.ItemName, StringComparison.Ordinal)
		         && itemA.Operation == itemB.Operation
		         && itemA.Version == itemB.Version 
		    )
		    {
		        return true;
		    }
		    return false;
		}
		/// <summary>
		/// Gets the relative path of a child url to the parent url.
		/// </summary>
		/// <param name="parentUrl">The url of the parent.</param>
		/// <param name="childUrl">The url of the child.</param>
		/// <returns>The relative path of the child url.</returns>
		internal static string GetRelativePath(Uri parentUrl, Uri childUrl)
		{
			// Both URLs are unescaped first so that escaped and plain characters match when the
			// parent text is removed from the child.
			string childUrlString = Uri.UnescapeDataString(childUrl.AbsoluteUri);

			string parentUrlString = Uri.UnescapeDataString(parentUrl.AbsoluteUri);

		    // Every occurrence of the parent text is removed, not only a leading one. Slashes are
		    // then trimmed at both ends and the extension is dropped, so a child
		    // ".../Seq1/Inj1.inj" under ".../Seq1" gives "Inj1".
		    string relativePath = childUrlString.Replace(parentUrlString, string.Empty);

			//remove last slash, first slash is already removed
			if (relativePath.Last() == '/')
			{
				relativePath = relativePath.Substring(0, relativePath.Length - 1);
			}

			if (relativePath.First() == '/')
			{
				relativePath = relativePath.Substring(1, relativePath.Length - 1);
			}

            //remove file extension
		    string extension = Path.GetExtension(relativePath);
		    // Replace drops each occurrence of the extension text, including any earlier in the
		    // path.
		    if (!string.IsNullOrEmpty(extension))
		    {
		        relativePath = relativePath.Replace(extension, string.Empty);
		    }

            return relativePath;
		}

        /// <summary>
        /// Writes nine columns in a fixed order, each with a localized label, its value and an
        /// invariant key. Number, version and time are formatted with the current culture, and an
        /// empty display name is replaced by the EmptyName resource text.
        /// </summary>
        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_Number_DisplayName, Number.ToString(CultureInfo.CurrentCulture), "Number");
            
            string displayName = DisplayName;

            if (string.IsNullOrEmpty(displayName))
            {
                displayName = Properties.FormattedSerializationResources.AuditTrailBindingItem_EmptyName;
            }
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_Name_DisplayName, displayName, "Name");            
            
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_Type_DisplayName, DisplayType, "Type");
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_Version_DisplayName, Version.ToString(CultureInfo.CurrentCulture), "Version");            
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_DateTime_DisplayName, StartTime.ToString(CultureInfo.CurrentCulture), "DateTime");
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_Operator_DisplayName, User, "Operator");
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_Operation_DisplayName, Operation, "Operation");            
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_SystemInfo_DisplayName, AdditionalInfo, "Additional Information");            
            target.WriteProperty(Properties.FormattedSerializationResources.AuditTrailBindingItem_Comment_DisplayName, Comment, "Comment");            
        }

        /// <summary>
        /// One merged child item, identified by type plus name, with the localized type text used
        /// in the affected-items list.
        /// </summary>
        internal class InvolvedItem
        {
            public Type Type { get; private set; }

            public string DisplayType { get; private set; }            

            public string Name { get; private set; }

            /// <summary>
            /// Starts at 1 in the constructor and is raised by one for each further merge of the
            /// same type and name.
            /// </summary>
            public int TotalNumber { get; set; }

            public InvolvedItem(Type itemType, string itemDisplayType, string itemName)
            {
                Type = itemType;
                DisplayType = itemDisplayType;
                Name = itemName;
                TotalNumber = 1;
            }
        }
    }
}
