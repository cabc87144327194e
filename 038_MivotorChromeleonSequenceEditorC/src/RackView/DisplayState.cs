/*
 * Internal rack view display states covering connection, online and offline rack display.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl.RackView
{
    internal enum DisplayState
    {
        Connecting,
        ShowRackOnline,
        ShowRackOffline,
        Unknown
    }
}
