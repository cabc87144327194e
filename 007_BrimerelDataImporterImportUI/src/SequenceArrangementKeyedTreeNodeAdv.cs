using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Brimerel.DataImporter.ImportUI
{
    /// <summary>
    /// A node of the sequence arrangement dialog's trees: shows the image its key names in the
    /// dialog's image list.
    /// </summary>
    internal abstract class SequenceArrangementKeyedTreeNodeAdv : TreeNodeAdv
    {
        protected SequenceArrangementKeyedTreeNodeAdv(ImageList imageList, string key)
        {
            int index = imageList.Images.IndexOfKey(key);
            ClosedImgIndex = index;
            OpenImgIndex = index;
            NoChildrenImgIndex = index;
            CollapseImageIndex = index;
            ExpandImageIndex = index;
        }
    }
}
