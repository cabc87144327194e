using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
  /// <summary>
  /// Condition for injection query.
  /// </summary>
  [CmDataContract(KnownTypes = "GetKnownTypes")]
  public class InjectionQueryCondition : ICloneable, ICmSerializable
  {
    #region Member variables

    /// <summary>
    /// Check, if the injection query is enabled or disabled.
    /// </summary>
    [CmDataMember(MemberName = "Enabled")]
    private bool m_Enabled;

    /// <summary>
    /// Injection query that is applied on this condition.
    /// </summary>
    private IInjectionQueryDataModel m_InjectionQuery;

    /// <summary>
    /// Data for serialization.
    /// </summary>
    private static List<System.Type> s_KnownTypeList;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new instance of <see cref="InjectionQueryCondition"/>
    /// </summary>
    /// <param name="enabled">
    /// <b>true</b>, when the condition is enabled; otherwise <b>false</b>.
    /// </param>
    /// <param name="injectionQuery">
    /// The injection query for this condition.
    /// </param>
    public InjectionQueryCondition(bool enabled, IInjectionQueryDataModel injectionQuery)
    {
      // A null query is accepted; Evaluate then returns false regardless of the enabled flag.
      m_Enabled = enabled;
      m_InjectionQuery = injectionQuery;

      // set the formula values on the injection query by default
      if (m_InjectionQuery != null)
      {
        // Formula values are switched on for every query this condition holds. The deserializer
        // does the same, so stored and newly built conditions behave alike.
        m_InjectionQuery.AllowFormulaValues = true;
      }
    }

    /// <summary>
    /// Internal ctor used by serialization
    /// </summary>
    internal InjectionQueryCondition()
    { }

    #endregion

    #region Properties

    /// <summary>
    /// Gets a value indicating whether this <see cref="InjectionQueryCondition"/> is enabled.
    /// </summary>
    /// <value>
    /// <b>true</b> if the condition is enabled; otherwise, <b>false</b>.
    /// </value>
    public bool Enabled
    {
      get
      {
        return m_Enabled;
      }

      internal set
      {
        m_Enabled = value;
      }
    }

    /// <summary>
    /// Gets the value with injection query that is processed by this condition.
    /// </summary>
    public IInjectionQueryDataModel InjectionQuery
    {
      get
      {
        return m_InjectionQuery;
      }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Determines whether the specified injection corresponds to this condition.
    /// </summary>
    /// <param name="injection">
    /// The injection for comparision.
    /// </param>
    /// <param name="queryData">
    /// The <see cref="IInjectionQueryDataItem"/> that should be the source of
    /// data for the report. If <c>null</c>, <see cref="InjectionQueryCondition"/>
    /// assumes the injection query is applied to the injections being evaluated.
    /// </param>
    /// <param name="customFormulaSource">
    /// The <see cref="ICustomFormulaSource"/> that contains subreports.
    /// This will be used in the formula evaluation to execute custom subreport functions.
    /// </param>
    /// <returns>
    /// <b>true</b> when the injection corresponds to this condition; otherwise <b>false</b>.
    /// </returns>
    public bool Evaluate(IInjection injection,
                         IInjectionQueryDataItem queryData,
                         ICustomFormulaSource customFormulaSource)
    {
      // if injection is null return false
      if (injection == null)
      {
        return false;
      }

      // A disabled condition or a missing query matches nothing.
      if (InjectionQuery != null && Enabled)
      {
        // Create an instance of InjectionQuery class library for IInjectionQueryDataModel
        InjectionQuery injectionQuery = new InjectionQuery();

        // The query runs over the list that holds the injection, so the same injection can match
        // in one list and not in another.
        IInjectionList injectionList =
          injection.ContainingList as IInjectionList;
        // An injection outside any injection list always passes an enabled query, because there is
        // nothing to run the query against.
        if (injectionList == null)
        {
          // no injection list, empty query and also no search...
          // Injection will not apply to the query condition.
          return true;
        }

        // Drag and dropped query is bound to the containing injection list.
        InjectionQuery.QueryDataSource = injectionList as ISupportDataBaseQuery;

        // set the formula values property on the injection query data
        InjectionQuery.AllowFormulaValues = true;

        // The report context carries the injection, the optional query data item and the custom
        // formula source, so that formulas in the query can be evaluated.
        InjectionReportContext reportContext =
          new InjectionReportContext(injection, queryData, customFormulaSource);

        // Execute the query based on the passed injection list and the IInjectionQueryDataModel.
        IEnumerable<IInjection> filteredInjections =
               injectionQuery.Execute(injectionList, InjectionQuery, reportContext);

        // make the passed injection is also in the list of injections returned by the query
        foreach (IInjection filteredInjection in filteredInjections)
        {
          // Matching is by reference: the injection passes only if this very object is among the
          // query results.
          if (filteredInjection == injection)
          {
            return true;
          }
        }
      }

      return false;
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Gets the known typesList for serialization purpose.
    /// </summary>
    private static IEnumerable<System.Type> GetKnownTypes()
    {
      // The list is built lazily on first use and cached in a static field, so every serializer
      // call gets the same instance.
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<System.Type>();
        s_KnownTypeList.Add(typeof(InjectionQueryDataModel));
      }

      return s_KnownTypeList;
    }
    #endregion

    #region ICloneable methods

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    public object Clone()
    {
      //Serialize the injection query
      CmDataWriter writer = new CmDataWriter();
      // The copy is made by a serialization round trip, so the clone receives its own query object
      // and shares no state with this instance.
      writer.Target.WriteObject(typeof(InjectionQueryCondition).Name, this);

      //Deserialize the condition
      CmDataReader reader = new CmDataReader(writer.XmlDocument,
                                                  new System.Type[] {typeof(InjectionQueryDataModel)});

      InjectionQueryCondition cloneCondition =
        reader.Source.ReadKnownObject<InjectionQueryCondition>(typeof(InjectionQueryCondition).Name, true);

      // The data source is not part of the serialized data, so it is copied across by reference
      // after reading.
      if (InjectionQuery != null && InjectionQuery.QueryDataSource != null)
        cloneCondition.InjectionQuery.QueryDataSource = InjectionQuery.QueryDataSource;

      return cloneCondition;
    }
    #endregion

    #region ICmSerializable methods

    /// <summary>
    /// Loads the object from the source.
    /// </summary>
    /// <param name="source">
    /// Source to read data from.
    /// </param>
    void ICmSerializable.ReadFrom(ICmSerializationSource source)
    {
      // Only the query is read here. The enabled flag is a data member read by the contract, so it
      // is not handled in this method.
      m_InjectionQuery = source.ReadKnownObject<InjectionQueryDataModel>("InjectionQuery", false);

      // set the formula values on the injection query by default
      if (m_InjectionQuery != null)
      {
        m_InjectionQuery.AllowFormulaValues = true;
      }
    }

    /// <summary>
    /// Writes the object to the target.
    /// </summary>
    /// <param name="target">
    /// Target to write data to.
    /// </param>
    void ICmSerializable.WriteTo(ICmSerializationTarget target)
    {
      target.WriteObject("InjectionQuery", m_InjectionQuery);
    }

    #endregion
  }
}
