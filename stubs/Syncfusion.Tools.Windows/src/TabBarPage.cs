// Stand-in for Syncfusion.Windows.Forms.TabBarPage (Syncfusion.Tools.Windows): a page of a tab bar splitter
// control. Here it is a plain Windows Forms panel holding the page's controls, with the tab's text.
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    public class TabBarPage : Panel
    {
        public TabBarPage()
        {
        }

        public TabBarPage(string text)
        {
            Text = text;
        }
    }
}
