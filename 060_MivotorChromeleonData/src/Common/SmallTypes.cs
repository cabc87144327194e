// Small helpers the data layer calls and no file declared.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>A weak reference typed to its target (SoftReference, 018's locked item list).</summary>
    public class WeakReference<T> : WeakReference where T : class
    {
        public WeakReference(T target) : base(target)
        {
        }

        public new T Target
        {
            get { return (T)base.Target; }
            set { base.Target = value; }
        }
    }

    /// <summary>Names under which this computer is reached, for recognising local SQL Server hosts.</summary>
    internal static class MachineNameHelper
    {
        /// <summary>Host names that mean this computer in a SQL Server data source: the machine name, "localhost", ".", "(local)" and the loopback address.</summary>
        public static string[] GetLocalSqlServerHostNames()
        {
            return new[] { Environment.MachineName, "localhost", ".", "(local)", "127.0.0.1" };
        }

        /// <summary>The name of this computer as the network knows it (its host name).</summary>
        public static string LocalComputerName
        {
            get { return System.Net.Dns.GetHostName(); }
        }

        /// <summary>Whether the name is this computer (case-insensitive; the fully qualified name counts too).</summary>
        public static bool IsLocalComputerName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            if (GetLocalSqlServerHostNames().Contains(name, StringComparer.OrdinalIgnoreCase))
                return true;

            string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            string fullName = string.IsNullOrEmpty(domain) ? Environment.MachineName : Environment.MachineName + "." + domain;
            return string.Equals(name, fullName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
