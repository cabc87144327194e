using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.InjectionQuery;

/// <summary>
/// Contains the user specified query rules as
/// well as the logical operator that combines
/// the queries into a final query.
/// </summary>
[CmDataContract]
public class InjectionQueryDataModel : IInjectionQueryDataModel, IQueryDataModel, IInjectionQueryParent, IQueryParent, ICmSerializable, ICmExtensibleDataObject, ICmFormattedSerializable
{
    public const string PropertyNameQueryDataSource = "QueryDataSource";

    [CmDataMember(MemberName = "LogicalOperator")]
    private EnumSerializationAdapter<LogicalOperator> m_LogicalOperator = new EnumSerializationAdapter<LogicalOperator>(Chromeleon.Common.InjectionQuery.LogicalOperator.None);

    internal static readonly string ComputedQuerySerializationName = "ComputedQuery";
    internal static readonly string QueryDataSourceSerializationName = "QueryDataSource";
    internal static readonly string QuickSearchQuerySerializationName = "QuickSearchQuery";
    /// <summary>
    /// The cache and the report context belong to the current data source, and are dropped whenever
    /// the source changes or the model is read.
    /// </summary>
    private readonly Dictionary<string, object> m_CacheData = new Dictionary<string, object>();
    private ISupportDataBaseQuery m_QueryDataSource;

    [CmDataMember(MemberName = "QueryRules")]
    private InjectionQueryRuleCollection m_QueryRules;

    //cached query data source report context. Designed to speed up report preview.
    private InjectionQueryReportContext m_ReportContext;
    private PropertyChangeManager m_PropertyChangedManager = new PropertyChangeManager();

    /// <summary>
    /// Constructs a new InjectionQueryDataModel object with
    /// the specified logical operator.
    /// </summary>
    /// <param name="logicalOperator">The logical operator that is used to combine the query rules.</param>
    public InjectionQueryDataModel(LogicalOperator logicalOperator)
    {
        LogicalOperator = logicalOperator;
    }

    /// <summary>
    /// Constructs a new InjectionQueryDataModel object.
    /// </summary>
    public InjectionQueryDataModel()
    {
    }

    #region Serialization

    [CmDataMember(IsRequired = false)]
    public bool AllowFormulaValues { get; set; }

    #endregion

    #region IInjectionQueryDataModel Members

    /// <summary>
    /// The model is valid only when rules exist and every rule, including nested children, has
    /// values. A model with no rules collection yet created is invalid.
    /// </summary>
    public bool IsValid
    {
        get { return CheckValidRules(); }
    }

    #region LogicalOperator

    /// <summary>
    /// Gets or sets the logical operator for the query.
    /// </summary>
    /// <remarks>
    /// The logical operator specifies how the query rules are combined in the query.
    /// </remarks>
    /// <returns>The <see cref="LogicalOperator"/>.</returns>
    public LogicalOperator LogicalOperator
    {
        get { return m_LogicalOperator.Value; }

        set { m_LogicalOperator.Value = value; }
    }

    #endregion

    #region QueryDataSource

    /// <summary>
    /// Gets or sets the data source for the query.
    /// </summary>
    /// <remarks>
    /// Non-serialized value used to link the query to the data vault for lookups.
    /// </remarks>
    /// <returns>The <see cref="ISupportDataBaseQuery"/>.</returns>
    public ISupportDataBaseQuery QueryDataSource
    {
        get { return m_QueryDataSource; }
        set
        {
            // The cache is only reset, and the change only raised, when a different data source is
            // assigned; setting the same one again does nothing.
            if (value != m_QueryDataSource)
            {
                m_QueryDataSource = value;

                m_ReportContext = null; //reset report context
                m_CacheData.Clear();

                RaisePropertyChanged(PropertyNameQueryDataSource);
            }
        }
    }

    #endregion

    #region QueryRules

    /// <summary>
    /// Gets the query rules.
    /// </summary>
    /// <returns>The <see cref="IQueryRuleCollection"/>.</returns>
    public InjectionQueryRuleCollection QueryRules
    {
        // Created on first access, so reading QueryRules on a fresh model makes an empty
        // collection and then makes IsValid true.
        get
        {
            if (m_QueryRules == null)
            {
                m_QueryRules = new InjectionQueryRuleCollection(this);
            }
            return m_QueryRules;
        }
    }

    public IQueryRuleCollection QueryRuleCollection
    {
        get { return QueryRules; }
    }

    #endregion

