using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// A side-by-side activation context: a manifest names the COM classes (comClass clsid) that a
    /// component provides, and activating the context makes them available to the calling thread
    /// until it is deactivated. Activations nest per thread and end in reverse order.
    /// </summary>
    public sealed class ComActivationContext
    {
        [ThreadStatic]
        private static Stack<Activation> s_Active;

        private readonly HashSet<Guid> m_Classes;

        /// <summary>One activation of a context on one thread.</summary>
        public sealed class Activation
        {
            internal Activation(ComActivationContext context)
            {
                Context = context;
            }

            internal ComActivationContext Context { get; private set; }
        }

        public ComActivationContext(string manifestPath)
        {
            m_Classes = ReadClasses(manifestPath);
        }

        private static HashSet<Guid> ReadClasses(string manifestPath)
        {
            var document = XDocument.Load(manifestPath);
            return new HashSet<Guid>(document.Descendants().Where(e => e.Name.LocalName == "comClass")
                                             .Select(e => e.Attribute("clsid"))
                                             .Where(a => a != null)
                                             .Select(a => new Guid(a.Value)));
        }

        public Activation Activate()
        {
            if (s_Active == null)
            {
                s_Active = new Stack<Activation>();
            }
            var activation = new Activation(this);
            s_Active.Push(activation);
            return activation;
        }

        /// <summary>Ends an activation; only the latest activation of the thread can be ended.</summary>
        public void Deactivate(Activation activation)
        {
            if (activation == null)
            {
                throw new ArgumentNullException("activation");
            }
            if (s_Active == null || s_Active.Count == 0 || s_Active.Peek() != activation || activation.Context != this)
            {
                throw new InvalidOperationException("Activation contexts must be deactivated in reverse order of their activation.");
            }
            s_Active.Pop();
        }

        /// <summary>True when the manifest of the running application names the COM class.</summary>
        public static bool IsReferencedInApplicationManifest(Guid classId)
        {
            var entry = Assembly.GetEntryAssembly();
            var manifest = entry == null ? null : entry.Location + ".manifest";
            return manifest != null && File.Exists(manifest) && ReadClasses(manifest).Contains(classId);
        }
    }
}
