/*
 * Supplies add-in context menu commands for the studio navigator, chosen by data presentation
 * category. The parameterless overload takes the ObjectTypeID of the environment's active category
 * and passes it to the string overload. The string overload maps six category ids to the
 * third-party manager's matching command query. An unknown id or a null result gives an empty
 * sequence. The manager is obtained from ServiceLocator on first use and then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    internal class ThirdPartyExtensions : IThirdPartyExtensions
    {
        private Brimerel.Chromeleon.Sdk.Addins.IThirdPartyManager m_ThirdPartyManager;

        internal ThirdPartyExtensions(IDataPresentationEnvironment env)
        {
            Environment = env;
        }

        public IEnumerable<Brimerel.Chromeleon.Sdk.Addins.IMenuCommandInfo> GetNavigatorContextMenuEntries()
        {
            // With no environment or no active category, the result is empty and the manager is
            // not queried.
            return Environment != null && Environment.ActiveCategory != null
                ? GetNavigatorContextMenuEntries(Environment.ActiveCategory.ObjectTypeID)
                : Enumerable.Empty<Brimerel.Chromeleon.Sdk.Addins.IMenuCommandInfo>();
        }

        public IEnumerable<Brimerel.Chromeleon.Sdk.Addins.IMenuCommandInfo> GetNavigatorContextMenuEntries(String categoryId)
        {
            IEnumerable<Brimerel.Chromeleon.Sdk.Addins.IMenuCommandInfo> items = null;
            // Ids must match exactly, including case. Note that "PrinterLayout" returns report
            // designer commands and "SequenceEditor" returns injection list commands.
            switch (categoryId)
            {
                case "DataProcessing": items = ThirdPartyManager.GetStudioDataProcessingContextMenuCommands(); break;
                case "ElectronicReport": items = ThirdPartyManager.GetStudioElectronicReportContextMenuCommands(); break;
                case "InstrumentMethod": items = ThirdPartyManager.GetStudioInstrumentMethodContextMenuCommands(); break;
                case "PrinterLayout": items = ThirdPartyManager.GetStudioReportDesignerContextMenuCommands(); break;
                case "SequenceEditor": items = ThirdPartyManager.GetStudioInjectionListContextMenuCommands(); break;
                case "SpectralLibrary": items = ThirdPartyManager.GetStudioSpectralLibraryContextMenuCommands(); break;
            }
            // Callers always receive an enumerable, never null.
            return items ?? Enumerable.Empty<Brimerel.Chromeleon.Sdk.Addins.IMenuCommandInfo>();
        }

        public IDataPresentationEnvironment Environment { get; private set; }

        private Brimerel.Chromeleon.Sdk.Addins.IThirdPartyManager ThirdPartyManager
        {
            get
            {
                // Only a non-null service is cached, so the lookup is repeated on each access
                // while ServiceLocator returns null.
                if (null == m_ThirdPartyManager)
                    m_ThirdPartyManager = ServiceLocator.GetService<Brimerel.Chromeleon.Sdk.Addins.IThirdPartyManager>();
                return m_ThirdPartyManager;
            }
        }
    }
}
