using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// Finds injections whose processing method uses a peak detection algorithm version newer than this
    /// program knows (their results cannot be reproduced here, so they are not printed or exported).
    /// </summary>
    public static class AlgorithmVersionHelper
    {
        private static readonly DetectionAlgorithmMode[] s_Modes = { DetectionAlgorithmMode.Classic, DetectionAlgorithmMode.Smart };

        /// <summary>
        /// Whether a processing method of the injections uses a future algorithm version; with
        /// <paramref name="showMessage"/> the user is told so.
        /// </summary>
        public static bool CheckForFutureAlgorithmVersion(IEnumerable<IInjection> injections, bool showMessage)
        {
            if (injections == null)
                return false;
            bool future = injections.Where(injection => injection != null)
                .Select(injection => injection.ProcessingMethod)
                .Where(method => method != null)
                .Distinct()
                .Any(UsesFutureAlgorithmVersion);
            if (future && showMessage)
            {
                MessageBox.Show(Resources.FutureAlgorithmVersionInUseText, Resources.FutureAlgorithmVersionInUseCaption,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return future;
        }

        private static bool UsesFutureAlgorithmVersion(IProcessingMethod method)
        {
            IAlgorithmVersions versions = method.AlgorithmVersions;
            if (versions == null)
                return false;
            return s_Modes.Any(mode => versions[mode] != null && versions[mode] > KnownAlgorithmVersions.GetLatest(mode));
        }
    }
}
