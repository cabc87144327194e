namespace Mivotor.Chromeleon.Data.Cache
{
   using System;

   /// <summary>
   /// Defines the methods and properties that describe the access status of data vaults.
   /// </summary>
   public interface IAccessInfo
   {
      //--------------------------------------------------------------------------------
      // Properties
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Gets a value indicating whether the underlying data vault's resource has already been accessed.
      /// </summary>
      /// <returns>
      /// True if the underlying data vault's resource has already been accessed.
      /// </returns>
      bool IsAccessed { get; }

      /// <summary>
      /// Gets a value indicating whether data vault's resource is available.
      /// </summary>
      /// <returns>
      /// True if the underlying data vault's resource is available.
      /// </returns>
      bool IsAvailable { get; }

      /// <summary>
      /// Gets a value indicating whether the underlying data vault's resource is legacy.
      /// </summary>
      /// <returns>
      /// True if the underlying data vault's resource is legacy.
      /// </returns>
      bool IsLegacy { get; }

      /// <summary>
      /// Gets a value indicating whether data vault's resource is SQL Express-based.
      /// </summary>
      /// <returns>
      /// True if the underlying data vault's resource is SQL Express-based.
      /// </returns>
      bool IsSqlExpressBased { get; }

      /// <summary>
      /// Gets the time of the last update operation to the availability state for
      /// the underlying data vault's resource.
      /// </summary>
      DateTime LastUpdate { get; }
      
      /// <summary>
      /// Gets the last exception that occurred when trying to access the underlying
      /// data vault.
      /// </summary>
      Exception LastException { get; }
   }
} // namespace
