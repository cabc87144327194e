/*
 * Shows one sheet setup as an entry in the sheet navigator group. The entry is labelled with the
 * setup's name, shows a sheet icon and is indented 15 past its parent's left margin.
 * SheetNavigatorCaptionItem calls UpdateState to draw the entry bold when the sheet exists for the
 * current injection, and to mark it selected when it is the sheet shown.
 */
using System;
using System.Drawing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    internal class SheetNavigatorItem: NavigatorItem
    {
        #region members

        /// <summary>
        /// Set once in the constructor; the caption item reads its Name to match entries to sheets
        /// and to build the change-sheet command.
        /// </summary>
        private SheetSetup m_SheetSetup;

        #endregion // members


        #region Construction

        //-------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the SheetNavigatorItem class.
        /// </summary>
        /// <param name="env">The supplied instance of 
        /// <see cref="IDataPresentationEnvironment">IDataPresentationEnvironment</see>.</param>
        public SheetNavigatorItem(SheetSetup sheetSetup, IDataPresentationEnvironment env, SheetNavigatorCaptionItem parent)
            :base(env, parent)
	    {
            m_SheetSetup = sheetSetup;
            Text = sheetSetup.Name;
            Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.Sheet_16x16;
            if (parent != null)
                LeftMargin = parent.LeftMargin + 15;
        }
        #endregion // Construction



        #region Public properties

        //-------------------------------------------------------------------------
        /// <summary>
        /// Gets the Sheet Setup
        /// </summary>
        public SheetSetup SheetSetup
        {
            get
            {
                return m_SheetSetup;
            }
        }

        #endregion // Public properties

        #region Public methods

        public void UpdateState(Boolean enabled, Boolean selected)
        {
            Font _font;
            // A new Font is built only when the bold state has to change; otherwise the current
            // one is reused. The new style replaces the whole style, so styles such as italic or
            // underline are dropped as well.
            if (!enabled)
            {
                if ((Font.Style & FontStyle.Bold) == FontStyle.Bold)
                {
                    _font = new Font(Font, FontStyle.Regular);
                }
                else
                {
                    _font = Font;
                }
            }
            else
            {
                if( (Font.Style & FontStyle.Bold) != FontStyle.Bold)
                {
                    _font = new Font(Font, FontStyle.Bold);
                }
                else
                {
                    _font = Font;
                }
            }

            var setSelected = selected;

            // Selected is written only when it differs, while the font is always reassigned and
            // the entry always repainted.
            if (Selected != setSelected)
            {
                Selected = setSelected;
            }
            Font = _font;
            Invalidate();
        }
        #endregion // Public methods
    }
}
