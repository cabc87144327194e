// Stands in for the GC vendor library's task dialogs (Brimerel.GCMS.Hermes.Controls.InstControl): each dialog
// works the GC through the control interface its host implements. The stand-in dialogs are plain forms.
using System.Windows.Forms;
using Brimerel.GCMS.Data.PhysicalQuantity;
using Brimerel.GCMS.GC;

namespace Brimerel.GCMS.Hermes.Controls.InstControl
{
    public interface IDiagnosticsControl
    {
        Diagnostics GetDiagnostics();
        RunLogEntry[] GetRunLog();
    }

    public interface ILeakCheckControl
    {
        LeakCheckParams GetLeakCheckParams(InletLocation location);
        LeakCheckRunStatus GetLeakCheckRunStatus(InletLocation location);
        bool SendLeakCheckParams(InletLocation location, LeakCheckParams info);
        bool StartLeakCheck(InletLocation location);
        bool StopLeakCheck(InletLocation location);
    }

    public interface IColumnEvalControl
    {
        ColumnEvalStatus GetColumnEvalStatus(InletLocation location);
        ColumnInfo GetColumnInfo(InletLocation location);
        bool SendColumnInfo(InletLocation location, ColumnInfo info);
        bool SendMeasuredFlow(InletLocation location, VolumeFlow flow);
        bool StartColumnEval(InletLocation location);
        bool StopColumnEval(InletLocation location);
        bool HasAuxCarrierModule1 { get; }
        bool HasAuxCarrierModule2 { get; }
        bool HasBackInlet { get; }
        bool HasFrontInlet { get; }
    }

    public interface IMaintenanceControl
    {
        bool ClearMaintenanceRecord();
        bool SetMaintenanceItem(MaintenanceItem item);
        MaintenanceEntry[] GetMaintenanceRecord();
        HermesStatus GetStatus();
        bool AppendCustomMaintenanceItem(string description);
        bool StartCooldown(MaintenanceCool maintenance);
        bool StopCooldown();
        bool DeleteCustomMaintenanceItem(int index);
        bool DeleteMaintenanceItem(MaintenanceItem item);
        MaintenanceCool GetMaintenanceCoolInfo();
    }

    public class DiagnosticsDlg : Form
    {
        public DiagnosticsDlg(IDiagnosticsControl control)
        {
            Text = "Diagnostics";
        }
    }

    public class LeakCheckDlg : Form
    {
        public LeakCheckDlg(ILeakCheckControl control)
        {
            Text = "Leak Check";
        }
    }

    public class ColumnSetupDlg : Form
    {
        public ColumnSetupDlg(IColumnEvalControl control)
        {
            Text = "Column Setup";
        }
    }

    public class MaintenanceDlg : Form
    {
        public MaintenanceDlg(IMaintenanceControl control)
        {
            Text = "Maintenance";
        }
    }
}
