namespace Mivotor.Chromeleon.Data.DataItems
{
   using Mivotor.Chromeleon.Data.Common;

   /// <summary>
   /// Holds the Name of a new DataVault as well as all the Data needed to create this new DataVault  
   /// </summary>
   public class DetailsDataVaultPackage
   {
      //--------------------------------------------------------------------------------
      // Fields
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Gets or sets the WCF contract used to create a new Vault from a SieveVault (which is determined by its URI (TransferData.Source)).
      /// </summary>
      public DataVaultTransferData TransferData { get; set; }

      /// <summary>
      /// Gets or sets the WCF contract Data used to create a new Vault in the case of a Versionvault backup (e.g. imported from chromeleon 6.8).
      /// </summary>
      public VersionTransferData VersionTransferData { get; set; }

      /// <summary>
      /// Gets or sets the Name of the new Vault.
      /// </summary>
      public string Name { get; set; }
   } // class
} // namespace
