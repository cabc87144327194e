using System.Collections.Generic;
using Mivotor.Chromeleon.Common.InjectionQuery;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
  /// <summary>
  /// Represents the condition of a single sheet in the report.
  /// </summary>
  [CmDataContract(ContractName="SheetSetupCondition", KnownTypes = "GetKnownTypes")]
  public class SetupCondition
  {
    /// <summary>
    /// <b>true</b> when the report is printed for each injection; otherwise, the report is printed for the selected conditions.
    /// </summary>
    [CmDataMember(MemberName = "EachInjection")]
    private readonly bool m_EachInjection = true;

    /// <summary>
    /// The condition for injection types.
    /// </summary>
    [CmDataMember(MemberName = "InjectionTypeCondition")]
    private readonly InjectionTypeCondition m_InjectionTypeCondition;

    /// <summary>
    /// The condition for extended injection types.
    /// </summary>
    [CmDataMember(MemberName = "ExtendedInjectionTypeCondition")]
    private readonly ExtendedInjectionTypeCondition m_ExtendedInjectionTypeCondition;

    /// <summary>
    /// Like the other conditions, this is stored under a fixed member name; renaming it would break
    /// reading existing data.
    /// </summary>
    [CmDataMember(MemberName = "InjectionQueryCondition")]
    private readonly InjectionQueryCondition m_InjectionQueryCondition;

    /// <summary>
    /// Contains the list of all known types
    /// </summary>
    private static List<System.Type> s_KnownTypeList;

    /// <summary>
    /// Creates a new instance of <see cref="SetupCondition"/>>
    /// </summary>
    /// <param name="eachInjection">
    /// <b>true</b>, when the report is printed for each injection; otherwise, the report is printed for the selected conditions.
    /// </param>
    /// <param name="injectionTypes">
    /// Specifies which types of injection the sheet will include.
    /// </param>
    /// <param name="extendedCondition">
    /// Specifies which extended injection type will the sheet include.
    /// </param>
    /// <param name="injectionQueryEnabled">
    /// A boolean value to indicate whether the injection query condition is enabled or not.
    /// </param>
    /// <param name="injectionQuery">
    /// An object to indicate the injection query assigned to this condition.
    /// </param>
    public SetupCondition(bool eachInjection, InjectionTypes injectionTypes, ExtendedCondition extendedCondition,
                          bool injectionQueryEnabled, IInjectionQueryDataModel injectionQuery)
    {
      // The original extended condition is kept in its own variable because the second switch
      // below must still test the value the caller passed in.
      var tempExtendedCondition = extendedCondition;

      // there are set injection types, an injection type condition will be applied to thiss sheet
      // therefore remove extended condition and injection query
      switch(injectionTypes)
      {
        case InjectionTypes.None:
        case InjectionTypes.UnknownEnumValue:
          // here we do not need to change the flag and injection query,
          // because injection types (none) nor unknown type apply any condition
          break;

        // Any selected injection type wins: the extended condition and the query are switched off.
        // For example, Standard with an extended condition and an enabled query keeps only
        // Standard.
        default:
          tempExtendedCondition = ExtendedCondition.None;
          injectionQueryEnabled = false;
          break;
      }

      // there are set extended condition, it will be applied to thiss sheet,
      // therefore remove injection types and injection query.
      switch (extendedCondition)
      {
        case ExtendedCondition.None:
        case ExtendedCondition.UnknownEnumValue:
          // here we do not need to change the flag and injection query,
          // because extended condition (none) nor unknown type apply any condition.
          break;

        // An extended condition switches off only the query; the injection types are not cleared.
        // Both can therefore be stored at once, and then the types take precedence in Evaluate.
        default:
          // need to remove the falg for the injection query only
          injectionQueryEnabled = false;
          break;
      }

      // not update injectionTypes, it is update for queryCondition.
      m_EachInjection = eachInjection;

      m_InjectionTypeCondition = new InjectionTypeCondition(injectionTypes);
      m_ExtendedInjectionTypeCondition = new ExtendedInjectionTypeCondition(tempExtendedCondition);
      // The query itself is kept even when it is disabled, so it can be turned back on without
      // being rebuilt.
      m_InjectionQueryCondition = new InjectionQueryCondition(injectionQueryEnabled, injectionQuery);
    }

    /// <summary>
    /// Constructor kept for backward cimpatiblity
    /// </summary>
    public SetupCondition(bool eachInjection, InjectionTypes injectionTypes, ExtendedCondition extendedCondition)
      : this(eachInjection, injectionTypes, extendedCondition, false, null)
    { }

    /// <summary>
    /// Creates a new instance of <see cref="SetupCondition"/> by existing <see cref="SetupCondition"/>
    /// </summary>
    /// <param name="sheetSettingCondition">
    /// The existing  <see cref="SetupCondition"/>.
    /// </param>
    internal SetupCondition(SetupCondition sheetSettingCondition)
      : this(sheetSettingCondition.EachInjection, sheetSettingCondition.InjectionTypeCondition.InjectionTypes,
             sheetSettingCondition.ExtendedInjectionTypeCondition.ExtendedCondition, sheetSettingCondition.InjectionQueryCondition.Enabled,
             sheetSettingCondition.InjectionQueryCondition.InjectionQuery)
    { }


    /// <summary>
    /// Creates a new instance of <see cref="SetupCondition"/>>
    /// </summary>
    internal SetupCondition()
    {
      // Sub-conditions are created empty so the deserializer has objects to fill. Each injection
      // keeps its default of true until data overrides it.
      m_InjectionTypeCondition = new InjectionTypeCondition();
      m_ExtendedInjectionTypeCondition = new ExtendedInjectionTypeCondition();
      m_InjectionQueryCondition = new InjectionQueryCondition();
    }

    /// <summary>
    /// Gets a value indicating whether the report is printed for each injection.
    /// </summary>
    /// <value>
    /// <b>true</b> when the report is printed for each injection;
    /// otherwise, <b>false</b> when the report is printed for the defined <see cref="SetupCondition"/>.
    /// </value>
    public bool EachInjection
    {
      get { return m_EachInjection; }
    }

    /// <summary>
    /// Gets the value with condition for injection types.
    /// </summary>
    public InjectionTypeCondition InjectionTypeCondition
    {
      get { return m_InjectionTypeCondition; }
    }


    /// <summary>
    /// Gets the value with condition for extended injection types.
    /// </summary>
    public ExtendedInjectionTypeCondition ExtendedInjectionTypeCondition
    {
      get { return m_ExtendedInjectionTypeCondition; }
    }


    /// <summary>
    /// Gets the Injection Query condition.
    /// </summary>
    public InjectionQueryCondition InjectionQueryCondition
    {
      get { return m_InjectionQueryCondition; }
    }
    /// <summary>
    /// Determines whether the specified data presentation environment corresponds to this injection types.
    /// </summary>
    /// <param name="environment">
    /// The data presentation environment that contains a sample normaly.
    /// </param>
    /// <returns>
    /// <b>true</b> when the environment has a sample and its type equals to current condition; otherwise <b>false</b>.
    /// </returns>
    public bool Evaluate(IDataPresentationEnvironment environment)
    {
      // The sample and the report definition are both taken from the environment's context; a
      // definition that is not a custom formula source passes null.
      DataPresentationContextHelper contextHelper
                                      = new DataPresentationContextHelper(environment.Context);

      ICustomFormulaSource customFormulaSource
        = contextHelper.CurrentReportDefinition as ICustomFormulaSource;

      IInjectionQueryDataItem contextData = GetInjectionQueryDataItem(environment.Context);

      // Evaluation runs on the current sample from the helper. Any null sample ends in a false
      // result.
      return Evaluate(contextHelper.CurrentSample, contextData, customFormulaSource);
    }

    /// <summary>
    /// Gets the injection query data item from the specified context.
    /// </summary>
    /// <param name="context">
    /// The data presentation context.
    /// For interactive rendering, this will be null.
    /// </param>
    /// <returns>
    /// returns a <see cref="IInjectionQueryDataItem"/> if the supplied context is valid.
    /// Otherwise, returns null.
    /// </returns>
    public IInjectionQueryDataItem GetInjectionQueryDataItem(IDataPresentationContext context)
    {
      if (context != null)
      {
        DataPresentationContextHelper contextHelper = new DataPresentationContextHelper(context);
        return contextHelper.CurrentInjectionQuery;
      }
      return null;
    }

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
    public bool Evaluate(IInjection injection, IInjectionQueryDataItem queryData, ICustomFormulaSource customFormulaSource)
    {
      // if injection is null return false
      if (injection == null)
      {
        return false;
      }

      // The conditions are tried in a fixed order of precedence: each injection, then injection
      // types, then the extended condition, then the query. Only the first active one decides the
      // result.
      if (EachInjection)
      {
        return true;
      }
      else if (this.InjectionTypeCondition.InjectionTypes != InjectionTypes.None)
      {
        // Any type selection other than None is checked here, even one that matches no sample
        // type, and it hides the extended condition and the query.
        return this.InjectionTypeCondition.Evaluate(injection);
      }
      else if(this.ExtendedInjectionTypeCondition.ExtendedCondition != ExtendedCondition.None)
      {
        return this.ExtendedInjectionTypeCondition.Evaluate(injection);
      }
      else if (this.InjectionQueryCondition.Enabled && this.InjectionQueryCondition.InjectionQuery != null)
      {
        return this.InjectionQueryCondition.Evaluate(injection, queryData, customFormulaSource);
      }
      return false;
    }

    /// <summary>
    /// Gets the string representation of this object.
    /// </summary>
    public override string ToString()
    {
      // Returns an empty string on purpose, so this object never shows text of its own in a
      // display.
      return string.Empty;
    }

    /// <summary>
    /// Gets the known types.
    /// </summary>
    private static IEnumerable<System.Type> GetKnownTypes()
    {
      if (s_KnownTypeList == null)
      {
        s_KnownTypeList = new List<System.Type>();
        s_KnownTypeList.Add(typeof(InjectionTypeCondition));
        s_KnownTypeList.Add(typeof(ExtendedInjectionTypeCondition));
        s_KnownTypeList.Add(typeof(InjectionQueryCondition));
      }

      return s_KnownTypeList;
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    public object Clone()
    {
      // Serialize the ICondition for a given SheetSetting
      CmDataWriter writer = new CmDataWriter();
      // As in InjectionQueryCondition, the copy is a serialization round trip into a fresh empty
      // instance.
      writer.Target.WriteObject(typeof(SetupCondition).Name, this);

      // Dserialize the condition
      CmDataReader reader = new CmDataReader(writer.XmlDocument, new System.Type[] { typeof(SetupCondition) });

      SetupCondition cloneCondition = new SetupCondition();

      // Read the stream for cloning of the ICondition, based on the known type defined for
      // that ICondition class Report Sheet.
      reader.Source.ReadObject<SetupCondition>(typeof(SetupCondition).Name, cloneCondition, true);

      return cloneCondition;
    }

    /// <summary>
    /// Determines whether the <see cref="SetupCondition"/> has the same injection type condition as the specified one.
    /// </summary>
    /// <returns>
    /// <b>true</b> if the <see cref="SetupCondition"/> has the same injection condition as the specified one,
    /// <b>false</b>, otherwise.
    /// </returns>
    public static bool IsEqual(SetupCondition conditionA, SetupCondition conditionB)
    {
      // The fields are compared in the same order of precedence that Evaluate uses.
      if (conditionA.EachInjection != conditionB.EachInjection)
      {
        return false;
      }

      if (conditionA.InjectionTypeCondition.InjectionTypes != conditionB.InjectionTypeCondition.InjectionTypes)
      {
        return false;
      }

      if (conditionA.ExtendedInjectionTypeCondition.ExtendedCondition != conditionB.ExtendedInjectionTypeCondition.ExtendedCondition)
      {
        return false;
      }

      if (conditionA.InjectionQueryCondition.Enabled != conditionB.InjectionQueryCondition.Enabled)
      {
        return false;
      }

      // If only one side has a query, the two conditions differ.
      if (conditionA.InjectionQueryCondition.InjectionQuery == null && conditionB.InjectionQueryCondition.InjectionQuery != null
            || conditionA.InjectionQueryCondition.InjectionQuery != null && conditionB.InjectionQueryCondition.InjectionQuery == null)
      {
        return false;
      }

      if (conditionA.InjectionQueryCondition.InjectionQuery != null && conditionB.InjectionQueryCondition.InjectionQuery != null)
      {
        // Queries are compared by their string form, not by reference, so two separately built
        // queries with the same text count as equal.
        return string.Equals(conditionA.InjectionQueryCondition.InjectionQuery.ToString(), conditionB.InjectionQueryCondition.InjectionQuery.ToString());
      }

      return true;
    }
  }
}
