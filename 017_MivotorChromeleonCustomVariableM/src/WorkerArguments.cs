using System;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CustomVariableManager
{
    /// <summary>
    /// Class used as parameter when invoking the CustomVariableManager method <see cref="M:CustomVariableManagerControl.GetCustomFieldsAsync(DataVault,CustomFieldContext,WorkerArguments,Action)"/>
    /// or <see cref="M:CustomVariableManagerControl.SaveCustomFieldsAsync(WorkerArguments, Action)"/> methods.
    /// </summary>
    public class WorkerArguments
    {
        /// <summary>
        /// The Datasource
        /// </summary>
        private IDataSource m_DataSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkerArguments"/> class.
        /// </summary>
        /// <param name="dataSource">The <see cref="DataVault"/>that has been selected on the CustomVariableManagerBackstage.</param>
        public WorkerArguments(IDataSource dataSource)
        {
            // Stored as given with no null check, so a null data source only fails wherever
            // DataSource is later used.
            m_DataSource = dataSource;
        }

        /// <summary>
        /// Gets the datasource.
        /// </summary>
        /// <value>The datasource.</value>
        public IDataSource DataSource
        {
            get
            {
                return m_DataSource;
            }
        }

        /// <summary>
        /// Gets or sets the selected URI.
        /// </summary>
        /// <value>The selected URI.</value>
        public Uri SelectedUri
        {
            // Not set by the constructor; it stays null until a caller assigns it.
            get;
            set;
        }
    }
}
