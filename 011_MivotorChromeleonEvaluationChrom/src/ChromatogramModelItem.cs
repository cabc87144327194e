using Mivotor.Chromeleon.Data;
using Mivotor.Common.Serialization;


namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    /// Base for items owned by a ChromatogramModel; Chromatogram is null until the item is attached
    /// to a model.
    /// </summary>
    abstract class ChromatogramModelItem : ICmExtensibleDataObject
    {

        ChromatogramModel m_ChromatogramModel;


        // The setter needs to be internal since we want to keep this in sync with the owning ChromatogramModel. If someone
        // moves items between chrom model caches, they need to clear the existing cache (if any).
        public ChromatogramModel ChromatogramModel
        {
            get { return m_ChromatogramModel; }
            internal set { m_ChromatogramModel = value; }
        }

        public IChromatogram Chromatogram
        {
            get
            {
                if (m_ChromatogramModel == null)
                {
                    return null;
                }

                return m_ChromatogramModel.Chromatogram;
            }
        }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

    }

}
