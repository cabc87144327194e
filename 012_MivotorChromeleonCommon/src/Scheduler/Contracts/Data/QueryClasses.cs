using System;
using System.Collections.Generic;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
  /// <summary>
  /// Defines a query as single query item, not a query set.
  /// </summary>
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  public class Query : ICmExtensibleDataObject
  {
    /// <summary> The type of query based on tasks</summary>
    [CmDataMember( MemberName = "TaskFilter", IsRequired = true)]
    public QueryTaskFilter TaskFilter { get; set; }
    
    /// <summary>
    /// Make sure recessive information won't get lost during serialization and deserialization
    /// </summary>
    public CmExtensionDataObject ExtensionData { get; set; }


    /// <summary>
    /// Creates a instance of QueryTaskFilter with a <see cref="TaskQueryType" /> 
    /// </summary>
    /// <param name="taskType">The enum <see cref="TaskQueryType" /> is an id for selecting tasks.</param>
    /// <returns>Query instance.</returns>
    public static Query CreateQuery(TaskQueryType taskType)
    {
      return CreateQueryObject(taskType);
    }

    /// <summary>
    /// Creates a instance of QueryTaskFilter with a <see cref="TaskStatus"/>
    /// </summary>
    /// <param name="taskStatus">The enum <see cref="TaskStatus" /> represents the different states that a task can be in during its lifecycle.</param>
    /// <returns>Query instance.</returns> 
    public static Query CreateQuery(TaskStatus taskStatus)
    {
      return CreateQueryObject(taskStatus);
    }

    /// <summary>
    /// Creates a instance of QueryTaskFilter with a task identifier
    /// </summary>
    /// <param name="taskIdentifier">The task identifier.</param>
    /// <returns>Query instance.</returns>
    public static Query CreateQuery(string taskIdentifier)
    {
      return CreateQueryObject(taskIdentifier);
    }

    /// <summary>
    /// All three CreateQuery overloads store the raw value in Item. Its runtime type (string,
    /// TaskQueryType or TaskStatus) decides the entry name WriteTo uses.
    /// </summary>
    private static Query CreateQueryObject(object queryItem )
    {
      var result = new Query
      {
        TaskFilter = new QueryTaskFilter{Item = queryItem}
      };
      return result;
    }

    /// <summary>
    /// Found by name through the KnownTypes setting of the class attribute. Renaming this method
    /// requires changing that string too.
    /// </summary>
    private static IEnumerable<Type> GetKnownTypes()
    {
      return new List<Type>() {typeof(TaskQueryType), typeof(TaskStatus), typeof(QueryTaskFilter)};
    }

  }

  /// <summary>
  /// Holds one filter value of varying type and serializes it as a single named string entry.
  /// </summary>
  [CmDataContract]
  public class QueryTaskFilter : ICmExtensibleDataObject, ICmSerializable
  {
    public object Item { get; set; }

    /// <summary>
    /// Make sure recessive information won't get lost during serialization and deserialization
    /// </summary>
    public CmExtensionDataObject ExtensionData { get; set; }

    #region ICmSerializable methods

    /// <summary>
    /// <see cref="ICmSerializable.WriteTo"/>
    /// </summary>
    public void WriteTo(ICmSerializationTarget target)
    {
      // Writes one string entry named after the filter kind, with the value as text. For example,
      // Item "abc" is written as "ByIdentifier" = "abc", and an enum value is written under its
      // member name.
      if ( Item is string )
        target.WriteString( QueryTaskFilterType.ByIdentifier.ToString(), Item.ToString() );

      else if (Item is TaskQueryType)
        target.WriteString(QueryTaskFilterType.ByTaskQueryType.ToString(), Item.ToString());

      else if (Item is TaskStatus)
        target.WriteString(QueryTaskFilterType.ByTaskState.ToString(), Item.ToString());

      else if ( Item is IUnknownTaskFilter )
      {
        // Unknown filter kinds are written under their own TaskFilterType name rather than one of
        // the three known names.
        target.WriteString(((IUnknownTaskFilter)Item).TaskFilterType, Item.ToString());
      }

      else
      {
        // Any other value is wrapped in UnknownQueryTaskFilter before it is written.
        var unknownTaskFilter = new UnknownQueryTaskFilter(Item);
        target.WriteString(unknownTaskFilter.TaskFilterType, unknownTaskFilter.ToString());
      }
    }

    /// <summary>
    /// <see cref="ICmSerializable.ReadFrom"/>
    /// </summary>
    public void ReadFrom(ICmSerializationSource source)
    {
      // Only the first sub-source is read, because the return ends the loop after one pass whether
      // parsing succeeded or not. With no sub-sources, Item keeps its previous value.
      foreach (var sub in source.SubSources)
      {
        try
        {
          // The entry name is matched ignoring case, but the value is then read under the enum's
          // exact member name. An unknown name throws ArgumentException, which is caught below.
          var filterType = (QueryTaskFilterType)Enum.Parse(typeof(QueryTaskFilterType), sub.Name, true);
          switch (filterType)
          {
            case QueryTaskFilterType.ByIdentifier:
              string taskIdentifier;
              source.ReadString(filterType.ToString(), out taskIdentifier, true);
              Item = taskIdentifier;
              break;
            case QueryTaskFilterType.ByTaskQueryType:
              string taskType;
              source.ReadString(filterType.ToString(), out taskType, true);
              // The value text is parsed case-sensitively. An unrecognized name throws
              // ArgumentException and makes the whole source an unknown filter.
              Item = (TaskQueryType)Enum.Parse(typeof(TaskQueryType), taskType);
              break;
            case QueryTaskFilterType.ByTaskState:
              string taskState;
              source.ReadString(filterType.ToString(), out taskState, true);
              Item = (TaskStatus)Enum.Parse(typeof(TaskStatus), taskState);
              break;
          }
        }
        catch (ArgumentException)
        {
          // Keeps the whole source, not only the failing sub-source. A null value read above also
          // ends up here, because ArgumentNullException derives from ArgumentException.
          Item = new UnknownQueryTaskFilter(source);
        }
        return;
      }
    }

    #endregion

    //The type of query based on tasks status
    private enum QueryTaskFilterType
    {
      /// <summary>
      /// These member names are the serialized entry names, written by WriteTo and parsed by
      /// ReadFrom. Renaming a member changes the stored form.
      /// </summary>
      ByIdentifier,
      ByTaskQueryType,
      ByTaskState
    }
  }
}
