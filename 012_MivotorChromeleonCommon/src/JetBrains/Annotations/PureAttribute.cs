#pragma warning disable 1591
namespace JetBrains.Annotations {
  using System;

  /// <summary>
  /// Marks a method as pure.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, Inherited = true)]
  public sealed class PureAttribute : Attribute {
    /// <summary>
    /// A marker that says the method has no visible side effects.
    /// </summary>
    public PureAttribute() { }
  }
}
#pragma warning restore 1591
