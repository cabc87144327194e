namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  using System;

  /// <summary>
  ///   Contains informations about a template category.
  /// </summary>
  public class TemplateCategoryInfo
  {
    #region Constructors and Destructors

    /// <summary>
    ///   The constructor.
    /// </summary>
    /// <param name="name">
    ///   <para>The name of the template category.</para>
    /// </param>
    /// <param name="url">
    ///   <para>The URL of the webpage contained in the category.</para>
    /// </param>
    /// <param name="view">
    ///   <para>The constructed view for the template.</para>
    /// </param>
    public TemplateCategoryInfo( string       name,
                                 Uri          url,
                                 TemplateView view )
    {
      // Values are stored as given, without null checks. The private setters make the object
      // unchangeable after construction.
      this.Name = name;
      this.Url = url;
      this.View = view;
    }

    /// <summary>
    ///   Returns the string representation.
    /// </summary>
    /// <returns>
    ///   <para>The name of the template category</para>
    /// </returns>
    /// <inheritdoc />
    public override string ToString()
    {
      // List controls that display items through ToString show the category name. A null name
      // gives null here.
      return this.Name;
    }
    #endregion

    #region Public Properties

    /// <summary>
    ///   Gets the name of the template category.
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    ///   Gets the URL of the webpage contained in the category.
    /// </summary>
    public Uri Url { get; private set; }

    /// <summary>
    ///   Gets the type of the view for the template.
    /// </summary>
    public TemplateView View { get; private set; }
    #endregion

    /// <summary>
    ///   The type of the constructed view.
    /// </summary>
    public enum TemplateView
    {
      /// <summary>
      ///   Template picker view; Select predefined layout.
      /// </summary>
      TemplatePicker,

      /// <summary>
      ///   Multi select view with objects.
      /// </summary>
      ObjectPicker
    }
  }
}
