/*
 * Supplies the caption node of the report-template file navigator: it builds one child item per
 * file entry and can narrow the entries to the report definition currently open. The constructor
 * stores the narrowing flag, which GetAllDataItems reads each time the base asks for the list.
 * CreateFileNavigatorItem makes every child a ReportTemplateNavigatorItem, so each child gets the
 * rename command.
 */
using System.Collections.Generic;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout
{
    internal class ReportTemplateNavigatorCaptionItem : FileNavigatorCaptionItem
    {
        #region Fields

        /// <summary>
        /// When true and a current report definition exists, GetAllDataItems narrows the base list
        /// to that definition.
        /// </summary>
        private bool m_ShowOnlyCurrentReportTemplate;

        #endregion Fields

        #region Constructors

        public ReportTemplateNavigatorCaptionItem(IDataPresentationEnvironment environment, FileNavigationMode navigationMode, bool childrenHaveSaveButtons, IDataPresentationDataItems dataItems, bool showOnlyCurrentReportTemplate)
            : base(environment, navigationMode, childrenHaveSaveButtons, dataItems)
        {
            m_ShowOnlyCurrentReportTemplate = showOnlyCurrentReportTemplate;
        }
        #endregion Constructors

        #region Methods

        protected override FileNavigatorItem CreateFileNavigatorItem(IDataPresentationEnvironment env, FileData fileData, bool hasSaveButton, IDataPresentationDataItems dataItems, FileNavigatorCaptionItem parent)
        {
            return new ReportTemplateNavigatorItem(env, fileData, hasSaveButton, dataItems, parent);
        }

        protected override List<FileData> GetAllDataItems()
        {
            List<FileData> allDataItems = base.GetAllDataItems();

            // Returns the base list unchanged when narrowing is off or no report definition is
            // current.
            if (!m_ShowOnlyCurrentReportTemplate || ContextHelper.CurrentReportDefinition == null)
            {
                return allDataItems;
            }

            List<FileData> currentReportDefinitions = new List<FileData>();
            foreach (FileData fileData in allDataItems)
            {
                // An entry is kept only when its data item equals the current definition by ==,
                // and an entry with no data item is replaced by a new entry wrapping that
                // definition. Example: a base list [A, entry without item, B] with A current
                // yields [A, new entry for A].
                if (fileData.DataItem == ContextHelper.CurrentReportDefinition)
                {
                    currentReportDefinitions.Add(fileData);
                }
                else if (fileData.DataItem == null)
                {
                    currentReportDefinitions.Add(new FileData(ContextHelper.CurrentReportDefinition));
                }
            }

            return currentReportDefinitions;
        }
        #endregion Methods
    }
}
