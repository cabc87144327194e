/*
 * Gives the data presentation environment and the navigator context menu entries, either all of
 * them or only those for one category id.
 */
using System;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public interface IThirdPartyExtensions
    {
        IDataPresentationEnvironment Environment { get; }

        IEnumerable<IMenuCommandInfo> GetNavigatorContextMenuEntries();

        IEnumerable<IMenuCommandInfo> GetNavigatorContextMenuEntries(string categoryId);
    }
}
