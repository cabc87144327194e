/*
 * Window placement, a location and a size, marked for CmDataContract serialization under fixed
 * member names. Static helpers test whether a rectangle overlaps the working area of any current
 * screen. The out overload also returns the screen it found.
 */
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    [CmDataContract]
    internal class ViewSettings
    {
        #region Methods

        public static bool IsVisibleOnAnyScreen(Rectangle rect, out Screen foundScreen)
        {
            foundScreen = null;

            // Working areas exclude taskbars and docked bars, so a rectangle lying only under the
            // taskbar does not count.
            foreach (Screen screen in Screen.AllScreens)
            {
                // Any partial overlap is enough, and the first intersecting screen in AllScreens
                // order is returned.
                if (screen.WorkingArea.IntersectsWith(rect))
                {
                    foundScreen = screen;
                    return true;
                }
            }

            // foundScreen stays null whenever the result is false.
            return false;
        }

        public static bool IsVisibleOnAnyScreen(Rectangle rect)
        {
            Screen screenFound = null;

            // Discards the found screen and keeps only the yes-or-no answer.
            return IsVisibleOnAnyScreen(rect, out screenFound);
        }

        #endregion

        #region Properties

        private Point m_Location;

        [CmDataMember(MemberName = "Location")]
        public Point Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }

        private Size m_WindowSize;

        [CmDataMember(MemberName = "WindowSize")]
        public Size WindowSize
        {
            get { return m_WindowSize; }
            set { m_WindowSize = value; }
        }

        #endregion
    }
}
