namespace Mivotor.Chromeleon.Data.Common
{
  using System;
  using System.Globalization;

  /// <summary>
  /// Represents a segment of information identifying a Chromeleon item using a Chromeleon item URI.
  /// </summary>
  public struct ItemUriSegment
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ItemUriSegment"/> struct with the specified name and type.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <param name="type">The item type.</param>
    /// <exception cref="ArgumentNullException"><paramref name="name"/> is null.</exception>
    public ItemUriSegment(string name, ItemTypeId type)
      : this()
    {
      // Only a null name is refused; an empty name is kept and prints as ":Type".
      if (name == null)
      {
        throw new ArgumentNullException("name");
      }

      Name = name;
      Type = type;
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the item type.
    /// </summary>
    public ItemTypeId Type { get; private set; }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString()
    {
      // Invariant culture keeps the text the same across locales. The type prints by the first
      // name of its enum value (the later names of a value are aliases).
      return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Name, Server.DataSetExtensions.FirstNameOf(Type));
    }
  }
}
