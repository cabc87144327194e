#pragma warning disable 1591
namespace JetBrains.Annotations {
  using System;

  /// <summary>
  /// Indicates that the function argument should be string literal and match one of the parameters
  /// of the caller function. For example, ReSharper annotates the parameter of
  /// <see cref="System.ArgumentNullException"/>
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
  public sealed class InvokerParameterNameAttribute : Attribute { }
}
#pragma warning restore 1591
