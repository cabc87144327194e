/*
 * Serves report variables for a procedure, optionally together with the instrument that executes
 * it. Description builds its category set lazily on first read through the overridable
 * CreateVariableDescriptions and then reuses it. GetValue answers the general and procedure names
 * itself and then tries the global functions. For any other name it returns a ReportValue carrying
 * an unknown-variable exception instead of throwing.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.General;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Procedure;
using Mivotor.Chromeleon.Evaluation.ReportCategories.GlobalFunctions;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext
{
  public class ProcedureReportContext : ReportObjectBase
  { 
    private IInstrument m_ExecutionInstrument;
    private IProcedure m_Procedure;
    private ReportObjectDescription m_Description;

    public IProcedure Procedure
    {
      get { return m_Procedure;}
    }

    public IInstrument ExecutionInstrument
    {
      get { return m_ExecutionInstrument; }
    }

    /// <summary>
    /// ExecutionInstrument stays null with this constructor, and that null is passed on to the
    /// procedure report object.
    /// </summary>
    public ProcedureReportContext(IProcedure procedure)
    { 
      m_Procedure = procedure;
    }

    public ProcedureReportContext(IProcedure procedure, IInstrument executionInstrument)
    {
      m_Procedure = procedure;
      m_ExecutionInstrument = executionInstrument;
    }

    /// <summary>
    /// Always starts from a new description, so any earlier set is replaced; Description calls this
    /// only while m_Description is null.
    /// </summary>
    protected virtual void CreateVariableDescriptions()
    {
      m_Description = new ReportObjectDescription();

      m_Description.AddGeneralCategory();
      m_Description.AddProcedureCategory();

      m_Description.AddGlobalFunctionsCategory();
    }

    public override IReportObjectDescription Description
    {
      get 
      { 
        // The first read builds the description; later reads return the same object.
        if (m_Description == null)
          CreateVariableDescriptions();

        return m_Description;
      }
    }

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // Lower-casing makes "GEN" and "gen" equivalent for the two names below.
      string variableId = identifier.ToLower();
      switch (variableId)
      {
        case "gen":
          return new ReportValue(new GeneralReportObject());
        case "eworkflow":
          return new ReportValue(new ProcedureReportObject(Procedure, ExecutionInstrument));
      }

      // The global functions receive the original identifier, not the lower-cased one; a null
      // result means the name is not one of them.
      var result = GlobalFunctionsReportObject.TryGetValue(identifier, arguments);
      if (result != null)
        return result;

      // An unknown name is reported through the returned value rather than by throwing.
      return new ReportValue(new UnknownReportVariableException(identifier));
    }
  }
}
