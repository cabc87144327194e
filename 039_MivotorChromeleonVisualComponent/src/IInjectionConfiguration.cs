// Written from the callers in 039 (InjectConfiguration and the panels it shows).
using System.Collections.Generic;
using Mivotor.Common.LogicUtil.TrayLayout;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// A panel of the injection page in which the user sets how the injections are made (standard or
    /// extraction): its host gives it the wizard's context.
    /// </summary>
    public interface IInjectionConfiguration
    {
        /// <summary>The positions the panel offers, in order; null while it knows none.</summary>
        IEnumerable<RackPosition> RackEnumerable { get; }

        /// <summary>Joins the panel to its host and fills it from the host's context.</summary>
        void Initialize(IInjectionConfigurationHost host);

        /// <summary>The title of the page while the panel is shown.</summary>
        string Title { get; }

        /// <summary>The description of the page while the panel is shown.</summary>
        string Description { get; }
    }
}
