using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.Data
{
    // What the data access of the older data system asks of a signature it brings over: the last
    // signer, and the binary signatures made anew over the item's data as this data vault holds it.
    public partial class ElectronicSignature
    {
        /// <summary>
        /// The log entry of the highest signed step (approve, then review, then submit); null for an
        /// unsigned item.
        /// </summary>
        public ITransactionLogEntry GetLogEntryOfHighestSignatureState()
        {
            return KnownStates.Reverse().Select(GetLogEntry).FirstOrDefault(entry => entry != null);
        }

        /// <summary>
        /// Makes the binary signatures of the signed steps anew over the item's data as it is now
        /// (an item copied from another data source brings its steps, but signatures made over that
        /// source's data): the signers and transactions of the steps stay. Stored with the next save.
        /// </summary>
        public void RecreateElectronicSignatures()
        {
            CheckNoPendingOperation();
            if (m_Status == SignatureStatus.None)
            {
                return;
            }
            m_Item.UpdateVersionedDataHash(null);
            byte[] dataHash = m_Item.BaseData.DataHash;
            var entries = new Dictionary<SignatureStates, PackedEntry>();
            foreach (SignatureStates state in KnownStates.Where(IsSigned))
            {
                ITransactionLogEntry logEntry = GetLogEntry(state);
                if (logEntry == null)
                {
                    throw new DataException(ErrorMessages.MissingSignatureTransaction);
                }
                entries[state] = new PackedEntry(Brimerel.Chromeleon.ProductInfo.DataLayerVersion,
                    ComputeSignatureValue(dataHash, state, logEntry.Id, logEntry.User == null ? System.Guid.Empty : logEntry.User.Id));
            }
            m_PackedSignature = Pack(entries);
            m_Item.SetChanged(ItemPropertyCategories.SignStatus);
        }
    }
}
