namespace Mivotor.Chromeleon.Data.Cache
{
   using System;
   using System.Reflection;


   /// <summary>
   /// Represents information about a known ghost base type for a non-persistable item type.
   /// </summary>
   internal class GhostType
   {
      //--------------------------------------------------------------------------------
      // Fields
      //--------------------------------------------------------------------------------

      /// <summary>
      /// The type of this ghost base type.
      /// </summary>
      private readonly Type m_ClassType;

      /// <summary>
      /// The id of the non-persistable item type this ghost base type is used for.
      /// </summary>
      private readonly GhostTypeId m_ItemTypeId;

      //--------------------------------------------------------------------------------
      // Constructors and Destructors
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Constructor with initializer parameters.
      /// </summary>
      /// <param name="className">
      /// The name of the class of the ghost base type.
      /// </param>
      /// <param name="classAssemblyName">
      /// The name of the ghost base type's assembly.
      /// </param>
      /// <param name="itemTypeId">
      /// The id of the non-persistable type the ghost is based on.
      /// </param>
      internal GhostType(string className, string classAssemblyName, GhostTypeId itemTypeId)
      {
         if (className == null)
         {
            throw new ArgumentNullException("className");
         }

         if (classAssemblyName == null)
         {
            throw new ArgumentNullException("classAssemblyName");
         }
         
         // Assembly and type loading below can throw; the id is set first but the object is lost
         // if either fails.
         this.m_ItemTypeId = itemTypeId;

         // Load the assembly in which the class is supposedly found:
         // Make a fully qualified name for the assembly, assuming that it is
         // located in the same location as this one.
         var assembly = Assembly.Load(MakeFullyQualifiedAssemblyName(classAssemblyName));

         // Now find the type of the class in the assembly:
         this.m_ClassType = assembly.GetType(className, true);
      }

      //--------------------------------------------------------------------------------
      // Public Properties
      //--------------------------------------------------------------------------------

      /// <summary>
      /// The type of this ghost base type.
      /// </summary>
      public Type ClassType
      {
         get 
         { 
            return this.m_ClassType;
         }
      }

      /// <summary>
      /// The id of the non-persistable item type this ghost base type is used for.
      /// </summary>
      public GhostTypeId TypeId
      {
         get 
         { 
            return this.m_ItemTypeId;
         }
      }

      //--------------------------------------------------------------------------------
      // Private Methods
      //--------------------------------------------------------------------------------

      /// <summary>
      /// Make a fully qualified name, made from the passed name and the values
      /// for the assembly we're running in.
      /// </summary>
      /// <param name="name">
      /// The name from which to construct the fully qualified name of an assembly.
      /// </param>
      /// <returns>
      /// The fully qualified name of the assembly.
      /// </returns>
      private static string MakeFullyQualifiedAssemblyName(string name)
      {
         // Only the public key token is copied; name version and culture are left unset in the
         // resulting name.
         var assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);
         var partialAssemblyName = new AssemblyName();
         partialAssemblyName.Name = name;
         partialAssemblyName.SetPublicKeyToken(assemblyName.GetPublicKeyToken());
         
         return partialAssemblyName.FullName;
      }
   } // class
} // namespace
