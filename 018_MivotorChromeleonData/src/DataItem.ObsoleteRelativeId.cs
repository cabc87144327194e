namespace Mivotor.Chromeleon.Data
{
    public partial class DataItem
    {
        /// <summary>
        /// The item's relative id among its parent's children (the older identification, before copied ids);
        /// electronic reports keep it of the template they were made with.
        /// </summary>
        public int ObsoleteRelativeId
        {
            get { return RelativeIdInternal; }
        }
    }
}
