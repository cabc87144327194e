/*
 * Declares shared types without behaviour: a delegate for calling a method with packed arguments,
 * Win32 hook and message numbers, a COM interface bound by GUID, settings read by a binding
 * factory, a wildcard contract, and option enums, several of which give one value many alias
 * names.
 */
namespace Mivotor.Common.Utilities {
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Text.RegularExpressions;
    using System.Xml;

    public delegate object DynamicMethodDelegate(object target, params object[] parameters);

    /// <summary>
    /// Values are the Win32 WH_ hook identifiers passed to SetWindowsHookEx, so they must not be
    /// renumbered.
    /// </summary>
    public enum HookType {
        CallWndProc = 4,
        CallWndProcRet = 12,
        ComputerBasedTraining = 5,
        ForegroundIdle = 11,
        GetMessage = 3,
        Hardware = 8,
        JournalPlayback = 1,
        JournalRecord = 0,
        Keyboard = 2,
        LowLevelKeyboard = 13,
        LowLevelMouse = 14,
        Mouse = 7,
        Shell = 10,
        SystemMessageFilter = 6
    }

    /// <summary>
    /// With ComImport and IUnknown layout, the method order below is the vtable order, so members
    /// must not be reordered or inserted.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("3D8B0590-F691-11d2-8EA9-006097DF5BD4")]
    internal interface IAsyncOperation {
        void SetAsyncMode([In] int fDoOpAsync);
        void GetAsyncMode(out int pfIsOpAsync);
        void StartOperation([In] IBindCtx pbcReserved);
        void InOperation(out int pfInAsyncOp);
        void EndOperation([In] int hResult, [In] IBindCtx pbcReserved, [In] uint dwEffects);
    }

    public interface IBindingCreator {
        Binding CreateBinding(IServiceBindingSettings serviceBindingSettings);
    }

    public interface IServiceBindingSettings {
        XmlDictionaryReaderQuotas BindingReaderQuotas { get; }
        string ContractNamespace { get; }
        int MaxBufferSize { get; }
        long MaxReceivedMessageSize { get; }
        NetNamedPipeSecurityMode NetNamePipeSecurityMode { get; }
        TransportSecurityCertificateVersion TransportSecurityCertificateVersion { get; }
        bool UsePureNetTcpBinding { get; }
    }

    public interface IWildcard {
        string Description { get; }
        string Pattern { get; }
        Regex RegularExpression { get; }
    }

    /// <summary>
    /// Several names share one value, so parsing FQDN or FullyQualified yields the same value, and
    /// ToString on such a value may return any of its names.
    /// </summary>
    public enum NetworkNamePolicy {
        UnknownEnumValue = -1,
        UseAnyNames = 0,
        UseFullyQualifiedNames = 2,
        UseNetBiosNames = 1,
        WORKSTATIONS = UseAnyNames, USE_DEFAULTS = UseAnyNames, AsProvided = UseAnyNames,
        NETBIOS = UseNetBiosNames, USE_NET_BIOS_NAMES = UseNetBiosNames,
        FQDN = UseFullyQualifiedNames, USE_FULLY_QUALIFIED_NAMES = UseFullyQualifiedNames, FullyQualified = UseFullyQualifiedNames
    }

    public enum ProcessStartOption {
        ShowInTrayOnly = 1,
        ShowView = 2,
        StopTray = 0
    }

    /// <summary>
    /// StartAndEnd is 3, the bitwise union of Start and End, though the enum lacks the Flags
    /// attribute.
    /// </summary>
    public enum RangeExclusionOption {
        End = 2,
        None = 0,
        Start = 1,
        StartAndEnd = 3
    }

    /// <summary>
    /// ALL is 3, the union of both bits, so a value of ALL tests true for V1 and V2 alike; the
    /// alias names add no new bits.
    /// </summary>
    [Flags]
    public enum TransportSecurityCertificateVersion {
        V1 = 1, 
        V2 = 2,
        Legacy = V1, V1Compatibility = V1, Compatible = V1,
        DefaultIEF = V2,
        ALL = V1 | V2
    }

    public enum WindowsMessages {
        WM_MOUSEWHEEL = 0x20a
    }
}
