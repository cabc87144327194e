/*
 * Turns an eWorkflow procedure's sequence definition into a real sequence. TryGetSequenceInfo
 * checks the creation context and works out the comment, name and folder location.
 * TryCreateSequence then creates a new sequence or reuses an existing one, and applies the table
 * layout, custom fields, injection list, methods, associated files and custom formulas in that
 * order. It stops at the first step that fails and collects user messages in a
 * SequenceCreationResult. Injection lists come from BuildUp, which walks the layout's header,
 * sample, bracket and footer blocks with an InjectionListCreationContext holding the shared state,
 * then maps sampler positions and expands name wildcards. Dry runs of BuildUp on a scratch
 * sequence answer start-position and block-count questions; the other helpers check privileges and
 * licenses, show a wait cursor and remove a panel row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Transactions;
using System.Windows.Forms;
using System.Xml;
using log4net;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Common.LogicUtil.TrayLayout;
using Mivotor.Common.ReportFormula;
using ReportContext = Mivotor.Chromeleon.Evaluation.ReportCategories.ReportContext;
using ProcessingMethodExtensions = Mivotor.Chromeleon.Data.Utilities.ProcessingMethodExtensions;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.VisualComponents.Procedures.Properties;
using Mivotor.Chromeleon.Data.Exceptions;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public static class ProcedureExtensions
    {
        /// <summary>
        /// One logger shared by every method here. Most failures during sequence creation are
        /// written both to this log and, as a user message, to the SequenceCreationResult, so the
        /// log alone does not show everything the user saw and the result alone does not carry
        /// stack traces.
        /// </summary>
        private static readonly ILog s_Logger =
          LogManager.GetLogger(typeof(ProcedureExtensions));
        /// <summary>
        /// Matches an underscore followed by digits at the very end of a name and captures the
        /// digits as "number". GetUniqueName uses it to increment a numeric suffix instead of
        /// appending another one, for example "Method_3" becomes "Method_4" rather than
        /// "Method_3_1".
        /// </summary>
        private const string UniqueNamePattern = "_(?'number'\\d+)$";
        /// <summary>
        /// Serves two roles: the replacement for characters that are invalid in sanitised sequence
        /// and folder names, and the separator placed before the counter in GetUniqueName. Changing
        /// it changes both behaviours at once.
        /// </summary>
        private const string ReplacementCharacter = "_";

        /// <summary>
        /// Removes every control in the given row, drops that row's style, lowers RowCount by one
        /// and then moves every control below the removed row up by one, so row indexes stay
        /// contiguous. Example: removing row 2 of a five-row panel moves controls from rows 3 and 4
        /// to rows 2 and 3, while rows 0 and 1 are untouched.
        /// </summary>
        internal static void RemoveRow(this Mivotor.Common.Controls.CustomTableLayoutPanel panel, int rowNumber)
        {
            foreach (Control c in panel.Controls)
            {
                int row = panel.GetRow(c);
                if (row == rowNumber)
                {
                    panel.Controls.Remove(c);
                }
            }
            // The style is removed by index, so rowNumber must be an existing index into
            // RowStyles; RowStyles.RemoveAt throws ArgumentOutOfRangeException otherwise.
            panel.RowStyles.RemoveAt(rowNumber);
            --panel.RowCount;
            // Second pass over the remaining controls: only rows strictly greater than the removed
            // one shift, which closes the gap left by the removed row.
            foreach (Control c in panel.Controls)
            {
                int row = panel.GetRow(c);
                if (row > rowNumber)
                {
                    panel.SetRow(c, row - 1);
                }
            }
        }

        #region Extensions

        /// <summary>
        /// Reports a missing privilege by returning the exception rather than throwing it, so
        /// callers can show or log it as they choose. A null return means either the privilege is
        /// held or user mode is disabled. The required privilege name is chosen from the procedure
        /// state before the user mode check.
        /// </summary>
        public static Common.UserManagement.Core.MissingPrivilegeException CheckExecutionPrivilege(this IProcedure procedure)
        {
            string privilege = procedure.GetRequiredPrivilegeForExecution();
            // With user mode disabled no access check is made at all, regardless of the procedure
            // state.
            if (!LogonData.IsUserModeEnabled)
            {
                return null;
            }
            try
            {
                AccessCheck.CheckPrivilege(procedure, privilege);

            }
            catch (Common.UserManagement.Core.MissingPrivilegeException e)
            {
                return e;
            }

            return null;
        }

        /// <summary>
        /// Maps each procedure state to the privilege name needed to run it. Only ApprovedForUse
        /// uses the general execute privilege; the other states each have a state-specific
        /// privilege.
        /// </summary>
        public static string GetRequiredPrivilegeForExecution(this IProcedure procedure)
        {
            switch (procedure.State)
            {
                case ProcedureState.InDevelopment:
                    return "RunEWorkflowInDevelopment";
                case ProcedureState.ReadyForUse:
                    return "RunEWorkflowReadyForUse";
                case ProcedureState.ApprovedForUse:
                    return "ExecuteEWorkflow";
                case ProcedureState.Retired:
                    return "RunEWorkflowRetired";
                // Any state not listed above falls back to the in-development privilege, the same
                // one InDevelopment needs.
                default:
                    return "RunEWorkflowInDevelopment";
            }
        }

        /// <summary>
        /// Get the sampler positions based on the selected device
        /// </summary>
        /// <param name="injectDevice"></param>
        /// <returns></returns>
        public static IList<RackPosition> GetSamplerPositionsNoDefault(IDevice injectDevice)
        {
            // A null device yields an empty list here, unlike GetSamplerPositions, which
            // substitutes a default numeric range for a null device.
            if (injectDevice == null)
            {
                return new List<RackPosition>();
            }
            IEnumerator<RackPosition> enumerator = null;

            string trayDefinition;
            // A tray definition from the device takes priority: when one exists the positions come
            // from parsing it with RackDescription; otherwise PositionHelper derives them from the
            // device itself.
            if (DeviceHelper.TryGetTrayDefinition(injectDevice, out trayDefinition))
            {
                RackDescription rackDescription = new RackDescription(trayDefinition);
                enumerator = rackDescription.GetEnumerator();
            }
            else
            {
                PositionHelper positionHelper = new PositionHelper(injectDevice);
                enumerator = positionHelper.SamplerPositions().GetEnumerator();
            }
            // Copies the enumerated positions into a list, in the order the enumerator yields
            // them, so callers can count and index them; that order decides which free position
            // BuildUp hands out first.
            var ret = new List<RackPosition>();
            while (enumerator.MoveNext())
            {
                ret.Add(enumerator.Current);
            }
            return ret;
        }

        /// <summary>
        /// For a null device this returns the default position range from 1 to 99999 produced by
        /// PositionHelper, so callers without an inject device still get positions to map; a real
        /// device goes through GetSamplerPositionsNoDefault.
        /// </summary>
        public static IList<RackPosition> GetSamplerPositions(this IDevice injectDevice)
        {
            if (injectDevice == null)
            {
                // The arguments 1 and 99999 are passed straight to
                // PositionHelper.GetDefaultPositionEnumerator as the bounds of the default range.
                IEnumerator<RackPosition> enumerator = PositionHelper.GetDefaultPositionEnumerator(1, 99999);

                var ret = new List<RackPosition>();
                while (enumerator.MoveNext())
                {
                    ret.Add(enumerator.Current);
                }
                return ret;
            }
            return GetSamplerPositionsNoDefault(injectDevice);
        }

        /// <summary>
        /// Dry run of BuildUp for a single sample against a scratch Sequence, reading back the
        /// NeedsStartPosition flag that MapPositions sets. It is true only when at least one
        /// injection had no predefined position and had to take a sampler position; a null or empty
        /// rack list leaves the flag false.
        /// </summary>
        public static bool NeedsStartPositions(this ISequenceLayout layout, IList<RackPosition> rackPositions)
        {
            // A fresh Sequence keeps the dry run's clearing and adding of injections away from any
            // real sequence. AppendToExistingSequence is false so all header, bracket and footer
            // blocks are built and the scratch injections are cleared first.
            var context = new InjectionListCreationContext
            {
                SequenceLayout = layout,
                NumberOfSamples = 1,
                SamplerPositions = rackPositions,
                StartPosition = null,
                Sequence = new Sequence(),
                SingleInjection = new SingleInjection() { AppendToExistingSequence = false }
            };
            // BuildUp's returned injections are discarded; only the flag it leaves in the context
            // matters here.
            BuildUp(context);
            return context.NeedsStartPosition;
        }

        /// <summary>
        /// Dry run that reports which sampler positions remain free once every predefined position
        /// in the layout has been claimed. The sample count comes from
        /// GetNumberOfSamplesForMaxAlternatingBrackets so that alternating bracket blocks and their
        /// predefined positions also take part.
        /// </summary>
        public static IList<string> GetAvailableStartPositions(this ISequenceLayout layout, IList<RackPosition> rackPositions)
        {
            // A null StartPosition makes MapPositions start from the first free position, which
            // does not affect the list returned here.
            var context = new InjectionListCreationContext
            {
                SequenceLayout = layout,
                NumberOfSamples = GetNumberOfSamplesForMaxAlternatingBrackets(layout),
                SamplerPositions = rackPositions,
                StartPosition = null,
                Sequence = new Sequence(),
                SingleInjection = new SingleInjection() { AppendToExistingSequence = false }
            };

            BuildUp(context);
            // MapPositions sets AvailablePositions only when the rack has at least one position;
            // for a null or empty rack list it stays null and an empty list is returned instead.
            if (context.AvailablePositions != null) return context.AvailablePositions;
            return new List<string>();
        }

        /// <summary>
        /// Convenience overload that keeps the procedure's own append settings, so in append mode
        /// only the blocks chosen in its SingleInjection are built and existing injections are
        /// kept.
        /// </summary>
        public static IEnumerable<IInjection> CreateInjectionList(this IProcedure procedure, ISequence sequence, int numberOfSamples, IList<RackPosition> samplerPositions, string startingPosition)
        {
            return CreateInjectionList(procedure, sequence, numberOfSamples, samplerPositions, startingPosition, false);
        }

        /// <summary>
        /// Create the injection list for a sequence based on the eWorkflow definition and the user selections
        /// </summary>
        /// <param name="procedure"></param>
        /// <param name="sequence"></param>
        /// <param name="numberOfSamples"></param>
        /// <param name="samplerPositions"></param>
        /// <param name="startingPosition"></param>
        /// <param name="ignoreAppendModeSettings">append to existing sequence otherwise behaves like new sequence</param>
        /// <returns></returns>
        public static IEnumerable<IInjection> CreateInjectionList(this IProcedure procedure, ISequence sequence, int numberOfSamples, IList<RackPosition> samplerPositions, string startingPosition, bool ignoreAppendModeSettings)
        {
            // When the append settings are ignored a fresh non-append SingleInjection is used,
            // which builds all blocks and clears the sequence's existing injections.
            // ApplyInjectionList passes its newSequenceCreated flag here, so new sequences always
            // get the full list.
            var singleInjection = ignoreAppendModeSettings ? new SingleInjection() { AppendToExistingSequence = false } : procedure.SequenceDefinition.SingleInjection;

            // This public path rejects a null sampler list, although BuildUp itself treats null as
            // "no sampler"; the internal overload without rack positions is the one that passes
            // null on purpose.
            if (samplerPositions == null)
            {
                throw new ArgumentNullException("samplerPositions");
            }
            var context = new InjectionListCreationContext
            {
                SequenceLayout = procedure.SequenceDefinition.Layout,
                NumberOfSamples = numberOfSamples,
                SamplerPositions = samplerPositions,
                StartPosition = startingPosition,
                Sequence = sequence,
                SingleInjection = singleInjection
            };

            return BuildUp(context);
        }

        /// <summary>
        /// Builds a non-append injection list with no sampler at all: SamplerPositions is null, so
        /// MapPositions marks every empty position as not available and no start position is used.
        /// </summary>
        internal static IEnumerable<IInjection> CreateInjectionList(this ISequenceLayout sequenceLayout, ISequence sequence, int numberOfSamples)
        {
            var singleInjection = new SingleInjection() { AppendToExistingSequence = false };
            var context = new InjectionListCreationContext
            {
                SequenceLayout = sequenceLayout,
                NumberOfSamples = numberOfSamples,
                SamplerPositions = null,
                SingleInjection = singleInjection,
                Sequence = sequence
            };

            return BuildUp(context);
        }

        /// <summary>
        /// Same as the procedure-based overload but works directly on a layout and always in
        /// non-append mode, so the target sequence's injections are cleared first.
        /// </summary>
        internal static IEnumerable<IInjection> CreateInjectionList(this ISequenceLayout sequenceLayout, ISequence sequence, int numberOfSamples, IList<RackPosition> rackPositions, string startingPosition)
        {
            var singleInjection = new SingleInjection() { AppendToExistingSequence = false };
            var context = new InjectionListCreationContext
            {
                SequenceLayout = sequenceLayout,
                NumberOfSamples = numberOfSamples,
                SamplerPositions = rackPositions,
                StartPosition = startingPosition,
                SingleInjection = singleInjection,
                Sequence = sequence
            };

            return BuildUp(context);
        }

        /// <summary>
        /// Get the information for creating a sequence based on a definition
        /// </summary>
        /// <param name="context">Contains additional information for the creation</param>
        /// <param name="sequenceDescription">The default comment for the sequence</param>
        /// <param name="sequenceLocation">The parent item where the sequence will be created</param>
        /// <param name="sequenceName">The name of the new sequence</param>
        /// <returns>Context for adjusting the creation with additional information</returns>
        /// <remarks>Before calling this method it is necessary to ensure valid context data</remarks>
        internal static SequenceCreationResult TryGetSequenceInfo(this IProcedure procedure, SequenceCreationContext creationContext, out string sequenceDescription, out IParentItem sequenceLocation, out string sequenceName)
        {
            // All outputs are reset first so that any early failure leaves them null and callers
            // cannot pick up stale values.
            sequenceDescription = null;
            sequenceLocation = null;
            sequenceName = null;

            // Collects the user messages; every early return below marks it unsuccessful after the
            // helper has added its own message.
            SequenceCreationResult result = new SequenceCreationResult();

            //Reload always to get the last available definition
            procedure.Reload();

            //validate context
            //a) start position is mandatory
            if (string.IsNullOrEmpty(creationContext.StartPosition))
            {
                // The start position is checked first, so when it is missing the instrument and
                // sample-count checks are skipped and only this single error is reported.
                result.AddCreationInfo(new CreationInfoItem(VisualComponents.Procedures.Properties.Resources.SequenceCreationNoSamplerStartPosition, CreationLogLevel.Error));
                result.Successful = false;
                return result;
            }

            //b) is the instrument specified in the context allowed
            if (!ValidateContextInstrument(procedure, creationContext, result))
            {
                result.Successful = false;
                return result;
            }

            //c) number of samples
            if (!ValidateContextNumberOfSamples(procedure, creationContext, result))
            {
                result.Successful = false;
                return result;
            }

            //There is nothing to be evaluated in the procedure dependent from the context right now, so
            //get the basic information
            //1) evaluate comment
            sequenceDescription = GetSequenceComment(procedure, creationContext);

            //2) evaluate name
            if (!TryGetSequenceName(procedure, creationContext, result, out sequenceName))
            {
                // TryGetSequenceName has already added the formula or validation error to the
                // result, so only the flag is set here.
                result.Successful = false;
                return result;
            }

            //3) evaluate location
            if (!TryGetSequenceLocation(procedure, creationContext, result, out sequenceLocation))
            {
                result.Successful = false;
                return result;
            }
            // Success means all three outputs are set. TryGetSequenceLocation may already have
            // created missing folders by this point, even if later creation steps fail.
            result.Successful = true;
            return result;
        }

        /// <summary>
        /// Public entry point that passes no precomputed result, so the sequence information is
        /// always worked out afresh from the context.
        /// </summary>
        public static ISequenceCreationResult TryCreateSequence(this IProcedure procedure, SequenceCreationContext creationContext, out ISequence sequence)
        {
            return TryCreateSequence(procedure, creationContext, null, out sequence, null, null, null);
        }

        /// <summary>
        /// Create a sequence from an eWorkflow
        /// </summary>
        /// <param name="creationContext">Additional parameters needed to create the sequence</param>
        /// <param name="sequenceDescription"> </param>
        /// <param name="sequenceLocation"> </param>
        /// <param name="sequenceName"> </param>
        /// <param name="sequence">The new sequence</param>
        /// <returns>Status of the creation process</returns>
        /// <remarks>
        /// Requires:
        /// - valid creation parameters
        /// </remarks>
        internal static SequenceCreationResult TryCreateSequence(this IProcedure procedure, SequenceCreationContext creationContext, SequenceCreationResult creationResult, out ISequence sequence,
            string sequenceDescription = null, IParentItem sequenceLocation = null, string sequenceName = null)
        {
            // The out sequence stays null on every failure path and is set only after the last
            // apply step succeeds.
            sequence = null;

            // Callers may pass a result already produced by TryGetSequenceInfo together with its
            // values; when it is null the information is computed here and the optional
            // description, location and name parameters are overwritten.
            if (creationResult == null)
            {
                creationResult = procedure.TryGetSequenceInfo(creationContext, out sequenceDescription, out sequenceLocation, out sequenceName);
            }

            if (!creationResult.Successful)
            {
                return creationResult;
            }

            IProcedure procedureCopy;

            // The procedure is copied through CopyProcedureFilter, so the copy leaves out methods,
            // report definitions, presentation layouts, spectral libraries and associated files.
            // Those are added to the sequence later by ApplyMethodList and ApplyAssociatedFiles.
            // The copy becomes the procedure kept with the sequence.
            procedureCopy = procedure.CopyTo(null, CopyProcedureFilter) as IProcedure;

            // A failed copy, or one that is not an IProcedure, ends creation before anything is
            // looked up or changed in the target folder.
            if (procedureCopy == null)
            {
                creationResult.Successful = false;
                creationResult.AddCreationInfo(new CreationInfoItem(VisualComponents.Procedures.Properties.Resources.ProcedureAssignmentFailed, CreationLogLevel.Error));
                return creationResult;
            }

            // Reloads the target folder so that a sequence created there by someone else since the
            // last load is seen by the name lookup below.
            ItemCache.Reload(sequenceLocation.Url, ItemReloadOptions.None);

            // The lookup uses plain case-sensitive Equals, while GetUniqueSequenceName compares
            // ignoring case, so a name differing only in case is not treated as an existing
            // sequence here.
            ISequence loadedSequence = sequenceLocation.Children.Sequences.FirstOrDefault<ISequence>(seq => seq.Name.Equals(sequenceName));

            bool isNewSequence = false;
            ISequence targetSequence;

            if (loadedSequence != null)
            {
                // Without append mode the existing sequence is left alone and a new sequence is
                // created under a unique name, for example "Run" becomes "Run_1" when "Run"
                // exists; an info message tells the user the name actually used.
                if (!procedure.SequenceDefinition.SingleInjection.AppendToExistingSequence)
                {
                    isNewSequence = true;

                    //we find a name for the new element
                    sequenceName = sequenceLocation.GetUniqueSequenceName(sequenceName);

                    // The message is formatted with the new unique name, not the original one.
                    string info = string.Format(VisualComponents.Procedures.Properties.Resources.SequenceNameExists, sequenceName);
                    creationResult.AddCreationInfo(new CreationInfoItem(info, CreationLogLevel.Info));

                    var newSequence = new Sequence(sequenceName, procedureCopy)
                    {
                        Parent = sequenceLocation
                    };

                    targetSequence = newSequence;
                }
                else
                {
                    //Get the writable item from the possible redirected 
                    targetSequence = loadedSequence.WorkingDataItem() as ISequence;

                    // The writable item behind a possibly redirected sequence is needed for all
                    // the changes that follow; if it cannot be loaded the append stops with an
                    // error that names the URL.
                    if (targetSequence == null)
                    {
                        creationResult.Successful = false;
                        creationResult.AddCreationInfo(new CreationInfoItem(string.Format(VisualComponents.Procedures.Properties.Resources.ItemLoadFailed, loadedSequence.Url), CreationLogLevel.Error));
                        ProcedureExtensions.s_Logger.ErrorFormat("Failed to load redirected item based on:'{0}'", loadedSequence.Url);
                        return creationResult;
                    }

                    // The next three checks each refuse to append: a locked sequence, a sequence
                    // bound to another instrument, and a sequence that still has an open
                    // transaction.
                    if (targetSequence.Locked)
                    {
                        creationResult.Successful = false;
                        creationResult.AddCreationInfo(new CreationInfoItem(VisualComponents.Procedures.Properties.Resources.SequenceLocked, CreationLogLevel.Error));
                        return creationResult;
                    }

                    // Instrument names are compared ignoring case. creationContext.Instrument is
                    // dereferenced here; when the information was computed in this method,
                    // ValidateContextInstrument has already rejected a null instrument.
                    if (!string.Equals(targetSequence.Instrument, creationContext.Instrument.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        creationResult.Successful = false;
                        creationResult.AddCreationInfo(new CreationInfoItem(VisualComponents.Procedures.Properties.Resources.SequenceWrongInstrument, CreationLogLevel.Error));
                        return creationResult;
                    }

                    // Pending, uncommitted changes on the sequence block the append.
                    if (targetSequence.Transaction != null)
                    {
                        creationResult.Successful = false;
                        creationResult.AddCreationInfo(new CreationInfoItem(VisualComponents.Procedures.Properties.Resources.SequenceContainsPendingChanges, CreationLogLevel.Error));
                        return creationResult;
                    }

                    // Decides which procedure stays attached to the appended sequence: none yet
                    // attaches the copy; a different name (ignoring case) deletes the old one and
                    // attaches the copy; the same name with a different last-update start time is
                    // also replaced; the same name and time keeps the existing procedure and the
                    // copy is not attached.
                    if (targetSequence.OriginalProcedure == null)
                    {
                        procedureCopy.Parent = targetSequence;
                    }
                    else if (!string.Equals(targetSequence.OriginalProcedure.Name, procedureCopy.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        //Procedure name is different so delete the old one
                        targetSequence.OriginalProcedure.Delete();
                        procedureCopy.Parent = targetSequence;
                    }
                    else if (targetSequence.OriginalProcedure.LastUpdateLogEntry.StartTime != procedureCopy.LastUpdateLogEntry.StartTime)
                    {
                        //Same procedure name but different version, so delete the old procedure and add the version of the current selected procedure
                        targetSequence.OriginalProcedure.Delete();
                        procedureCopy.Parent = targetSequence;
                    }
                    else
                    {
                        //Same procedure name and version, so leave it as is
                    }
                }
            }
            else
            {
                //Sequence does not exist, so create it new
                isNewSequence = true;

                var newSequence = new Sequence(sequenceName, procedureCopy)
                    {
                        Parent = sequenceLocation
                    };

                targetSequence = newSequence;
            }

            // These settings are written for both new and appended sequences, so an appended
            // sequence loses its previous title, signature states, preferred channel and
            // notification settings.
            targetSequence.Title = sequenceDescription;

            targetSequence.DesignatedSignatureStates = procedure.SequenceDefinition.DesignatedSignatureStates;
            targetSequence.PreferredChannel = procedure.SequenceDefinition.PreferredChannel;
            targetSequence.NotificationSettings = procedure.SequenceDefinition.NotificationSettings;

            // The instrument URI always comes from the creation context, even when an existing
            // sequence is reused.
            targetSequence.InstrumentUri = creationContext.Instrument.ApplicationUri;

            // The apply steps run in a fixed order: the table layout and sequence custom fields
            // first, then the injection list, whose new injections ApplyMethodList needs to rename
            // methods. Each failure stops the chain; steps already applied to targetSequence stay
            // applied and the out sequence stays null.
            if (!ApplyTableLayout(procedure, targetSequence, creationResult))
            {
                creationResult.Successful = false;
                return creationResult;
            }

            if (!ApplySequenceCustomFields(procedure, targetSequence, creationResult))
            {
                creationResult.Successful = false;
                return creationResult;
            }

            IEnumerable<IInjection> injections;
            if (!ApplyInjectionList(procedure, creationContext, targetSequence, isNewSequence, creationResult, out injections))
            {
                creationResult.Successful = false;
                return creationResult;
            }

            if (!ApplyMethodList(procedure, creationContext, targetSequence, injections, creationResult))
            {
                creationResult.Successful = false;
                return creationResult;
            }

            if (!ApplyAssociatedFiles(procedure, targetSequence, creationResult))
            {
                creationResult.Successful = false;
                return creationResult;
            }

            if (!ApplyCustomFormulas(procedure, targetSequence, creationResult))
            {
                creationResult.Successful = false;
                return creationResult;
            }
            creationResult.Successful = true;
            sequence = targetSequence;
            return creationResult;
        }

        /// <summary>
        /// Expands report formulas in a sequence name for the given procedure and instrument. An
        /// empty input returns an empty string without evaluation. Unlike TryGetSequenceName, the
        /// result is neither sanitised nor checked for formula errors.
        /// </summary>
        public static string ResolveSequenceNameFormulas(this IProcedure procedure, IInstrument instrument, string sequenceName)
        {
            if (string.IsNullOrEmpty(sequenceName))
            {
                return string.Empty;
            }
            var procedureContext = new ReportContext.ProcedureReportContext(procedure, instrument);
            // The same interpreter options as the name and location evaluation below are used.
            string resolved = FormatFormulaInterpreter.InterpretFormula(sequenceName, procedureContext, FormatFormulaOptions.UseSafeBehaviour);
            return resolved;
        }

        /// <summary>
        /// Convenience wrapper that discards the evaluation result; callers get an empty string
        /// when no location is defined and may get a partially resolved value when evaluation
        /// fails.
        /// </summary>
        public static string GetLocationUriString(this IProcedure procedure, IInstrument instrument)
        {
            string locationUri;

            procedure.TryGetLocationUriString(instrument, out locationUri);
            return locationUri;
        }

        /// <summary>
        ///  Get the fallback sequence location - interprets the location string as a report formula and resolves it into an actual
        ///  folder based uri
        /// </summary>
        /// <param name="procedure"></param>
        /// <param name="instrument">context to evaluate the string or null</param>
        /// <returns>The uri string of the location</returns>
        internal static EvaluationResult TryGetLocationUriString(this IProcedure procedure, IInstrument instrument, out string locationUri, SequenceCreationResult result = null)
        {
            // Defaults: success with an empty URI, which is also the result when the procedure
            // defines no location.
            EvaluationResult evaluationResult = EvaluationResult.Success;
            locationUri = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(procedure.SequenceDefinition.SequenceLocation))
                {
                    return EvaluationResult.Success;
                }

                // Without an instrument the report context is built from the procedure alone, so
                // instrument-dependent formulas cannot be resolved.
                ReportContext.ProcedureReportContext procedureContext = instrument == null ? new ReportContext.ProcedureReportContext(procedure) : new ReportContext.ProcedureReportContext(procedure, instrument);
                string formattedLocation;
                // On formula errors the formatted text is still used to build the URI below; only
                // the returned status and the optional result message record the failure, and
                // callers such as TryGetSequenceLocation stop on that status.
                if (!FormatFormulaInterpreter.IsInterpretableWithoutReportFormulaErrors(procedure.SequenceDefinition.SequenceLocation, procedureContext, out formattedLocation, FormatFormulaOptions.UseSafeBehaviour))
                {
                    locationUri = formattedLocation;
                    if (result != null)
                    {
                        result.AddCreationInfo(new CreationInfoItem(Resources.SequenceLocationFormulaEvaluationFailed, CreationLogLevel.Error));
                    }
                    evaluationResult = EvaluationResult.FormulaEvaluationFailed;
                }

                // SanitisePath splits on the platform separators, drops empty parts, sanitises
                // each folder name and rejoins them with "/" behind a leading "/". Example:
                // "//Vault//Proj/" becomes "/Vault/Proj".
                formattedLocation = formattedLocation ?? string.Empty;
                if (!string.IsNullOrEmpty(formattedLocation))
                {
                    //Sanitise Directory names
                    formattedLocation = SanitisePath(formattedLocation);
                }
                Uri formattedLocationUri;
                // If the text parses as an absolute URI only its local path is kept; either way
                // leading and trailing slashes are trimmed, so the first segment is the data vault
                // name.
                formattedLocation = Uri.TryCreate(formattedLocation, UriKind.Absolute, out formattedLocationUri) ? formattedLocationUri.LocalPath.Trim('/') : formattedLocation.Trim('/');

                string dataVaultName = string.Empty;
                // The first path segment names the data vault, for example "Vault/Proj/Sub" gives
                // "Vault"; an empty path leaves the name empty.
                string[] splitParts = formattedLocation.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                if (splitParts.Length > 0)
                {
                    dataVaultName = splitParts[0];
                }

                // The lowercase name of the local machine is the fallback host when no better host
                // is found below.
                string hostName = Dns.GetHostName().ToLower();
                // With the default data vault option and a known data source, the host comes from
                // the procedure's data source.
                if (procedure.SequenceDefinition.UseDefaultDataVault && procedure.DataSource != null)
                {
                    hostName = procedure.DataSource.Host.Name;
                    // String.Replace substitutes every occurrence of the vault name text in the
                    // path with the data source name, not only the first segment.
                    formattedLocation = formattedLocation.Replace(dataVaultName, (string)procedure.DataSource.Name);
                }
                else
                {
                    // We have to look for servers which have hold the data vault even though the instrument
                    // is probably running on another machine with a data vault with the same name. Why
                    // doesn't the sequence creation tell us the correct resolved location Uri...
                    List<string> hostList =
                        GetHostsForDataVault(dataVaultName).OrderBy(x => x).ToList();
                    // need to update host for data-vault if there is more than one match...
                    if (hostList.Count > 0)
                    {
                        // Host names from GetHostsForDataVault are already lowercase and sorted,
                        // so with several matches "first" means alphabetically first.
                        if (hostList.Count == 1)
                        {
                            // only one machine with that data vault - good we can match the value of the data vault even though the name could be different from It's host data source...
                            hostName = hostList[0].ToLower();
                        }
                        else
                        {
                            // more than one data vault match... oh my.
                            bool hostNameUpdated = false;
                            // With several hosts holding a vault of that name, the instrument's
                            // server is preferred. Example: hosts ["a", "b"] and an instrument on
                            // server "B" gives host "b".
                            if (instrument != null && instrument.ServerName != null)
                            {
                                // First attempt is using the instrument...
                                string instrumentServerName = instrument.ServerName.ToLower();
                                if (hostList.Contains(instrumentServerName))
                                {
                                    hostName = instrumentServerName;
                                    hostNameUpdated = true;
                                }
                            }

                            // Second choice is the machine hosting the procedure's own data
                            // source, compared in lowercase.
                            if (!hostNameUpdated)
                            {
                                ProcedureExtensions.s_Logger.Warn(
                                    "Didn't find data vault on the instrument server machine, so checking the machine hosting the eWorkflow");

                                // Second attempt, see if the machine hubbing the eworkflow also has a data vault which matches
                                string procedureHostName = procedure.DataSource.Host.Name.ToLower();
                                if (hostList.Contains(procedureHostName))
                                {
                                    hostName = procedureHostName;
                                    hostNameUpdated = true;
                                }
                            }

                            // Last resort: the alphabetically first host, logged as a warning so
                            // the choice can be traced later.
                            if (!hostNameUpdated)
                            {
                                // Everything fails so just use the first one and hope for the best...
                                hostName = hostList.First();
                                ProcedureExtensions.s_Logger.WarnFormat("Didn't find data vault on the machine hosting the eWorkflow - using the first one from the available list: '{0}'", hostName);
                            }
                        }
                    }
                }

                var uriBuilder = new UriBuilder("chrom", hostName)
                    {
                        Path = formattedLocation
                    };

                locationUri = uriBuilder.ToString();
            }
            catch (Exception ex)
            {
                // Any exception ends evaluation with UnknownError; locationUri keeps whatever was
                // assigned before, which may be empty or the unresolved formatted text.
                ProcedureExtensions.s_Logger.Warn("Failed to evaluation sequence location", ex);
                if (result != null)
                {
                    result.AddCreationInfo(new CreationInfoItem(Resources.UnknownError, CreationLogLevel.Error));
                }
                evaluationResult = EvaluationResult.UnknownError;
            }
            return evaluationResult;
        }

        /// <summary>
        /// Convenience wrapper that discards the evaluation status and returns only the description
        /// text, empty when none is defined.
        /// </summary>
        public static string GetSequenceDescription(this IProcedure procedure, IInstrument instrument)
        {
            string sequenceDescription;

            procedure.TryGetSequenceDescription(instrument, out sequenceDescription);
            return sequenceDescription;
        }

        /// <summary>
        /// Evaluates the description formula. Unlike name and location it uses no interpreter
        /// options and takes no result object, so failures appear only in the returned status and
        /// the log.
        /// </summary>
        public static EvaluationResult TryGetSequenceDescription(this IProcedure procedure, IInstrument instrument, out string sequenceDescription)
        {
            EvaluationResult evaluationResult = EvaluationResult.Success;
            sequenceDescription = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(procedure.SequenceDefinition.Description))
                {
                    return EvaluationResult.Success;
                }
                ReportContext.ProcedureReportContext procedureContext = instrument == null ? new ReportContext.ProcedureReportContext(procedure) : new ReportContext.ProcedureReportContext(procedure, instrument);
                // When formula errors occur the interpreter's output is still left in
                // sequenceDescription and only the status records the failure.
                if (!FormatFormulaInterpreter.IsInterpretableWithoutReportFormulaErrors(procedure.SequenceDefinition.Description, procedureContext, out sequenceDescription, FormatFormulaOptions.None))
                {
                    evaluationResult = EvaluationResult.FormulaEvaluationFailed;
                }
            }
            catch (Exception ex)
            {
                ProcedureExtensions.s_Logger.Warn("Failed to evaluate sequence description", ex);
                evaluationResult = EvaluationResult.UnknownError;
            }
            return evaluationResult;
        }

        /// <summary>
        /// Calculate the number of sample blocks possible for the given set of available rack positions
        /// </summary>
        /// <param name="procedure"></param>
        /// <param name="rackPositions">null is valid  - indicates no instrument available</param>
        /// <param name="ignoreAppendMode">Special ignoring of append mode - used for special (aggregated) dialog code</param>
        public static int GetNumberOfPossibleSampleBlocks(this IProcedure procedure, IList<RackPosition> rackPositions, bool ignoreAppendMode)
        {
            // The two layout limits bound how many samples the procedure can ever hold.
            var initialMaxSamples = procedure.SequenceDefinition.Layout.MaxSamplesPerBracket;
            var initialMaxBrackets = procedure.SequenceDefinition.Layout.MaxBrackets;
            if (rackPositions == null || rackPositions.Count <= 0)
            {
                // Without rack positions the limit is purely the layout's: MaxSamplesPerBracket
                // times MaxBrackets, for example 10 times 5 gives 50.
                return initialMaxSamples * initialMaxBrackets;
            }
            // Otherwise a dry run finds how many start positions remain free after predefined
            // positions are claimed, and that count decides the block limit.
            var startPositions = procedure.SequenceDefinition.Layout.GetAvailableStartPositions(rackPositions);
            var positions = startPositions.Count;
            return procedure.GetNumberOfPossibleSampleBlocks(positions, ignoreAppendMode);
        }

        /// <summary>
        /// ProcedureLayoutCalculations turns the free position count into a number of sample
        /// blocks; ignoreAppendMode is passed on to it unchanged.
        /// </summary>
        public static int GetNumberOfPossibleSampleBlocks(this IProcedure procedure, int availablePositions, bool ignoreAppendMode)
        {
            var calculations = new ProcedureLayoutCalculations(procedure, ignoreAppendMode);

            return calculations.GetNumberOfPossibleSampleBlocks(availablePositions);
        }
        #endregion Extensions

        #region Wait Cursor

        // Display a wait cursor while perfoming an action
        // If the form cannot be found, then just perform the action
        //(typically this happens when the control is created programmatically and is not
        internal static void PerformWaitCursorOperation(this Control ctrl, Action f)
        {
            // FindForm returns null when the control is not on a form; the action then runs
            // directly without any cursor change.
            Form formCtrl = ctrl.FindForm();
            if (formCtrl != null)
            {
                try
                {
                    // The form-wide wait cursor covers all child controls while the action runs.
                    formCtrl.UseWaitCursor = true;
                    // DoEvents lets the cursor change paint before the action blocks the UI
                    // thread. The finally block restores the cursor even when the action throws,
                    // and the exception still propagates.
                    Application.DoEvents();
                    f();
                }
                finally
                {
                    formCtrl.UseWaitCursor = false;
                }
            }
            else
            {
                f();
            }
        }
        #endregion Wait Cursor

        /// <summary>
        /// Evaluates the sequence name formula. A successful evaluation is sanitised for sequence
        /// names with underscores replacing invalid characters; a failed evaluation returns
        /// FormulaEvaluationFailed and leaves the interpreter's unsanitised output in sequenceName.
        /// Messages are added only when a result object is passed.
        /// </summary>
        internal static EvaluationResult TryGetSequenceName(this IProcedure procedure, IInstrument instrument, out string sequenceName, SequenceCreationResult result = null)
        {
            EvaluationResult evaluationResult = EvaluationResult.Success;
            sequenceName = string.Empty;

            try
            {
                // No name in the definition counts as success with an empty name; callers then
                // decide whether to use a context name instead.
                if (string.IsNullOrEmpty(procedure.SequenceDefinition.SequenceName))
                {
                    return EvaluationResult.Success;
                }

                ReportContext.ProcedureReportContext procedureContext = instrument == null ? new ReportContext.ProcedureReportContext(procedure) : new ReportContext.ProcedureReportContext(procedure, instrument);
                // Sanitising runs only after an error-free evaluation and only on a non-empty
                // result.
                if (FormatFormulaInterpreter.IsInterpretableWithoutReportFormulaErrors(procedure.SequenceDefinition.SequenceName, procedureContext, out sequenceName, FormatFormulaOptions.UseSafeBehaviour))
                {
                    if (!string.IsNullOrEmpty(sequenceName))
                    {
                        //sanitise the sequence name
                        sequenceName = DataItemArgumentTester.SanitiseItemName(sequenceName, ItemTypeId.Sequence, ReplacementCharacter);
                    }
                }
                else
                {
                    // Formula errors and exceptions add the same user message, while only
                    // exceptions are logged.
                    evaluationResult = EvaluationResult.FormulaEvaluationFailed;
                    if (result != null)
                    {
                        result.AddCreationInfo(new CreationInfoItem(Properties.Resources.SequenceNameFormulaEvaluationFailed, CreationLogLevel.Error));
                    }
                }
            }
            catch (Exception ex)
            {
                evaluationResult = EvaluationResult.UnknownError;
                ProcedureExtensions.s_Logger.Warn("Failed to evaluate sequence name", ex);
                if (result != null)
                {
                    result.AddCreationInfo(new CreationInfoItem(Properties.Resources.SequenceNameFormulaEvaluationFailed, CreationLogLevel.Error));
                }
            }
            return evaluationResult;
        }

        /// <summary>
        /// Gets a unique sequence name based on 'initial name'
        /// </summary>
        /// <param name="parentItem"></param>
        internal static string GetUniqueSequenceName(this IParentItem parentItem, string initialName)
        {
            // Trims the initial name, then appends "_1", "_2" and so on until no sibling sequence
            // has that name ignoring case. Example: siblings "Run" and "run_1" make "Run" become
            // "Run_2". The suffix is always appended, so "Run_1" becomes "Run_1_1", unlike
            // GetUniqueName.
            var initalTrimmed = initialName.Trim();
            var uniqueName = initalTrimmed;

            // Only sequence children count; a folder or other item with the same name does not
            // force a new name.
            var existingNames = parentItem.Children

                .Where(item =>
                       ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId == ItemTypeId.Sequence)
                .Select(item => item.Name)
                .ToList();

            // The trimmed name is returned unchanged when no sibling sequence matches it.
            var compareTo = existingNames.Any(item => string.Equals(item, initalTrimmed, StringComparison.OrdinalIgnoreCase));

            if (compareTo)
            {
                var counter = 1;

                do
                {
                    // The counter starts at 1 and rises until a free name is found; each candidate
                    // is checked against the same snapshot of existing names.
                    uniqueName = string.Format("{0}_{1}", initalTrimmed, counter++);

                }
                while (existingNames.Any(item => string.Equals(item, uniqueName, StringComparison.OrdinalIgnoreCase)));

            }

            return uniqueName;
        }

        /// <summary>
        /// Overload that respects the procedure's append mode.
        /// </summary>
        internal static int GetNumberOfPossibleSampleBlocks(this IProcedure procedure, IList<RackPosition> rackPositions)
        {
            return GetNumberOfPossibleSampleBlocks(procedure, rackPositions, false);
        }

        /// <summary>
        /// Overload that respects the procedure's append mode.
        /// </summary>
        internal static int CountRequiredSamplerPositions(this IProcedure procedure, int sampleBlocks)
        {
            return CountRequiredSamplerPositions(procedure, sampleBlocks, false);
        }

        /// <summary>
        /// Calculate the number of sampler positions required for the number of sample blocks defined by the user
        /// </summary>
        /// <param name="procedure"></param>
        /// <param name="sampleBlocks"></param>
        /// <param name="ignoreAppendMode">Allow the caller to determine if the procedure potentially has more sample positions than can go in an app</param>
        internal static int CountRequiredSamplerPositions(this IProcedure procedure, int sampleBlocks, bool ignoreAppendMode)
        {
            // The calculation object does the counting; this method only chooses whether append
            // mode is taken into account.
            var calculations = new ProcedureLayoutCalculations(procedure, ignoreAppendMode);

            return calculations.GetRequiredSamplerPositions(sampleBlocks);
        }

        /// <summary>
        /// Chooses how many samples a dry run needs so that every alternating bracket block appears
        /// once.
        /// </summary>
        private static int GetNumberOfSamplesForMaxAlternatingBrackets(ISequenceLayout layout)
        {
            int numberOfSamples;
            if (layout.NumberOfAlternatingBrackets == 0) //there are no alternating brackets - so we need only one sample
            {
                numberOfSamples = 1;
            }
            else
            {
                // With N alternating brackets and M samples per bracket, N*M+1 samples reach all
                // of them. Example: N=2, M=3 gives 7; BuildUp then adds the plain bracket after
                // sample 3, "Bracket1" after sample 6 and "Bracket2" after sample 7.
                numberOfSamples = (layout.NumberOfAlternatingBrackets) * layout.MaxSamplesPerBracket + 1;
            }
            // The sample count is capped at the layout's MaxBrackets value; with MaxBrackets 5 the
            // example above shrinks from 7 to 5.
            if (numberOfSamples > layout.MaxBrackets)
            {
                numberOfSamples = layout.MaxBrackets;
            }

            return numberOfSamples;
        }

        //Unfortunately the report formula allows leading delimiters which will lead to a wrong initial folder hierarchy.
        //Assumption: The first folder must be a data vault name
        private static string SanitisePath(string path)
        {
            // The result always starts with "/" even when every part is dropped, so an empty path
            // becomes "/".
            string invalidPath = "/";

            // Both the platform's directory separator and its alternate separator split folders;
            // RemoveEmptyEntries drops the empty parts from leading, trailing or doubled
            // separators.
            string[] splittedPath = path.Split(new[] { Path.DirectorySeparatorChar,
                    Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            invalidPath += string.Join("/",
                    splittedPath.Select(folder => DataItemArgumentTester.SanitiseItemName(folder, ItemTypeId.Folder, ReplacementCharacter)).ToArray());

            return invalidPath;
        }

        /// <summary>
        /// Gets a name that is neither used by a child of the same type nor by one of the skipped names
        /// </summary>
        /// <param name="foundNames">Collects the names that were already in use</param>
        private static string GetUniqueName(this IParentItem parentItem, string initialName, ItemTypeId typeId, IEnumerable<string> skippedNames, IList<string> foundNames)
        {
            // Checks sibling items of the same type with a case-sensitive name match, then the
            // skipped names ignoring case. Example: if "PM" and "PM_1" are taken, the method
            // returns "PM_2" and foundNames holds "PM" and "PM_1".
            bool nameExists = parentItem.Children.FirstOrDefault(item => ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId == typeId && string.Equals(item.Name, initialName)) != null;
            if (!nameExists)
            {
                // Skipped names cover method names that injections still reference without a
                // loaded method, so a new copy does not take a name already used that way.
                nameExists = skippedNames.FirstOrDefault(skippedName => string.Equals(initialName, skippedName, StringComparison.InvariantCultureIgnoreCase)) != null;
            }

            if (nameExists)
            {
                foundNames.Add(initialName);
                // Default next candidate: "_1" appended, used when the name has no numeric suffix.
                string nextName = initialName + "_1";
                if (initialName.Length > 1)
                {
                    // A trailing "_<digits>" is incremented in place. If the digits do not fit an
                    // int, TryParse fails and "_1" is appended instead, for example
                    // "X_99999999999" becomes "X_99999999999_1".
                    Match match = Regex.Match(initialName, UniqueNamePattern);
                    int number;
                    if (match.Success && int.TryParse(match.Groups["number"].Value, out number))
                    {
                        number++;
                        nextName = Regex.Replace(initialName, UniqueNamePattern, ReplacementCharacter + number);
                    }
                }
                // Recursion continues until a free name is found; every taken name on the way is
                // recorded in foundNames.
                return GetUniqueName(parentItem, nextName, typeId, skippedNames, foundNames);
            }
            return initialName;
        }

        /// <summary>
        /// Searches every data source host known to the item cache for a data source whose name
        /// matches ignoring case. Each host is added at most once, in lowercase; an empty vault
        /// name gives an empty list.
        /// </summary>
        private static IList<string> GetHostsForDataVault(string dataVault)
        {
            var hosts = new List<string>();
            if (!string.IsNullOrEmpty(dataVault))
            {
                foreach (IDataSourceHost host in ItemCache.RootItem.DataSourceHosts)
                {
                    foreach (IDataSource dataSource in host.DataSources)
                    {
                        if (string.Equals(dataSource.Name, dataVault, StringComparison.InvariantCultureIgnoreCase))
                        {
                            hosts.Add(host.Name.ToLower());
                            break;
                        }
                    }
                }
            }
            return hosts;
        }

        /// <summary>
        /// Used as the filter when copying the procedure; returning false leaves that child out of
        /// the copy.
        /// </summary>
        private static bool CopyProcedureFilter(IDataItem item)
        {
            //Procedure has the sequence children settings so copy those children below the sequence.
            if (item is IInstrumentMethod || item is IProcessingMethod || item is IReportDefinition || item is IDataPresentationLayout || item is ISpectraLibrary || item is IAssociatedFile)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Chooses the sequence comment: with no description in the definition the context's
        /// description is used, or empty when that is null. Otherwise the evaluated formula is
        /// used, falling back to the raw description text when evaluation gives an empty string or
        /// throws.
        /// </summary>
        private static string GetSequenceComment(IProcedure eWorkflow, SequenceCreationContext creationContext)
        {
            if (string.IsNullOrEmpty(eWorkflow.SequenceDefinition.Description))
            {
                // The context value is only used when the definition has no description at all.
                return creationContext.SequenceDescription ?? string.Empty;
            }

            try
            {
                // GetSequenceDescription ignores the evaluation status, so a description with
                // formula errors can still return the interpreter's output here.
                string sequenceComment = eWorkflow.GetSequenceDescription(creationContext.Instrument);
                if (string.IsNullOrEmpty(sequenceComment))
                {
                    return eWorkflow.SequenceDefinition.Description;
                }
                return sequenceComment;
            }
            catch (Exception) { }

            return eWorkflow.SequenceDefinition.Description;
        }

        /// <summary>
        /// Chooses the sequence name: the context's name when the definition has none, otherwise
        /// the evaluated formula. Either way ValidateSequenceName then rejects empty or invalid
        /// names. Only the formula path is sanitised.
        /// </summary>
        private static bool TryGetSequenceName(IProcedure eWorkflow, SequenceCreationContext creationContext, SequenceCreationResult result, out string sequenceName)
        {
            sequenceName = null;
            string sequenceNameEvaluated = string.Empty;

            // The context name is taken as given and is not sanitised.
            if (string.IsNullOrEmpty(eWorkflow.SequenceDefinition.SequenceName))
            {
                //Sequence name is not part of eWorkflow definition so use the context
                sequenceNameEvaluated = creationContext.SequenceName;
            }
            else
            {
                //Evaluate from eWorkflow definition
                if (eWorkflow.TryGetSequenceName(creationContext.Instrument, out sequenceNameEvaluated, result) != EvaluationResult.Success)
                {
                    return false;
                }
            }

            //Validate sequence name
            if (!ValidateSequenceName(sequenceNameEvaluated, result))
            {
                // ValidateSequenceName has already added its message, so only failure is reported
                // here.
                return false;
            }
            sequenceName = sequenceNameEvaluated;
            return true;
        }

        /// <summary>
        /// Asks the license service for the current user's license with the requested feature set
        /// and returns true when at least one ComplianceTools license is granted. A
        /// LicenseException means false; other exceptions propagate to the caller.
        /// </summary>
        private static bool HasComplianceLicense()
        {
            try
            {
                Common.LicenseManagement.ILicenseClient loggingClient = Common.ServiceLocator.GetService<Common.LicenseManagement.ILicenseClient>();

                Common.LicenseManagement.ILicenseInfo LicenseInfo = loggingClient.GetLicense(LogonData.LicenseUserIdentification, new Common.LicenseManagement.FeatureSet(LogonData.RequestedLicenses));

                // The granted count is read from the dictionary by key, so the license info must
                // contain that key.
                return (LicenseInfo.GrantedLicense["ComplianceTools"] > 0);

            }
            catch (Common.LicenseManagement.LicenseException)
            {
                return false;
            }
        }
        /// <summary>
        /// A data vault whose settings are the versioning-capable type and have versioning enabled
        /// needs the compliance license before folders or sequences may be created in it. Other
        /// settings types pass.
        /// </summary>
        private static bool CheckDataVaultComplianceLicense(Uri dataVaultUri, SequenceCreationResult result)
        {
            try
            {
                IDataSource datavault = ItemCache.GetItem<IDataSource>(dataVaultUri);
                // The `as` cast yields null for other settings types, and those vaults pass
                // without a license check.
                Chromeleon7DataVaultSettings dataVaultSettings = datavault.ConfiguredSettings as Chromeleon7DataVaultSettings;
                if (dataVaultSettings != null)
                {
                    // Only enabled versioning requires the license.
                    if (dataVaultSettings.VersioningEnabled)
                    {
                        if (!HasComplianceLicense())
                        {
                            //no compliance license - must not create folders
                            string message = string.Format(Resources.ComplianceLicenseMissing, datavault.Name);
                            result.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // The log gets the technical message with the exception, while the user sees the
                // resource message.
                string information = string.Format("Failed to load data vault: {0}", dataVaultUri);
                ProcedureExtensions.s_Logger.Error(information, e);
                // The URI is unescaped for display, so a vault name typed with spaces appears with
                // spaces rather than "%20".
                string dataVaultString = dataVaultUri != null ? Uri.UnescapeDataString(dataVaultUri.ToString()) : string.Empty;

                string errorMessage =  string.Format(Resources.DataVaultLoadError, dataVaultString);
                result.AddCreationInfo(new CreationInfoItem(errorMessage, CreationLogLevel.Error));
            }
            return false;
        }

        /// <summary>
        /// Update the sequence location for the creation process
        /// </summary>
        /// <param name="creationContext">the adjusted context with the evaluated sequence location</param>
        private static bool TryGetSequenceLocation(IProcedure procedure, SequenceCreationContext creationContext, SequenceCreationResult result, out IParentItem parentItem)
        {
            // Order: choose the location source, validate the URI, derive the data vault URI,
            // require that vault to exist, check the compliance license, check privileges, then
            // get or create the folder and reject a locked one. Privilege and data errors are
            // turned into user messages.
            parentItem = null;
            try
            {
                IParentItem location = null;

                string sequenceLocation;

                // Same rule as for the name: the context value is used only when the definition
                // has no location.
                if (string.IsNullOrEmpty(procedure.SequenceDefinition.SequenceLocation))
                {
                    //Sequence location is not part of eWorkflow definition so use the context
                    sequenceLocation = creationContext.SequenceLocation;
                }
                else
                {
                    //Evaluate from eWorkflow definition
                    if (procedure.TryGetLocationUriString(creationContext.Instrument, out sequenceLocation, result) != EvaluationResult.Success)
                    {
                        return false;
                    }
                }

                // A null context location becomes empty so ValidateSequenceLocation reports it as
                // an empty location rather than failing on null.
                sequenceLocation = sequenceLocation ?? string.Empty;

                // ValidateSequenceLocation adds its own error message.
                if (!ValidateSequenceLocation(sequenceLocation, result))
                {
                    return false;
                }
                Uri dataVaultUri;
                // Only the data vault part of the location has to exist; missing folders below it
                // are created later.
                if (TryGetDataVaultUri(sequenceLocation, out dataVaultUri) && ItemCache.Exists(dataVaultUri))
                {
                    if (!CheckDataVaultComplianceLicense(dataVaultUri, result))
                    {
                        return false;
                    }
                    // Privileges are checked before GetOrCreateItem, so a missing right throws
                    // before any folder is created; the exception is caught below and reported.
                    CheckSequenceLocationPrivileges(new Uri(sequenceLocation));
                    //The location is on a valid data vault location
                    //get the item based on the sequence location. The folders will be created if they don't exist.
                    location = ItemCache.GetOrCreateItem(new Uri(sequenceLocation)) as IParentItem;
                    // A location that exists but is not a parent item, for example one that
                    // resolves to a non-container, is rejected here.
                    if (location == null)
                    {
                        result.AddCreationInfo(new CreationInfoItem(Resources.InvalidSequenceLocation, CreationLogLevel.Error));
                        return false;
                    }
                }
                else
                {
                    result.AddCreationInfo(new CreationInfoItem(Resources.DataVaultRetrievalError, CreationLogLevel.Error));
                    return false;

                }

                // The lock check comes after GetOrCreateItem, so folders may already have been
                // created when a locked location is rejected.
                if (location.Locked)
                {
                    result.AddCreationInfo(new CreationInfoItem(Resources.SequenceLocationLocked, CreationLogLevel.Error));
                    return false;
                }

                parentItem = location;

                return true;
            }
            catch (Common.UserManagement.Core.MissingPrivilegeException e)
            {
                // Only missing-privilege and data exceptions become user messages; any other
                // exception propagates to the caller.
                result.AddCreationInfo(new CreationInfoItem(e.Message, CreationLogLevel.Error));
                return false;
            }
            catch (DataException e)
            {
                result.AddCreationInfo(new CreationInfoItem(e.Message, CreationLogLevel.Error));
                return false;
            }
        }

        /// <summary>
        /// Walks up from the target URI to the nearest item that exists. That item needs the
        /// privilege to create sequences via eWorkflow and, when folders must be created below it,
        /// also the CreateFolder privilege unless it grants the eWorkflow access-control override.
        /// Example: for ".../Vault/A/B" with only "A" existing, "A" needs both privileges.
        /// </summary>
        private static void CheckSequenceLocationPrivileges(Uri uri, bool checkForFolderCreation = false)
        {
            IDataItem location;
            // A missing item means a folder has to be created, so the parent is checked with
            // checkForFolderCreation set.
            if (!ItemCache.TryGetItem(uri, out location))
            {
                if (uri.Segments.Length > 0)
                {
                    Uri parentUri = uri.ParentUri();
                    CheckSequenceLocationPrivileges(parentUri, true);
                }
            }
            else
            {
                // CheckPrivilege throws MissingPrivilegeException when the privilege is missing;
                // TryGetSequenceLocation catches it and reports its message.
                AccessCheck.CheckPrivilege(location, "CreateSequenceViaEWorkflow");
                // The override privilege skips only the CreateFolder requirement, not the sequence
                // creation privilege.
                if (checkForFolderCreation && !AccessCheck.HasPrivilege(location, "EWorkflowOverrideAccessControl"))
                {
                    AccessCheck.CheckPrivilege(location, "CreateFolder");
                }
            }
        }

        /// <summary>
        /// Rejects a missing instrument. When the definition lists associated instruments, the
        /// context instrument's name must match one of them exactly and case-sensitively; an empty
        /// list allows any instrument.
        /// </summary>
        private static bool ValidateContextInstrument(IProcedure procedure, SequenceCreationContext context, SequenceCreationResult creationResult)
        {
            if (context.Instrument == null)
            {
                creationResult.AddCreationInfo(new CreationInfoItem(Resources.SequenceCreationNoInstrument, CreationLogLevel.Error));
                return false;
            }
            // The exact-match rule here differs from the case-insensitive instrument comparison
            // used when appending to an existing sequence.
            if (procedure.SequenceDefinition.AssociatedInstruments.Count > 0)
            {
                //Instrument is defined in eWorkflow so the value is mandatory
                IAssociatedInstrument allowedInstrument = procedure.SequenceDefinition.AssociatedInstruments.FirstOrDefault(assInst => string.Equals(assInst.InstrumentName, context.Instrument.Name));
                if (allowedInstrument == null)
                {
                    creationResult.AddCreationInfo(new CreationInfoItem(Resources.SequenceCreationInstrumentNotAllowed, CreationLogLevel.Error));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the upper bound is checked: the sample count may not exceed MaxBrackets times
        /// MaxSamplesPerBracket, for example 5 times 10 allows 50 and rejects 51. Zero or negative
        /// counts are not rejected here.
        /// </summary>
        private static bool ValidateContextNumberOfSamples(IProcedure procedure, SequenceCreationContext context, SequenceCreationResult creationResult)
        {
            // The product is computed in int arithmetic from the layout values.
            if (context.NumberOfSamples > procedure.SequenceDefinition.Layout.MaxBrackets * procedure.SequenceDefinition.Layout.MaxSamplesPerBracket)
            {
                creationResult.AddCreationInfo(new CreationInfoItem(Resources.SequenceCreationMaxNumberOfSamplesExceeded, CreationLogLevel.Error));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks in order that the location is not empty, parses as a URI, uses the "chrom" scheme
        /// ignoring case, has a path with at least one segment after the root, and that each
        /// segment is a valid folder name. Each failure adds a user message and logs it.
        /// </summary>
        internal static bool ValidateSequenceLocation(string sequenceLocation, SequenceCreationResult creationResult)
        {
            //correct input can be multibyte and need to be encoded before passed to Uri constructor
            sequenceLocation = Uri.EscapeUriString(sequenceLocation);
            // Empty input stays empty after escaping, so this also catches an empty location.
            if (string.IsNullOrEmpty(sequenceLocation))
            {
                creationResult.AddCreationInfo(new CreationInfoItem(Resources.EmptySequenceLocation, CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(Resources.EmptySequenceLocation);
                return false;
            }
            Uri uri;
            try
            {
                // Any exception from the Uri constructor counts as a malformed location.
                uri = new Uri(sequenceLocation);
            }
            catch (Exception)
            {
                creationResult.AddCreationInfo(new CreationInfoItem(Resources.SequenceLocationNotWellFormed, CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(Resources.SequenceLocationNotWellFormed);
                return false;
            }

            // Locations in any other scheme are refused.
            if (!uri.Scheme.Equals("chrom", StringComparison.InvariantCultureIgnoreCase))
            {
                string message = string.Format(Resources.InvalidSequenceUriSchema, "chrom");
                creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(message);
                return false;
            }

            // A URI with no path at all cannot name a data vault.
            if (uri.AbsolutePath.Length == 0)
            {
                creationResult.AddCreationInfo(new CreationInfoItem(Resources.EmptySequenceLocation, CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(Resources.EmptySequenceLocation);
                return false;
            }

            //Validate all folder
            ValidationResult result = null;
            string[] segments = uri.Segments;
            if (segments.Length <= 1)
            {
                //Only host part
                string message = string.Format(Resources.InvalidSequenceUriSchema, "chrom");
                creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(message);
                return false;
            }

            // Each segment after the root, the data vault included, is validated as a folder name.
            for (int i = 1; i < segments.Length; i++) //begin after host, which is in segments[0] 
            {
                // Trailing slashes are trimmed so "Vault/" is validated as "Vault".
                string folderToValidate = segments[i].Trim(new char[] { '/' });
                result = DataItemArgumentTester.ValidateItemName(folderToValidate, ItemTypeId.Folder);

                if (!result.Successful)
                {
                    break;
                }
            }
            // Only the first invalid segment's message is reported, combined with the general "not
            // well formed" text.
            if (result != null && !result.Successful)
            {
                StringBuilder resultMessage = new StringBuilder();
                resultMessage.AppendLine(Resources.SequenceLocationNotWellFormed);
                resultMessage.AppendLine(result.Message);
                creationResult.AddCreationInfo(new CreationInfoItem(resultMessage.ToString(), CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(resultMessage.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rejects empty names first, then names that break the item-name rules for sequences; both
        /// failures are logged and added to the result.
        /// </summary>
        private static bool ValidateSequenceName(string sequenceName, SequenceCreationResult creationResult)
        {
            if (string.IsNullOrEmpty(sequenceName))
            {
                creationResult.AddCreationInfo(new CreationInfoItem(Resources.EmptySequenceName, CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(Resources.EmptySequenceName);
                return false;
            }

            // The validator's own message is appended after the general invalid-name text.
            var result = DataItemArgumentTester.ValidateItemName(sequenceName, ItemTypeId.Sequence);

            if (!result.Successful)
            {
                string message = string.Format("{0}: {1}", Resources.InvalidSequenceName, result.Message);
                creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(message);
                return false;
            }

            return true;
        }

        public static bool TryGetDataVaultUri(string sequenceLocation, out Uri dataVault)
        {
            bool dataValid = false;
            dataVault = null;
            try
            {
                // The input's scheme is not checked; the output always uses "chrom" with the
                // input's host.
                Uri uri = new Uri(sequenceLocation);
                if (!string.IsNullOrEmpty(uri.AbsolutePath))
                {
                    // RemoveEmptyEntries makes the leading slash and any doubled slashes harmless.
                    string[] splitParts = uri.AbsolutePath.Split(new char[] { '/' },
                                                                 StringSplitOptions.RemoveEmptyEntries);
                    if (splitParts.Length > 0)
                    {
                        string dataVaultPart = splitParts[0];
                        // Because the vault URI is rebuilt from its parts, any query or fragment
                        // in the input is dropped.
                        dataVault = new Uri(string.Format("{0}://{1}/{2}", "chrom", uri.Host, dataVaultPart));
                        dataValid = true;
                    }
                }
            }
            catch (UriFormatException)
            {
                dataValid = false;
            }

            return dataValid;
        }

        /// <summary>
        ///   Builds up the list of new injections to be added to the sequence
        /// </summary>
        /// <returns> list of samples with updated sample names and locations </returns>
        private static IEnumerable<IInjection> BuildUp(InjectionListCreationContext context)
        {
            // Collects every injection created in this build in order; ApplyInjectionNames and
            // MapPositions work on this list, not on the whole sequence.
            var addedInjections = new List<IInjection>();

            // Counts blocks per identification ("SequenceHeader", "Sample", "Bracket", "Bracket1"
            // and so on) so the #b wildcard numbers each kind of block separately.
            var blockTypeNumbers = new Dictionary<string, int>();

            // insideBracket and currentBlockNumber track the alternating bracket cycle: after the
            // plain bracket, brackets 1..N follow before the cycle restarts.
            bool insideBracket = false;
            int currentBlockNumber = 1;

            // Outside append mode all three kinds of block are built.
            bool appendHeader = true;
            bool appendBracket = true;
            bool appendFooter = true;

            // In append mode the single-injection settings decide which kinds of block are
            // appended.
            if (context.SingleInjection.AppendToExistingSequence)
            {
                //In the append mode the user can decide which block should be added to the sequence
                //The default is all blocks :)
                appendHeader = context.SingleInjection.IncludeHeaderBlock;
                appendBracket = context.SingleInjection.IncludeBracketBlock;
                appendFooter = context.SingleInjection.IncludeFooterBlock;
            }

            // Outside append mode the target sequence's injections are cleared first, so the built
            // list fully replaces them; in append mode existing injections stay and the new ones
            // follow them.
            if (!context.SingleInjection.AppendToExistingSequence)
            {
                context.Sequence.Injections.Clear();
            }

            // maxSamplesPerBracket is used as a divisor below, so it must be positive whenever
            // brackets are appended and at least one sample is built.
            int numberOfAlternatingBrackets = context.SequenceLayout.NumberOfAlternatingBrackets;
            int maxSamplesPerBracket = context.SequenceLayout.MaxSamplesPerBracket;

            //append the header part
            if (appendHeader)
            {
                // The header block is built once, before any sample.
                IEnumerable<IInjection> newInjections = AppendCategoryData(context, SampleCategory.SequenceHeader);

                newInjections = ApplyInjectionBlockName(newInjections, SampleCategory.SequenceHeader.ToString(), blockTypeNumbers);

                addedInjections.AddRange(newInjections);
            }

            //append the bracket and sample part
            for (int i = 1; i <= context.NumberOfSamples; i++)
            {
                // The first sample can be preceded by an opening bracket when the layout asks for
                // one after the header.
                if (appendBracket)
                {
                    if (i == 1)
                    {
                        // This opening bracket counts as the plain bracket, so the next bracket in
                        // the cycle is an alternating one.
                        if (context.SequenceLayout.UseBracketAfterSequenceHeader)
                        {
                            IEnumerable<IInjection> newInjections = AppendCategoryData(context, SampleCategory.Bracket);
                            newInjections = ApplyInjectionBlockName(newInjections, SampleCategory.Bracket.ToString(), blockTypeNumbers);
                            addedInjections.AddRange(newInjections);
                            insideBracket = true;
                        }
                    }
                }
                // Every iteration adds one sample block, which may hold several procedure samples
                // and their repeat injections.
                IEnumerable<IInjection> sampleNewInjections = AppendCategoryData(context, SampleCategory.Sample);
                sampleNewInjections = ApplyInjectionBlockName(sampleNewInjections, SampleCategory.Sample.ToString(), blockTypeNumbers);

                addedInjections.AddRange(sampleNewInjections);

                if (appendBracket)
                {
                    //Ask if a new bracket should added
                    if ((i % maxSamplesPerBracket) == 0)
                    {
                        //If we are not insideBracket we can do the following
                        //- Add an always bracket
                        //- Set inside Brackets to true
                        //else
                        //if we are insideBracket and have an alternate bracket
                        //- Add an alternate bracket

                        if (!insideBracket || numberOfAlternatingBrackets == 0)
                        {
                            // Plain bracket case. Example with M=2, one alternating bracket, no
                            // opening bracket and 5 samples: S S Bracket S S Bracket1 S Bracket.
                            IEnumerable<IInjection> newInjections = AppendCategoryData(context, SampleCategory.Bracket);
                            newInjections = ApplyInjectionBlockName(newInjections, SampleCategory.Bracket.ToString(), blockTypeNumbers);
                            addedInjections.AddRange(newInjections);
                            insideBracket = true;
                        }
                        else
                        {
                            // Alternating bracket: its block number is part of both its category
                            // and its #b counter key.
                            IEnumerable<IInjection> newInjections = AppendAlternatingBracketData(context, currentBlockNumber);
                            newInjections = ApplyInjectionBlockName(newInjections, SampleCategory.Bracket.ToString() + currentBlockNumber, blockTypeNumbers);
                            addedInjections.AddRange(newInjections);
                            currentBlockNumber++;

                            // After the last alternating bracket the cycle restarts with a plain
                            // bracket.
                            if (currentBlockNumber > numberOfAlternatingBrackets)
                            {
                                currentBlockNumber = 1;
                                insideBracket = false;
                            }
                        }
                    }
                    //Check if we have reached the max number of samples and we need to append an ending bracket
                    if (i == context.NumberOfSamples)
                    {
                        // A closing bracket is added only when the last sample did not already
                        // trigger one.
                        if (i % maxSamplesPerBracket != 0)
                        {
                            // The closing bracket follows the same plain-or-alternating rule but
                            // does not advance currentBlockNumber, since the loop ends here.
                            if (!insideBracket || numberOfAlternatingBrackets == 0)
                            {
                                IEnumerable<IInjection> newInjections = AppendCategoryData(context, SampleCategory.Bracket);
                                newInjections = ApplyInjectionBlockName(newInjections, SampleCategory.Bracket.ToString(), blockTypeNumbers);
                                addedInjections.AddRange(newInjections);
                            }
                            else
                            {
                                IEnumerable<IInjection> newInjections = AppendAlternatingBracketData(context, currentBlockNumber);
                                newInjections = ApplyInjectionBlockName(newInjections, SampleCategory.Bracket.ToString() + currentBlockNumber, blockTypeNumbers);
                                addedInjections.AddRange(newInjections);
                            }
                        }
                    }
                }
            }

            // The footer block is built once, after all samples.
            if (appendFooter)
            {
                IEnumerable<IInjection> newInjections = AppendCategoryData(context, SampleCategory.SequenceFooter);
                newInjections = ApplyInjectionBlockName(newInjections, SampleCategory.SequenceFooter.ToString(), blockTypeNumbers);
                addedInjections.AddRange(newInjections);
            }

            // Positions are assigned before names so the #p wildcard is expanded with the final
            // positions.
            addedInjections = MapPositions(context, addedInjections);

            // Names are expanded last; the returned list is the one built above, now with
            // positions and names filled in.
            return ApplyInjectionNames(context, addedInjections);
        }

        /// <summary>
        /// Replaces the #b wildcard in each injection name with this block kind's current counter,
        /// then raises the counter once per call, so each block rather than each injection gets the
        /// next number. Example: in the second Sample block "S#b" becomes "S2". Empty blocks still
        /// raise the counter.
        /// </summary>
        private static IEnumerable<IInjection> ApplyInjectionBlockName(IEnumerable<IInjection> newInjections, string blockIdentification, Dictionary<string, int> blockTypeNumbers)
        {
            // The first block of each kind is numbered 1.
            if (!blockTypeNumbers.ContainsKey(blockIdentification))
            {
                blockTypeNumbers[blockIdentification] = 1;
            }

            foreach (var injection in newInjections)
            {
                string injectionName = injection.Name;
                foreach (var wildcard in SequenceLayout.SampleNameWildcards)
                {
                    // Every matching wildcard is tested against the name as it was before this
                    // loop; only #b is handled here and the rest are left for
                    // ApplySampleNamePattern.
                    if (wildcard.RegularExpression.Match(injectionName).Success)
                    {
                        switch (wildcard.Pattern)
                        {
                            case "#b":
                                injection.Name =
                                    wildcard.RegularExpression.Replace(injectionName,
                                                                       blockTypeNumbers[blockIdentification].ToString(
                                                                           CultureInfo.InvariantCulture));
                                break;
                        }
                    }
                }
            }
            // The increment happens after the loop, once for the whole block.
            blockTypeNumbers[blockIdentification]++;
            return newInjections;
        }

        /// <summary>
        /// Expands the remaining name wildcards for each injection in build order. It walks
        /// RepeatedPositions, which has one entry per procedure sample, to get each injection's
        /// replicate number. Example: sample A with 2 injections and sample B with 1 give
        /// replicates 1, 2, 1 and overall numbers 1, 2, 3.
        /// </summary>
        private static List<IInjection> ApplyInjectionNames(InjectionListCreationContext context, List<IInjection> addedInjections)
        {
            // Each dry run and real build uses a fresh context, so RepeatedPositions only holds
            // this build's entries, in the same order as addedInjections.
            int injectionNumberInBlock = 0;
            int repeatedPositionsIndex = 0;
            int injectionCounter = 0;
            // Counts injections per sample type, so #y numbers, for example, each standard
            // separately from the unknowns.
            var sampleTypeNumbers = new Dictionary<NumericValue, int>();
            foreach (var injection in addedInjections)
            {
                injectionCounter++;
                // Once the current sample's injection count is used up, the replicate counter
                // resets and the next sample's entry applies.
                if (injectionNumberInBlock >= context.RepeatedPositions[repeatedPositionsIndex])
                {
                    injectionNumberInBlock = 0;
                    repeatedPositionsIndex++;
                }

                // Type counts accumulate over the whole list, so they run on across blocks.
                if (sampleTypeNumbers.ContainsKey(injection.Type))
                {
                    sampleTypeNumbers[injection.Type]++;
                }
                else
                {
                    sampleTypeNumbers[injection.Type] = 1;
                }
                // The replicate number is 1-based; the volume and position values are cast to the
                // plain types the pattern expects.
                string sampleName = ApplySampleNamePattern(injection.Name, injectionCounter,
                                                           injectionNumberInBlock + 1, (double)injection.InjectVolume,
                                                           (string)injection.Position, sampleTypeNumbers[injection.Type]);
                injection.Name = sampleName;
                injectionNumberInBlock++;
            }
            return addedInjections;
        }

        /// <summary>
        /// A null position yields the "not available" text; only an empty string leaves an
        /// injection open for automatic assignment in MapPositions.
        /// </summary>
        private static string GetPredefinedPosition(IProcedureSample procedureSample)
        {
            // A null value becomes the resource text, which MapPositions then handles as a
            // predefined position.
            if (procedureSample.Position.Value == null)
            {
                return Resources.PositionNotAvailable;
            }
            return procedureSample.Position.Value;
        }

        /// <summary>
        /// Used when there is no sampler: every injection without a position gets the "not
        /// available" text, and predefined positions are left as they are.
        /// </summary>
        private static List<IInjection> MapUnavailablePositions(List<IInjection> addedInjections)
        {
            foreach (var injection in addedInjections)
            {
                if (string.IsNullOrEmpty(injection.Position.Value))
                {
                    injection.Position.Value = Properties.Resources.PositionNotAvailable;
                }
            }
            return addedInjections;
        }

        /// <summary>
        /// The assignment will result in:
        /// - the preferred sampler positions are kept if they exist
        /// - defined locations in table are set to not available
        /// - the rest is filled with the preferred positions (new sample rack has more positions)
        /// - if there are not enough preferred positions, then the specified start position and the later ones are used
        /// - the rest of unassigned positions will show an error and the user will have to select a sampler position
        /// - wrt repeated positions, the rules above are applied for the current position
        /// and with that all repeats are kept
        /// </summary>
        /// <param name="context"></param>
        /// <param name="addedInjections"></param>
        /// <returns></returns>
        private static List<IInjection> MapPositions(InjectionListCreationContext context, List<IInjection> addedInjections)
        {
            // A null SamplerPositions means no sampler at all, and the start position, free
            // position list and NeedsStartPosition flag are then left untouched.
            var noSamplerAvailable = (context.SamplerPositions == null);
            if (noSamplerAvailable)
            {
                addedInjections = MapUnavailablePositions(addedInjections);
            }
            else
            {
                // All three lists start as the same rack positions as text: allPositions stays
                // complete, while excludeList and freePositions shrink as positions are claimed.
                List<string> allPositions = new List<string>();
                List<string> excludeList = new List<string>();
                List<string> freePositions = new List<string>();
                foreach (RackPosition pos in context.SamplerPositions)
                {
                    allPositions.Add(pos.ToString());
                    excludeList.Add(pos.ToString());
                    freePositions.Add(pos.ToString());
                }

                if (allPositions.Count <= 0)
                {
                    //no sampler - leave the positions as unknown
                    addedInjections = MapUnavailablePositions(addedInjections);
                }
                else
                {
                    // First pass: predefined positions that exist on the rack are claimed, so they
                    // are never handed out as free positions. A position used by several
                    // injections is removed once.
                    foreach (IInjection inj in addedInjections)
                    {
                        //remove the injections that already have valid positions - to make sure they have first choice on the position
                        //if possible layout will be calculated based on procedure save positions, otherwise different rack layout will be used
                        if (!string.IsNullOrEmpty(inj.Position.Value))
                        {
                            if (excludeList.Contains(inj.Position.Value))
                            {
                                excludeList.Remove(inj.Position.Value);
                                freePositions.Remove(inj.Position.Value);
                            }
                        }
                    }

                    // Second pass: a predefined position not on the rack is read as a 1-based
                    // number into the remaining positions, for example "5" becomes the fifth entry
                    // of excludeList. This lets a layout built for one tray map onto another.
                    foreach (IInjection inj in addedInjections)
                    {
                        //adjust predefined positions that are not available on the sampler eg procedure was built with 25 places tray
                        //but user picked 22 place rack
                        if (!string.IsNullOrEmpty(inj.Position.Value))
                        {
                            if (!allPositions.Contains(inj.Position.Value))
                            {
                                try
                                {
                                    // Text that is not a number, such as the "not available" text,
                                    // throws here; the exception is logged and the value is kept.
                                    var position = Convert.ToInt32(inj.Position.Value);
                                    // Numbers at or above the remaining count keep their original
                                    // value.
                                    if (position < excludeList.Count)
                                    {
                                        var arrayPosition = position - 1;
                                        inj.Position.Value = excludeList[arrayPosition];
                                        if (freePositions.Contains(inj.Position.Value))
                                        {
                                            freePositions.Remove(inj.Position.Value);
                                        }
                                    }
                                }
                                catch (Exception ex) //Wrong position definition - this could happen when we replace the sampler
                                {
                                    // A failed conversion does not stop mapping; the injection
                                    // simply keeps its unmapped position text.
                                    s_Logger.Error("Unknown predefined position", ex);
                                }
                            }
                        }
                    }

                    //process the rest as free positions
                    //find the first free position that is after the start position and assign it to the samples
                    var startPositionIndex = freePositions.IndexOf(context.StartPosition);
                    // An unknown or null start position falls back to the first free position.
                    if (startPositionIndex < 0)
                    {
                        startPositionIndex = 0;
                    }

                    var injectionNumberInBlock = 0;
                    var repeatedPositionsIndex = 0;
                    var currentPositionInc = 0;
                    string currentPosition;

                    // The context keeps a reference to freePositions after predefined positions
                    // are removed; GetAvailableStartPositions reads it after the build.
                    context.AvailablePositions = freePositions;

                    // With no free position left, every injection still without a position is
                    // marked not available, and NeedsStartPosition records whether any such
                    // injection existed.
                    if (freePositions.Count <= 0)
                    {
                        context.NeedsStartPosition = false;
                        foreach (IInjection inj in addedInjections)
                        {
                            if (string.IsNullOrEmpty(inj.Position.Value))
                            {
                                inj.Position.Value = Resources.PositionNotAvailable;
                                context.NeedsStartPosition = true;
                            }
                        }
                    }
                    else
                    {
                        // Free positions are handed out per procedure sample, starting at the
                        // start position; replicates share a position. Example: free [A, B, C],
                        // start B, samples X (2 injections, no position), Y (predefined), Z (no
                        // position) give X on B, B; Y keeps its own; Z on C.
                        currentPosition = freePositions[startPositionIndex];
                        context.NeedsStartPosition = false;
                        //Initially we assume that all the samples are correctly predefined
                        var wasNotAvailable = false;
                        foreach (IInjection inj in addedInjections)
                        {
                            // At each sample boundary the position advances only if the previous
                            // sample used a free position, so samples with predefined positions do
                            // not use up free slots.
                            if (injectionNumberInBlock >= context.RepeatedPositions[repeatedPositionsIndex])
                            {
                                // wasNotAvailable records that the finished sample took the
                                // current free position.
                                if (wasNotAvailable == true)
                                {
                                    ++currentPositionInc;
                                    wasNotAvailable = false;
                                }

                                var nextPositionIndex = startPositionIndex + currentPositionInc;
                                // Running past the end of the free list marks the rest as not
                                // available rather than wrapping round.
                                if (nextPositionIndex >= freePositions.Count)
                                {
                                    currentPosition = Resources.PositionNotAvailable;
                                }
                                else
                                {
                                    currentPosition = freePositions[nextPositionIndex];
                                }
                                injectionNumberInBlock = 0;
                                repeatedPositionsIndex++;
                            }

                            // Predefined positions are kept; only empty ones take the current free
                            // position and set NeedsStartPosition.
                            if (string.IsNullOrEmpty(inj.Position.Value))
                            {
                                wasNotAvailable = true;
                                inj.Position.Value = currentPosition;
                                context.NeedsStartPosition = true;
                            }

                            injectionNumberInBlock++;
                        }
                    }
                }
            }
            return addedInjections;
        }

        /// <summary>
        /// When an injection custom value has the same short name as one of the sequence's
        /// injection custom fields but a different mapping name, it is moved onto the sequence's
        /// mapping name. That only happens when the type definitions are equal; otherwise the value
        /// keeps its mapping.
        /// </summary>
        private static void AdjustInjectionCustomFields(IList<IInjection> newInjections, ISequence sequence)
        {
            foreach (var injection in newInjections)
            {
                if (injection != null && injection.CustomFieldValues != null && injection.CustomFieldValues.Count > 0)
                {
                    //Injection has custom fields - fix mapping names
                    foreach (var seqInjField in sequence.Injections.CustomFields.OfType<ICustomField>())
                    {
                        // Short and mapping names are compared ignoring case, and values without a
                        // custom field are skipped.
                        ICustomFieldValue injectionCustomValue = injection.CustomFieldValues.FirstOrDefault(cfv => cfv.CustomField != null && string.Equals(cfv.CustomField.ShortName, seqInjField.ShortName, StringComparison.OrdinalIgnoreCase) && !string.Equals(cfv.CustomField.MappingName, seqInjField.MappingName, StringComparison.OrdinalIgnoreCase));
                        // A short-name match with a different type definition is left as it is.
                        if (injectionCustomValue != null && injectionCustomValue.CustomField.TypeDefinition.Equals(seqInjField.TypeDefinition))
                        {
                            //Mapping names are different so we have to change the context - only customFieldValues collection has
                            //collection operations.
                            //We can't only change the field because the change notification will kick in and the value will be replaced by an empty value
                            var injCollection = injection.CustomFieldValues as CustomFieldValueCollection; //assume we have always this collection as custom field values
                            // Only a CustomFieldValueCollection offers Remove and Add; for any
                            // other collection type the value is not remapped.
                            if (injCollection != null)
                            {
                                var injectionManip = injectionCustomValue.CustomField as IFieldManipulation;
                                //we hope that the field is still IManipulatable - the default implementation should do so
                                if (injectionManip != null)
                                {
                                    //remove
                                    injCollection.Remove(injectionCustomValue);
                                    //change
                                    injectionManip.UpdateMappingName(seqInjField.MappingName);
                                    //add at the end of the collection
                                    injCollection.Add(injectionCustomValue);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the injections for every layout sample of one category, matching the category
        /// text ignoring case. For each sample it records its injection count in RepeatedPositions,
        /// creates that many injections carrying the predefined position, remaps custom fields and
        /// adds them to context.Sequence.
        /// </summary>
        private static IEnumerable<IInjection> AppendCategoryData(InjectionListCreationContext context, SampleCategory category)
        {
            var addedInjections = new List<IInjection>();
            // Samples keep their layout order, which decides the order of injections, repeat
            // entries and positions.
            IEnumerable<IProcedureSample> samplesInCategory =
                context.SequenceLayout.Samples.Where<IProcedureSample>(
                    sample =>
                    sample.Category.Value.Equals(category.ToString(), StringComparison.InvariantCultureIgnoreCase));

            foreach (IProcedureSample procedureSample in samplesInCategory)
            {
                string predefinedPosition = GetPredefinedPosition(procedureSample);
                int firstInjectionOfSample = addedInjections.Count;
                // One entry per procedure sample, added even when no injection is created, so
                // ApplyInjectionNames and MapPositions can walk the list in step with the
                // injections.
                context.RepeatedPositions.Add(procedureSample.NumberOfInjections.Value);

                for (int injectionNumber = 1;
                     injectionNumber <= procedureSample.NumberOfInjections.Value;
                     injectionNumber++)
                {
                    string sampleName = procedureSample.Name;

                    var injection = Injection.CreateFrom(procedureSample, sampleName);
                    injection.Position.Value = predefinedPosition;
                    addedInjections.Add(injection);
                }
                // The whole list built so far is passed, so earlier samples' injections are
                // checked again; those are already remapped and no longer match.
                AdjustInjectionCustomFields(addedInjections, context.Sequence);

                // Only this sample's new injections are added to the sequence, so none is added
                // twice.
                foreach (var newInjection in addedInjections.Skip(firstInjectionOfSample))
                {
                    context.Sequence.Injections.Add(newInjection);
                }
            }
            return addedInjections;
        }

        /// <summary>
        /// Does the same as AppendCategoryData for the alternating bracket whose block number is
        /// given: same repeat-count entries, custom field remapping and insertion into the
        /// sequence.
        /// </summary>
        private static IEnumerable<IInjection> AppendAlternatingBracketData(InjectionListCreationContext context, int currentBlockNumber)
        {
            var addedInjections = new List<IInjection>();
            // The alternating category is the bracket's name with the block number appended (as
            // the layout calculations count them), and the comparison is case-sensitive. Example:
            // block 2 matches the category text "Bracket2".
            IEnumerable<IProcedureSample> alternatingBrackets =
                context.SequenceLayout.Samples.Where<IProcedureSample>(
                    sample =>
                    sample.Category.Value.Equals(SampleCategory.Bracket.ToString() +
                                                 currentBlockNumber.ToString()));

            // Several samples may share one alternating bracket category; each becomes its own
            // repeat entry.
            foreach (IProcedureSample procedureSample in alternatingBrackets)
            {
                string predefinedPosition = GetPredefinedPosition(procedureSample);
                int firstInjectionOfSample = addedInjections.Count;
                context.RepeatedPositions.Add(procedureSample.NumberOfInjections.Value);

                for (int injectionNumber = 1;
                     injectionNumber <= procedureSample.NumberOfInjections.Value;
                     injectionNumber++)
                {
                    string sampleName = procedureSample.Name;

                    var injection = Injection.CreateFrom(procedureSample, sampleName);
                    injection.Position.Value = predefinedPosition;
                    addedInjections.Add(injection);
                }
                AdjustInjectionCustomFields(addedInjections, context.Sequence);
                foreach (var newInjection in addedInjections.Skip(firstInjectionOfSample))
                {
                    context.Sequence.Injections.Add(newInjection);
                }
            }
            return addedInjections;
        }

        /// <summary>
        /// Expands the per-injection wildcards. #n is the overall injection number, #p the sampler
        /// position, #i the inject volume, #r the replicate number, #y the per-type number and ## a
        /// literal "#". Example: "Std_#r_#p" with replicate 2 at position "RA3" becomes
        /// "Std_2_RA3".
        /// </summary>
        private static string ApplySampleNamePattern(string sampleName, int injectionNumber, int replicateNumber, double injectVolume, string samplerPosition, int typeNumber)
        {
            string injectionName = sampleName;
            foreach (var wildcard in SequenceLayout.SampleNameWildcards)
            {
                // Each wildcard is tested against the name as already changed by earlier wildcards
                // in the list, so the order of SampleNameWildcards matters.
                if (wildcard.RegularExpression.Match(injectionName).Success)
                {
                    switch (wildcard.Pattern)
                    {
                        case "#n":
                            injectionName =
                                wildcard.RegularExpression.Replace(injectionName,
                                                                   injectionNumber.ToString(
                                                                       CultureInfo.InvariantCulture));
                            break;
                        case "#p":
                            if (string.IsNullOrEmpty(samplerPosition))
                            {
                                // An empty position leaves the #p token in the name; continue
                                // moves on to the next wildcard.
                                continue;
                            }
                            injectionName = wildcard.RegularExpression.Replace(injectionName,
                                                                               samplerPosition);
                            break;
                        case "#i":
                            injectionName =
                                wildcard.RegularExpression.Replace(injectionName,
                                                                   injectVolume.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "#r":
                            injectionName =
                                wildcard.RegularExpression.Replace(injectionName,
                                                                   replicateNumber.ToString(
                                                                       CultureInfo.InvariantCulture));
                            break;
                        case "#y":
                            injectionName =
                                wildcard.RegularExpression.Replace(injectionName,
                                                                   typeNumber.ToString(CultureInfo.InvariantCulture));
                            break;
                        case "##":
                            // Numbers are written with the invariant culture, so a volume of 2.5
                            // always appears as "2.5".
                            injectionName = wildcard.RegularExpression.Replace(injectionName, "#");
                            break;
                    }
                }
            }
            return injectionName;
        }

        /// <summary>
        /// Keeps additional data for the injection list creation process
        /// </summary>
        private class InjectionListCreationContext
        {
            #region Members

            /// <summary>
            /// Created on first access through the RepeatedPositions property.
            /// </summary>
            private List<double?> m_RepeatedPositions;

            #endregion Members

            #region Constructor

            public InjectionListCreationContext()
            {
                // InjectionCounter starts at 1 for each new context.
                InjectionCounter = 1;
            }

            #endregion Constructor

            #region Properties

            /// <summary>
            /// Holds the append flag and the block selections that decide what BuildUp builds and
            /// whether it clears the sequence first.
            /// </summary>
            public ISingleInjection SingleInjection { get; set; }

            public ISequenceLayout SequenceLayout { get; set; }

            /// <summary>
            /// Gets or sets the number samples.
            /// </summary>
            /// <value> The number of samples. </value>
            public int NumberOfSamples { get; set; }

            public ISequence Sequence { get; set; }

            /// <summary>
            /// Gets or sets the sampler start position.
            /// </summary>
            /// <value> The sampler start position. </value>
            public string StartPosition { get; set; }

            /// <summary>
            /// Gets or sets the available positions after sequence generation has finished plus summary.
            /// </summary>
            public IList<string> AvailablePositions { get; set; }

            /// <summary>
            /// Gets or sets whether the sequence creation needs a start position for a new sampler.
            /// </summary>
            public bool NeedsStartPosition { get; set; }

            /// <summary>
            /// The amount of times that each of the positions in Positions should be repeated
            /// </summary>
            /// <remarks> This is a list so that it is possible to have null (no value) entries - although this is probably not possible at this time </remarks>
            public List<double?> RepeatedPositions
            {
                // Created on first use so AppendCategoryData can add entries without any setup;
                // each build uses a new context, so entries never carry over between builds.
                get { return m_RepeatedPositions ?? (m_RepeatedPositions = new List<double?>()); }
            }

            /// <summary>
            /// The number of positions on the selected sampler.
            /// </summary>
            /// <remarks>
            /// If set to null it is assumed that the instrument method does not need a sampler at all. This is different
            /// from CE instruments that can run modules without sampler. There it will be possible to have an empty list.
            /// </remarks>
            public IList<RackPosition> SamplerPositions { get; set; }

            #endregion Properties

            public int InjectionCounter { get; set; }
        }

        /// <summary>
        /// To be used when a procedure needs to be redirected to a different procedure 
        /// </summary>
        private class RedirectResult
        {
            public bool Successful { get; set; }

            public bool IsRedirected { get; set; }

            public string Message { get; set; }
        }

        /// <summary>
        /// Copies each associated file of the definition that the sequence does not already have by
        /// name; files already present are left alone. A shortcut must point to an existing target,
        /// otherwise creation stops with an error naming the file.
        /// </summary>
        private static bool ApplyAssociatedFiles(IProcedure procedure, ISequence sequence, SequenceCreationResult creationResult)
        {
            foreach (IAssociatedFile assFile in procedure.SequenceDefinition.AssociatedFiles)
            {
                if (sequence.AssociatedFiles.GetFileByName(assFile.Name) == null)
                {
                    // Non-shortcut files are always copied; a shortcut only when it exists.
                    if ((assFile.Shortcut && assFile.Exists) || !assFile.Shortcut)
                    {
                        assFile.CopyTo(sequence, assFile.Name, true, true);
                    }
                    else
                    {
                        string message = string.Format(Resources.SequenceFileAddFailed, assFile.Name);
                        creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                        ProcedureExtensions.s_Logger.Error(message);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Copies every custom formula from the definition to the sequence. Both must support
        /// custom formulas, otherwise creation fails with an error.
        /// </summary>
        private static bool ApplyCustomFormulas(IProcedure procedure, ISequence tempSequence, SequenceCreationResult creationResult)
        {
            var procedureFormulaSource = procedure.SequenceDefinition as ICustomFormulaSource;
            var sequenceFormulaSource = tempSequence as ICustomFormulaSource;
            // Formulas are added one by one.
            if (procedureFormulaSource != null && sequenceFormulaSource != null)
            {
                var customFormulas = procedureFormulaSource.GetCustomFormulas();
                foreach (var customFormula in customFormulas)
                {
                    sequenceFormulaSource.AddCustomFormula(customFormula);
                }
                return true;
            }
            creationResult.AddCreationInfo(new CreationInfoItem(Resources.CustomFormulaCopyFailed, CreationLogLevel.Error));
            return false;
        }

        /// <summary>
        /// Copies an instrument method into the sequence and points the new injections at it. If
        /// the sequence already has that method by name, a unique name is chosen, or an existing
        /// copy saved within 10 ms of the source is reused. New injections that referenced the
        /// original name, or all of them when forced, get the final name.
        /// </summary>
        private static bool AssignInstrumentMethod(ISequence sequence, IInstrumentMethod method, IEnumerable<IInjection> addedInjections, bool forceNameUpdate)
        {
            // A method counts as present when a child has the same name or any injection
            // references the name, even without a loaded method.
            if (ContainsInstrumentMethod(sequence, method))
            {
                // Existing injections are the sequence's injections whose Id is not among the new
                // ones.
                var injections = sequence.Injections.Where<IInjection>(inj => (addedInjections.FirstOrDefault(ai => ai.Id.Equals(inj.Id))) == null).Select(inj => inj);

                // Names that injections still reference but with no loaded method must not be
                // reused for the new copy.
                var missCachedUnsavedNames = injections.Where(inj => !string.IsNullOrEmpty((string)inj.InstrumentMethodName) && inj.InstrumentMethod == null).Select(inj => inj.InstrumentMethodName.Value).Distinct();
                //Make sure that there is no interference with purely cached IM's in the sequence
                List<string> foundNames = new List<string>();
                // foundNames collects every name that was taken on the way to the unique name, for
                // the reuse check below.
                var newMethodName = GetUniqueName(sequence, method.Name, ItemTypeId.InstrumentMethod, missCachedUnsavedNames, foundNames);
                //There are two cases:
                //a) we skipped existing im's, so maybe we have to use the same one. 
                var sameInstruments = sequence.InstrumentMethods.Where<IInstrumentMethod>(im => (im.LastUpdateLogEntry.StartTime - method.LastUpdateLogEntry.StartTime).Duration() <= TimeSpan.FromMilliseconds(10) && foundNames.Contains(im.Name)).ToList();
                string newName = null;
                if (sameInstruments.Count > 0)
                {
                    //Try to find a counter part with the same name
                    IInstrumentMethod foundMethod = sameInstruments.FirstOrDefault(im => im.Name.Equals(method.Name)) ?? sameInstruments.First();
                    newName = foundMethod.Name;
                }
                //b) We found different im's cached during saves, this should be very new corner case, but just to be safe take the first one
                if (newName != null)
                {
                    // Reusing a found method means nothing is copied; the injections simply use
                    // its name.
                    newMethodName = newName;
                }
                else
                {
                    // Otherwise the method is copied under the new unique name, overwriting any
                    // item with that name.
                    method.CopyTo(sequence, newMethodName, CopyOptions.Overwrite);
                }
                foreach (var injection in addedInjections)
                {
                    // Names are compared case-sensitively; only injections that referenced the
                    // original name are renamed unless the update is forced.
                    if (string.Equals((string)injection.InstrumentMethodName, method.Name) || forceNameUpdate)
                    {
                        injection.InstrumentMethodName.Value = newMethodName;
                    }
                }
            }
            else
            {
                // Not present: copied under its own name, and injections are renamed only when
                // forced.
                method.CopyTo(sequence, CopyOptions.Overwrite);
                foreach (var injection in addedInjections)
                {
                    if (forceNameUpdate)
                    {
                        injection.InstrumentMethodName.Value = method.Name;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Works like AssignInstrumentMethod but also tracks the method that ends up in the
        /// sequence, so the algorithm version policy is applied only to a freshly copied method.
        /// </summary>
        private static bool AssignProcessingMethod(ISequence sequence, IProcessingMethod method, IEnumerable<IInjection> addedInjections, bool forceNameUpdate)
        {
            bool brandNew = false;
            IProcessingMethod foundMethod = method;
            if (ContainsProcessingMethod(sequence, method))
            {
                var injections = sequence.Injections.Where<IInjection>(inj => (addedInjections.FirstOrDefault(ai => ai.Id.Equals(inj.Id))) == null).Select(inj => inj);

                var missCachedUnsavedNames = injections.Where(inj => !string.IsNullOrEmpty((string)inj.ProcessingMethodName) && inj.ProcessingMethod == null).Select(inj => inj.ProcessingMethodName.Value).Distinct();
                //Make sure that there is no interference with purely cached PM's in the sequence
                List<string> foundNames = new List<string>();
                // Same unique-name search as for instrument methods, using the processing method
                // item type.
                var newMethodName = GetUniqueName(sequence, method.Name, ItemTypeId.ProcessingMethod, missCachedUnsavedNames, foundNames);
                //There are two cases:
                //a) we skipped existing pm's, so maybe we have to use the same one. 
                var sameInstruments = sequence.ProcessingMethods.Where<IProcessingMethod>(pm => (pm.LastUpdateLogEntry.StartTime - method.LastUpdateLogEntry.StartTime).Duration() <= TimeSpan.FromMilliseconds(10) && foundNames.Contains(pm.Name)).ToList();
                string newName = null;
                if (sameInstruments.Count > 0)
                {
                    //Try to find a counter part with the same name
                    IList<IProcessingMethod> prList = sameInstruments as IList<IProcessingMethod> ?? sameInstruments.ToList();
                    string sameName = null;
                    if (prList.Count > 0)
                    {
                        foundMethod = prList.FirstOrDefault(pm => pm.Name.Equals(method.Name)) ?? prList.First();
                        sameName = foundMethod.Name;
                    }
                    newName = sameName;
                }
                //b) We found different pm's cached during saves, this should be very new corner case, but just to be safe take the first one
                if (newName != null)
                {
                    newMethodName = newName;
                }
                else
                {
                    // If the copy is not a processing method the cast yields null and no version
                    // update happens.
                    foundMethod = method.CopyTo(sequence, newMethodName, CopyOptions.Overwrite) as IProcessingMethod;
                    brandNew = true;
                }
                foreach (var injection in addedInjections)
                {
                    if (string.Equals((string)injection.ProcessingMethodName, method.Name) || forceNameUpdate)
                    {
                        injection.ProcessingMethodName.Value = newMethodName;
                    }
                }
            }
            else
            {
                foundMethod = method.CopyTo(sequence, CopyOptions.Overwrite) as IProcessingMethod;
                brandNew = true;
                foreach (var injection in addedInjections)
                {
                    if (forceNameUpdate)
                    {
                        injection.ProcessingMethodName.Value = method.Name;
                    }
                }
            }

            // A reused existing method is never updated; only a copy made here is.
            if (foundMethod != null)
            {
                if (brandNew)
                {
                    //Check algorithm version
                    UpdateAlgorithmVersion(foundMethod);
                }
            }
            return true;
        }

        /// <summary>
        /// Update the newly created processing method with the latest algorithm version. So new calculation will take
        /// the latest version.
        /// </summary>
        private static void UpdateAlgorithmVersion(IProcessingMethod method)
        {
            // A null method is ignored.
            if (method == null)
            {
                return;
            }
            // The global policy decides: only UseLatest applies the newest algorithm version, and
            // any other value leaves the copied method as it was.
            Common.UserManagement.Data.AlgorithmVersionResult policy = LogonData.GlobalPolicies.AlgorithmVersion_CreateSequenceViaEworkflow;
            if (policy == Common.UserManagement.Data.AlgorithmVersionResult.UseLatest)
            {
                s_Logger.Info("Try to apply the latest algorithm version");
                ProcessingMethodExtensions.ApplyLatestAlgorithmVersion(method);
            }
        }

        /// <summary>
        /// Methods chosen in the context are used only when the definition has no associations of
        /// that kind, and they force a name update on every new injection. Associated methods then
        /// follow in a fixed order: processing, instrument, report definitions, presentation
        /// layouts, spectral libraries. The preferred report and layout names fall back to the
        /// definition's unless an assignment changed them.
        /// </summary>
        private static bool ApplyMethodList(IProcedure procedure, SequenceCreationContext context, ISequence sequence, IEnumerable<IInjection> addedInjections, SequenceCreationResult creationResult)
        {
            // The injections are copied into a list so each assignment walks the same items
            // without enumerating the source again.
            var addedInBlock = new List<IInjection>(addedInjections);
            //only if the there were no associated methods
            if (procedure.SequenceDefinition.AssociatedProcessingMethods.Count == 0)
            {
                // Spectral libraries come from the context only together with a processing method,
                // and are assigned before it.
                if (context.ProcessingMethod != null)
                {
                    //Spectra libs first, as the preferred settings there could be overwritten by the PM associations
                    foreach (ISpectraLibrary lib in context.SpectralLibraries)
                    {
                        if (!AssignMethod(lib, sequence, addedInBlock, true, creationResult, false))
                        {
                            return false;
                        }
                    }
                    //At the moment it is only allowed to associate one processing method.
                    if (!AssignMethod(context.ProcessingMethod, sequence, addedInBlock, true, creationResult, false))
                    {
                        return false;
                    }
                }
            }

            // A context instrument method is optional; without one the injections keep their
            // instrument method names.
            if (procedure.SequenceDefinition.AssociatedInstrumentMethods.Count == 0)
            {
                if (context.InstrumentMethod != null)
                {
                    //It is possible that instrument device is not defined, in this case there is no instrument control
                    if (!AssignMethod(context.InstrumentMethod, sequence, addedInBlock, true, creationResult, false))
                    {
                        return false;
                    }
                }
            }

            // Snapshot of the preferred report name before any report assignment. If it is
            // unchanged afterwards, the definition's preferred name is applied; a context link or
            // an associated link that changed it is kept.
            string reportName = sequence.PreferredReportDefinitionName;
            //If there is no preferred method defined in eWorkflow
            if (procedure.SequenceDefinition.AssociatedReportDefinitions.Count == 0)
            {
                if (context.ReportDefinition != null)
                {
                    if (!AssignMethod(context.ReportDefinition, sequence, addedInBlock, true, creationResult, context.SaveReportDefinitionLink))
                    {
                        return false;
                    }
                }
            }
            // Same snapshot for the preferred data presentation layout name.
            string presentationName = sequence.PreferredDataPresentationLayoutName;

            if (procedure.SequenceDefinition.AssociatedDataPresentationLayouts.Count == 0)
            {
                if (context.DataPresentationLayout != null)
                {
                    if (!AssignMethod(context.DataPresentationLayout, sequence, addedInBlock, true, creationResult, context.SaveDataPresentationLayoutLink))
                    {
                        return false;
                    }
                }
            }

            //The preferred settings of the automation assignment override the ePW settings!
            if (!AssignAssociatedMethods(procedure.SequenceDefinition.AssociatedProcessingMethods, sequence, addedInBlock, creationResult, procedure.SequenceDefinition))
            {
                return false;
            }
            if (!AssignAssociatedMethods(procedure.SequenceDefinition.AssociatedInstrumentMethods, sequence, addedInBlock, creationResult, procedure.SequenceDefinition))
            {
                return false;
            }

            if (!AssignAssociatedMethods(procedure.SequenceDefinition.AssociatedReportDefinitions, sequence, addedInBlock, creationResult, procedure.SequenceDefinition))
            {
                return false;
            }
            //if user changed the preferred report definition
            if (string.Equals(reportName, sequence.PreferredReportDefinitionName, StringComparison.InvariantCultureIgnoreCase))
            {
                // The definition's preferred name is written only when it differs ignoring case.
                if (!string.Equals(procedure.SequenceDefinition.PreferredReportDefinition, sequence.PreferredReportDefinitionName, StringComparison.InvariantCultureIgnoreCase))
                {
                    sequence.PreferredReportDefinitionName = procedure.SequenceDefinition.PreferredReportDefinition;
                }
            }

            //The preferred settings of the automation assignment override the ePW settings!
            if (!AssignAssociatedMethods(procedure.SequenceDefinition.AssociatedDataPresentationLayouts, sequence, addedInBlock, creationResult, procedure.SequenceDefinition))
            {
                return false;
            }

            //if user changed the preferred data presentation layout
            if (string.Equals(presentationName, sequence.PreferredDataPresentationLayoutName, StringComparison.InvariantCultureIgnoreCase))
            {
                if (!string.Equals(procedure.SequenceDefinition.PreferredDataPresentationLayout, sequence.PreferredDataPresentationLayoutName, StringComparison.InvariantCultureIgnoreCase))
                {
                    sequence.PreferredDataPresentationLayoutName = procedure.SequenceDefinition.PreferredDataPresentationLayout;
                }
            }

            //The preferred settings of the automation assignment override the ePW settings!
            if (!AssignAssociatedMethods(procedure.SequenceDefinition.AssociatedSpectralLibraries, sequence, addedInBlock, creationResult, procedure.SequenceDefinition))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies each association of one kind. A shortcut must exist, otherwise creation stops
        /// with an error naming the item type and association. For the report definition or
        /// presentation layout named as preferred, the definition's save-link setting decides
        /// whether only a link is stored.
        /// </summary>
        private static bool AssignAssociatedMethods<T>(IEnumerable<IAssociatedMethod<T>> associatedMethods, ISequence sequence, IEnumerable<IInjection> addedInjections, SequenceCreationResult creationResult, ISequenceDefinition sequenceDefinition) where T : class, IDataItem
        {
            // The item type info is only used to name the type in error messages.
            ItemType itemTypeInfo = ItemTypeCollection.KnownTypes[typeof(T)];
            foreach (IAssociatedMethod<T> assMethod in associatedMethods)
            {
                // Non-shortcut associations are always applied; shortcuts only when their target
                // exists.
                if ((assMethod.Shortcut && assMethod.Exists) || !assMethod.Shortcut)
                {
                    T loadedItem = assMethod.Method;
                    // Each method is reloaded before it is assigned.
                    loadedItem.Reload();
                    bool saveOnlyLink = false;
                    if (assMethod.Method is IReportDefinition)
                    {
                        //Special code for reports, because we could save the link to the report definition
                        if (!string.IsNullOrEmpty(sequenceDefinition.PreferredReportDefinition))
                        {
                            if (sequenceDefinition.PreferredReportDefinition.Equals(assMethod.Name))
                            {
                                saveOnlyLink = sequenceDefinition.SaveLinkToPreferredReportDefinition;
                            }
                        }
                    }
                    else if (assMethod.Method is IDataPresentationLayout)
                    {
                        //Special code for html report (DPL), because we could save the link to the DPL
                        if (!string.IsNullOrEmpty(sequenceDefinition.PreferredDataPresentationLayout))
                        {
                            if (sequenceDefinition.PreferredDataPresentationLayout.Equals(assMethod.Name))
                            {
                                saveOnlyLink = sequenceDefinition.SaveLinkToPreferredDataPresentationLayout;
                            }
                        }
                    }
                    // Associated methods never force name updates, so only injections that
                    // referenced the method's name are renamed.
                    if (!AssignMethod(assMethod.Method, sequence, addedInjections, false, creationResult, saveOnlyLink))
                    {
                        return false;
                    }
                }
                else
                {
                    string message = string.Format(Resources.SequenceMethodAddFailed, itemTypeInfo.Name, assMethod.Name);
                    creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                    ProcedureExtensions.s_Logger.Error(message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Resolves the writable item and routes by its type: processing and instrument methods go
        /// through the renaming helpers. A report definition or presentation layout with
        /// saveOnlyLink only stores its absolute URI as the preferred name. Anything else is copied
        /// unless a child of the same name and type already exists.
        /// </summary>
        private static bool AssignMethod<T>(T method, ISequence sequence, IEnumerable<IInjection> addedInjections, bool forceNameUpdate, SequenceCreationResult creationResult, bool saveOnlyLink) where T : class, IDataItem
        {
            ItemType itemTypeInfo = ItemTypeCollection.KnownTypes[typeof(T)];
            // A null writable item ends assignment with an error naming the URL.
            IDataItem writableItem = method.WorkingDataItem();

            if (writableItem == null)
            {
                creationResult.AddCreationInfo(new CreationInfoItem(string.Format(Resources.ItemLoadFailed, method.Url), CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.ErrorFormat("Failed to load redirected item based on:'{0}'", method.Url);
                return false;
            }

            bool succeeded;

            // The branch is chosen by the writable item's type, but the original method is what
            // gets copied or renamed.
            if (writableItem is IProcessingMethod)
            {
                //Copy the processing method and adjust the injections
                var processingMethod = method as IProcessingMethod;
                succeeded = AssignProcessingMethod(sequence, processingMethod, addedInjections, forceNameUpdate);
            }
            else if (writableItem is IInstrumentMethod)
            {
                var instrumentMethod = method as IInstrumentMethod;
                //Copy the Instrument method and adjust the injections
                succeeded = AssignInstrumentMethod(sequence, instrumentMethod, addedInjections, forceNameUpdate);
            }
            else if ((writableItem is IReportDefinition) && saveOnlyLink)
            {
                //Create link
                sequence.PreferredReportDefinitionName = writableItem.Url.AbsoluteUri;
                succeeded = true;
            }
            else if ((writableItem is IDataPresentationLayout) && saveOnlyLink)
            {
                sequence.PreferredDataPresentationLayoutName = writableItem.Url.AbsoluteUri;
                succeeded = true;
            }
            else
            {
                // An existing child with the same name and type is kept and the new one is
                // skipped, which is logged as info.
                if (!ContainsChild(sequence, method))
                {
                    method.CopyTo(sequence, CopyOptions.Overwrite);
                }
                else
                {
                    ProcedureExtensions.s_Logger.Info("There is already a method with the same name. The method will be skipped.");
                }
                succeeded = true;
            }

            if (!succeeded)
            {
                string message = string.Format(Resources.SequenceMethodAddFailed, itemTypeInfo.Name, method.Name);
                creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                ProcedureExtensions.s_Logger.Error(message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Matches a child by case-sensitive name and the same item type.
        /// </summary>
        private static bool ContainsChild(ISequence sequence, IDataItem item)
        {
            ItemTypeId typeId = ItemTypeCollection.KnownTypes[item.GetType()].ItemTypeId;
            return sequence.Children.FirstOrDefault(child => string.Equals(child.Name, item.Name) && ItemTypeCollection.KnownTypes[child.GetType()].ItemTypeId == typeId) != null;
        }

        /// <summary>
        /// Also counts a method as present when any injection references its name ignoring case,
        /// even if the sequence has no such child.
        /// </summary>
        private static bool ContainsProcessingMethod(ISequence sequence, IDataItem item)
        {
            bool contains = ContainsChild(sequence, item);
            if (contains)
            {
                //Same method may already be in the sequence - we don't want the eWP create new ones                
                return true;
            }
            //Check the injections - it is possible that the method is not part of the sequence children, but the injections
            //could contain the 'cached' name of the method. Having the method twice in the sequence is not recommended.
            return sequence.Injections.FirstOrDefault(inj => string.Equals((string)inj.ProcessingMethodName, item.Name, StringComparison.InvariantCultureIgnoreCase)) != null;
        }

        /// <summary>
        /// Same rule as for processing methods, using the instrument method name on each injection.
        /// </summary>
        private static bool ContainsInstrumentMethod(ISequence sequence, IDataItem item)
        {
            bool contains = ContainsChild(sequence, item);
            if (contains)
            {
                //Same method may already be in the sequence - we don't want the eWP create new ones                
                return true;
            }
            //Check the injections - it is possible that the method is not part of the sequence children, but the injections
            //could contain the 'cached' name of the method. Having the method twice in the sequence is not recommended.
            return sequence.Injections.FirstOrDefault(inj => string.Equals((string)inj.InstrumentMethodName, item.Name, StringComparison.InvariantCultureIgnoreCase)) != null;
        }

        /// <summary>
        /// Brings the sequence's injection fields in line with the layout. Missing fields are added
        /// unless an injection is locked; for a new sequence the types of existing fields are
        /// updated; for an existing sequence names and types must match exactly. Inject volume,
        /// injection count and name are skipped.
        /// </summary>
        private static bool ApplyInjectionFields(IProcedure procedure, ISequence sequence, bool newSequenceCreated, SequenceCreationResult creationResult)
        {
            foreach (var seqField in procedure.SequenceDefinition.Layout.Fields)
            {
                // These three fields are skipped here and handled during injection list creation.
                if (seqField.MappingName == "InjectVolume" || seqField.MappingName == "NumberOfInjections" || seqField.MappingName == "Name")
                {
                    //This is evaluated in the injection list creation
                    continue;
                }

                // find field in existing sequence which has the relevant mapping...
                var currentField = seqField;
                // Fields are matched by mapping name, case-sensitively.
                var existingField = sequence.Injections.Fields.FirstOrDefault(injField => string.Equals(injField.MappingName, currentField.MappingName));

                if (existingField == null)
                {
                    // does not exist in sequence, we add it...
                    if (sequence.Injections.Any<IInjection>(inj => inj.SingleInjectionLocked))
                    {
                        //Check for locked injections, we can't add the field
                        s_Logger.ErrorFormat(Resources.AddFieldInjectionLocked);
                        creationResult.AddCreationInfo(new CreationInfoItem(Resources.AddFieldInjectionLocked, CreationLogLevel.Error));
                        return false;
                    }
                    // The added field is a clone, so the layout's own field is not shared with the
                    // sequence.
                    var newCustomField = seqField.Clone() as IField;
                    sequence.Injections.Fields.Add(newCustomField);
                }
                else
                {
                    if (newSequenceCreated)
                    {
                        //For brand new sequences the types must be updated based on the eWorkflow
                        s_Logger.Info("New sequence, so we have to apply the injection field types of the eWorkflow definition");
                        // Only type keys present on both sides are updated, and only types that
                        // support updating.
                        foreach (var @type in seqField.TypeDefinitionCollection)
                        {
                            IType existingType;
                            if (existingField.TypeDefinitionCollection.TryGetValue(@type.Key, out existingType))
                            {
                                var updatableType = existingType as IUpdatableType;
                                if (updatableType != null)
                                {
                                    updatableType.Update(@type.Value);
                                }
                            }
                        }
                    }
                    else
                    {
                        //for existing we have to make sure that at a minimum the required defintion is there
                        //Skip the sampler positions - will be handled in the injection list creation (positions are independent)
                        if (seqField.MappingName != "ProcessingMethodName" && seqField.MappingName != "InstrumentMethodName")
                        {
                            // The method name fields are exempt; for all other fields both long
                            // and short names must match exactly.
                            if (!string.Equals(seqField.LongName, existingField.LongName) || !string.Equals(seqField.ShortName, existingField.ShortName))
                            {
                                var message = string.Format(Resources.InjectionFieldViolation, existingField.ShortName);
                                s_Logger.ErrorFormat(message);
                                creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                                return false;
                            }

                            //The short name and long name are the same, but we have to check types
                            bool mismatch = false;
                            // Type collections must have the same count and the same keys with
                            // equal values; a null on both sides counts as equal, a null on one
                            // side as a mismatch.
                            if (seqField.TypeDefinitionCollection.Count != existingField.TypeDefinitionCollection.Count)
                            {
                                mismatch = true;
                                s_Logger.ErrorFormat(
                                    "Different count of types for the \"{0}\" injection field", existingField.ShortName);
                            }
                            else
                            {
                                foreach (var type in seqField.TypeDefinitionCollection)
                                {
                                    IType oType;
                                    // A key missing from the existing field is a mismatch.
                                    if (existingField.TypeDefinitionCollection.TryGetValue(type.Key, out oType))
                                    {
                                        if (oType != null)
                                        {
                                            if (oType.Equals(type.Value))
                                            {
                                                continue;
                                            }
                                            mismatch = true;
                                            break;
                                        }
                                        if (type.Value == null)
                                        {
                                            continue;
                                        }
                                        mismatch = true;
                                        break;
                                    }

                                    mismatch = true;
                                    break;
                                }
                            }
                            if (mismatch)
                            {

                                var message = string.Format(Resources.InjectionFieldTypeViolation, existingField.ShortName);
                                s_Logger.ErrorFormat(message);
                                creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Custom injection fields are matched by short name ignoring case. A missing field whose
        /// mapping name is already used by another field means a rename and fails; locked
        /// injections also block adding a field. An existing field must have an equal type
        /// definition.
        /// </summary>
        private static bool ApplyInjectionCustomFields(IProcedure procedure, ISequence sequence, SequenceCreationResult creationResult)
        {
            // check whether or not the mapping on any of the custom fields has been changed by the user...
            // This is a special case where we need to update the injection custom fields with the relevant new mapping.
            foreach (var seqInjField in procedure.SequenceDefinition.Layout.CustomFields.OfType<ICustomField>())
            {
                var currentCustomField = seqInjField;
                // Only ICustomField entries are compared; the `as` cast yields null for other
                // entries, which are then treated as missing.
                var injSeqField = (sequence.Injections.CustomFields.FirstOrDefault(cf => string.Equals(cf.ShortName, currentCustomField.ShortName, StringComparison.InvariantCultureIgnoreCase)) as ICustomField);
                if (injSeqField == null)
                {
                    var existingVariable = sequence.Injections.CustomFields.FirstOrDefault(cf => string.Equals(cf.MappingName, currentCustomField.MappingName, StringComparison.InvariantCultureIgnoreCase));
                    if (existingVariable != null)
                    {
                        s_Logger.ErrorFormat("The existing custom variable: '{0}' was renamed. This is not supported.", existingVariable.ShortName);
                        creationResult.AddCreationInfo(new CreationInfoItem(string.Format(Resources.CustomVariableRename, existingVariable.ShortName), CreationLogLevel.Error));
                        return false;
                    }

                    if (sequence.Injections.Any<IInjection>(inj => inj.SingleInjectionLocked))
                    {
                        // check for injections being locked...
                        s_Logger.ErrorFormat("The sequence: '{0}' contains locked injections. Adding new injection custom variables is not possible.", sequence.Url);
                        creationResult.AddCreationInfo(new CreationInfoItem(Resources.AddCustomVariableInjectionLocked, CreationLogLevel.Error));
                        return false;
                    }

                    // add the new custom field (this will be missing from the sequence)...
                    var newCustomField = seqInjField.Clone() as ICustomField;
                    sequence.Injections.CustomFields.Add(newCustomField);
                }
                else
                {
                    // mismatch starts true, so a definition field with no type definition always
                    // counts as a mismatch.
                    bool mismatch = true;
                    if (seqInjField.TypeDefinition != null)
                    {
                        mismatch = !seqInjField.TypeDefinition.Equals(injSeqField.TypeDefinition);
                    }
                    if (mismatch)
                    {
                        var message = string.Format(Resources.InjectionCustomFieldTypeViolation, injSeqField.ShortName);
                        s_Logger.ErrorFormat("Different type definition for an existing injection custom variable: '{0}'", injSeqField.ShortName);
                        creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Only an existing sequence can fail here, when its inject volume type conflicts with the
        /// instrument's. A missing device, property or type entry is only logged and creation
        /// continues. For a new sequence the type is updated from the instrument.
        /// </summary>
        private static bool ApplyInjectVolumeType(SequenceCreationContext creationContext, ISequence sequence, bool newSequenceCreated, SequenceCreationResult creationResult)
        {
            //Check volume type - the sequence type must be updated based on the instrument configuration for new sequences) 

            if (creationContext.InjectDevice != null)
            {
                //Always use the Inject Volume from the instrument!
                var injectionProperty = GenericSampler.GetInjectVolumeProperty(creationContext.InjectDevice);
                if (injectionProperty != null)
                {
                    // Both a value type on the device property and an inject volume field in the
                    // sequence are needed.
                    if (injectionProperty.ValueType != null && sequence.Injections.Fields.Contains("InjectVolume"))
                    {
                        IField injectionVolumeField = null;
                        IType seqType;
                        injectionVolumeField = sequence.Injections.Fields["InjectVolume"];
                        if (injectionVolumeField.TypeDefinitionCollection.ContainsKey("InjectVolume"))
                        {
                            seqType = injectionVolumeField.TypeDefinitionCollection["InjectVolume"];
                            //Special mixed mode handling - make sure that the injection is updated in new created sequences
                            if (newSequenceCreated)
                            {
                                s_Logger.Info("New sequence, so we have to update the inject volume type based on the instrument");
                                var updatableType = seqType as IUpdatableType;
                                //Always update the type for new sequences
                                if (updatableType != null)
                                {
                                    updatableType.Update(injectionProperty.ValueType);
                                }
                            }
                            else
                            {
                                // Both sides are cast to numeric types; the shared comparison
                                // helper decides whether they match, with its last argument set to
                                // true.
                                var procType = injectionProperty.ValueType as ITypeNumeric;
                                var existType = seqType as ITypeNumeric;

                                string message;
                                // Any mismatch stops creation, because appended injections must
                                // use the instrument's volume type.
                                if (!TypeSystemUtilities.CompareTypeNumeric(procType, existType, true))
                                {
                                    //Inject volume section must match with the current instrument configuration
                                    message = string.Format(Resources.InjectVolumeConflict);
                                    creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                                    ProcedureExtensions.s_Logger.Error(message);
                                    return false;

                                }
                            }
                        }
                        else
                        {
                            ProcedureExtensions.s_Logger.Error("Failed to retrieve the type information for the inject volume");
                        }
                    }
                    else
                    {
                        ProcedureExtensions.s_Logger.Error("There is something wrong with the inject volume property");
                    }
                }
                else
                {
                    ProcedureExtensions.s_Logger.Error("There is no inject volume property");
                }
            }
            else
            {
                ProcedureExtensions.s_Logger.Error("There is no inject device available");
            }
            return true;
        }

        /// <summary>
        /// Field checks run before the injection list is built, so a field conflict stops creation
        /// before any injection is created. The list is built with newSequenceCreated as the
        /// ignore-append flag, so new sequences always get the full list; the inject volume check
        /// runs last.
        /// </summary>
        private static bool ApplyInjectionList(IProcedure procedure, SequenceCreationContext creationContext, ISequence sequence, bool newSequenceCreated, SequenceCreationResult creationResult, out IEnumerable<IInjection> addedInjections)
        {
            addedInjections = Enumerable.Empty<IInjection>();

            if (!ApplyInjectionFields(procedure, sequence, newSequenceCreated, creationResult))
            {
                return false;
            }
            if (!ApplyInjectionCustomFields(procedure, sequence, creationResult))
            {
                return false;
            }
            //Create injection lists with default sample names
            addedInjections = procedure.CreateInjectionList(sequence, creationContext.NumberOfSamples, creationContext.RackPositions, creationContext.StartPosition, newSequenceCreated);

            // addedInjections is already set even when the volume check fails.
            return ApplyInjectVolumeType(creationContext, sequence, newSequenceCreated, creationResult);
        }

        /// <summary>
        /// Sequence custom fields are matched by short name ignoring case. New fields are cloned
        /// from the definition and their value copied across. Existing fields must have an equal
        /// type definition; differing values only produce a warning and the sequence's value is
        /// kept.
        /// </summary>
        private static bool ApplySequenceCustomFields(IProcedure procedure, ISequence sequence, SequenceCreationResult creationResult)
        {
            foreach (var seqCustomField in procedure.SequenceDefinition.CustomFields.OfType<ICustomField>())
            {
                var currentCustomField = seqCustomField;
                // Only ICustomField entries are compared; the `as` cast yields null for other
                // entries.
                var seqField = sequence.CustomFields.FirstOrDefault(cf => string.Equals(cf.ShortName, currentCustomField.ShortName, StringComparison.InvariantCultureIgnoreCase)) as ICustomField;
                if (seqField == null)
                {
                    var existingVariable = sequence.CustomFields.FirstOrDefault(cf => string.Equals(cf.MappingName, currentCustomField.MappingName, StringComparison.InvariantCultureIgnoreCase));
                    if (existingVariable != null)
                    {
                        var message = string.Format(Resources.CustomVariableRename, existingVariable.ShortName);
                        s_Logger.ErrorFormat("The existing custom variable: '{0}' was renamed. This is not supported.", existingVariable.ShortName);
                        creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                        return false;
                    }

                    //custom field does not exist in the sequence, create the new fields
                    var newCustomField = seqCustomField.Clone() as ICustomField;
                    sequence.CustomFields.Add(newCustomField);

                    //make sure that the values are also added.
                    var newSeqCfValue = sequence.CustomFieldValues.GetByMappingName(newCustomField.MappingName);
                    // The definition's value is found by the mapping name of the newly added
                    // field.
                    var procCfValue = procedure.SequenceDefinition.CustomFieldValues.GetByMappingName(newCustomField.MappingName);

                    // The value is copied as text through ToString and Parse with the current
                    // culture.
                    newSeqCfValue.Value.Parse(procCfValue.Value.ToString(), CultureInfo.CurrentCulture);
                    //We sure that the definition in the sequence and eW match because we have added the fields, so no checks are need!
                }
                else
                {
                    //Always check the definition
                    bool mismatch = true;
                    if (seqCustomField.TypeDefinition != null)
                    {
                        mismatch = !seqCustomField.TypeDefinition.Equals(seqField.TypeDefinition);
                    }
                    if (mismatch)
                    {
                        var message = string.Format(Resources.SequenceCustomFieldTypeViolation, seqField.ShortName);
                        s_Logger.ErrorFormat("Different type definition for an existing sequence custom variable: '{0}'", seqField.ShortName);
                        creationResult.AddCreationInfo(new CreationInfoItem(message, CreationLogLevel.Error));
                        return false;
                    }

                    //Check the values, only warn if there is a difference, so the processes doesn't get aborted
                    var existingVariable = sequence.CustomFieldValues.GetByShortName(seqField.ShortName);
                    // Values are compared by their binding text, case-sensitively.
                    var eWorkFlowVariable = procedure.SequenceDefinition.CustomFieldValues.GetByShortName(seqField.ShortName);
                    // A difference is reported as a warning only and never stops creation.
                    if (!string.Equals(existingVariable.Value.BindingValue, eWorkFlowVariable.Value.BindingValue))
                    {
                        s_Logger.WarnFormat("The custom variable value for '{0}' in the target sequence '{1}' differs from the eWorkflow definition. Leaving the existing value as is", seqField.ShortName, sequence.Url);
                        creationResult.AddCreationInfo(new CreationInfoItem(string.Format(Resources.SequenceCustomFieldValueViolation, seqField.ShortName), CreationLogLevel.Warning));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the layout's column management from its XML text. An empty TableLayout returns
        /// true with a new, empty instance; a reader that finds no object returns true with null;
        /// any exception returns false with null.
        /// </summary>
        private static bool TryDeserializeColumnManagement(ISequenceLayout layout, out SequenceLayoutColumnManagement columnManagement)
        {
            // This default instance is the result when the layout has no table layout text.
            columnManagement = new SequenceLayoutColumnManagement(null);
            //Deserialize
            try
            {
                if (!string.IsNullOrEmpty(layout.TableLayout))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(layout.TableLayout);
                    Mivotor.Common.Serialization.CmDataReader reader = new Mivotor.Common.Serialization.CmDataReader(doc, new[] { typeof(SequenceLayoutColumnManagement) });

                    // The reader can replace the instance passed in, so the out value is the one
                    // it returns.
                    if (!reader.Source.ReadObject("SequenceLayoutColumnManagement", columnManagement, false, out columnManagement))
                    {
                        columnManagement = null;
                    }
                }
            }
            catch (Exception)
            {
                columnManagement = null;
                return false; //Data corrupt
            }
            return true;
        }

        private static bool ApplyTableLayout(IProcedure procedure, ISequence sequence, SequenceCreationResult creationResult)
        {
            SequenceLayoutColumnManagement columnManagement;
            // A deserialization failure stops creation with a column layout error.
            if (ProcedureExtensions.TryDeserializeColumnManagement(procedure.SequenceDefinition.Layout, out columnManagement))
            {
                //Convert ColumnManagement to serialized equivalent sequence info
                string serializedTableLayout = columnManagement.CreateSequenceEditorColumnManagement(sequence, 22, 19);
                // The converted layout always replaces the sequence's table layout and marks it as
                // not the default, for new and appended sequences alike; an empty conversion
                // result is an error.
                if (!string.IsNullOrEmpty(serializedTableLayout))
                {
                    sequence.TableLayout = serializedTableLayout;
                    sequence.TableLayoutIsDefault = false;
                }
                else
                {
                    creationResult.AddCreationInfo(new CreationInfoItem(Resources.ColumnLayoutConversionFailed, CreationLogLevel.Error));
                    s_Logger.Error("Empty converted column layout");
                    return false;
                }
            }
            else
            {
                creationResult.AddCreationInfo(new CreationInfoItem(Resources.ColumnLayoutConversionFailed, CreationLogLevel.Error));
                s_Logger.Error("Failed to convert the column layout");
                return false;
            }
            return true;
        }
    }
}
