/*
 * Lets an add-in command refresh whatever console object is selected: Refresh looks up the
 * environment's selected object and invokes its Refresh feature through ConsoleHelper by object
 * id. The environment can be swapped after construction.
 */
using log4net;
using Brimerel.Chromeleon.Sdk.Addins;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    public class SimpleCommandContext : ICommandContext
    {
        private static readonly ILog s_Log = LogManager.GetLogger (typeof (SimpleCommandContext));

        public SimpleCommandContext (IConsoleEnvironment env)
        {
            ConsoleEnvironment = env;
        }

        private IConsoleEnvironment m_ConsoleEnvironment;

        public IConsoleEnvironment ConsoleEnvironment
        {
            get
            {
                return m_ConsoleEnvironment;
            }
            set
            {
                // Only a real change is stored, so the null warning is logged once per switch to
                // null.
                if (m_ConsoleEnvironment != value)
                {
                    if (value == null)
                    {
                        s_Log.Warn ("No console environment, the simple command context won't work");
                    }
                    m_ConsoleEnvironment = value;
                }
            }
        }

        public void Refresh ()
        {
            // With no environment or no selection, Refresh silently does nothing.
            if (ConsoleEnvironment != null && ConsoleEnvironment.SelectedObject != null)
            {
                ConsoleHelper.InvokeObjectFeature (ConsoleEnvironment, ConsoleEnvironment.SelectedObject.ObjectId, ConsoleFeatures.Refresh);
            }
        }
    }
}
