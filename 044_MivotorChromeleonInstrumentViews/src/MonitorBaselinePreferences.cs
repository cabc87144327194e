/*
 * Keeps the monitor baseline dialog's user settings and moves them to and from the user
 * configuration section named by s_SectionName. Dialog width and stop option are static, so all
 * instances share one value, while the destination sequence URI is stored per instrument under a
 * key prefixed with the instrument's server and name. Assigning a different Instrument reads the
 * settings and raises DataChanged. Write stores them and raises a static DataSaved event that
 * makes every other live instance re-read and raise its own DataChanged. The static
 * CheckDestinationSequence methods validate a sequence URI and throw with a resource message on
 * the first problem found.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Globalization;
using System.IO;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.Configuration;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Stored monitor baseline preferences for all instruments.
    /// </summary>
    internal class MonitorBaselinePreferences : IDisposable
    {
        #region Enum

        /// <summary>
        /// Stop behaviour stored with the settings; UnknownEnumValue is the zero value, and Read
        /// replaces it with None.
        /// </summary>
        public enum StopSetting
        {
            // Keep it alphabetical.
            UnknownEnumValue,    // ****** All enumeration type needs this.

            None,
            Save,
            SaveAs,
        }

        private static class SettingName
        {
            public static string DestinationSequence (IInstrument instrument)
            {
                return GetPrefix (instrument) + "DestinationSequence"; // Do not localize
            }

            /// <summary>
            /// For an instrument with ServerName "S" and Name "I" the prefix is "S_I_", giving the
            /// key "S_I_DestinationSequence"; a null instrument gives no prefix and so one shared
            /// unprefixed key.
            /// </summary>
            private static string GetPrefix (IInstrument instrument)
            {
                if (instrument == null)
                {
                    return string.Empty;
                }
                else
                {
                    return instrument.ServerName + "_" + instrument.Name + "_"; // Do not localize
                }
            }

            public static readonly string DialogWidth = "DialogWidth"; // Do not localize
            public static readonly string StopOption = "StopOption"; // Do not localize
        }

        #endregion

        #region Fields & Properties

        private static readonly string s_SectionName = "MonitorBaselinePreferences"; // Do not localize
        /// <summary>
        /// Placeholder written in place of a null destination URI, since Write always stores a URI;
        /// Read compares the stored text with it and turns a match back into null.
        /// </summary>
        private static readonly Uri s_UriEmpty = new UriBuilder ("chrom", string.Empty).Uri;

        private IInstrument m_Instrument;
        /// <summary>
        /// Static, so a width read or written through any instance is seen by all of them and by
        /// the form.
        /// </summary>
        private static int s_DialogWidth;
        private Uri m_DestinationSequenceUri;

        private static EnumSerializationAdapter<StopSetting> s_StopOption =
            new EnumSerializationAdapter<StopSetting> (StopSetting.None);

        /// <summary>
        /// Per-instance listeners, raised after a read caused by an Instrument change or by another
        /// instance's save, and after this instance's own Write.
        /// </summary>
        public readonly EventManager m_DataChanged = new EventManager ();
        /// <summary>
        /// Static event shared by all instances; each instance subscribes in its constructor and
        /// unsubscribes in Dispose.
        /// </summary>
        private static readonly EventManager s_DataSaved = new EventManager ();

        private bool m_Disposed;

        public IInstrument Instrument
        {
            [DebuggerStepThrough]
            get
            {
                return m_Instrument;
            }
            set
            {
                // Assigning the same instrument again does nothing, so there is no re-read and no
                // DataChanged.
                if (m_Instrument == value)
                {
                    return;
                }

                m_Instrument = value;
                ReadAndRaiseEventDataChanged ();
            }
        }

        public static StopSetting StopOption
        {
            [DebuggerStepThrough]
            get
            {
                return s_StopOption.Value;
            }
            set
            {
                s_StopOption.Value = value;
            }
        }

        public static int DialogWidth
        {
            [DebuggerStepThrough]
            get
            {
                return s_DialogWidth;
            }
            set
            {
                s_DialogWidth = value;
            }
        }

        public Uri DestinationSequenceUri
        {
            [DebuggerStepThrough]
            get
            {
                return m_DestinationSequenceUri;
            }
            set
            {
                m_DestinationSequenceUri = value;
            }
        }

        private static event EventHandler DataSaved
        {
            add
            {
                s_DataSaved.Add (value);
            }
            remove
            {
                s_DataSaved.Remove (value);
            }
        }

        public event EventHandler DataChanged
        {
            add
            {
                m_DataChanged.Add (value);
            }
            remove
            {
                m_DataChanged.Remove (value);
            }
        }

        /// <summary>
        /// The instance that saved is the sender and skips re-reading, because its values are
        /// already current and Write raises its DataChanged itself.
        /// </summary>
        private void OnDataSaved (object sender, EventArgs e)
        {
            if (this != sender)
            {
                ReadAndRaiseEventDataChanged ();
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <remarks>For a default instance.</remarks>
        public MonitorBaselinePreferences ()
        {
            DataSaved += new EventHandler (OnDataSaved);
        }


        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="instrument"></param>
        public MonitorBaselinePreferences (IInstrument instrument)
        {
            // Because m_Instrument starts as null, a non-null instrument here triggers Read and
            // DataChanged before the instance subscribes to DataSaved; passing null skips the read
            // and leaves the destination URI null.
            Instrument = instrument;
            DataSaved += new EventHandler (OnDataSaved);
        }

        #endregion

        #region Methods

        public void CheckDestinationSequence ()
        {
            CheckDestinationSequence (DestinationSequenceUri);
        }

        /// <summary>
        /// Checks the URI format first, then looks the sequence up in ItemCache; a sequence not
        /// found there passes without error, a signed one throws InvalidDataException and a locked
        /// one throws InvalidOperationException.
        /// </summary>
        public static void CheckDestinationSequence (Uri sequenceUri)
        {
            CheckDestinationSequenceUri (sequenceUri);

            ISequence sequence = TryGetSequence (sequenceUri);
            if (sequence == null)
            {
                return;
            }

            if (sequence.IsSigned ())
            {
                throw new InvalidDataException (
                    string.Format (CultureInfo.CurrentCulture, Properties.Resources.SequenceIsSigned, sequence.Name));
            }

            if (sequence.Locked)
            {
                throw new InvalidOperationException (
                    string.Format (CultureInfo.CurrentCulture, Properties.Resources.SequenceIsReadOnly, sequence.Name));
            }
        }

        /// <summary>
        /// Returns null when the URI is null, the item is not in the cache, or the item is not an
        /// ISequence.
        /// </summary>
        private static ISequence TryGetSequence (Uri sequenceUri)
        {
            ISequence returnValue = null;

            IDataItem sequence;
            if (sequenceUri != null && ItemCache.TryGetItem (sequenceUri, out sequence))
            {
                returnValue = sequence as ISequence;
            }
            
            return returnValue;
        }

        public void CheckDestinationSequenceUri ()
        {
            CheckDestinationSequenceUri (DestinationSequenceUri);
        }

        /// <summary>
        /// Throws InvalidDataException on the first failed check: null URI, fewer than two segments
        /// or no vault URL, empty item name, or two separators in a row.
        /// </summary>
        private static void CheckDestinationSequenceUri (Uri sequenceUri)
        {
            // If the url for the current destination sequence is null, we assume
            // the corresponding setting was not defined before and, thus, indicate this with an error.

            if (sequenceUri == null)
            {
                throw new InvalidDataException (Properties.Resources.SequenceIsNotSpecified);
            }

            // Proceed with validation of the URL.

            var vaultUrl = sequenceUri.Segments.Length >= 2 ? sequenceUri.GetDataVaultUrl () : null;
            if (vaultUrl == null)
            {
                throw new InvalidDataException (Properties.Resources.SequenceVaultPathIsInvalid);
            }

            ItemCache.GetItem (vaultUrl);

            string itemName = sequenceUri.ItemName ();
            if (string.IsNullOrEmpty (itemName))
            {
                throw new InvalidDataException (Properties.Resources.SequenceNameIsNotSpecified);
            }

            string[] segments = sequenceUri.Segments;

            // Processing the segments after the first one. Checking on consecutive
            // slash/backslash sequences.

            string preceding = segments[0][segments[0].Length - 1].ToString ();
            string currentUrlPart = String.Empty;
            // Each standalone separator segment is compared with the last character of the segment
            // before it. With segments "/", "vault/", "/" and "seq", preceding starts as "/", is
            // "/" again after "vault/", and the lone "/" then matches it, so the check throws
            // naming "vault//" as the unescaped path so far.
            foreach (string currentPart in segments.Skip (1))
            {
                currentUrlPart += currentPart;

                // Only a standalone '/'-like segment can follow another separator.
                if (currentPart == Path.AltDirectorySeparatorChar.ToString ()
                 || currentPart == Path.DirectorySeparatorChar.ToString ())
                {
                    if (preceding == currentPart)
                    {
                        throw new InvalidDataException (
                            String.Format (CultureInfo.CurrentCulture
                                         , Properties.Resources.OnlyOneConsecutiveCharacterIsAllowed
                                         , currentPart
                                         , Uri.UnescapeDataString (currentUrlPart)));
                    }
                }

                preceding = currentPart[currentPart.Length - 1].ToString ();
            }
        }

        /// <summary>
        /// Overwrites the static width and stop option, so reading for one instrument also changes
        /// the values every other instance sees. The width is passed as an out argument and is
        /// therefore always replaced, while the stop option changes only when its read succeeds.
        /// </summary>
        private void Read ()
        {
            // Dialog size

            CmConfiguration.TryReadUserSetting (s_SectionName, SettingName.DialogWidth, out s_DialogWidth);

            // Stop setting

            EnumSerializationAdapter<StopSetting> stopSetting;
            if (CmConfiguration.TryReadUserSetting (s_SectionName, SettingName.StopOption, out stopSetting))
            {
                if (stopSetting.Value == StopSetting.UnknownEnumValue)
                {
                    s_StopOption = new EnumSerializationAdapter<StopSetting> (StopSetting.None);
                }
                else
                {
                    s_StopOption = stopSetting;
                }
            }

            // Sequence

            if (Instrument == null)
            {
                // With no instrument there is no per-instrument key to read, so the destination is
                // cleared.
                DestinationSequenceUri = null;
                return;
            }

            Uri destinationSequenceUri;
            CmConfiguration.TryReadUserSetting (
                s_SectionName, SettingName.DestinationSequence (Instrument), out destinationSequenceUri);

            // The stored placeholder means no destination was chosen, so it maps back to null.
            if (destinationSequenceUri != null && destinationSequenceUri.ToString () == s_UriEmpty.ToString ())
            {
                DestinationSequenceUri = null;
            }
            else
            {
                DestinationSequenceUri = destinationSequenceUri;
            }
        }

        private void ReadAndRaiseEventDataChanged ()
        {
            Read ();
            m_DataChanged.RaiseEvent (this);
        }

        /// <summary>
        /// Writes all three settings, using the placeholder when no destination is set, then raises
        /// DataSaved so other instances re-read before this instance's own DataChanged listeners
        /// run. With Instrument null the URI goes to the unprefixed key.
        /// </summary>
        public void Write ()
        {
            // Dialog size

            CmConfiguration.TryWriteUserSetting (s_SectionName, SettingName.DialogWidth, DialogWidth);

            // Stop setting

            CmConfiguration.TryWriteUserSetting (s_SectionName, SettingName.StopOption, s_StopOption);

            // Sequence

            CmConfiguration.TryWriteUserSetting (
                s_SectionName,
                SettingName.DestinationSequence (Instrument),
                DestinationSequenceUri == null ? s_UriEmpty : DestinationSequenceUri);

            s_DataSaved.RaiseEvent (this);
            m_DataChanged.RaiseEvent (this);
        }

        public void Dispose ()
        {
            Dispose (true);
            GC.SuppressFinalize (this);
        }

        /// <summary>
        /// Only the first call has effect; disposing removes this instance's handler from the
        /// static DataSaved event, otherwise saves by other instances would keep making it re-read.
        /// </summary>
        protected virtual void Dispose (bool disposing)
        {
            if (!m_Disposed)
            {
                if (disposing)
                {
                    DataSaved -= new EventHandler (OnDataSaved);
                }

                m_Disposed = true;
            }
        }

        #endregion
    }
}
