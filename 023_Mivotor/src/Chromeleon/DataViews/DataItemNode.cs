/*
 * A tree node that shows a data item: its text is the item's name, or the recycle bin's display
 * name, and its left image depends on the item, its selection state and its vault's connection.
 * Update refreshes text and image, and Update(IDataItem) swaps the item first. DrawNode draws an
 * overlay on nodes whose item URL is tracked as running.
 */
using System.Drawing;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.DataViews
{
    class DataItemNode : TreeNodeAdv
    {
        public IDataItem DataItem { get; private set; }

        public DataItemNode (IDataItem dataItem)
            : base (GetNodeText (dataItem))
        {
            DataItem = dataItem;
            // The constructor starts with the default image because connection state is only
            // checked later, in UpdateImage.
            LeftImageIndices = new int [] { GetDefaultImageIndex () };
        }

        public virtual void Update ()
        {
            UpdateText ();
            UpdateImage ();
        }

        public virtual void Update (IDataItem dataItem)
        {
            DataItem = dataItem;
            Update ();
        }

        public virtual void DrawNode (TreeNodeAdvPaintEventArgs e)
        {
            if (RunningSequencesTracker.Instance.IsRunning (DataItem.Url))
            {
                var runningOverlay = RunningSequencesTracker.RunningOverlay;

                // Aligns the overlay's bottom edge with the bottom of the text-and-image bounds,
                // e.g. Y 20, height 16 and overlay height 8 give y 28.
                e.Graphics.DrawImage (
                    runningOverlay,
                    e.Node.TextAndImageBounds.X,
                    e.Node.TextAndImageBounds.Y +
                        e.Node.TextAndImageBounds.Height -
                        runningOverlay.Height
                );
            }
        }

        protected virtual int GetImageIndex ()
        {
            return IsSelected ?
                ContainedObjectType.GetSelectedImageIndex (DataItem) :
                ContainedObjectType.GetNormalImageIndex (DataItem);
        }

        protected virtual int GetDefaultImageIndex ()
        {
            return IsSelected ?
                ContainedObjectType.GetDefaultSelectedImageIndex (DataItem) :
                ContainedObjectType.GetDefaultImageIndex (DataItem);
        }

        protected virtual string GetText ()
        {
            return GetNodeText (DataItem);
        }

        private static string GetNodeText (IDataItem dataItem)
        {
            return RecycleBin.IsRecycleBin (dataItem) ?
                RecycleBin.DisplayName :
                dataItem.Name;
        }

        private void UpdateImage ()
        {
            // The null check comes first so the accessibility check never gets a null source; any
            // failed condition falls back to the default image.
            bool connected = DataItem.DataSource != null
                && DataVaultStatusManagerHelper.IsAccessible (DataItem.DataSource)
                && !DataVaultStatusManagerHelper.IsActiveDowntime (DataItem);

            int index = connected ? GetImageIndex () : GetDefaultImageIndex ();

            LeftImageIndices = new int [] { index };
        }

        private void UpdateText ()
        {
            var text = GetText ();

            // Text is assigned only when it differs under current-culture comparison.
            if (!string.Equals (text, Text, System.StringComparison.CurrentCulture))
            {
                Text = text;
            }
        }
    }
}
