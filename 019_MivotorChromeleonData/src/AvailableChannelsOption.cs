namespace Mivotor.Chromeleon.Data
{
  /// <summary>
  /// Specifies a special mode for the behavior of the GetChannelProperties method.
  /// </summary>
  public enum AvailableChannelsOption
  {
    /// <summary>
    /// Specifies that channels available to be linked only should be taken into account. This is the default value.
    /// </summary>
    LinkedItemsRestriction = 0,
    /// <summary>
    /// Specifies that all channels of a methods available to a sample set should be taken into account.
    /// </summary>
    NoRestriction = 1
  }
}
