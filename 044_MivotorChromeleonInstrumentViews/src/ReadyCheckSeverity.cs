// Written from its callers in the consumables check: how serious a finding of the check is (the value is the
// index of its icon in the check's image list: the warning icon first, then the error icon).
namespace Mivotor.Chromeleon.InstrumentViews
{
    internal enum ReadyCheckSeverity
    {
        Warning = 0,
        Error = 1,
    }
}
