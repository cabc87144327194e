using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.XPath;

namespace Mivotor.Chromeleon.Common
{
  /// <summary>
  /// Represents the home of all URI handlers available to a Chromeleon.
  /// </summary>
  /// <remarks>Custom URI handlers (no compiled code) must always be registered at the end of the corresponding "*.xml" (i.e. "ConsoleUriHandlers.xml").</remarks>
  public class UriHandler : IUriHandler
  {
    /// <summary>
    /// Keyed by scheme plus extension; a scheme with an empty extension is the fallback entry.
    /// </summary>
    private Dictionary<UriClass, HandlerClassProxy> m_Mappings = new Dictionary<UriClass, HandlerClassProxy>();

    /// <summary>
    /// Constructor.
    /// </summary>
    public UriHandler(DefaultUriHandlerSet set)
    {
      // Unknown set values fall back to the empty handler list.
      string resource = ResourceNameOfDefaultUrihandlerSet(set);
      // Returns null if the resource name is missing from the assembly, and StreamReader then
      // throws.
      var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resource);
      ReadUriClasses(new StreamReader(stream));
    }

    /// <summary>
    /// Constructor taking a <see cref="TextReader"/> to a textual Uri classes XML representation.
    /// </summary>
    /// <param name="uriClassesReader">A <see cref="TextReader"/> providing direct access to URI classes XML.</param>
    /// <remarks>This constructor reflects the requirements of Reflection-less object instantiation in the <see cref="HandlerClassProxy"/>.</remarks>
    private UriHandler(TextReader uriClassesReader)
    {
      ReadUriClasses(uriClassesReader);
    }

    /// <summary>
    /// Processes an URI and performs actions for it, if it has been previously registered <see cref="RegisterUri"/>.
    /// </summary>
    /// <param name="uri">An URI.</param>
    public void ProcessUri(Uri uri)
    {
      if (uri == null)
        throw new ArgumentNullException("uri");

      string scheme = uri.Scheme;

      if (string.IsNullOrEmpty(scheme))
        throw new ArgumentException(Properties.Resources.UriHandlerNoValidScheme, "uri");

      string extension = uri.GetPathExtension(true);
      HandlerClassProxy proxy = null;

      // An exact scheme and extension match wins; otherwise the scheme-only entry is tried, so
      // "file:a.pdf" uses a pdf handler before a generic file handler.
      if (!m_Mappings.TryGetValue(new UriClass(scheme, extension), out proxy))
        if (!m_Mappings.TryGetValue(new UriClass(scheme, string.Empty), out proxy))
          throw new UriActivationException(string.Format(Properties.Resources.UriHandlerUriClassNotFound, scheme, extension));

      proxy.ActivateModule(uri);
    }

    /// <summary>
    /// Gets the InstalledUriSet resource name
    /// </summary>
    /// <param name="set"></param>
    private static string ResourceNameOfDefaultUrihandlerSet(DefaultUriHandlerSet set)
    {
      switch(set)
      {
        case DefaultUriHandlerSet.Console:
          return "Mivotor.Chromeleon.Common.UriHandler.ConsoleUriHandlers.xml";
        case DefaultUriHandlerSet.Empty:
        default:
          return "Mivotor.Chromeleon.Common.UriHandler.NoUriHandlers.xml";
      }
    }

    /// <summary>
    /// Reads a textual representation of the chromeleon version's URI classes.
    /// </summary>
    /// <param name="reader">A <see cref="TextReader"/> referencing the URI classes textual representation.</param>
    private void ReadUriClasses(TextReader reader)
    {
      var doc = new XPathDocument(reader);
      // The root must be UriClasses; otherwise nav is null and the loop throws.
      var nav = doc.CreateNavigator().SelectSingleNode("/UriClasses");

      // create the editor according to the ChromeleonURIClasses.xml definition
      foreach (XPathNavigator uriClass in nav.SelectChildren("UriClass", string.Empty))
      {
        // register
        RegisterUri(new UriClass(uriClass), new HandlerClassProxy(uriClass));
      }
    }

    /// <summary>
    /// Registers a new URI type handler (called exclusively internally).
    /// </summary>
    private void RegisterUri(UriClass uriClass, HandlerClassProxy handlerProxy)
    {
      if (handlerProxy == null)
        throw new ArgumentNullException("handlerProxy");

      // A second entry with the same scheme and extension, in any case, makes the whole load fail.
      if (m_Mappings.ContainsKey(uriClass))
        throw new ArgumentException(Properties.Resources.UriHandlerClassAlreadyRegistered, "uriClass");

      m_Mappings.Add(uriClass, handlerProxy);
    }
  }
}
