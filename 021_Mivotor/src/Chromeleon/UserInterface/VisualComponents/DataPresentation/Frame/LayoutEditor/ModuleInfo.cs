/*
 * Builds one shared list of the modules the layout editor can offer. It reads an XML file next to
 * the assembly and pairs each listed module id with a built-in icon. KnownModules creates the list
 * lazily under a static lock. LoadKnownModules is an iterator, so the file is read only while
 * AddMany enumerates it, and GetImage drops any id it has no icon for. GetKnownModule looks
 * entries up by id, and each entry reports changes to its AssignedPane through PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.LayoutEditor
{
    public class ModuleInfo : INotifyPropertyChanged
    {
        #region Constants Definition

        /// <summary>
        /// Resolved against the assembly's directory in LoadKnownModules.
        /// </summary>
        private static readonly string s_ConfigFileName = ("Mivotor.Datapresentation" + ".Modules");

        #endregion

        #region Static Fields

        /// <summary>
        /// Null until KnownModules is first read; guarded by s_SynLock.
        /// </summary>
        private static SafeBindingList<ModuleInfo> s_KnownModules;

        #endregion

        #region Static Properties

        /// <summary>
        ///   Gets all of the modules that can be displayed in the Data Presentation View.
        /// </summary>
        /// <value>
        ///   The collection of modules.
        /// </value>
        public static SafeBindingList<ModuleInfo> KnownModules
        {
            get
            {
                // The lock makes concurrent first reads build the list only once.
                lock (s_SynLock)
                {
                    if (s_KnownModules == null)
                    {
                        // Any load failure is swallowed here, including a file missing from both
                        // folders or a Module element without an id or name attribute. The list is
                        // already assigned, so it stays non-null, may hold some modules or none,
                        // and is never reloaded.
                        try
                        {
                            s_KnownModules = new SafeBindingList<ModuleInfo>();
                            // Notifications are off during the bulk add and come back on in
                            // finally, even when loading throws.
                            s_KnownModules.RaiseListChangedEvents = false;
                            // Load available modules.
                            s_KnownModules.AddMany(LoadKnownModules());
                        }
                        catch
                        {
                            // Errors in the configuration should not cause the app to crash.
                        }
                        finally
                        {
                            s_KnownModules.RaiseListChangedEvents = true;
                        }
                    }

                    return s_KnownModules;
                }
            }
        }

        #endregion

        #region Properties

        public string Id { get; private set; }

        public string Name { get; private set; }

        public Image Image { get; private set; }


        public IPane AssignedPane
        {
            get
            {
                return m_AssignedPane;
            }
            set
            {
                // Assigning the same reference again raises nothing.
                if (value != m_AssignedPane)
                {
                    m_AssignedPane = value;
                    m_PropertyChangeManager.RaiseEvent("AssignedPane", this);
                }
            }
        }

        #endregion

        #region Public Events

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                m_PropertyChangeManager.Add(value);
            }
            remove
            {
                m_PropertyChangeManager.Remove(value);
            }
        }

        #endregion

        #endregion

        #region Data

        private static readonly object s_SynLock = new object();

        private PropertyChangeManager m_PropertyChangeManager = new PropertyChangeManager();
        private IPane m_AssignedPane;

        #endregion

        #region Constructors

        public ModuleInfo(string id, string name, Image image)
        {
            this.Id = id;
            this.Name = name;
            this.Image = image;
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Matches ids case-insensitively, so "Report" finds the module listed as "report". Returns
        /// null when nothing matches, including after a failed load.
        /// </summary>
        public static ModuleInfo GetKnownModule(string id)
        {
            return KnownModules.FirstOrDefault(item => string.Equals(item.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The first attempt uses the assembly's Location. Only a FileNotFoundException leads to a
        /// second attempt from the CodeBase path, and a failure there propagates to the caller.
        /// </summary>
        private static IEnumerable<ModuleInfo> LoadKnownModules()
        {
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            XmlDocument xmldoc = new XmlDocument();

            try
            {
                xmldoc.Load(Path.Combine(dir, s_ConfigFileName));
            }
            catch (FileNotFoundException)
            {
                // If we are running from shadow copy made by VSTS, the location will be incorrect.
                dir = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                xmldoc.Load(Path.Combine(dir, s_ConfigFileName));
            }

            // The path is relative to the document, so the root element must be Datapresentation;
            // any other root yields no modules.
            XmlNodeList moduleNodes = xmldoc.SelectNodes("Datapresentation/Modules/Module");
            if (moduleNodes != null)
            {
                foreach (XmlNode moduleNode in moduleNodes)
                {
                    string id = moduleNode.Attributes["id"].Value;
                    // Modules without an icon are skipped before their name is read.
                    Image image = GetImage(id);
                    if (image == null)
                    {
                        continue;
                    }
                    string name = moduleNode.Attributes["name"].Value;
                    yield return new ModuleInfo(id, name, image);
                }
            }
        }

        private static Image GetImage(string id)
        {
            // Unlike GetKnownModule, this switch is case-sensitive. An id written "Report" in the
            // file gets no icon and is dropped. "MsAutoFilters" is matched only in that exact
            // casing and shares its icon with "msspectralplot".
            switch (id)
            {
                case "integration":
                    return Properties.Resources.ShowChromatogram16x16;
                case "calibration":
                    return Properties.Resources.ShowCalibration16x16;
                case "report":
                    return Properties.Resources.ShowReport16;
                case "processingmethodeditor":
                    return Properties.Resources.ShowProcessingMethod16;
                case "processingmethodpeakproperty":
                    return Properties.Resources.ShowPeakProperties16;
                case "resultcharting":
                    return Properties.Resources.TrendPlot_16x16;
                case "isoplot":
                    return Properties.Resources.ShowIsoPlot16x16;
                case "spectralplot":
                    return Properties.Resources.ShowSpectralPlot16x16;
                case "flspectralplot":
                    return Properties.Resources.ShowFluorescenceSpectralPlot16x16;
                case "ampspectralplot":
                    return Properties.Resources.ShowAmpSpectralPlot16x16;
                case "msspectralplot":
                    return Properties.Resources.ShowMsSpectralPlot16x16;
                case "injectionrackview":
                    return Properties.Resources.ShowInjectRackView_16x16;
                case "componenttraces":
                    return Properties.Resources.ComponentTraces16x16;
                case "fractiontrayview":
                    return Properties.Resources.ShowFractionTrayView_16x16;
                case "MsAutoFilters":
                    return Properties.Resources.ShowMsSpectralPlot16x16;
                default:
                    return null;
            }
        }

        #endregion
    }
}
