#pragma warning disable 1591
namespace JetBrains.Annotations {
	using System;

	/// <summary>
	/// ASP.NET MVC attribute. When applied to a parameter of an attribute, indicates that this
	/// parameter is an ASP.NET MVC master file name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcMasterAttribute : Attribute {
		/// <summary>
		/// The marker only has meaning for analysis tools that read it; at run time it changes no
		/// behaviour.
		/// </summary>
		public AspMvcMasterAttribute() { }
	}

	/// <summary>
	/// ASP.NET MVC attribute to specify the parameter type of a lambda expression to support
	/// IntelliSense. For example, "Html.RenderPartial("foo", (Foo foo) => model.Color).
	/// </summary>
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AspMvcModelTypeAttribute : Attribute {
		public AspMvcModelTypeAttribute() { }
	}
}
#pragma warning restore 1591
