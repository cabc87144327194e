namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Localized display and tooltip properties that should be used for an IRC action in 
  /// the UI.
  /// </summary>
  public struct IRCDisplayProperties
  {
    # region Constructor

    /// <summary>
    /// Constructor that sets the display property and tooltip property seperately.
    /// </summary>
    /// <param name="dispObj">Localized display.</param>
    /// <param name="tooltipObj">Localized tooltip.</param>
    public IRCDisplayProperties( object dispObj, object tooltipObj )
    {
      this.DisplayProperty = dispObj;
      this.TooltipProperty = tooltipObj;
    }

    /// <summary>
    /// Constructor that sets the localized display string based on the value.
    /// There's no tooltip for this display property.
    /// </summary>
    /// <param name="dispObj">Localized string to display in the UI. </param>
    public IRCDisplayProperties( object dispObj )
    {
      this.DisplayProperty = dispObj;
      this.TooltipProperty = null;
    }
    #endregion

    # region Properties

        /// <summary>
    /// Gets the display property.
    /// </summary>
    /// <returns>Property to display in the UI.</returns>
    public override string ToString()
    {
      // Throws NullReferenceException if DisplayProperty is null.
      return this.DisplayProperty.ToString();
    }

    /// <summary>
    /// Gets the tooltip property.
    /// </summary>
    /// <returns>Tooltip text.</returns>
    public string TooltipString
    {
      get
      {
        // The single-argument constructor leaves TooltipProperty null, so there is
        // no tooltip text then.
        return TooltipProperty == null ? null : TooltipProperty.ToString();
      }
    }

    #endregion
    
    # region Data

    /// <summary>
    /// Localized string for UI display.
    /// </summary>
    public object DisplayProperty;

    /// <summary>
    /// Localized string for tooltip in UI.
    /// </summary>
    public object TooltipProperty;
    #endregion
  }
}
