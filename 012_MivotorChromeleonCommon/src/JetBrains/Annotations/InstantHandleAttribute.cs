#pragma warning disable 1591
namespace JetBrains.Annotations {
  using System;

  /// <summary>
  /// Indicates that the function will handle the passed delegates immediately (not for later!) to avoid unwanted effects on garbage-collector
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
  public sealed class InstantHandleAttribute : Attribute {
    /// <summary>
    /// A marker with no data; it only states how the delegate argument is handled.
    /// </summary>
    public InstantHandleAttribute() { }
  }
}
#pragma warning restore 1591
