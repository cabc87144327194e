/*
 * Attribute that marks any program element as needing localization or not; the parameterless
 * constructor means required, and equality looks only at that flag.
 */
#pragma warning disable 1591
namespace JetBrains.Annotations {
  using System;

  /// <summary>
  /// Indicates that marked element should be localized or not
  /// </summary>
  [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
  public sealed class LocalizationRequiredAttribute : Attribute {
    public LocalizationRequiredAttribute() : this(true) { }
    public LocalizationRequiredAttribute(bool required) {
      Required = required;
    }

    [UsedImplicitly] public bool Required { get; private set; }

    /// <summary>
    /// Equal only to another LocalizationRequiredAttribute with the same Required value; null or
    /// any other type gives false.
    /// </summary>
    public override bool Equals(object obj) {
      var attribute = obj as LocalizationRequiredAttribute;
      return attribute != null && attribute.Required == Required;
    }

    public override int GetHashCode() {
      return base.GetHashCode();
    }
  }
}
#pragma warning restore 1591
