/*
 * Plain settable data holder describing one service: its type, name, display name, current
 * controller status and start mode.
 */
namespace Mivotor.Chromeleon.Data.SqlServer
{
    using System.ServiceProcess;

    public class SqlServiceInfo
    {
        public SqlServiceInfo()
        {
        }

        public SqlServiceType Type { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public ServiceControllerStatus ServiceState { get; set; }
        public ServiceStartMode StartMode { get; set; }
    }
}
