namespace Mivotor.Chromeleon.Symbols.Extensions
{
  /// <summary>A symbol that takes extra attributes.</summary>
  public interface IAttributeDefinition
  {
    void AddVoid(short id);
    void AddSmall(short id, char value);
    void AddFloat(short id, float value);
    void AddString(short id, string value);
  }

  /// <summary>Attribute ids for symbols of devices.</summary>
  public static class SymbolAttributes
  {
    public const short DevicePositions = 2;
    public const short InstrumentControl = 3;
  }

  public enum AttributeID : short
  {
    DetectorPhysicalIndex = 4,
    DetectorDevice = 5,
  }

  public enum DiagnosisResult
  {
    Unknown,
    Aborted,
  }

  /// <summary>A device that runs diagnostics.</summary>
  public interface IDiagnostics
  {
    void EndDiagnosticRun(DiagnosisResult result);
  }
}
