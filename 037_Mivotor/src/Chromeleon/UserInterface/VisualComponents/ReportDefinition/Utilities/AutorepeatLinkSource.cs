/*
 * Acts as a grouping link source for autorepeat. It reports the chromatogram link type and a fixed
 * name, and its id is a GUID string generated per instance.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;

using Mivotor.Common.Controls;

using Grouping = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    class AutorepeatLinkSource : Grouping.ILinkSource
    {
        /// <summary>
        /// The GUID is created once per instance at construction, so separate instances have
        /// different ids.
        /// </summary>
        private readonly string m_Id = Guid.NewGuid().ToString();
        public string Id
        {
            get { return m_Id; }
        }

        public Grouping.LinkSourceType LinkSourceType
        {
            get { return Grouping.LinkSourceType.Chromatogram; }
        }

        public string Name
        {
            get { return "Autorepeat Grouping"; }
        }
    }
}
