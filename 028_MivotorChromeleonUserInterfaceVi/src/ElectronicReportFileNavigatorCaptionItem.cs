using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// The navigator's list of electronic reports (written from the callers in 028): the frame's file list of
    /// electronic reports, whose item images follow the reports' signature state.
    /// </summary>
    internal class ElectronicReportFileNavigatorCaptionItem : FileNavigatorCaptionItem
    {
        private readonly ElectronicReportControl m_ElectronicReportView;

        public ElectronicReportFileNavigatorCaptionItem(ElectronicReportControl electronicReportView, IDataPresentationEnvironment environment)
            : base(environment, FileNavigationMode.ElectronicReports, true)
        {
            m_ElectronicReportView = electronicReportView;
        }

        /// <summary>
        /// Takes each report's image again from its data (the image shows the signature state) and
        /// redraws the list.
        /// </summary>
        public void UpdateItemImages()
        {
            foreach (var subItem in SubItems)
            {
                FileNavigatorItem item = subItem as FileNavigatorItem;
                if (item != null && item.FileData != null)
                    item.Image = item.FileData.Image;
            }
            if (Owner != null)
                Owner.Invalidate();
        }
    }
}
