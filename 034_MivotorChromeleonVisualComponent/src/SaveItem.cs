using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    // Used for having a delegate to be able to save  items with its needed information identifcation (FrameIdentifier).
    // Given items must not have sufficient (persistent) information for the saver. Therefore the saver has to be given.
    internal delegate SaveItemsResult SaveItem(FrameIdentifier ident, IDataItem item, SaveItemsMode mode);
}
