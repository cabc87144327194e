#pragma warning disable 1591
namespace JetBrains.Annotations {
  using System;

  /// <summary>
  /// Indicates that the marked method builds string by format pattern and (optional) arguments.
  /// Parameter, which contains format string, should be given in constructor. The format string
  /// should be in <see cref="string.Format(System.IFormatProvider,string,object[])"/> -like form
  /// </summary>
  [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
  public sealed class StringFormatMethodAttribute : Attribute {
    /// <summary>
    /// Takes the name of the parameter that holds the format string, not the format string itself.
    /// </summary>
    public StringFormatMethodAttribute(string formatParameterName) {
      FormatParameterName = formatParameterName;
    }

    [UsedImplicitly] public string FormatParameterName { get; private set; }
  }
}
#pragma warning restore 1591
