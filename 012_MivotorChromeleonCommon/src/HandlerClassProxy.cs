using System;
using System.Runtime.Remoting;
using System.Xml.XPath;

namespace Mivotor.Chromeleon.Common
{
  /// <summary>
  /// Represents a URI handler editor idependent of the editor's externals (e.g. the containing editor assembly).
  /// </summary>
  internal class HandlerClassProxy
  {
    // since we can't constrain the intern member's type to IActivateObject,
    // we need to reflect the handler implementation by using the static and public attribute
    // names that lie within this class.
    // in addition to the naming the attribute type needs to be "string".
    private const string EditorAssemblyAttributeName = "HandlerAssembly";
    /// <summary>
    /// Attribute names read from each UriClass node of the handler XML; an absent attribute gives
    /// an empty string, not null.
    /// </summary>
    private const string EditorClassAttributeName = "HandlerClass";

    private IActivateObject m_Object;

    /// <summary>
    /// Constructor.
    /// </summary>
    public HandlerClassProxy(string handlerAssembly, string handlerClass)
    {
      // Names are only stored here; the assembly is not loaded until the first activation.
      HandlerAssembly = handlerAssembly;
      HandlerClass = handlerClass;
    }

    /// <summary>
    /// Constructor given an XML node.
    /// </summary>
    public HandlerClassProxy(IXPathNavigable node)
    {
      var nav = node.CreateNavigator();
      HandlerAssembly = nav.GetAttribute(EditorAssemblyAttributeName, string.Empty);
      HandlerClass = nav.GetAttribute(EditorClassAttributeName, string.Empty);
    }

    /// <summary>
    /// Gets the name of the editor class.
    /// </summary>
    /// <value>The name of the editor class.</value>
    public string HandlerClass { get; private set; }

    /// <summary>
    /// Gets the name of the editor assembly.
    /// </summary>
    /// <value>The name of the editor assembly.</value>
    public string HandlerAssembly { get; private set; }

    /// <summary>
    /// Activates the module incorporated by the URI.
    /// </summary>
    /// <param name="uri">The URI to access a module.</param>
    /// <remarks>Given URI must match the types from <see cref="UriClass"/>.</remarks>
    public void ActivateModule(Uri uri)
    {
      // Instantiation failures surface as UriActivationException before the handler is called.
      LoadObject();

      try
      {
        m_Object.ActivateObject(uri);
      }
      catch (UriActivationException)
      {
        // Handler exceptions that already are UriActivationException pass through unwrapped, so
        // their message is kept.
        throw;
      }
      catch (Exception ex)
      {
        // Any other handler failure is wrapped with the URI in the message.
        throw new UriActivationException(string.Format(Properties.Resources.UriHandlerLaunchFailed, uri.ToString()), ex);
      }
    }

    /// <summary>
    /// Makes the handler operable, loads the underlying assembly and constraints the class type.
    /// </summary>
    private void LoadObject()
    {
      // The handler instance is created once and reused for all later URIs.
      if (m_Object != null)
        return;

      try
      {
        var handle = Activator.CreateInstance(HandlerAssembly, HandlerClass);
        // If the class does not implement IActivateObject, m_Object stays null, no exception is
        // raised here, and the next call retries the creation.
        m_Object = handle.Unwrap() as IActivateObject;
      }
      catch (Exception ex)
      {
        throw new UriActivationException(Properties.Resources.UriHandlerInstantiationFailed, ex);
      }
    }
  }
}
