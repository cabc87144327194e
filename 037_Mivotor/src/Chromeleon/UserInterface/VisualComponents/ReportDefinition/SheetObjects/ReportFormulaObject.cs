/*
 * Holds one report formula in a single spreadsheet cell of a report sheet, evaluates it against
 * the current sample, channel and peak or component from the data presentation context, and writes
 * the result into that cell through a renderer. The sample, channel and peak events of the
 * environment mark the object as changed and re-render it. A fixed channel or fixed component
 * limits which events count and which context the formula is evaluated in. Edits arrive as change
 * commands through MayExecute and Execute, which update the formula settings, re-render and push
 * the command onto the undo stack. The object also serializes its settings, clones itself through
 * that serialization, and hands its formula to the formula manager for validation and repair.
 * SetEnvironment must have supplied an environment before anything is evaluated or drawn; without
 * one, the context helper and the report context are null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportContext;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    /// <summary>
    /// Serialized through the CmData contract: WriteTo and ReadFrom persist the formula and the
    /// fixed channel and component, and Clone depends on that round trip.
    /// </summary>
    [CmDataContract]
    internal class ReportFormulaObject : CellObject, IReportFormulaObject, ICellObject, ISheetObject,
                                         IChangeCommandTarget, ICloneable, ICM6Deserializable, IFormulaCheckObject, IFormulaSupportObject
    {
        /// <summary>
        /// The formula text as entered, and the source of truth for the formula. m_ReportFormula is
        /// only a parsed cache of it.
        /// </summary>
        string m_Formula;
        /// <summary>
        /// Parsed form of m_Formula, rebuilt by the ReportFormula property whenever its
        /// InvariantFormula no longer matches m_Formula.
        /// </summary>
        ReportFormula m_ReportFormula;
        /// <summary>
        /// Null when no channel is fixed, because the FixedChannel setter turns an empty string
        /// into null.
        /// </summary>
        string m_FixedChannel;
        /// <summary>
        /// Unlike the channel, the setter does not normalize this value; ReadFrom and WriteTo treat
        /// an empty value as no fixed component.
        /// </summary>
        string m_FixedComponent;
        /// <summary>
        /// The report definition's ShowFormulas value at the last render. Together with
        /// m_HasSomethingChanged it decides whether RenderInternal(true) can skip drawing.
        /// </summary>
        bool m_TempShowFormulas;
        /// <summary>
        /// Owned by this object: the Renderer setter disposes the previous renderer before storing
        /// a new one.
        /// </summary>
        ICellRangeRenderer m_Renderer;
        IDataPresentationEnvironment m_Environment;
        /// <summary>
        /// Created lazily by ContextHelper and reset to null by SetEnvironment, so that it always
        /// wraps the current environment's context.
        /// </summary>
        DataPresentationContextHelper m_ContextHelper;
        bool m_HasSomethingChanged = true; //Render same as last rendering if false

        /// <summary>
        /// Leaves every field at its default. An instance built this way takes its state from
        /// ReadFrom and needs SetEnvironment before it can render.
        /// </summary>
        protected ReportFormulaObject()
        {
        }

        /// <summary>
        /// The formula is parsed at once into m_ReportFormula, and SetEnvironment subscribes to the
        /// environment's context events.
        /// </summary>
        public ReportFormulaObject(string id, string reportFormula, IDataPresentationEnvironment environment)
            : base(id)
        {
            m_Formula = reportFormula;
            m_ReportFormula = new ReportFormula(reportFormula);
            SetEnvironment(environment);
        }

        void HookEnvironmentEventHandler(IDataPresentationEnvironment environment)
        {
            // Removing the handlers first keeps each handler subscribed once even if hooking is
            // repeated, because removing a delegate that was never added does nothing in C#.
            UnhookEnvironmentEventHandler(environment);

            if (environment != null)
            {
                //Set handler PeakChanged
                environment.Context.OnPeakChanged += OnPeakChanged;

                //Set handler ChannelChanged
                environment.Context.OnChannelChanged += OnChannelChanged;

                //Set handler SampleChanged
                environment.Context.OnSampleChanged += OnSampleChanged;
            }
        }

        void UnhookEnvironmentEventHandler(IDataPresentationEnvironment environment)
        {
            if (environment != null)
            {
                //Remove handler PeakChanged
                environment.Context.OnPeakChanged -= OnPeakChanged;

                //Remove handler ChannelChanged
                environment.Context.OnChannelChanged -= OnChannelChanged;

                //Remove handler SampleChanged
                environment.Context.OnSampleChanged -= OnSampleChanged;
            }
        }

        /// <summary>
        /// Looks up a component of the active processing method by name. A component on the given
        /// channel is preferred; an "All_Channels" component with that name is the fallback. For
        /// example, with channel "UV_VIS_1" the first component whose name and channel both match
        /// wins; if there is none, the first component of that name on "All_Channels" is taken. The
        /// method returns null when there is no environment, no active method or no match. The
        /// comparisons are ordinal and case-sensitive.
        /// </summary>
        IComponent GetComponentByName(string name, string channel)
        {
            if (Environment == null)
            {
                return null;
            }

            IProcessingMethod processingMethod = ContextHelper.FindActiveProcessingMethod();
            if (processingMethod != null)
            {
                // Try for component for current channel  first
                IComponent component = processingMethod.Components.FirstOrDefault(c => c.Name.Value.Equals(name) && c.Channel.Value.Equals(channel));
                // If no component for current channel found, try for component for All_Channels
                if (component == null)
                {
                    component = processingMethod.Components.FirstOrDefault(c => c.Name.Value.Equals(name) && c.Channel.Value.Equals("All_Channels"));
                }
                return component;
            }
            return null;
        }

        /// <summary>
        /// Builds a fresh evaluation context for each call. The fixed channel overrides the current
        /// channel, and the result has macros resolved against the injection. With no fixed
        /// component, the current peak is preferred over the current component. With a fixed
        /// component, it is looked up by name on the chosen channel.
        /// </summary>
        ReportDefinitionReportContext CreateReportContext()
        {
            if (Environment == null)
            {
                return null;
            }

            IInjection injection = ContextHelper.CurrentSample;
            string channel;
            // FixedChannel is either null or non-empty because of setter normalization, so a null
            // test is enough here.
            if (FixedChannel != null)
            {
                channel = FixedChannel;
            }
            else
            {
                channel = ContextHelper.CurrentChannelName;
            }
            if (injection != null)
            {
                // Macros in the channel name are resolved only when a sample is selected;
                // otherwise the raw name is used.
                channel = injection.ResolveMacro(channel);
            }
            if (string.IsNullOrEmpty(FixedComponent))
            {
                if (ContextHelper.CurrentPeak != null)
                {
                    return new ReportDefinitionReportContext(ReportDefinition, injection, ContextHelper.CurrentPeak, channel);
                }
                return new ReportDefinitionReportContext(ReportDefinition, injection, ContextHelper.CurrentComponent, channel);
            }
            IComponent fixedComponent = GetComponentByName(FixedComponent, channel);
            if (fixedComponent != null)
            {
                return new ReportDefinitionReportContext(ReportDefinition, injection, fixedComponent, channel);
            }
            // A fixed component that cannot be found yields a context with no peak. The cast
            // selects the peak overload of the constructor.
            return new ReportDefinitionReportContext(ReportDefinition, injection, (IPeak)null, channel);
        }

        /// <summary>
        /// Returns the current report definition as the source of custom formulas, or null when
        /// there is no environment or the definition does not implement ICustomFormulaSource.
        /// MayExecute passes it to the RequiresChannel and RequiresComponent checks.
        /// </summary>
        ICustomFormulaSource GetCustomFormulaSource()
        {
            if (ContextHelper == null)
            {
                return null;
            }
            return ContextHelper.CurrentReportDefinition as ICustomFormulaSource;
        }

        DataPresentationContextHelper ContextHelper
        {
            get
            {
                if (Environment == null)
                {
                    return null;
                }
                if (m_ContextHelper == null)
                {
                    m_ContextHelper = new DataPresentationContextHelper(Environment.Context);
                }
                return m_ContextHelper;
            }
        }

        /// <summary>
        /// The report definition is the parent of the sheet that holds this object; it is null
        /// while the object is not attached to a sheet.
        /// </summary>
        IReportDefinition ReportDefinition
        {
            get
            {
                if (Parent == null)
                {
                    return null;
                }
                return Parent.Parent;
            }
        }

        /// <summary>
        /// Reparses only when the cache is missing or its InvariantFormula differs ordinally from
        /// m_Formula. The Formula setter and ReadFrom write only m_Formula, so their changes take
        /// effect here on the next access.
        /// </summary>
        ReportFormula ReportFormula
        {
            get
            {
                if (m_ReportFormula == null || string.CompareOrdinal(m_ReportFormula.InvariantFormula, m_Formula) != 0)
                {
                    m_ReportFormula = new ReportFormula(m_Formula);
                }
                return m_ReportFormula;
            }
        }

        /// <summary>
        /// Any sample change invalidates the value. Passing false forces drawing even if the
        /// ShowFormulas state is unchanged.
        /// </summary>
        void OnSampleChanged(object sender, SampleContextData.EventArgs e)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportFormulaObject.OnSampleChanged"));
            }
            m_HasSomethingChanged = true;
            RenderInternal(false);
        }

        void OnChannelChanged(object sender, ChannelContextData.EventArgs e)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportFormulaObject.OnChannelChanged"));
            }
            // A channel change matters only when no channel is fixed, or when the changed channel
            // has the fixed channel's name. The fixed channel is compared before macro resolution.
            if (string.IsNullOrEmpty(FixedChannel) || (FixedChannel == e.ChannelContextData.ChannelName))
            {
                m_HasSomethingChanged = true;
                RenderInternal(false);
            }
        }

        void OnPeakChanged(object sender, PeakContextData.EventArgs e)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportFormulaObject.OnPeakChanged"));
            }
            // A peak change matters only when no component is fixed, or when the new peak's name
            // equals the fixed component.
            if (string.IsNullOrEmpty(FixedComponent) || (e.PeakData.PeakName == FixedComponent))
            {
                m_HasSomethingChanged = true;
                RenderInternal(false);
            }
        }

        public override string ObjectType
        {
            // A fixed, non-localized type identifier; LocalizedObjectType supplies the display
            // name.
            get { return "Report Variable"; }
        }

        protected override string LocalizedObjectType
        {
            get { return Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ReportFormula_DisplayName; }
        }

        public override IDataPresentationEnvironment Environment
        {
            get { return m_Environment; }
        }

        public override ICellRangeRenderer Renderer
        {
            get { return m_Renderer; }
            // Null is accepted, and CleanUp uses it to release the renderer. A non-null renderer
            // must belong to the parent sheet's renderer.
            set
            {
                if (value != null)
                {
                    // A value that is not an ICellRenderer fails this cast with an
                    // InvalidCastException before the sheet check runs.
                    if (Parent == null || !ReferenceEquals((Parent.Renderer), ((ICellRenderer)value).Sheet))
                    {
                        throw new ArgumentException(Resources.SheetObject_InvalidRendererAssignment);
                    }
                }
                if (m_Renderer != null)
                {
                    ((IDisposable)m_Renderer).Dispose();
                }
                m_Renderer = value;
                // Builds this object's cell range for the new renderer.
                CreateRange(value);
            }
        }

        public override HelpTopicId HelpTopicId
        {
            get
            {
                int helpId = FormulaHelper.GetReportFormulaHelpId(ReportFormula, CreateReportContext());
                // FormulaHelper returns -1 when the formula maps to no specific help topic; the
                // generic cell object topic is used then.
                if (helpId != -1)
                {
                    return (HelpTopicId)helpId;
                }
                return base.HelpTopicId;
            }
        }

        /// <summary>
        /// With renderIfChanged set, drawing is skipped when nothing has changed since the last
        /// render and ShowFormulas still has the value it had then. The context event handlers pass
        /// false so that drawing is always attempted.
        /// </summary>
        protected override void RenderInternal(bool renderIfChanged)
        {
            if (renderIfChanged)
            {
                if ((!m_HasSomethingChanged) && ((m_TempShowFormulas == (Parent.Parent).ShowFormulas))) //Render state didn't change
                {
                    return; //No need to render again with same parameters as last rendering
                }
            }
            // Stored even when nothing is drawn below, so the skip test compares against the
            // latest ShowFormulas value.
            m_TempShowFormulas = (Parent.Parent).ShowFormulas;
            // Without visibility, a renderer and an environment nothing is drawn.
            // m_HasSomethingChanged then stays set, so the next render tries again.
            if (Visible && Renderer != null && Environment != null)
            {
                // In formula view the raw text is shown instead of the evaluated result.
                if (ShowFormulas)
                {
                    Renderer.SetValue(0, 0, m_Formula);
                }
                else if (IsSignatureFormula)
                {
                    string val;
                    if (Renderer.Sheet.Workbook.Mode != Mode.DesignTime)
                    {
                        val = string.Empty;
                    }
                    else
                    {
                        val = string.Format(CultureInfo.CurrentCulture, Resources.ReportFormulaObject_SignatureVariableValue, Formula);
                    }
                    Renderer.SetValue(0, 0, val);
                }
                else
                {
                    // The typed setter matching the result type is used. A result that is none of
                    // these types leaves the cell's previous value in place.
                    ReportValue result = ReportFormula.ComputeResult(CreateReportContext());
                    if (result.IsBoolean)
                    {
                        Renderer.SetValue(0, 0, result.BooleanValue);
                    }
                    else if (result.IsNumeric)
                    {
                        Renderer.SetValue(0, 0, result.NumericValue);
                    }
                    else if (result.IsString)
                    {
                        Renderer.SetValue(0, 0, result.StringValue);
                    }
                    else if (result.IsTime)
                    {
                        Renderer.SetValue(0, 0, result.TimeValue);
                    }
                    else if (result.IsError)
                    {
                        Renderer.SetValue(0, 0, "n.a."); // for : field is used in an incorrect context or ... 
                    }
                }
                // Markers are drawn after the value: group markers take precedence over the plain
                // border marker.
                if (ShowMarkers)
                {
                    if (ShowGroupMarkers)
                    {
                        Renderer.SetMarkers(Range, Mivotor.Common.Controls.SpreadsheetControl.MarkerType.GroupMarker, GroupMarkerColor);
                    }
                    else
                    {
                        Renderer.SetMarkers(Range, Mivotor.Common.Controls.SpreadsheetControl.MarkerType.Border, ObjectMarkerColor);
                    }
                }
                // Cleared only after a full render, so the skip test in later renders reflects
                // what is actually on screen.
                m_HasSomethingChanged = false;
            }
        }

        /// <summary>
        /// After the base cleanup the context handlers are removed, because they throw
        /// ObjectDisposedException once the object is disposed. Setting Renderer to null disposes
        /// the owned renderer through its setter.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();
            UnhookEnvironmentEventHandler(Environment);
            Renderer = null;
        }

        /// <summary>
        /// Copies the object by writing it into an in-memory CmData XML document and reading a new
        /// instance back. Only the state that WriteTo writes and ReadFrom reads is carried over.
        /// </summary>
        public override object Clone()
        {
            CmDataWriter writer = new CmDataWriter();
            writer.Target.WriteObject("ReportFormulaObject", this);

            CmDataReader reader = new CmDataReader(writer.XmlDocument, new[] { typeof(ReportFormulaObject) });
            ReportFormulaObject cloned = reader.Source.ReadKnownObject<ReportFormulaObject>("ReportFormulaObject", true);
            return cloned;
        }

        /// <summary>
        /// A fixed component rules out repeating over peaks or components, and a fixed channel
        /// rules out repeating over channels. Repeating over injections is always supported; every
        /// other autorepeat type is refused.
        /// </summary>
        public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            switch (autorepeatType)
            {
                case AutorepeatType.RepeatPeaks:
                case AutorepeatType.RepeatComponents:
                    if (FixedComponent != null)
                    {
                        return false;
                    }
                    return true;
                case AutorepeatType.RepeatChannels:
                    if (FixedChannel != null)
                    {
                        return false;
                    }
                    return true;
                case AutorepeatType.RepeatInjections:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Dispatches on CommandId. State-changing commands render, set IsModified, push the
        /// command onto the undo stack and raise a status notification. Commands that change
        /// nothing leave no undo entry.
        /// </summary>
        public override void Execute(IChangeCommand command)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportFormulaObject.Execute"));
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (command.CommandId.Equals("Formula"))
            {
                // The "Formula" command carries the formula, number format, fixed channel and
                // fixed component together, and they are applied as a unit.
                ChangeCommand<ReportFormulaCommandValue> setValueCommand = command as ChangeCommand<ReportFormulaCommandValue>;
                //Range selected
                Parent.Renderer.CellRenderer.Selection = Range;
                // The change is applied only if at least one of the four values differs, so
                // re-sending identical settings does not mark the report modified.
                if (Formula != setValueCommand.Value.Formula || Renderer.NumberFormat != setValueCommand.Value.NumberFormat || FixedChannel != setValueCommand.Value.FixedChannel || (FixedComponent == null && !string.IsNullOrEmpty(setValueCommand.Value.FixedComponent)) || FixedComponent != setValueCommand.Value.FixedComponent)
                {
                    Formula = setValueCommand.Value.Formula;
                    Renderer.NumberFormat = setValueCommand.Value.NumberFormat;
                    FixedChannel = setValueCommand.Value.FixedChannel;
                    FixedComponent = setValueCommand.Value.FixedComponent;
                    // A single render runs after all four values are set. The formula manager is
                    // then notified through the parent sheet, because the formula's validation
                    // result may have changed.
                    Render();
                    IsModified = true;
                    NotifyFormulasChanged();
                    AddCommandToUndoStack(command);
                    NotifyStatusChanged("CurrentFormula");
                }
            }
            else if (command.CommandId.Equals("Channel"))
            {
                // Changes only the fixed channel. The FixedChannel setter stores an empty value as
                // null.
                ChangeCommand<string> setFixedChannelCommand = command as ChangeCommand<string>;
                if (FixedChannel != setFixedChannelCommand.Value)
                {
                    FixedChannel = setFixedChannelCommand.Value;
                    Render();
                    IsModified = true;
                    AddCommandToUndoStack(command);
                    NotifyStatusChanged("FixedChannel");
                }
            }
            else if (command.CommandId.Equals("Component"))
            {
                // Changes only the fixed component, which is stored as given.
                ChangeCommand<string> setFixedComponentCommand = command as ChangeCommand<string>;
                if (FixedComponent != setFixedComponentCommand.Value)
                {
                    FixedComponent = setFixedComponentCommand.Value;
                    Render();
                    IsModified = true;
                    AddCommandToUndoStack(command);
                    NotifyStatusChanged("FixedComponent");
                }
            }
            else if (command.CommandId.Equals("ShowPropertyPage"))
            {
                IDataPresentationPropertyWindow propertyWindow = Environment.PropertyWindow;
                // The window is shown only when it exists and already has content; otherwise the
                // command does nothing.
                if (propertyWindow.HasWindow && (propertyWindow.Content != null))
                {
                    propertyWindow.Visible = true;
                }
            }
            else if (command.CommandId.Equals("UpdatePropertyPage"))
            {
                // Passed on unchanged to status listeners, so they can refresh the property page.
                NotifyStatusChanged("UpdatePropertyPage");
            }
        }

        /// <summary>
        /// Checks whether a command can run, in this order: a disposed object throws, a null
        /// command throws, and without a renderer every command is shown disabled. The Channel and
        /// Component commands are enabled only when the formula needs a channel or a component,
        /// with custom formulas taken into account. Any id starting with "Format" is allowed.
        /// Unlisted ids return Unknown.
        /// </summary>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportFormulaObject.MayExecute"));
            }

            // Fetched before the checks; it is null when there is no environment.
            ICustomFormulaSource customFormulaSource = GetCustomFormulaSource();
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            if (Renderer == null)
            {
                return MayExecuteResult.ShowDisabled;
            }
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            else if (command.CommandId.Equals("Formula"))
            {
                return MayExecuteResult.OK;
            }
            else if (command.CommandId.Equals("Channel"))
            {
                if (ReportFormula.RequiresChannel(customFormulaSource))
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("Component"))
            {
                if (ReportFormula.RequiresComponent(customFormulaSource))
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.StartsWith("Format", StringComparison.Ordinal))
            {
                return MayExecuteResult.OK;
            }
            else if (command.CommandId.Equals("ShowPropertyPage"))
            {
                if (Environment != null && Environment.PropertyWindow != null)
                {
                    return MayExecuteResult.OK;
                }
                return MayExecuteResult.ShowDisabled;
            }
            else if (command.CommandId.Equals("UpdatePropertyPage"))
            {
                return MayExecuteResult.OK;
            }
            return MayExecuteResult.Unknown;
        }

        /// <summary>
        /// Answers status queries by id. statusId must not be null, because Equals is called on it.
        /// "CurrentFormula" returns the parsed ReportFormula rather than the text, and unknown ids
        /// return null.
        /// </summary>
        public override object QueryStatus(string statusId, object parameter)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ReportFormulaObject.QueryStatus"));
            }
            if (statusId.Equals("CurrentFormula"))
            {
                return ReportFormula;
            }
            else if (statusId.Equals("FixedChannel"))
            {
                return FixedChannel;
            }
            else if (statusId.Equals("FixedComponent"))
            {
                return FixedComponent;
            }
            else if (statusId.Equals("CurrentReportDefinition"))
            {
                return Parent != null ? Parent.Parent : null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes a human-readable description with localized labels. The channel is shown under
        /// its localized name, and a null component is written as an empty string so the property
        /// always appears.
        /// </summary>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteProperty(Resources.ReportFormulaObject_Formula_DisplayName, Formula);
            target.WriteProperty(Resources.ReportFormulaObject_FixedChannel_DisplayName, ProcessingMethodUtilities.TryGetChannelLocalizedName(FixedChannel));
            if (FixedComponent != null)
            {
                target.WriteProperty(Resources.ReportFormulaObject_FixedComponent_DisplayName, FixedComponent);
            }
            else
            {
                target.WriteProperty(Resources.ReportFormulaObject_FixedComponent_DisplayName, string.Empty);
            }
        }
        #region IReportFormulaObject Members

        /// <summary>
        /// Only a real change marks the object as changed. The setter does not render; callers such
        /// as Execute and RepairFormula call Render afterwards.
        /// </summary>
        public string Formula
        {
            get
            {
                return m_Formula;
            }
            set
            {
                if (value != m_Formula)
                {
                    m_Formula = value;
                    m_HasSomethingChanged = true;
                }
            }
        }

        /// <summary>
        /// An empty value is stored as null, so "no fixed channel" has a single representation;
        /// code such as CreateReportContext and SupportsAutorepeating relies on this.
        /// </summary>
        public string FixedChannel
        {
            get
            {
                return m_FixedChannel;
            }
            set
            {
                if (value != m_FixedChannel)
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        m_FixedChannel = null;
                    }
                    else
                    {
                        m_FixedChannel = value;
                    }
                    m_HasSomethingChanged = true;
                }
            }
        }

        /// <summary>
        /// Only a real change marks the object as changed; the value is not normalized here.
        /// </summary>
        public string FixedComponent
        {
            get
            {
                return m_FixedComponent;
            }
            set
            {
                if (value != m_FixedComponent)
                {
                    m_FixedComponent = value;
                    m_HasSomethingChanged = true;
                }
            }
        }

        /// <summary>
        /// Both flags inspect the parsed formula, so they reparse first if the formula text has
        /// changed.
        /// </summary>
        public bool IsSignatureFormula
        {
            get
            {
                return ReportFormula.HasElectronicSignatureVariable();
            }
        }

        public bool IsReportTimeOperatorFormula
        {
            get
            {
                return ReportFormula.HasGeneralReportTimeOrOperatorVariable();
            }
        }

        #endregion IReportFormulaObject Members

        /// <summary>
        /// The formula is read straight into the field, so the parsed cache is rebuilt lazily on
        /// the next ReportFormula access. The channel goes through the setter, which normalizes an
        /// empty value to null. An empty component name is stored as null.
        /// </summary>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            source.ReadString("Formula", out m_Formula, true);
            string val = source.ReadKnownObject<string>("FixedChannel", true);
            if (string.IsNullOrEmpty(val))
            {
                FixedChannel = null;
            }
            else
            {
                FixedChannel = val;
            }
            // The key "FixedComponentName" matches the one WriteTo uses.
            string val2 = source.ReadKnownObject<string>("FixedComponentName", false);
            if (string.IsNullOrEmpty(val2))
            {
                m_FixedComponent = null;
            }
            else
            {
                m_FixedComponent = val2;
            }
        }

        /// <summary>
        /// Writes the raw formula, the fixed channel and the component name, with an empty string
        /// when no component is fixed. It also writes IsSignatureFormula, derived from the parsed
        /// formula.
        /// </summary>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            target.WriteString("Formula", m_Formula);
            target.WriteString("FixedChannel", FixedChannel);
            string val = string.Empty;
            if (!string.IsNullOrEmpty(m_FixedComponent))
            {
                val = m_FixedComponent;
            }
            target.WriteString("FixedComponentName", val);
            target.WriteBoolean("IsSignatureFormula", IsSignatureFormula);
        }

        /// <summary>
        /// Reads only the fixed channel from the "ChannelName" attribute and the fixed component
        /// from "PeakName"; empty values become null. The XmlAttributeCollection indexer returns
        /// null for a missing attribute, so both attributes must be present or reading Value
        /// throws.
        /// </summary>
        public void ReadXml(XmlNode node)
        {
            string val = node.Attributes["ChannelName"].Value;
            if (string.IsNullOrEmpty(val))
            {
                FixedChannel = null;
            }
            else
            {
                FixedChannel = val;
            }
            string val2 = node.Attributes["PeakName"].Value;
            if (string.IsNullOrEmpty(val2))
            {
                FixedComponent = null;
            }
            else
            {
                FixedComponent = val2;
            }
        }

        /// <summary>
        /// Two objects are equal when the base cell comparison holds and the fixed channel, fixed
        /// component and formula all match ordinally. Both arguments, and the Formula of the first,
        /// must be non-null.
        /// </summary>
        public static bool CompareReportFormulaObject(IReportFormulaObject reportFormulaObjectA, IReportFormulaObject reportFormulaObjectB)
        {
            if (reportFormulaObjectA == null)
            {
                throw new ArgumentNullException("reportFormulaObjectA");
            }
            if (reportFormulaObjectB == null)
            {
                throw new ArgumentNullException("reportFormulaObjectB");
            }
            if (CompareCellObject(reportFormulaObjectA, reportFormulaObjectB) && reportFormulaObjectA.FixedChannel == reportFormulaObjectB.FixedChannel && reportFormulaObjectA.FixedComponent == reportFormulaObjectB.FixedComponent && reportFormulaObjectA.Formula.Equals(reportFormulaObjectB.Formula))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The handlers are removed from the current environment before it is replaced, and the
        /// cached helper is cleared so it is rebuilt over the new context. Only then are the
        /// handlers attached to the new environment. Passing null detaches the object completely.
        /// </summary>
        public override void SetEnvironment(IDataPresentationEnvironment environment)
        {
            base.SetEnvironment(environment);
            UnhookEnvironmentEventHandler(Environment);
            m_Environment = environment;
            m_ContextHelper = null;
            if (Environment != null)
            {
                HookEnvironmentEventHandler(Environment);
            }
        }

        #region IFormulaSupportObject Members

        /// <summary>
        /// An object holds exactly one formula, so the list always has one entry, validated against
        /// the current context.
        /// </summary>
        public IEnumerable<IFormulaInfo> GetFormulas()
        {
            return new List<IFormulaInfo>()
            {
                CreateFormulaInfo()
            };
        }

        /// <summary>
        /// These explicit event implementations ignore subscribers, so no handler is ever called
        /// through them. Formula changes reach the formula manager through the parent sheet's
        /// NotifyFormulasChanged instead.
        /// </summary>
        event EventHandler IFormulaSupportObject.SelectionChanged
        {
            add
            {
                // Nothing to do because there is no internal changes that affects the formulas
            }
            remove
            {
                // Nothing to do because there is no internal changes that affects the formulas
            }
        }
        event EventHandler<FormulasChangedEventArgs> IFormulaSupportObject.FormulasChanged
        {
            add
            {
                // Nothing to do because there is no internal changes that affects the formulas
            }
            remove
            {
                // Nothing to do because there is no internal changes that affects the formulas
            }
        }
        event EventHandler<FormulasDeletedEventArgs> IFormulaSupportObject.FormulasDeleted
        {
            add
            {
                // Nothing to do because there is no internal changes that affects the formulas
            }
            remove
            {
                // Nothing to do because there is no internal changes that affects the formulas
            }
        }

        /// <summary>
        /// Returns this object's formula only when the sheet's current selection overlaps this
        /// cell's range; otherwise the list is empty. A renderer must be attached.
        /// </summary>
        public IEnumerable<IFormulaInfo> GetSelectedFormulas()
        {
            List<IFormulaInfo> list = new List<IFormulaInfo>();
            CellRange selectedRange = Renderer.Sheet.CellRenderer.Selection;
            if ((selectedRange != null) && (Range.Intersect(selectedRange) != null))
            {
                list.Add(CreateFormulaInfo());
            }
            return list;
        }

        /// <summary>
        /// The location argument is not consulted, because the object has one formula: its cell is
        /// selected and the renderer is asked to show the active cell. Nothing happens without a
        /// renderer.
        /// </summary>
        public void SelectFormula(IFormulaLocation formulaLocation)
        {
            if (Renderer != null)
            {
                Renderer.Sheet.CellRenderer.Selection = Range;
                Renderer.ShowActiveCell();
            }
        }

        /// <summary>
        /// Taken from the parent when the parent implements IFormulaCheckObject; null otherwise.
        /// </summary>
        public IReportObject CurrentReportContext
        {
            get
            {
                IFormulaCheckObject formulaCheckParent = Parent as IFormulaCheckObject;
                return formulaCheckParent != null ? formulaCheckParent.CurrentReportContext : null;
            }
        }

        /// <summary>
        /// Validation runs against a freshly built context, so the same formula can be valid for
        /// one sample or peak and invalid for another.
        /// </summary>
        IFormulaInfo CreateFormulaInfo()
        {
            return new Mivotor.Chromeleon.CommonControls.FormulaManager.ReportFormulaInfo(Formula, new ReportFormulaObjectLocation(this), ReportFormula.Validate(CreateReportContext()));
        }

        /// <summary>
        /// Assumes the parent is a SheetDescription; nothing is sent while the object is
        /// unattached.
        /// </summary>
        void NotifyFormulasChanged()
        {
            if (Parent != null)
            {
                ((SheetDescription)Parent).NotifyFormulasChanged(this, new List<IFormulaInfo>() { CreateFormulaInfo() });
            }
        }

        /// <summary>
        /// Returns this formula only when validation in the current context reports an error;
        /// otherwise the list is empty.
        /// </summary>
        public IEnumerable<IFormulaInfo> GetIncorrectFormulas()
        {
            ReportFormulaError reportFormulaError = ReportFormula.Validate(CreateReportContext());
            if (reportFormulaError != null)
            {
                return new List<IFormulaInfo>() { CreateFormulaInfo() };
            }
            else
            {
                return new List<IFormulaInfo>();
            }
        }

        /// <summary>
        /// Replaces the formula directly, without a change command, so no undo entry is created. It
        /// renders and returns a new formula info with a fresh validation result. The location
        /// argument is not consulted.
        /// </summary>
        public IFormulaInfo RepairFormula(IFormulaLocation formulaLocation, string formula)
        {
            Formula = formula;
            Render();
            IsModified = true;
            return CreateFormulaInfo();
        }

        /// <summary>
        /// Customization is allowed only when the parent is an IFormulaCheckObject that allows it;
        /// it is false without such a parent.
        /// </summary>
        public bool IsFormulaCustomizationAllowed
        {
            get
            {
                IFormulaCheckObject formulaCheckParent = Parent as IFormulaCheckObject;
                return formulaCheckParent != null && formulaCheckParent.IsFormulaCustomizationAllowed;
            }
        }

        #endregion
    }
}
