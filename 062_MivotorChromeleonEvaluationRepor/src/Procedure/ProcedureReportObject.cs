/*
 * Exposes a procedure, and optionally the instrument it was sent to, as values that report
 * formulas read by identifier. GetValue looks the identifier up in the procedure category and
 * reads the matching property. GetDefaultValue reuses that lookup with "name". Missing data comes
 * back as a ReportValue that wraps a FormulaEvaluationException rather than as a thrown exception.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Procedure
{
  public class ProcedureReportObject : ReportObjectBase
  {
    private IProcedure m_Procedure;
    private IInstrument m_ExecutionInstrument;

    /// <summary>
    /// This constructor leaves the execution instrument null, so "execution_instrument" evaluates
    /// to the no-instrument error value.
    /// </summary>
    public ProcedureReportObject(IProcedure procedure)
    {
      m_Procedure = procedure;
    }
    /// <summary>
    /// Create a report object for procedures.
    /// </summary>
    /// <param name="procedure">The procedure that is process object; can be null if unknown at all.</param>
    /// <param name="executionInstrument">The instrument to which the procedure was sent to for execution; can be null if unknown.</param>
    public ProcedureReportObject(IProcedure procedure, IInstrument executionInstrument)
    {
      m_Procedure = procedure;
      m_ExecutionInstrument = executionInstrument;
    }

    /// <summary>
    /// Tells the affected process object/Procedure.
    /// </summary>
    public IProcedure Procedure 
    {
      get { return m_Procedure; }
    }

    public IInstrument ExecutionInstrument
    {
      get { return m_ExecutionInstrument; }
    }

    public override IReportObjectDescription Description
    {
      get { return ProcedureReportCategory.NeutralInstance; }
    }

    public override ReportValue GetDefaultValue()
    {
      return GetValue("name", ReportVariableArguments.Empty);
    }

    public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
    {
      // This check runs before the identifier lookup, so a null procedure gives the no-procedure
      // error even for identifiers that would otherwise be unknown.
      if (m_Procedure == null)
      {
        return new ReportValue(new FormulaEvaluationException(ProcedureVariableResources.ERR_NO_PROCEDURE));
      }

      ProcedureReportCategory category = (ProcedureReportCategory)ProcedureReportCategory.NeutralInstance;
      string id;
      // The switch compares the id returned here, not the raw identifier. A null return skips
      // straight to the unknown-variable error.
      if ((id = category.GetIdCaseInsensitively(identifier)) != null)
      {
        switch (id)
        {
          case "name":
            return new ReportValue(Procedure.Name);

          case "description":
            return new ReportValue(Procedure.Description);

          case "type":
            return new ReportValue(Procedure.Type.ToString(FormatInfo.DefaultFormat));

          case "state":
            return new ReportValue(Procedure.State.ToLocalizedString());

          case "execution_instrument":
            if (m_ExecutionInstrument != null)
            {
              return new ReportValue(m_ExecutionInstrument.Name);
            }
            else
            {
              return new ReportValue(new FormulaEvaluationException(ProcedureVariableResources.ERR_NO_EXECUTION_INSTRUMENT));
            }
          // Ids that the category accepts but that have no case here also end in the
          // unknown-variable error below.
          default:
            break;
        }
      }
      return ReportObjectBase.UnknownVariableError(ProcedureVariableResources.NAME_PROCEDURE_CATEGORY, identifier);
    }
  }
}
