using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;

namespace Mivotor.Chromeleon.Data.Processing.Tests
{
    /// <summary>
    /// A sequence held by the item layer (not saved), with a processing method "Assay" and
    /// injections given by letters: S a standard, U an unknown, B a blank, and X a standard of
    /// another processing method. Each injection is named by its letter and position ("U4").
    /// </summary>
    internal sealed class AssaySequence
    {
        public const string MethodName = "Assay";

        /// <summary>The tests of processing methods run one after another: the item layer's defaults and the user management's test mode are shared.</summary>
        public const string Collection = "035 processing methods";

        public AssaySequence(string injections)
        {
            // The data items read the global policies of the user management (here its defaults).
            LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            Sequence = new Sequence("Run");
            Method = new ProcessingMethod(MethodName, Sequence);
            for (int index = 0; index < injections.Length; index++)
            {
                char kind = injections[index];
                var injection = new Injection(kind.ToString() + index, Sequence);
                injection.Type.Value = kind == 'U' ? InjectionType.Unknown : kind == 'B' ? InjectionType.Blank : InjectionType.Standard;
                injection.ProcessingMethodName.Value = kind == 'X' ? "Other" : MethodName;
            }
        }

        public ISequence Sequence { get; private set; }

        public IProcessingMethod Method { get; private set; }

        public IInjection this[string name]
        {
            get { return Sequence.Injections.Cast<IInjection>().Single(injection => injection.Name == name); }
        }

        public static string[] Names(System.Collections.Generic.IEnumerable<IInjection> injections)
        {
            return injections.Select(injection => injection.Name).ToArray();
        }
    }
}
