/*
 * Carries one read-only flag saying whether a sequence is being reloaded, along with a string id
 * constant.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData
{
    public class SequenceReloadData
    {
        public const string DATA_ID = "OtherContextData.SequenceReloadData";

        private readonly bool m_IsReloading;

        public SequenceReloadData(bool isReloading)
        {
            m_IsReloading = isReloading;
        }

        public bool IsReloading
        {
            get { return m_IsReloading; }
        }
    }
}
