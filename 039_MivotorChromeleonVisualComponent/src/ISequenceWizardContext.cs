// Written from the callers in 039 (SequenceWizard and its pages).
using System;
using System.Collections.Generic;
using log4net;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// What the pages of the sequence wizard share: the instrument and its inject device, the injections
    /// to make, the methods, report and layout to give the sequence, and the configuration last used with
    /// the instrument and inject device (<see cref="ConfigurationTemplate"/>).
    /// </summary>
    public interface ISequenceWizardContext
    {
        WizardControl WizardControl { get; }

        ILog Log { get; }

        /// <summary>The folder the wizard was started in, or null.</summary>
        IFolder StartUpFolder { get; }

        IInstrument Instrument { get; set; }

        /// <summary>The application URI of <see cref="Instrument"/>, or null.</summary>
        Uri InstrumentUri { get; }

        /// <summary>The offline copy of the instrument's symbols the wizard works from.</summary>
        ISymbolTable SymbolTableSnapshot { get; set; }

        IDevice InjectDevice { get; set; }

        /// <summary>The configuration last used with the instrument and inject device, or null.</summary>
        SequenceConfigurationHistory ConfigurationTemplate { get; }

        event EventHandler InstrumentChanged;

        event EventHandler InjectDeviceChanged;

        event EventHandler ConfigurationTemplateChanged;

        string InjectionNameTemplate { get; set; }

        /// <summary>The wildcards an injection name template may hold.</summary>
        IEnumerable<IWildcard> InjectionNamePatternList { get; }

        int NumberOfVials { get; set; }

        int InjectionsPerVial { get; set; }

        string StartPosition { get; set; }

        double InjectVolume { get; set; }

        /// <summary>Gives the positions of the injections in order, where a panel sets them itself; else null.</summary>
        Func<IEnumerator<RackPosition>> PositionEnumeratorProvider { get; set; }

        IInstrumentMethod InstrumentMethod { get; set; }

        IProcessingMethod ProcessingMethod { get; set; }

        IList<ISpectraLibrary> SpectralLibraries { get; }

        IReportDefinition ReportDefinition { get; set; }

        bool SaveReportDefinitionLink { get; set; }

        IDataPresentationLayout DataPresentationLayout { get; set; }

        bool SaveDataPresentationLayoutLink { get; set; }

        string PreferredChannel { get; set; }

        string SequenceTitle { get; set; }

        string SequenceLocation { get; set; }

        int GroupBarSplitterWidth { get; set; }

        bool GroupBarCollapsed { get; set; }

        /// <summary>Replaces the injections of the sequence by those the wizard's values give.</summary>
        void ApplySampleList(ISequence sequence, bool preview);

        /// <summary>The URL an object picker opens at for the text of a field.</summary>
        Uri CreateValidUrlForObjectPicker(string text);

        /// <summary>Stores the configuration as the one last used with the instrument and inject device.</summary>
        void SaveConfiguration();

        /// <summary>Lets go of the data items the wizard has read.</summary>
        void ClearCache();
    }
}
