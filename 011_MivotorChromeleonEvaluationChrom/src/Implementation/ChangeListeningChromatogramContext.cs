/*
 * Links a chromatogram to the injection that its search strategy currently finds, through a
 * ChromatogramInjectionBinding created on demand. AssureBindingToInjection runs before the binding
 * is used: it creates a new binding when the injection changed and drops the binding when no
 * injection is found. Replacing or releasing a binding disposes the old one. The two notify
 * methods reach the processing method bindings of other chromatograms, either through this
 * chromatogram's injection or through every binding of its sequence.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Implementation
{
    using System;

    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Evaluation.Chromatogram.DependencyMonitoring;

    internal class ChangeListeningChromatogramContext
    {
        private ChromatogramInjectionBinding m_BindingToInjection;

        public ChangeListeningChromatogramContext(IChromatogram chromatogram,  IChromatogramInvalidationTarget chromatogramInvalidationTarget, IContextSearchStrategy contextSearchStrategy)
        {
            if (chromatogram == null)
            {
                throw new ArgumentNullException("chromatogram");
            }

            if (chromatogramInvalidationTarget == null)
            {
                throw new ArgumentNullException("chromatogramInvalidationTarget");
            }

            if (contextSearchStrategy == null)
            {
                throw new ArgumentNullException("contextSearchStrategy");
            }

            Chromatogram = chromatogram;
            ChromatogramInvalidationTarget = chromatogramInvalidationTarget;
            ContextSearchStrategy = contextSearchStrategy;
        }

        public IChromatogram Chromatogram { get; private set; }

        public IChromatogramInvalidationTarget ChromatogramInvalidationTarget { get; private set; }

        public IContextSearchStrategy ContextSearchStrategy { get; private set; }

        /// <summary>
        /// Reading this property can create, replace or release the binding as a side effect; null
        /// means no injection was found.
        /// </summary>
        public IProcessingMethod ProcessingMethod
        {
            get
            {
                if (!AssureBindingToInjection())
                {
                    return null;
                }

                return m_BindingToInjection.ProcessingMethod;
            }
        }

        public ChromatogramInjectionBinding BindingToInjection
        {
            get
            {
                return m_BindingToInjection;
            }

            // Any current binding is disposed before the new value is stored, so the context
            // disposes each binding it replaces.
            set
            {
                ReleaseBindingToInjection();

                m_BindingToInjection = value;
            }
        }

        /// <summary>
        /// This looks the injection up on every read without touching the binding, so it can differ
        /// from BindingToInjection.Injection until AssureBindingToInjection runs.
        /// </summary>
        public IInjection Injection
        {
            get
            {
                return ContextSearchStrategy.FindInjection(Chromatogram);
            }
        }

        public bool AssureBindingToInjection()
        {
            IInjection injection = ContextSearchStrategy.FindInjection(Chromatogram);
            if (injection == null)
            {
                BindingToInjection = null;
                return false;
            }

            // Ensure binding is established to correct injection                
            if (m_BindingToInjection == null || m_BindingToInjection.Injection != injection)
            {
                // The injections are compared by reference, so when the strategy returns a
                // different injection object, the setter disposes the old binding and the new one
                // is stored.
                BindingToInjection = new ChromatogramInjectionBinding(ChromatogramInvalidationTarget, injection);
            }

            return true;
        }

        public void ReleaseBindingToInjection()
        {
            if (m_BindingToInjection != null)
            {
                m_BindingToInjection.Dispose();
                m_BindingToInjection = null;
            }
        }

        /// <summary>
        /// Nothing is sent when no injection is found or the binding has no processing method
        /// binding.
        /// </summary>
        internal void NotifyOtherChromatogramsAboutChange()
        {
            if (AssureBindingToInjection())
            {
                ChromatogramInjectionBinding injectionBinding = BindingToInjection;
                if (injectionBinding != null)
                {
                    ChromatogramProcessingMethodBinding methodBinding = injectionBinding.ProcessingMethodBinding;
                    if (methodBinding != null)
                    {
                        methodBinding.OnOtherChromatogramChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Only a concrete Chromatogram with an associated sequence takes part. The sequence is
        /// marked visited before notifying, so once DelayedChromatogramEvents reports it visited,
        /// later calls return early. Only bindings whose hash provider reports a component using
        /// previous retention are notified.
        /// </summary>
        internal void NotifyOtherChromatogramsAboutPreviousRetentionChange()
        {
            Chromatogram chromatogram = Chromatogram as Chromatogram;
            if (chromatogram == null)
            {
                return;
            }

            var sequence = chromatogram.AssociatedSequence;
            if (sequence == null)
            {
                return;
            }

            if (DelayedChromatogramEvents.IsVisited(sequence))
            {
                return;
            }

            DelayedChromatogramEvents.MarkVisited(sequence);

            var bindings = ChromatogramProcessingMethodBinding.GetBindingsOfSequence(sequence);
            foreach (ChromatogramProcessingMethodBinding binding in bindings)
            {
                if (!binding.DependencyHashProvider.AnyComponentUsePreviousRetention)
                {
                    continue;
                }

                binding.OnOtherChromatogramChanged();
            }
        }
    }
}
