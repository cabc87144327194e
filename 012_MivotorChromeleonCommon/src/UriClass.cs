using System;
using System.Xml.XPath;

namespace Mivotor.Chromeleon.Common
{
  /// <summary>
  /// Represents a class of compatible URIs.
  /// </summary>
  public class UriClass
  {
    // since we can't constrain the intern member's type to IActivateObject,
    // we need to reflect the handler implementation by using the static and public attribute
    // names that lie within this class.
    // in addition to the naming the attribute type needs to be "string".
    private const string UriSchemeAttributeName = "UriScheme";
    /// <summary>
    /// Read from the same UriClass node as the handler attributes.
    /// </summary>
    private const string UriExtensionAttributeName = "UriExtension";

    private string m_UriScheme;
    private string m_UriExtension;

    /// <summary>
    /// Constructor given an XML node.
    /// </summary>
    public UriClass(IXPathNavigable node)
    {
      var nav = node.CreateNavigator();
      UriScheme = nav.GetAttribute(UriSchemeAttributeName, string.Empty);
      UriExtension = nav.GetAttribute(UriExtensionAttributeName, string.Empty);
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public UriClass(string uriScheme, string uriExtension)
    {
      UriScheme = uriScheme;
      UriExtension = uriExtension;
    }

    /// <summary>
    /// Gets the URI scheme relevant for this URI type class.
    /// </summary>
    public string UriScheme
    {
      get
      {
        return m_UriScheme;
      }
      private set
      {
        // Every class needs a scheme; the extension may be empty and then acts as the scheme-wide
        // fallback.
        if (string.IsNullOrEmpty(value))
          throw new ArgumentException("uriScheme must not be null or empty", "value");

        // Lower-cased so lookups are case-insensitive; ToLower uses the current culture.
        m_UriScheme = value.ToLower();
      }
    }

    /// <summary>
    /// Gets the URI extension relevant for this URI type class.
    /// </summary>
    public string UriExtension
    {
      get
      {
        return m_UriExtension;
      }
      private set
      {
        // Null is stored as empty so hashing and comparing never meet a null.
        m_UriExtension = value == null ? string.Empty : value.ToLower();
      }
    }

    /// <summary>
    /// Returns an integer for hash indexes.
    /// </summary>
    public override int GetHashCode()
    {
      // Concatenation makes ("ab", "c") and ("a", "bc") collide; Equals still tells them apart.
      return (UriScheme + UriExtension).GetHashCode();
    }

    /// <summary>
    /// Checks for value equality.
    /// </summary>
    public override bool Equals(object obj)
    {
      var o = obj as UriClass;

      if (o == null)
        return false;

      // Both parts are already lower case, so the ignore-case comparison agrees with the hash.
      return UriScheme.Equals(o.UriScheme, StringComparison.InvariantCultureIgnoreCase) &&
             UriExtension.Equals(o.UriExtension, StringComparison.InvariantCultureIgnoreCase);
    }
  }
}