    /// <summary>
    /// Gets the report context of the query data source.
    /// </summary>
    public InjectionQueryReportContext ReportContext
    {
        get
        {
            if (m_ReportContext == null)
            {
                // Built lazily from whatever data source is current, possibly null, and kept until
                // the data source changes or the model is read.
                m_ReportContext = new InjectionQueryReportContext(m_QueryDataSource);
            }
            return m_ReportContext;
        }
    }

    public Dictionary<string, object> CacheData
    {
        //if the user changes the datebase we have to drop our cached data
        get { return m_CacheData; }
    }

    #endregion

    #region PropertyChangeTracking

    public event PropertyChangedEventHandler PropertyChanged
    {
        add { m_PropertyChangedManager.Add(value); }
        remove { m_PropertyChangedManager.Remove(value); }
    }

    #endregion

    /// <summary>
    /// Determines whether the specified System.Object is equal to the current instance.
    /// </summary>
    /// <param name="obj">The System.Object to compare with the current instance.</param>
    /// <returns>True if the specified System.Object is equal to the current instance; otherwise, false.</returns>
    public override bool Equals(object obj)
    {
        var other = obj as InjectionQueryDataModel;
        if (other == null)
        {
            return false;
        }

        return LogicalOperator == other.LogicalOperator && QueryRules.Equals(other.QueryRules);
    }

    /// <summary>
    /// Returns the hash code for the InjectionQueryDataModel.
    /// </summary>
    /// <returns>The hash code for this object instance.</returns>
    public override int GetHashCode()
    {
        // Built from the same values that Equals compares, so models that are Equal get the same
        // hash code.
        return LogicalOperator.GetHashCode()
            ^ QueryRules.GetHashCode();
    }

    public static void LoadInjectionQueryFromXml(string xmlData, out IInjectionQueryDataModel quickSearchQuery, out IInjectionQueryDataModel computedQuery)
    {
        LoadInjectionQueryFromXml(null, xmlData, out quickSearchQuery, out computedQuery);
    }

    /// <summary>
    /// Load the computed query from the specified XML string.
    /// This is based on IStorage_SetState in the prototype.
    /// </summary>
    /// <param name="dataVault">The data vault to use in the query.</param>
    /// <param name="xmlData">The XML data, null or empty queries are handled fine as well</param>
    /// <param name="quickSearchQuery">The query.</param>
    /// <param name="computedQuery">The query.</param>
    public static void LoadInjectionQueryFromXml(IDataSource dataVault, string xmlData,
        out IInjectionQueryDataModel quickSearchQuery, out IInjectionQueryDataModel computedQuery)
    {
        // An empty or null XML string gives two null queries.
        if (string.IsNullOrEmpty(xmlData))
        {
            quickSearchQuery = null;
            computedQuery = null;
            return;
        }

        quickSearchQuery = null;
        computedQuery = null;

        //load xml
        XmlDocument document = new XmlDocument();
        document.LoadXml(xmlData);

        //deserialize
        CmDataReader reader = new CmDataReader(document);

        //the quick search query is required before the computed query gets read
        quickSearchQuery = reader.Source.ReadKnownObject<InjectionQueryDataModel>(QuickSearchQuerySerializationName, true);
        // The data store is attached only when given; otherwise a source restored from the XML by
        // ReadFrom is kept.
        if (quickSearchQuery != null && dataVault != null)
        {
            quickSearchQuery.QueryDataSource = dataVault as ISupportDataBaseQuery;
        }

        computedQuery = reader.Source.ReadKnownObject<InjectionQueryDataModel>(ComputedQuerySerializationName, true);
        if (computedQuery != null && dataVault != null)
        {
            computedQuery.QueryDataSource = dataVault as ISupportDataBaseQuery;
        }
    }

    /// <summary>
    /// Save the computed query to an XML string.
    /// This is used on IStorage_GetState in C10.
    /// </summary>
    /// <param name="quickSearchQuery">The quick search query.</param>
    /// <param name="computedQuery">The computed query.</param>
    /// <returns>The XML string representing the queries.</returns>
    public static string SaveInjectionQueryToXml(IInjectionQueryDataModel quickSearchQuery, IInjectionQueryDataModel computedQuery)
    {
        string data = string.Empty;

        CmDataWriter writer = new CmDataWriter();
        writer.Target.WriteObject(QuickSearchQuerySerializationName, quickSearchQuery);
        writer.Target.WriteObject(ComputedQuerySerializationName, computedQuery);

        // Writes into a copy of the current XML when one is given, so other content already in
        // that document is kept.
        using (StringWriter dataStream = new StringWriter(CultureInfo.CurrentCulture))
        {
            writer.XmlDocument.Save(dataStream);
            data = dataStream.ToString();
        }

        return data;
    }

