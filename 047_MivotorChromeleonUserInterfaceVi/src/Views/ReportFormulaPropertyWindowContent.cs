/*
 * Provides the property window for report formulas with one cell-properties page. The page is
 * created only when first requested, receiving the environment and the current change-command
 * target. Index 0 is the only valid page; any other index yields null, an empty name or
 * HelpTopicId.None.
 */
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Common.LogicUtil.Commands;
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    internal class ReportFormulaPropertyWindowContent : IPropertyWindowContent, IPropertyWindowHelp, IDisposable
    {
        private CellPropertiesPropertyPage m_CellPropertiesPropertyPage;
        private readonly IDataPresentationEnvironment m_Environment;
        private IChangeCommandTarget m_ChangeCommandTarget;
        /// <summary>
        /// Holds whatever index GetPage was last asked for, even an invalid one.
        /// </summary>
        private int m_LastActivePageIndex;


        public ReportFormulaPropertyWindowContent(IDataPresentationEnvironment environment)
        {
            m_Environment = environment;
        }

        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_ChangeCommandTarget;
            }
            set
            {
                // A target set before the page exists is only stored, and the lazy getter hands it
                // to the page when it is created.
                if (value != m_ChangeCommandTarget)
                {
                    m_ChangeCommandTarget = value;
                    if (m_CellPropertiesPropertyPage != null)
                    {
                        m_CellPropertiesPropertyPage.ChangeCommandTarget = value;
                    }
                }
            }
        }

        private CellPropertiesPropertyPage CellPropertiesPropertyPage
        {
            get
            {
                // Created on first access so that a window which never shows the page does not
                // build it.
                if (m_CellPropertiesPropertyPage == null)
                {
                    m_CellPropertiesPropertyPage = new CellPropertiesPropertyPage
                    {
                        Environment = m_Environment,
                        ChangeCommandTarget = m_ChangeCommandTarget
                    };
                }
                return m_CellPropertiesPropertyPage;
            }

        }

        public Control GetPage(int index)
        {
            // Recorded before the switch, so after GetPage(3) returns null LastActivePageIndex is
            // 3.
            m_LastActivePageIndex = index;

            switch (index)
            {
                case 0:
                    return CellPropertiesPropertyPage;
                default:
                    return null;
            }
        }

        public string GetPageName(int index)
        {
            switch (index)
            {
                case 0:
                    return Resources.PAGE_NAME_CELL_PROPERTIES;
                default:
                    return string.Empty;
            }
        }

        public int NumberOfPages => 1;
        public int LastActivePageIndex => m_LastActivePageIndex;
        public string SourceName => Resources.ReportFormulaPropertyWindowContent_SourceName;
        
        public HelpTopicId GetHelpTopicId(int index)
        {
            switch (index)
            {
                case 0:
                    return HelpTopicId.PP_ReportFormula_CellPropertiesPropertyPage;
                default:
                    return HelpTopicId.None;
            }
        }

        public void Dispose()
        {
            if (m_CellPropertiesPropertyPage != null)
            {
                m_CellPropertiesPropertyPage.Dispose();
                // Reset to null so that a later CellPropertiesPropertyPage access builds a fresh
                // page instead of using the disposed one.
                m_CellPropertiesPropertyPage = null;
            }
        }
    }
}
