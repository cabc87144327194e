namespace Mivotor.Chromeleon.Data.Cache
{
   using System;
   using System.Collections;
   using System.Collections.Generic;

   /// <summary>
   /// A hard-coded collection of known ghost base types.
   /// </summary>
   /// <remarks>
   /// An instance of this type is supposed to be a read-only collection.
   /// </remarks>
   internal class GhostTypeCollection : IEnumerable<GhostType>
   {
      //--------------------------------------------------------------------------------
      // Private Constants and Statics
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Holds the singleton instance of the collection of known ghost types.
      /// </summary>
      private static GhostTypeCollection s_KnownTypes;

      //--------------------------------------------------------------------------------
      // fields
      //--------------------------------------------------------------------------------

      /// <summary>
      /// The internal dictionary of ghost types, indexed by their class types.
      /// </summary>
      private readonly Dictionary<Type, GhostType> m_TypeDictionary;

      /// <summary>
      /// The internal dictionary of ghost types, indexed by their id's.
      /// </summary>
      private readonly Dictionary<GhostTypeId, GhostType> m_IdDictionary;

      /// <summary>
      /// Construct an instance for a given collection of types.
      /// </summary>
      /// <param name="types">
      /// The ghost types to be contained in the collection.
      /// </param>
      private GhostTypeCollection(IEnumerable<GhostType> types)
      {
         this.m_IdDictionary = new Dictionary<GhostTypeId, GhostType>();
         this.m_TypeDictionary = new Dictionary<Type, GhostType>();

         foreach (GhostType ghostType in types)
         {
            // Duplicate ids or duplicate class types throw ArgumentException and the collection is
            // not created.
            this.m_IdDictionary.Add(ghostType.TypeId, ghostType);
            this.m_TypeDictionary.Add(ghostType.ClassType, ghostType);
         }
      }

      //--------------------------------------------------------------------------------
      // Private Statics and Constants
      //--------------------------------------------------------------------------------

      /// <summary>
      /// An object used for synchronized access to the singleton instance.
      /// </summary>
      private static readonly object s_KnownTypesLock = new object();

      //--------------------------------------------------------------------------------
      // Public Properties
      //--------------------------------------------------------------------------------
      
      /// <summary>
      /// Gets a singleton instance of the collection of known ghost base types.
      /// </summary>
      public static GhostTypeCollection KnownTypes
      {
         get
         {
            // Double-checked locking builds the collection once. A failure while creating it
            // leaves the field null, so the next call tries again.
            if (s_KnownTypes == null)
            {
               lock (s_KnownTypesLock)
               {
                  if (s_KnownTypes == null)
                  {
                     // Creation loads assemblies through GhostType and can throw TypeLoadException
                     // or a file-load exception.
                     s_KnownTypes = CreateKnownTypes();
                  }
               }
            }

            return s_KnownTypes;
         }
      }

      /// <summary>
      /// Gets the GhostType with the given type.
      /// </summary>
      /// <param name="type">
      /// The type of the requested <see cref="GhostType"/>.
      /// </param>
      /// <returns>
      /// The <see cref="GhostType"/> with the given type or a KeyNotFoundException.
      /// </returns>
      public GhostType this[Type type]
      {
         get
         {
            // An unknown type throws KeyNotFoundException; there is no try-get variant.
            return this.m_TypeDictionary[type];
         }
      }

      /// <summary>
      /// Gets the GhostType with the given id.
      /// </summary>
      /// <param name="id">
      /// The id of the requested <see cref="GhostType"/>.
      /// </param>
      /// <returns>
      /// The <see cref="GhostType"/> with the given id or a KeyNotFoundException.
      /// </returns>
      public GhostType this[GhostTypeId id]
      {
         get
         {
            return this.m_IdDictionary[id];
         }
      }

      //--------------------------------------------------------------------------------
      // Public Methods
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Get the GhostType enumerator.
      /// </summary>
      /// <returns>
      /// A <see cref="GhostType"/> enumerator.
      /// </returns>
      public IEnumerator<GhostType> GetEnumerator()
      {
         // Enumeration follows the type dictionary, which holds the same entries as the id
         // dictionary.
         return this.m_TypeDictionary.Values.GetEnumerator();
      }

      /// <summary>
      /// Get the generic enumerator.
      /// </summary>
      /// <returns>
      /// A generic enumerator.
      /// </returns>
      IEnumerator IEnumerable.GetEnumerator()
      {
         return this.GetEnumerator();
      }

      //--------------------------------------------------------------------------------
      // Private Methods
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Creates a collection of all known ghost types.
      /// </summary>
      /// <returns>
      /// A GhostTypeCollection containing all known ghost base types.
      /// </returns>
      private static GhostTypeCollection CreateKnownTypes()
      {
         var types = new List<GhostType>();

         // Add ghost types:
         types.Add(new GhostType("Mivotor.Chromeleon.Data.GhostSignal", "Mivotor.DataAccess", GhostTypeId.Signal));

         // The collection takes a snapshot of the list, so it cannot be changed after
         // construction.
         return new GhostTypeCollection(types);
      }
   } // class
} // namespace
