using System.Collections.Generic;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor
{
  /// <summary>An instrument method as plug-ins read it: its steps and the symbol table it was made for.</summary>
  public interface IBaseMethod
  {
    /// <summary>The root of the instrument's symbols; its children are the devices and the system commands (Message, Wait).</summary>
    ISymbol SymbolTable { get; }

    /// <summary>Every step that addresses a symbol, stage by stage in time order.</summary>
    IEnumerable<ISymbolStep> GetAllSymbolSteps();
  }

  /// <summary>A method being edited.</summary>
  public interface IEditMethod : IBaseMethod
  {
    EditMode Mode { get; }
    bool IsDeviceViewSessionOpen { get; }
    IStages Stages { get; }
    IMethodData MethodData { get; }

    /// <summary>A new step for a symbol (a property step for a property), not yet placed in a time step.</summary>
    ISymbolStep CreateStep(ISymbol symbol, IEditorComponent component);

    void SetModified();
  }

  public enum EditMode
  {
    CreateMethod,
    EditMethod
  }

  public enum SeparationMethodStage
  {
    InstrumentSetup,
    Equilibration,
    Run,
    PostRun
  }

  public interface IStages
  {
    /// <summary>The first time step of a stage; with create, one is made when the stage has none (else null).</summary>
    ITimeStep GetFirstTimeStepOfStage(SeparationMethodStage stage, bool create);
  }

  public interface ITimeStep
  {
    IList<ISymbolStep> SymbolSteps { get; }
  }

  public interface ISymbolStep
  {
    ISymbol Symbol { get; }
  }

  public interface IPropertyStep : ISymbolStep
  {
    ISymbolValue SymbolValue { get; }
    IValueExpression ValueExpression { get; }
  }

  /// <summary>The value a step assigns, as the user entered it.</summary>
  public interface ISymbolValue : Components.ISupportConstraintError
  {
    object BindingValue { get; set; }
  }

  /// <summary>A step's value as the method compiler reads it.</summary>
  public interface IValueExpression
  {
    bool IsValid { get; }

    /// <summary>The value as a number when it is a constant (a number or a value name), else null.</summary>
    double? ValueAsConstantDouble { get; }
  }

  /// <summary>Data a plug-in stores with the method: binary blobs and formatted (printable) texts.</summary>
  public interface IMethodData
  {
    IBlobDataId CreateBlobDataId(string id);
    byte[] GetBlobData(IBlobDataId id);
    void AddBlobData(IBlobDataId id, byte[] data);
    IFormattedMethodDataId CreateFormattedDataId(string id, string subId);
    IFormattedMethodData CreateFormattedMethodData(IFormattedMethodDataId id, string name, string title, string text);
    void AddFormattedMethodData(IFormattedMethodData data);
  }

  public interface IBlobDataId
  {
    string Id { get; }
  }

  public interface IFormattedMethodDataId
  {
    string Id { get; }
  }

  public interface IFormattedMethodData
  {
    IFormattedMethodDataId Id { get; }
  }
}
