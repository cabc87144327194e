using System;
using Brimerel.Chromeleon;

namespace Mivotor.Chromeleon.Data.Common
{
  /// <summary>
  /// Version compatibility rules.
  /// </summary>
  class VersionCompatibility
  {

    /// <summary>
    /// The compaction rules are added first; rules loaded later by UpdateFromDatabase are added
    /// after them.
    /// </summary>
    public VersionCompatibility()
    {
      this.ApplicationCompatibility = new VersionCompatibilityManager();
      this.SchemaCompatibility = new VersionCompatibilityManager();


      // Add the pre-defined rules that represent support for compaction.
      //    The rules are simple: they just indicate that the ChromatogramData/InjectionData for 
      // any version that has cache data supports forward compatibility for all operations. That is, the newer application
      // versions can read, write, ... the data for the versions that have cache data.

      VersionCompatibilityRule chromatogramRule = new VersionCompatibilityRule(ItemTypeId.Chromatogram,
                                      SchemaVersions.VersionWithCacheData,
                                      SchemaVersions.VersionWithCacheData,
                                      VersionCompatibilityDirection.Forward,
                                      VersionCompatibilityOperations.All);
      VersionCompatibilityRule injectionRule = new VersionCompatibilityRule(ItemTypeId.Injection,
                                      SchemaVersions.VersionWithCacheData,
                                      SchemaVersions.VersionWithCacheData,
                                      VersionCompatibilityDirection.Forward,
                                      VersionCompatibilityOperations.All);
      this.ApplicationCompatibility.AddRule(chromatogramRule);
      this.ApplicationCompatibility.AddRule(injectionRule);

    }

    /// <summary>
    /// An object that composes rules related to the Chromeleon application.
    /// </summary>
    public VersionCompatibilityManager ApplicationCompatibility { get; private set; }

    /// <summary>
    /// An object that composes rules related to the Chromeleon database.
    /// </summary>
    public VersionCompatibilityManager SchemaCompatibility { get; private set; }

    /// <summary>
    /// Update the compatibility manager objects based on information in the database.
    /// </summary>
    /// <param name="commandManager">An instance of a database command manager that can be used to interact with the database.</param>
    /// <param name="schemaVersion">Only load the compatibility information if the schema version is higher than when the compatibility 
    /// support rule was added to the database.</param>
    /// <returns>True if the compatibility rules have been reverted to the current application version.</returns>
    public bool UpdateFromDatabase(Server.CommandManager commandManager, Version schemaVersion)
    {
      // Stays false whenever the schema is older than the compatibility table, or not the most
      // recent version.
      bool versionIsCurrentApplicationVersion = false;
      // Only load the compatibility information if the schema version is higher than when the compatibility information was added.
      if (schemaVersion >= SchemaVersions.VersionWithCompatibilityTable)
      {
        // Map the database compatibility rules to their respective managers.
        var compatiblityMapper = new VersionCompatibilityMapper(commandManager);
        // Loaded before the version check because the rule scan below inspects them.
        var rules = compatiblityMapper.Load();

        // Check to see if before we insert the compatibility rules
        // whether they set the database to the latest Chromeleon compatibility 
        if (schemaVersion == SchemaVersions.RecentVersion)
        {
          versionIsCurrentApplicationVersion = true;
          // The version is the latest version of the Chromeleon application. Might have to 
          // override what is in the database. Look for a rule that disables the use of the Chromeleon 7.2 DataLayer versions.
          foreach (var rule in rules.ApplicationToItemRules)
          {
            // Only the first matching rule is considered; the loop stops whether or not it
            // disables current use.
            if (rule.Obsolete == true &&
                rule.Direction == VersionCompatibilityDirection.Backward &&
                rule.ItemTypeId == ItemTypeId.DataSource &&
                rule.ItemTypeVersion == SchemaVersions.RecentVersion)
            {
              // This is a rule that disables the use of the Chomeleon 7.2 DataLayer.
              if (rule.ReferenceVersion >= ProductInfo.DataLayerVersion)
              {
                // Has the rule been disabled?
                versionIsCurrentApplicationVersion = false;
              }
              break;
            }
          }
          // The database rules are replaced entirely by the built-in current rules, not merged
          // with them.
          if (versionIsCurrentApplicationVersion)
          {
            // Now insert the compatibility rules that allow 7.2 data to be used by this Chromeleon version.
            rules = VersionCompatibilityRules.Current;
          }
        }


        // For Applications add application to Item rules.
        foreach (var appRule in rules.ApplicationToItemRules)
        {
          this.ApplicationCompatibility.AddRule(appRule);
        }

        // For Schemas add schema to Item rules.
        foreach (var schemaRule in rules.SchemaToItemRules)
        {
          this.SchemaCompatibility.AddRule(schemaRule);
        }

      }
      return versionIsCurrentApplicationVersion;
    }

