/*
 * Describes one schema upgrade from an old to a new database version: the action that performs it
 * and whether it may run inside a transaction. The constructor rejects null versions and actions.
 * Execute only invokes the stored action.
 */
using System;

namespace Mivotor.Chromeleon.Data.Server {
  internal class UpgradeStep {
    private readonly Version m_OldVersion;
    private readonly Version m_NewVersion;
    private readonly Action m_UpgradeMethod;

    public UpgradeStep(Version oldVersion, Version newVersion, Action upgradeMethod,
      bool transactionAllowed = true) {
      if (oldVersion == null) {
        throw new ArgumentNullException(nameof(oldVersion));
      }

      if (newVersion == null) {
        throw new ArgumentNullException(nameof(newVersion));
      }

      if (upgradeMethod == null) {
        throw new ArgumentNullException(nameof(upgradeMethod));
      }

      m_OldVersion = oldVersion;
      m_NewVersion = newVersion;
      m_UpgradeMethod = upgradeMethod;
      TransactionAllowed = transactionAllowed;
    }

    public Version OldVersion => m_OldVersion;

    public Version NewVersion => m_NewVersion;

    /// <summary>
    /// Defaults to true. Steps that must run outside a transaction pass false.
    /// </summary>
    public bool TransactionAllowed { get; private set; }

    public void Execute() {
      UpgradeMethod();
    }

    private Action UpgradeMethod => m_UpgradeMethod;
  }
}
