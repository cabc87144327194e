/*
 * Finds a concrete type that implements a given interface among the types offered by the report
 * context factory, which comes from the service locator. Interfaces are matched by simple name and
 * assembly full name rather than by type identity.
 */
using System;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    internal class ConcreteTypeSearch
    {
        private IReportContextFactory m_ReportContextFactory;

        public IReportContextFactory ReportContextFactory
        {
            get
            {
                // The factory is looked up on first use and cached. A null lookup result is not
                // cached, so the next access asks the service locator again.
                return m_ReportContextFactory ?? (m_ReportContextFactory = ServiceLocator.GetService<IReportContextFactory>());
            }
        }

        /// <summary>
        /// Searches a concret type which implements (directly or indirekly, e.g. base class) the given interface
        /// </summary>
        /// <param name="interfaceType"></param>
        /// <returns></returns>
        internal Type SearchConcretType(Type interfaceType)
        {
            Type concreteType = null;

            if (ReportContextFactory == null)
                return null;

            Type[] candidates = ReportContextFactory.GetTypes();

            // Comparing name and assembly instead of Type objects ignores the namespace: two
            // interfaces with the same simple name in the same assembly both match.
            string implAssembly = interfaceType.Assembly.FullName;
            string implName = interfaceType.Name;

            foreach (Type candidate in candidates)
            {
                bool found = false;
                // GetInterfaces includes interfaces inherited from base classes and from other
                // interfaces, so indirect implementations are found too.
                Type[] interfaces = candidate.GetInterfaces();
                foreach (Type impl in interfaces)
                {
                    if (impl.Name.Equals(implName)
                        && impl.Assembly.FullName.Equals(implAssembly))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                {
                    concreteType = candidate;
                    // The first matching candidate in factory order wins; null is returned when
                    // none match or no factory is available.
                    break;
                }
            }
            return concreteType;
        }
    }
}
