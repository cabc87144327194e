using System;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.Qualification
{
    /// <summary>
    /// The qualification of an instrument, started from the console's menu: the user picks the
    /// instrument and where its qualification sequence goes, the sequence is made there for that
    /// instrument, and <see cref="DataItemGenerated"/> names it so the console shows it.
    /// Written from its callers in 005 (ShellForm): they give the owner window, the run, the event
    /// with the generated item and the reload of that item; the checks the qualification runs
    /// (its wizard pages) are given by no file.
    /// </summary>
    public class InstrumentQualification
    {
        private readonly IWin32Window m_Owner;

        public InstrumentQualification(IWin32Window owner)
        {
            m_Owner = owner;
        }

        /// <summary>Raised with the address of the sequence the qualification made.</summary>
        public event EventHandler<DataItemEventArgs> DataItemGenerated;

        /// <summary>
        /// Asks for the instrument and the location of the qualification sequence and makes it;
        /// nothing is made when the user cancels either question.
        /// </summary>
        public void PerformQualification()
        {
            IInstrument instrument;
            using (var selector = new InstrumentSelectorForm())
            {
                if (selector.ShowDialog(m_Owner) != DialogResult.OK || selector.SelectedInstrument == null)
                    return;
                instrument = selector.SelectedInstrument;
            }

            Uri sequenceUrl = CreateQualificationSequence(m_Owner, "Instrument Qualification " + instrument.Name, instrument);
            if (sequenceUrl != null)
                OnDataItemGenerated(sequenceUrl);
        }

        /// <summary>Reloads the item (and its parents) from its vault, so its new content is shown.</summary>
        public static void ReloadDataItem(Uri dataItemUri)
        {
            ItemCache.Reload(dataItemUri);
        }

        protected virtual void OnDataItemGenerated(Uri dataItemUri)
        {
            DataItemGenerated?.Invoke(this, new DataItemEventArgs(dataItemUri));
        }

        /// <summary>
        /// Lets the user pick a folder and a name (the given name with today's date offered) and
        /// makes the qualification sequence there, assigned to <paramref name="instrument"/> when
        /// one is given. Returns its address, or null when the user cancels.
        /// </summary>
        internal static Uri CreateQualificationSequence(IWin32Window owner, string name, IInstrument instrument)
        {
            Uri parentUrl;
            string sequenceName;
            using (var picker = new ObjectPickerDialog())
            {
                picker.Title = name;
                picker.PickMode = PickMode.PickLocation;
                picker.HideReadOnlyDataVaults = true;
                picker.OverwritePrompt = true;
                picker.InitialName = name + " " + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                if (picker.ShowDialog(owner) != DialogResult.OK || picker.SelectedUrls.Count == 0)
                    return null;
                parentUrl = picker.SelectedParentUrl;
                sequenceName = Uri.UnescapeDataString(picker.SelectedUrls[0].Segments[picker.SelectedUrls[0].Segments.Length - 1]);
            }

            using (var scope = new CacheTransactionScope())
            {
                var sequence = new Sequence(sequenceName, ItemCache.GetItem<IParentItem>(parentUrl));
                if (instrument != null)
                {
                    sequence.Instrument = instrument.Name;
                    sequence.InstrumentUri = instrument.ApplicationUri;
                }
                scope.Complete();
                return sequence.Url;
            }
        }
    }
}