    /// <summary>
    /// Given the application version and item version ensure that the compatibility allows items of the
    /// item version to be deleted.
    /// </summary>
    public void CheckDeleteCompatibility(ItemTypeId itemType, string contextItemName, Version itemTypeVersion)
    {
      if (contextItemName == null)
      {
        throw new ArgumentNullException("contextItemName");
      }
      if (itemTypeVersion == null)
      {
        throw new ArgumentNullException("itemTypeVersion");
      }

      Version requiredVersion;
      string message;
      // Checked only against application rules, with this data layer's version as the reference
      // version.
      bool isDeleteAllowed = this.IsOperationCompatible(itemType, itemTypeVersion, ProductInfo.DataLayerVersion, VersionCompatibilityOperations.Delete, this.ApplicationCompatibility, out requiredVersion, out message);
      if (!isDeleteAllowed)
      {
        // A compatibility message supplied by a rule takes precedence over the default message.
        if (string.IsNullOrEmpty(message)) // Use a default message.
        {
          message = string.Format(System.Globalization.CultureInfo.CurrentCulture, ErrorMessages.CannotDeleteAppIncompatibleItemVersion, contextItemName, requiredVersion);
        }
        throw new DataCompatibilityException(message);
      }
    }

    /// <summary>
    /// Determine if the operation is permitted for the item based on the reference (usually the Chromeleon application that is referencing the 
    /// item type).
    /// </summary>
    /// <param name="requiredVersion">Return an alternate version of the reference (e.g., the application version) that must be used to permit the operation.</param>
    /// <param name="compatibilityManager">The compatibility manager to use to determine the whether the operation is allowed (e.g., whether it is an application compatibility, schema compatibility rule.</param>
    /// <param name="message">A message describing why the operation is not allowed.</param>
    private bool IsOperationCompatible(ItemTypeId itemType, Version itemVersion, Version referenceVersion, VersionCompatibilityOperations operation, VersionCompatibilityManager compatibilityManager, out Version requiredVersion, out string message)
    {
      bool operationPermitted = true;
      VersionCompatibilityOperations permittedOps = compatibilityManager.GetCompatibility(itemType, itemVersion, referenceVersion);
      // Every requested flag must be permitted; a partial overlap counts as incompatible.
      if ((permittedOps & operation) != operation)
      {
        // Operation is not compatible. Although if bitmask binary or equals operator is used,
        // one of the operations may be present, we want to ensure all operations are present.
        operationPermitted = false;
        // The required version and message are looked up only on failure; on success both are
        // null.
        requiredVersion = compatibilityManager.GetRequiredReferenceVersion(itemType, itemVersion, referenceVersion, operation);
        message = compatibilityManager.GetRequiredReferenceVersionMessage(itemType, itemVersion, referenceVersion, operation);
      }
      else
      {
        requiredVersion = null;
        message = null;
      }

      return operationPermitted;
    }
  }
}