    /// <summary>
    /// Save the computed query to an XML string.
    /// This is used on IStorage_GetState in C10.
    /// </summary>
    /// <param name="currentXmlData">The current data.</param>
    /// <param name="quickSearchQuery">The quick search query.</param>
    /// <param name="computedQuery">The computed query.</param>
    /// <returns>The XML string representing the queries.</returns>
    public static string SaveInjectionQueryToXml(string currentXmlData, IInjectionQueryDataModel quickSearchQuery, IInjectionQueryDataModel computedQuery)
    {
        string data = string.Empty;

        CmDataWriter writer;
        if (!string.IsNullOrEmpty(currentXmlData))
        {
            //load the current values
            XmlDocument xmlData = new XmlDocument();
            xmlData.LoadXml(currentXmlData);
            writer = new CmDataWriter(xmlData);
        }
        else
        {
            //create a new document
            writer = new CmDataWriter();
        }

        writer.Target.WriteObject(QuickSearchQuerySerializationName, quickSearchQuery);
        writer.Target.WriteObject(ComputedQuerySerializationName, computedQuery);

        using (StringWriter dataStream = new StringWriter(CultureInfo.CurrentCulture))
        {
            writer.XmlDocument.Save(dataStream);
            data = dataStream.ToString();
        }

        return data;
    }

    public override string ToString()
    {
        return QueryRules.ToString();
    }

    private bool CheckValidRules()
    {
        if (m_QueryRules == null)
        {
            return false;
        }

        return CheckValidRules(m_QueryRules);
    }

    private bool CheckValidRules(InjectionQueryRuleCollection queryRules)
    {
        foreach (IInjectionQueryRule rule in queryRules)
        {
            if (!rule.Values.HasValues)
            {
                return false;
            }

            if (rule.Children != null)
            {
                if (!CheckValidRules(rule.Children))
                {
                    return false;
                }
            }
        }
        return true;
    }

    private void RaisePropertyChanged(String propertyName)
    {
        if (!String.IsNullOrEmpty(propertyName))
        {
            m_PropertyChangedManager.RaiseEvent(new PropertyChangedEventArgs(propertyName), this);
        }
    }

    #region ICmSerializable Members

    public void ReadFrom(ICmSerializationSource source)
    {
        Uri queryDataSourceUrl;
        // The data source is restored only when its URL host matches a known data source host, by
        // name or alternative name; otherwise QueryDataSource stays unset.
        if (source.ReadUri(QueryDataSourceSerializationName, out queryDataSourceUrl, /* required = */false) &&
            !string.IsNullOrEmpty(queryDataSourceUrl.Host) &&
            ItemCache.RootItem.DataSourceHosts.Any<IDataSourceHost>(item => item.Name.IsHostMatch(queryDataSourceUrl.Host) 
                    || item.AlternativeNames.Any(name=>name.IsHostMatch(queryDataSourceUrl.Host))))
        {
            IDataItem dataSource;
            if (ItemCache.TryGetItem(queryDataSourceUrl, out dataSource))
            {
                // QueryDataSource has to be the datavault which has been added to the datasources category.
                QueryDataSource = dataSource as ISupportDataBaseQuery;
            }
        }

        // Rules read from XML may not point back to this model, so the parent link is restored
        // here.
        if (!ReferenceEquals(QueryRules.Parent, this))
        {
            QueryRules.Parent = this;
        }

        //their might be some data in the cache here when open new instances. Info in the cache is bound to the current context.

        m_ReportContext = null; //reset report context
        m_CacheData.Clear();
    }

    public void WriteTo(ICmSerializationTarget target)
    {
        IDataItem dataVaultDataItem = m_QueryDataSource as IDataItem;

        // Only the data store URL is written; a source that is not a data item is not saved at
        // all.
        if (dataVaultDataItem != null)
        {
            //Just use the Url string to serialize it to the Xml, it is simple and cheap
            target.WriteUri(QueryDataSourceSerializationName, dataVaultDataItem.Url);
        }
    }

    public CmExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// Human-readable output for display, separate from the XML serialization.
    /// </summary>
    void ICmFormattedSerializable.WriteTo(ICmFormattedSerializationTarget target)
    {
        target.WriteProperty(Properties.Resources.LogicalOperatorDisplayName, LogicalOperator.ToString());
        target.WriteObject(Properties.Resources.QueryRulesDisplayName, QueryRules);
    }

    #endregion
}
