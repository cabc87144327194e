/*
 * Calls the resolve handler directly with a built ResolveEventArgs, without raising a real
 * AppDomain event. A full name of an already loaded assembly returns that same assembly.
 * Serializer names, satellite resource names and an empty name return null, which leaves the
 * lookup to the runtime.
 */
using System;
using System.Reflection;
using Mivotor.Chromeleon.DDK;
using Xunit;

namespace Mivotor.Chromeleon.DDK.Tests
{
  /// <summary>Resolving assemblies the runtime cannot find, for drivers loaded by the host.</summary>
  public unsafe class ResolveExceptionHelperTests
  {
    private static Assembly Resolve(string name)
    {
      var helper = new ResolveExceptionHelper(null);
      return helper.MyResolveEventHandler(null, new ResolveEventArgs(name));
    }

    [Fact]
    public void AnAssemblyAlreadyLoadedIsReturnedByItsFullName()
    {
      Assembly kit = typeof(IDDK).Assembly;
      Assert.Same(kit, Resolve(kit.FullName));
    }

    [Theory]
    [InlineData("Brimerel.A2D.XmlSerializers, Version=1.0.0.0, Culture=neutral")]
    [InlineData("Brimerel.A2D.resources, Version=1.0.0.0, Culture=de-DE")]
    [InlineData("")]
    public void NamesLeftToTheRuntimeResolveToNothing(string name)
    {
      Assert.Null(Resolve(name));
    }
  }
}
