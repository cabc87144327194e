using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Describes relevant data of a injection (meta) information search result and related data of this result.
    /// </summary>
    public interface IInjectionQueryDataItem : IParentItem
    {
        /// <summary>
        /// Gets the XML search result information.
        /// </summary>
        /// <value>The XML data.</value>
        string XmlData { get; }

        /// <summary>
        /// Gets and sets the (URIs referenced) data source to search in for matching the search criterion.
        /// <para>The URIs will usually point to different Chromeleon data vaults or files within the same data vault.</para>
        /// <para>Order of URIs does not matter, multiple URIs pointing to the same data source (or file) are removed, unknown URIs are ignored.</para> 
        /// </summary>
        /// <exception cref="System.ArgumentNullException">null is given</exception>
        /// <exception cref="System.ArgumentException">dataSources list is empty</exception>
        IEnumerable<Uri> SearchDataSourceUris { get; set; }

        /// <summary>
        /// Gets a list of immediate child report definitions.
        /// </summary>
        IReportDefinitionList ReportDefinitions { get; }

        /// <summary>
        /// Gets a list of immediate child data presentation layouts.
        /// </summary>
        IDataPresentationLayoutList DataPresentationLayouts { get; }

        /// <summary>
        /// Gets the associated files.
        /// </summary>
        IAssociatedFileList AssociatedFiles { get; }
        
        /// <summary>
        /// Gets and sets the name of the preferred report definition to be used for creating the injection query report.
        /// </summary>
        string PreferredReportDefinitionName { get; set; }

        /// <summary>
        /// Gets and sets the preferred report definition to be used for creating the injection query report.
        /// </summary>
        IReportDefinition PreferredReportDefinition { get; set; }

        /// <summary>
        /// Gets and sets the name of the preferred data presentation view layout to be used for displaying the injection query report.
        /// </summary>
        string PreferredDataPresentationLayoutName { get; set; }
        
        /// <summary>
        /// Gets and sets the preferred data presentation view layout to be used for displaying the injection query report.
        /// </summary>
        IDataPresentationLayout PreferredDataPresentationLayout { get; set; }

        /// <summary>
        /// Gets and sets the name of the preferred channel to be used for displaying the injection query report.
        /// </summary>
        string PreferredChannel { get; set; }

        /// <summary>
        /// Gets and sets the last used view layout
        /// </summary>
        string ViewLayout { get; set; }
    }
}
