using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Common.Serialization;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data.Common.Commands
{
   /// <summary>
   /// Meta-class which captures the data required to request information
   /// on one item within a locking request (only AcquireLocks makes use of this).
   /// </summary>
   [CmDataContract]
   public abstract class ItemInfoBase
   {
      /// <summary>
      /// Stored through an adapter so that an enum value unknown to the reader can be recognised
      /// and mapped in the TypeId getter.
      /// </summary>
      [CmDataMember( MemberName = "ItemTypeId" )]
      [NotNull]
      private readonly EnumSerializationAdapter<ItemTypeId> m_ItemTypeId =
         new EnumSerializationAdapter<ItemTypeId>( ItemTypeId.None );

      protected ItemInfoBase( Guid id, [NotNull] string name, ItemTypeId typeId )
      {
         Id            = id;
         Name          = name;
         TypeId        = typeId;
      }

      protected ItemInfoBase()
      {}

      [CmDataMember]
      [NotNull]
      public string Name { get; set; }

      [CmDataMember( MemberName = "Id" )]
      public Guid Id { get; private set; }

      [CmDataMember( MemberName = "ClientTransactionNumber" )]
      public long ClientTransactionNumber { get; set; }

      /// <summary>
      /// Reads an unknown serialized enum value as None rather than passing it on.
      /// </summary>
      public ItemTypeId TypeId
      {
         get
         {
            var result = m_ItemTypeId.Value;
            if( ItemTypeId.UnknownEnumValue == result )
            {
               result = ItemTypeId.None;
            }
            return result;
         }
         set { m_ItemTypeId.Value = value; }
      }
   }

   /// <summary>
   /// As its name suggests, this meta-class represents everything that is common 
   /// to both a container item within a locking request, and it's locking result.
   /// </summary>
   [CmDataContract]
   [System.Diagnostics.DebuggerDisplay("{Name}")]
   public abstract class ParentItemInfo<TImpl> : ItemInfoBase
      // TImpl is self-referencing; otherwise we can't type the Children collection.
      where TImpl : ItemInfoBase
   {
      [CmDataMember( MemberName = "Children" )]
      [CanBeNull]
      private ItemInfoCollection<TImpl> m_Children;

      protected ParentItemInfo( Guid id, [NotNull] string name, ItemTypeId typeId )
         : base( id, name, typeId )
      {}

      protected ParentItemInfo()
      {}

      [NotNull]
      public ItemInfoCollection<TImpl> Children
      {
         // Created on first access so callers never see null, while an unused list stays null for
         // serialization.
         get { return m_Children ?? ( m_Children = new ItemInfoCollection<TImpl>() ); }
      }

      /// <summary>
      /// Returns true if there are children.
      /// </summary>
      public bool HasChildren { get { return null != m_Children && m_Children.Count > 0; } }
   }

   // Request data

   /// <summary>
   /// Meta-class which captures the data required to request information
   /// on one item within a locking request (only AcquireLocks makes use of this).
   /// </summary>
   [CmDataContract]
   public class AcquireCommandItem : ParentItemInfo<AcquireCommandItem>
   {
      [CmDataMember( MemberName = "AcquireType" )]
      private readonly EnumSerializationAdapter<AcquireType> m_AcquireType =
         new EnumSerializationAdapter<AcquireType>();

      private AcquireCommandItem()
      {}

      public AcquireCommandItem( Guid   identifier,       [NotNull] string itemName,
                                 long   txn,              ItemTypeId       typeId, AcquireType type )
         : base( identifier, itemName, typeId )
      {
         ClientTransactionNumber = txn;
         AcquireType             = type;
      }

      /// <summary>
      /// An unknown serialized value reads back as None.
      /// </summary>
      public AcquireType AcquireType
      {
         get
         {
            var result = m_AcquireType.Value;
            if( AcquireType.UnknownEnumValue == result )
            {
               result = AcquireType.None;
            }
            return result;
         }
         set { m_AcquireType.Value = value; }
      }
   }

   /// <summary>
   /// Most DataVault commands transmitted to a DataVault derive from 
   /// <see cref="CommandBase"/>; the exception is the BulkCommand (which
   /// exists for efficiency reasons).
   /// 
   /// Almost every command goes out with a requester identity, which
   /// embodies the isolation aspects targeted by this API.  Without
   /// it, there'd be no reason to concentrate isolation "check-ins" and
   /// "check-outs" (and the corresponding DataVault-side authorization section)
   /// in a "batch" called a transaction.
   ///
   /// This class is not aware of transactions, nor is any of the networking /
   /// serialization mechanics baked in.  Simply a place to capture what's 
   /// in the client's identity and provide a bit of command identification
   /// information.
   /// </summary>
   [CmDataContract]
   public class CommandBase
   {
      [CmDataMember( MemberName = "Requester" )]
      [NotNull]
      private LockingIdentity m_Requester;

      [CmDataMember( MemberName = "CommandId" )]
      private readonly Guid m_Id;

      /// <summary>
      /// Every command gets a new identifier, which results copy so a reply can be matched to its
      /// request.
      /// </summary>
      protected CommandBase( [NotNull] LockingIdentity identity )
      {
         Requester = identity;
         m_Id      = Guid.NewGuid();
      }

      /// <summary>
      /// Parameterless constructor for deserialization; the identifier and requester come from the
      /// serialized data.
      /// </summary>
      protected CommandBase()
      {}

      public Guid CommandId { get { return m_Id; } }

      public LockingIdentity Requester
      {
         get { return m_Requester; }
         private set { m_Requester = value; }
      }
   }

   // Result values

   /// <summary>
   /// Meta-class responsible for packaging return-response values destined for the 
   /// client requesting services of DataVaultProxy. This is not aware of transactions,
   /// nor is any of the networking / serialization mechanics are baked in.
   /// </summary>
   [CmDataContract]
   public class ResultBase
   {
      [CmDataMember( MemberName = "CommandId" )]
      private readonly Guid m_Id;

      [CmDataMember( MemberName = "ErrorCode" )]
      private readonly EnumSerializationAdapter<DataVaultError>
         m_ErrorCode = new EnumSerializationAdapter<DataVaultError>( DataVaultError.None );

      /// <summary>
      /// Copies the command identifier so the result can be matched to the command that produced
      /// it.
      /// </summary>
      public ResultBase( [NotNull] CommandBase command )
      {
         m_Id        = command.CommandId;
      }

      protected ResultBase()
      {}

      /// <summary>
      /// An unknown serialized error code reads as UnknownError, never as None, so it is not
      /// mistaken for success.
      /// </summary>
      public DataVaultError ErrorCode
      {
         get
         {
            var result = m_ErrorCode.Value;
            if( DataVaultError.UnknownEnumValue == result )
            {
               result = DataVaultError.UnknownError;
            }
            return result;
         }
         set { m_ErrorCode.Value = value; }
      }

      /// <summary>
      /// Result of <see cref="GetInfoCommand.HearBeatInterval"/> is reported back in this field.
      /// </summary>
      [CmDataMember]
      public double? HearBeatIntervalSec { get; set; }

      public Guid CommandId { get { return m_Id; } }

   }

   // Result value data

   [CmDataContract]
   public class AcquireLocksResult : ResultBase
   {
      [CmDataMember( MemberName = "ResultTree" )]
      [CanBeNull]
      private AcquireResultItem m_Tree;

      [CmDataMember( MemberName = "AcquireResultType" )]
      private readonly EnumSerializationAdapter<AcquireLocksResultType> 
         m_Result = new EnumSerializationAdapter<AcquireLocksResultType>( AcquireLocksResultType.Error );

      private AcquireLocksResult() : base()
      {}

      internal AcquireLocksResult( [NotNull] AcquireLocksCommand command,
                                   AcquireLocksResultType resultType )
         : base( command )
      {
         Result = resultType;
      }

      [CanBeNull]
      public AcquireResultItem Tree
      {
         get { return m_Tree; }
         set { m_Tree = value; }
      }

      /// <summary>
      /// An unknown serialized value also maps to Error.
      /// </summary>
      public AcquireLocksResultType Result
      {
         get
         {
            var result = m_Result.Value;
            if( AcquireLocksResultType.UnknownEnumValue == result )
            {
               result = AcquireLocksResultType.Error;
            }
            return result;
         }
         set { m_Result.Value = value; }
      }

      /// <summary>
      /// Only non-null if the request was refused due to locking contention.
      /// </summary>
      [CmDataMember]
      [CanBeNull]
      public LockingIdentity Owner { get; set; }
   }

   /// <summary>
   /// Subclassed from ParentItemInfo to ensure that the whole acquire command result
   /// data structure is a single tree.  
   /// </summary>
   [CmDataContract]
   public class AcquireResultItem: ParentItemInfo<AcquireResultItem>
   {
      [CmDataMember(MemberName = "ResultDetailLockedChildren")]
      [CanBeNull]
      private List<Guid> m_lockedChildren;

      [CmDataMember(MemberName = "ResultDetailStaleChildren")]
      [CanBeNull]
      private List<Guid> m_StaleChildren;

      [CmDataMember( MemberName = "AcquireResultItemType" )]
      [NotNull]
      private readonly EnumSerializationAdapter<AcquireResultItemType>
         m_Result = new EnumSerializationAdapter<AcquireResultItemType>( AcquireResultItemType.Undefined );

      private AcquireResultItem()
      {}

      /// <summary>
      /// Copies the identity, name, type and transaction number from the request item so the result
      /// tree mirrors the request tree. Children are not copied.
      /// </summary>
      public AcquireResultItem( [NotNull] AcquireCommandItem commandItem )
         : base( commandItem.Id, commandItem.Name, commandItem.TypeId )
      {
         ClientTransactionNumber = commandItem.ClientTransactionNumber;
      }


      /// <summary>
      /// An unknown serialized value reads as Undefined.
      /// </summary>
      public AcquireResultItemType Result
      {
         get
         {
            AcquireResultItemType result = m_Result.Value;
            if( AcquireResultItemType.UnknownEnumValue == result )
            {
               result = AcquireResultItemType.Undefined;
            }
            return result;
         }
         set { m_Result.Value = value; }
      }

      /// <summary>
      /// Last-write-timestamp.  Only having non-zero magnitude if the item
      /// had stale children rooted below it.
      /// </summary>
      [CmDataMember]
      public long DbTransactionVersionNumber { get; set; }

      /// <summary>
      /// Only non-null if the request was refused due to locking contention.
      /// </summary>
      [CmDataMember]
      [CanBeNull]
      public LockingIdentity Owner { get; set; }

      [NotNull]
      public List<Guid> ResultDetailLockedChildren
      {
         // Created on first access so callers can add to the list directly, while an unused list
         // stays null when serialized.
         get { return m_lockedChildren ?? ( m_lockedChildren = new List<Guid>() ); }
      }

      [NotNull]
      public List<Guid> ResultDetailStaleChildren
      {
         get { return m_StaleChildren ?? ( m_StaleChildren = new List<Guid>() ); }
      }
   }

   /// <summary>
   /// Contains a serializable collection of CommandBase derived items.
   /// </summary>
   [CmDataContract( KnownTypes = "GetKnownTypes" )]
   public class BulkCommand
   {
      private static List<Type> m_KnownTypeList;

      private BulkCommand()
      {}

      public BulkCommand( [NotNull] IEnumerable<CommandBase> commands )
      {
         List = commands.ToList();
      }

      [CmDataMember( MemberName = "CommandList" )]
      [NotNull]
      public List<CommandBase> List { get; set; }

      /// <summary>
      /// Lists the concrete command types that the serializer must accept in the command list; a
      /// command type not listed here cannot go in a bulk command. The list is built once, lazily,
      /// without locking.
      /// </summary>
      private static IEnumerable<Type> GetKnownTypes()
      {
         if( null == m_KnownTypeList )
         {
            m_KnownTypeList = new List<Type>
                              {
                                 typeof( AcquireLocksCommand ),
                                 typeof( GetInfoCommand ),
                                 typeof( HeartBeatCommand ),
                                 typeof( LogOffCommand ),
                                 typeof( ReleaseLocksCommand ),
                                 typeof( RevokeLocksCommand ),
                              };
         }
         return m_KnownTypeList;
      }
   }
}
