namespace Mivotor.Common.Controls
{
    /// <summary>
    /// How important a message shown in a message bar is, from hidden to the most urgent.
    /// </summary>
    public enum MessageImportance
    {
        Hidden,
        Transient,
        Low,
        Normal,
        Information,
        Notification,
        Medium,
        Warning,
        Exclamation,
        High,
        Error,
        Urgent,
        Hazardous
    }
}
