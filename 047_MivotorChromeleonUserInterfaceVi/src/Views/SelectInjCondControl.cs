/*
 * Lets the user pick injections through an embedded setup grid for a given set of sheet setups.
 * InitializeSetupControl copies the injections into this control and into the grid, marks every
 * setup active and subscribes to its property changes, then hides two columns and binds the
 * setups. After that, any property change on a setup replaces Injections with the grid's current
 * injection list, so Injections reflects grid edits only after InitializeSetupControl has run.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  public partial class SelectInjCondControl : System.Windows.Forms.UserControl
  {
    private IList<IInjection> m_Injections;

    #region --- Public Members ---

    /// <summary>
    /// Gets or sets the injections.
    /// </summary>
    /// <value>The injections.</value>
    public IList<IInjection> Injections
    {
      get
      {
        return m_Injections;
      }
      set
      {
        m_Injections = value;
      }
    }
    #endregion

    #region --- Constructors ---

    public SelectInjCondControl()
    {
      InitializeComponent();
    }
    #endregion

    #region --- Public Members --- 

    public void InitializeSetupControl(ISetupCollection<ISheetSetup> sheetSetupCollection, IEnumerable<IInjection> injectionCollection)
    {
      // Reuses the collection when it is already a list, so it is not enumerated twice.
      IEnumerable<IInjection> injections = injectionCollection as IList<IInjection> ?? injectionCollection.ToList();
      m_Injections = new List<IInjection>(injections);
      // The grid gets its own list, separate from m_Injections, until a setup property change
      // syncs them.
      setupControl.InjectionList = new List<IInjection>(m_Injections);

      foreach (ISheetSetup option in sheetSetupCollection)
      {
        option.IsActive = true;
        // Every setup is forced active here, and its changes are routed to
        // SetupControlPropertyChanged.
        option.PropertyChanged += SetupControlPropertyChanged;
      }

      var GridGroupingControlNameColumn = setupControl.GridGroupingControl.TableDescriptor.Columns["Name"];
      // Only removes the column when it is currently visible.
      if (setupControl.GridGroupingControl.TableDescriptor.VisibleColumns.Contains(GridGroupingControlNameColumn.Name))
      {
        setupControl.GridGroupingControl.TableDescriptor.VisibleColumns.Remove(GridGroupingControlNameColumn.Name);
      }

      var GridGroupingControlOptionColumn = setupControl.GridGroupingControl.TableDescriptor.Columns["Option"];
      if (setupControl.GridGroupingControl.TableDescriptor.VisibleColumns.Contains(GridGroupingControlOptionColumn.Name))
      {
        setupControl.GridGroupingControl.TableDescriptor.VisibleColumns.Remove(GridGroupingControlOptionColumn.Name);
      }

      setupControl.GridGroupingControl.TableDescriptor.TopLevelGroupOptions.ShowColumnHeaders = false;
      setupControl.GridGroupingControl.DefaultGridBorderStyle = Syncfusion.Windows.Forms.Grid.GridBorderStyle.Flat;
      setupControl.GridGroupingControl.WantTabKey = false;
      setupControl.GridGroupingControl.AllowSetCurrentRecordOnFocus = true;
      // Binding comes last, after all grid options are set.
      setupControl.DataSource = sheetSetupCollection.Values;
    }
    #endregion

    #region --- Event Handling ---

    /// <summary>
    /// Setups the control property changed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
    private void SetupControlPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Takes whatever list the grid reports and drops the copy made during initialization.
      m_Injections = setupControl.InjectionList;
    }
    #endregion
  }
}
