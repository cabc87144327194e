#pragma warning disable 1591
namespace JetBrains.Annotations {
  using System;

  /// <summary>
  /// Indicates that the marked attribute should be used on classes which are inherit from specified type
  /// </summary>
  [BaseTypeRequired(typeof(Attribute))]
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
  public sealed class BaseTypeRequiredAttribute : Attribute {
    /// <summary>
    /// Only one base type is given per use; the attribute can be applied more than once to require
    /// several.
    /// </summary>
    public BaseTypeRequiredAttribute(Type baseType) {
      BaseTypes = new[] { baseType };
    }

    public Type[] BaseTypes { get; private set; }
  }
}
#pragma warning restore 1591
