namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Xml;

    using Mivotor.Chromeleon.CommonControls.FormulaManager;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
    using Mivotor.Common.LogicUtil.Commands;
    using Mivotor.Common.ReportFormula;
    using Mivotor.Common.Serialization;
    using Mivotor.Common.Serialization.Cm6Legacy;

    /// <summary>
    /// Represents a plot object.
    /// </summary>
    [CmDataContract]
    internal class PlotObject : GraphicalObject, IPlotObject, ICM6Deserializable, ICloneable, IFormulaCheckObject
    {
        /// <summary>
        /// Represents the actual plot.
        /// </summary>
        private IPrinterLayoutPresentationPlot m_Plot;

        /// <summary>
        /// Initializes a new instance of this <see cref="T:PlotObject"/>
        /// </summary>
        protected PlotObject()
        {
        }

        /// <summary>
        /// Initializes a new instance of this <see cref="T:PlotObject"/>
        /// </summary>
        /// <param name="id"></param>
        protected PlotObject(string id)
            : base(id, Mivotor.Common.Controls.ShapeType.Rectangle)
        {
        }

        /// <summary>
        /// Initializes a new instance of this <see cref="T:PlotObject"/>
        /// </summary>
        /// <param name="id"></param>
        /// <param name="plotType"></param>
        /// <param name="environment"></param>
        public PlotObject(string id, string plotType, IDataPresentationEnvironment environment)
            : base(id, Mivotor.Common.Controls.ShapeType.Rectangle)
        {
            // An empty type string is rejected just like null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(plotType))
            {
                throw new ArgumentNullException("plotType");
            }

            // The plot must exist before SetEnvironment, because the override writes
            // Plot.Environment.
            Plot = CreatePlot(plotType);
            SetEnvironment(environment);
        }

        #region events

        /// <summary>
        /// This event is raised when one or more formulas contained in the <see cref="IFormulaCheckObject"/> have changed.
        /// </summary>
        public event EventHandler<FormulasChangedEventArgs> FormulasChanged;

        /// <summary>
        /// This event is raised when one or more formulas contained in the <see cref="IFormulaCheckObject"/> have been deleted.
        /// </summary>
        public event EventHandler<FormulasDeletedEventArgs> FormulasDeleted;

        /// <summary>
        /// Occurs when the selection has changed.
        /// </summary>
        public event System.EventHandler SelectionChanged;
        #endregion events

        /// <summary>
        /// Gets or sets the <see cref="DataPresentation.Frame.IPrinterLayoutPresentationPlot"/>.
        /// </summary>
        public IPrinterLayoutPresentationPlot Plot
        {
            get
            {
                return m_Plot;
            }
            protected set
            {
                // Every assignment subscribes to the new plot and gives it a new undo/redo id.
                // ReadFrom does not call this setter and sets the id itself.
                m_Plot = value;
                m_Plot.PlotChanged += OnPlotChanged;
                m_Plot.ModifiedChanged += OnPlotModifiedChanged;
                m_Plot.StatusChanged += OnPlotStatusChanged;
                m_Plot.UndoRedoId = Guid.NewGuid();

                // Formula events are forwarded only when the plot supports formula checks. Other
                // plot types simply raise none.
                IFormulaCheckObject formulaCheckObject = value as IFormulaCheckObject;
                if (formulaCheckObject != null)
                {
                    formulaCheckObject.SelectionChanged += OnFormulaCheckObjectSelectionChanged;
                    formulaCheckObject.FormulasChanged += OnFormulaCheckObjectFormulasChanged;
                    formulaCheckObject.FormulasDeleted += OnFormulaCheckObjectFormulasDeleted;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="IDataPresentationEnvironment"/> of the plot.
        /// </summary>
        public IDataPresentationEnvironment Environment
        {
            get
            {
                return Plot.Environment;
            }
        }

        /// <summary>
        /// Gets the format style gallery.
        /// </summary>
        protected override IList<FormatStyleGalleryItem> CreateFormatStyleGallery()
        {
            IList<FormatStyleGalleryItem> galleryItems = new List<FormatStyleGalleryItem>();

            InsertFormatStylesOutlineNoFill(galleryItems);
            InsertFormatStylesOutlineFillWhite(galleryItems);
            InsertFormatStylesOutlineColorFill(galleryItems);

            return galleryItems;
        }

        /// <summary>
        /// Disposes the underlaying plot presentation object.
        /// </summary>
        protected override void CleanUp()
        {
            base.CleanUp();

            // The protected constructors leave m_Plot null, so cleanup must tolerate an object
            // that never got a plot.
            if (m_Plot != null)
            {
                // The handlers are removed before Dispose so that a disposed plot cannot call back
                // into this object. The handlers throw ObjectDisposedException once this object is
                // disposed.
                IFormulaCheckObject formulaCheckObject = GetFormulaCheckObject();
                if (formulaCheckObject != null)
                {
                    formulaCheckObject.SelectionChanged -= OnFormulaCheckObjectSelectionChanged;
                    formulaCheckObject.FormulasChanged -= OnFormulaCheckObjectFormulasChanged;
                    formulaCheckObject.FormulasDeleted -= OnFormulaCheckObjectFormulasDeleted;
                }

                m_Plot.ModifiedChanged -= OnPlotModifiedChanged;
                m_Plot.PlotChanged -= OnPlotChanged;
                m_Plot.StatusChanged -= OnPlotStatusChanged;
                m_Plot.Dispose();
            }
        }

        #region implementing DataPresentation.Frame.Presentation.BasicReportObject

        /// <summary>
        /// Gets the object type of the presentation.
        /// </summary>
        public override string ObjectType
        {
            get
            {
                return Plot.PlotType;
            }
        }

        /// <summary>
        /// Returns the localized object type.
        /// </summary>
        protected override string LocalizedObjectType
        {
            get
            {
                return PrinterLayoutPlotFactory.GetLocalizedName(Plot.PlotType);
            }
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override ILinkSourcePrinterLayoutPresentationObject LinkSourcePresentationObject
        {
            get
            {
                return Plot as ILinkSourcePrinterLayoutPresentationObject;
            }
        }

        /// <summary>
        /// See base class.
        /// </summary>
        protected override ILinkTargetPrinterLayoutPresentationObject LinkTargetPresentationObject
        {
            get
            {
                return Plot as ILinkTargetPrinterLayoutPresentationObject;
            }
        }

        #region implementing DataPresentation.Frame.Presentation.IPrinterLayoutPesentationObject

        /// <summary>
        /// Gets or sets whether the object is modified.
        /// </summary>
        public override bool IsModified
        {
            get
            {
                return base.IsModified;
            }
            set
            {
                // The guard breaks the loop: setting Plot.IsModified can raise ModifiedChanged,
                // which sets IsModified again with the same value and stops here.
                if (this.IsModified != value)
                {
                    base.IsModified = value;
                    this.Plot.IsModified = value;
                }
            }
        }

        /// <summary>
        /// Gets the help topic id.
        /// </summary>
        /// <returns></returns>
        public override Mivotor.Chromeleon.Help.HelpTopicId HelpTopicId
        {
            get
            {
                return this.Plot.HelpTopicId;
            }
        }

        /// <summary>
        /// Indicates if the presentation supports the given Autorepeating.
        /// </summary>
        /// <param name="autorepeatType"></param>
        /// <returns></returns>
        public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            return Plot.SupportsAutorepeating(autorepeatType);
        }

        /// <summary>
        /// Gets or sets the Undo/Redo id.
        /// </summary>
        internal override Guid FirstSubElementUndoRedoId
        {
            get
            {
                return Plot.UndoRedoId;
            }
            set
            {
                Plot.UndoRedoId = value;
            }
        }
        #endregion implementing DataPresentation.Frame.Presentation.IPrinterLayoutPesentationObject

        #region implementing Mivotor.Common.LogicUtil.Command.IChangeCommandTarget

        /// <summary>
        /// Determines if the specified command can be executed.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "PlotObject.MayExecute"));
            }

            // Without a renderer, the command is reported as visible without asking the base or
            // the plot, and before the null check on the command.
            if (Renderer == null)
            {
                return MayExecuteResult.OK;
            }

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            MayExecuteResult mayExecute = base.MayExecute(command);
            // Fill colour applies to the shape outline area only, so whenever the base offers
            // ShapeFillColor it is hidden instead of being passed to the plot.
            if (mayExecute != MayExecuteResult.OK)
            {   //shape fill color command must not be handled by the plot (no color filling inside plot area)
                if (command.CommandId.Equals("ShapeFillColor"))
                {
                    return MayExecuteResult.Hide;
                }
            }
            // If the base hides a command, that result wins. Otherwise the plot alone decides the
            // final state.
            if (mayExecute != MayExecuteResult.Hide)
            {
                return Plot.MayExecute(command);
            }
            else
            {
                return mayExecute;
            }
        }

        /// <summary>
        /// Executes the given command.
        /// </summary>
        /// <param name="command"></param>
        public override void Execute(IChangeCommand command)
        {
            // Both the frame and the plot receive every command, the frame first.
            base.Execute(command);
            Plot.Execute(command);
        }

        /// <summary>
        /// Gets the status of the specified status id.
        /// </summary>
        /// <param name="statusId"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override object QueryStatus(string statusId, object parameter)
        {
            object queryStatus = base.QueryStatus(statusId, parameter);
            // The base answers first. The plot is asked only when the base returns null.
            if (queryStatus == null)
            {
                queryStatus = Plot.QueryStatus(statusId, parameter);
            }

            return queryStatus;
        }
        #endregion implementing Mivotor.Common.LogicUtil.Command.IChangeCommandTarget

        /// <summary>
        /// Writes the presentation to the specified target.
        /// </summary>
        /// <param name="target"></param>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            base.WriteTo(target);
            // The plot's formatted data follows the frame's data in the same target.
            Plot.WriteTo(target);
        }

        /// <summary>
        /// Returns a scaled metafile with the current size (including all formatting options).
        /// </summary>
        public override System.Drawing.Imaging.Metafile CreateMetafile()
        {
            System.Drawing.Size mfSize = GetSizeForMetafile();

            // The metafile is rendered at the zoomed size, not at SizeInPoints.
            return m_Plot.RenderToMetafile(mfSize.Width, mfSize.Height);
        }

        /// <summary>
        /// Gets or sets whether group markers are visible.
        /// </summary>
        public override bool ShowGroupMarkers
        {
            get
            {
                return base.ShowGroupMarkers;
            }
            set
            {
                if (this.ShowGroupMarkers != value)
                {
                    base.ShowGroupMarkers = value;

                    // Markers are only touched when the report definition shows them. Otherwise
                    // the change is stored in the base without redrawing.
                    if (ShowMarkers == true)
                    {
                        if (value == true)
                        {
                            Renderer.SetMarkers(Id, Mivotor.Common.Controls.SpreadsheetControl.MarkerType.Group, SheetObject.GroupMarkerColor);
                        }
                        else
                        {
                            Renderer.SetMarkers(Id, Mivotor.Common.Controls.SpreadsheetControl.MarkerType.SelfContained, SheetObject.ObjectMarkerColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indicates, if sheet object markers should be visible at all.
        /// </summary>
        protected bool ShowMarkers
        {
            get
            {
                if (Parent != null)
                {
                    var reportDefinition = Parent.Parent as ReportDefinition;
                    if (reportDefinition != null)
                    {
                        return reportDefinition.ShowSheetObjectMarkers;
                    }
                }
                // With no parent, or when the grandparent is not a ReportDefinition, markers count
                // as shown.
                return true;
            }
        }

        /// <summary>
        /// Prepares the metafile and renders the plot.
        /// </summary>
        /// <param name="renderIfRequired">If true, the plot is rendered only it its not updated.</param>
        /// <param name="renderOnlyIfVisible">If true, the plot is rendered only it its visible.</param>
        protected override void RenderInternal(bool renderIfRequired, bool renderOnlyIfVisible)
        {
            if (Renderer != null)
            {
                // Hidden objects are skipped only when the caller asks for it. renderIfRequired is
                // not used here.
                if ((renderOnlyIfVisible == false) || Visible)
                {
                    try
                    {
                        // The metafile is disposed right after UpdatePicture, so the renderer must
                        // not keep using this instance.
                        using (System.Drawing.Imaging.Metafile metafile = CreateMetafile())
                        {
                            this.Renderer.UpdatePicture(Id, metafile, metafile.Width, metafile.Height);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any rendering failure is replaced by an error picture that names the
                        // plot type and the exception text, so the sheet still shows a box of the
                        // right size.
                        System.String message = System.String.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ERR_RENDER_PLOT, this.Plot.PlotType) + "\n" + ex.Message;

                        System.Drawing.Size mfSize = GetSizeForMetafile();

                        using (System.Drawing.Imaging.Metafile metafile = PrinterLayoutNotSupportedPlot.RenderErrorMessageToMetafile(mfSize.Width, mfSize.Height, message))
                        {
                            Renderer.UpdatePicture(Id, metafile, metafile.Width, metafile.Height);
                        }
                    }

                    // Markers are set again after each picture update, in the same way as in
                    // ShowGroupMarkers.
                    if (ShowMarkers == true)
                    {
                        if (ShowGroupMarkers == true)
                        {
                            Renderer.SetMarkers(Id, Mivotor.Common.Controls.SpreadsheetControl.MarkerType.Group, SheetObject.GroupMarkerColor);
                        }
                        else
                        {
                            Renderer.SetMarkers(Id, Mivotor.Common.Controls.SpreadsheetControl.MarkerType.SelfContained, SheetObject.ObjectMarkerColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the size of the object scaled with the current zoom.
        /// </summary>
        /// <returns></returns>
        protected System.Drawing.Size GetSizeForMetafile()
        {
            System.Drawing.Size size = SizeInPoints;

            // A height of 1 or less becomes 10 before zooming, so the metafile is never flat. For
            // example, 0 x 50 points ends up as 10 x 50, or 20 x 100 at a factor of 2.
            if (size.Height <= 1)
            {
                size = new System.Drawing.Size(size.Width, 10);
            }

            // The width gets the same clamp as the height. Both checks run independently, so a 0 x
            // 0 object becomes 10 x 10.
            if (size.Width <= 1)
            {
                size = new System.Drawing.Size(10, size.Height);
            }

            // Zoom to metafile scale: at ViewScale 50 the factor is 100 / 50 = 2, so 200 x 100
            // points become 400 x 200. At ViewScale 200 the factor is 0.5, and the int cast
            // truncates, so 25 x 15 becomes 12 x 7.
            double zoomFactor = 100.0 / Parent.Renderer.ViewOptions.ViewScale;
            size = new System.Drawing.Size((int)(size.Width * zoomFactor), (int)(size.Height * zoomFactor));

            return size;
        }

        /// <summary>
        /// Factory method for creating a plot.
        /// </summary>
        /// <param name="plotType"></param>
        /// <returns></returns>
        protected virtual IPrinterLayoutPresentationPlot CreatePlot(string plotType)
        {
            return PrinterLayoutPlotFactory.CreatePlot(plotType);
        }

        #endregion

        #region eventhandling Plot

        /// <summary>
        /// Marks the viewer to require a rendering and informs the parent about the update.
        /// </summary>
        private void OnPlotChanged(object sender, EventArgs e)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "PlotObject.OnPlotChanged"));
            }

            // Every plot change re-renders at once, with the default render options.
            Render();
        }

        /// <summary>
        /// Updates the modified state of the presentation objects.
        /// </summary>
        private void OnPlotModifiedChanged(object sender, EventArgs e)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "PlotObject.OnPlotModifiedChanged"));
            }

            // The frame's modified state follows the plot's state. The IsModified setter's guard
            // keeps this from echoing back forever.
            this.IsModified = this.Plot.IsModified;
        }

        /// <summary>
        /// Forward the state to this viewer and the parent.
        /// </summary>
        protected virtual void OnPlotStatusChanged(object sender, StatusChangedEventArgs e)
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "PlotObject.OnPlotStatusChanged"));
            }

            // The status is raised on this object first and then passed on to the parent.
            NotifyStatusChanged(e.StatusId);
            NotifyParentWithStatusChanged(e.StatusId);
        }

        /// <summary>
        /// Listens for the visible status id of the parent. Avoids double rendering a visible
        ///  but updated plot (again) when it becomes visible.
        /// </summary>
        protected override void OnParentStatusChanged(object sender, StatusChangedEventArgs e)
        {
            base.OnParentStatusChanged(sender, e);

            // Only visibility and parent changes are passed down, so the plot knows its visible
            // state and does not render twice when it appears.
            if (e.StatusId.Equals("VisibilityChanged") || e.StatusId.Equals("ReportDefinitionParentChanged"))
            {
                if (Plot != null)
                {
                    ((IPrinterLayoutPresentationObject)Plot).Visible = Visible;
                }
            }
        }

        /// <summary>
        /// Forwards the FormulasDeleted event.
        /// </summary>
        /// <param name="sender">sender of the method</param>
        /// <param name="formulasDeletedEventArgs">Information one or more deleted formulas</param>
        private void OnFormulaCheckObjectFormulasDeleted(object sender, FormulasDeletedEventArgs formulasDeletedEventArgs)
        {
            if (FormulasDeleted != null)
                FormulasDeleted(sender, formulasDeletedEventArgs);
        }

        /// <summary>
        /// Forwards the FormulasChanged event.
        /// </summary>
        /// <param name="sender">sender of the method</param>
        /// <param name="formulasChangedEventArgs">Information about the changed formulas</param>
        private void OnFormulaCheckObjectFormulasChanged(object sender, FormulasChangedEventArgs formulasChangedEventArgs)
        {
            if (FormulasChanged != null)
                FormulasChanged(sender, formulasChangedEventArgs);
        }

        /// <summary>
        /// Forwards the SelectionChanged event.
        /// </summary>
        /// <param name="sender">sender of the method</param>
        /// <param name="eventArgs">Information about the event</param>
        private void OnFormulaCheckObjectSelectionChanged(object sender, System.EventArgs eventArgs)
        {
            // The plot reports a selection inside itself, so this object is selected first and
            // then the event is forwarded with the plot as the sender.
            this.Select(Mivotor.Common.Controls.SelectionType.Normal);

            if (SelectionChanged != null)
                SelectionChanged(sender, eventArgs);
        }

        #endregion eventhandling Plot

        #region static methods
        /// <summary>
        /// Compares two <see cref="IPlotObject"/> for equality.
        /// </summary>
        /// <param name="plotObjectA">First plot object</param>
        /// <param name="plotObjectB">Second plot object</param>
        /// <returns>True if both plot objects (deep) equal, otherwise false</returns>
        public static bool ComparePlotObject(IPlotObject plotObjectA, IPlotObject plotObjectB)
        {
            if (plotObjectA == null)
            {
                throw new ArgumentNullException("plotObjectA");
            }

            if (plotObjectB == null)
            {
                throw new ArgumentNullException("plotObjectB");
            }

            // Equality covers only the graphical frame and the plot type. Two plots of the same
            // type with different contents compare as equal.
            if (GraphicalObject.CompareGraphicalObject(plotObjectA, plotObjectB) == true &&
                plotObjectA.Plot.PlotType.Equals(plotObjectB.Plot.PlotType) == true)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion static methods

        #region ICM6Deserializable

        /// <summary>
        /// Reads a plot from the XML-Node.
        /// </summary>
        /// <param name="node"></param>
        public void ReadXml(XmlNode node)
        {
            ((ICM6Deserializable)m_Plot).ReadXml(node);
        }
        #endregion ICM6Deserializable

        #region ICmFormattedSerializable

        /// <summary>
        /// Reads the object data from the serialization source.
        /// </summary>
        /// <param name="source"></param>
        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            string plotType;
            source.ReadString("PlotType", out plotType, true);   //$NON-NLS-1$

            // m_Plot is assigned directly instead of through the Plot setter. The handlers are
            // hooked up by hand below, after ReadObject, so events the plot raises while it is
            // being read are not forwarded to this object.
            m_Plot = CreatePlot(plotType);
            source.ReadObject<IPrinterLayoutPresentationPlot>("Plot", m_Plot, true);   //$NON-NLS-1$

            // These subscriptions must match the ones in the Plot setter and the ones removed in
            // CleanUp. Otherwise a loaded plot would not trigger re-rendering, modified tracking,
            // status forwarding or formula events.
            m_Plot.PlotChanged += OnPlotChanged;
            m_Plot.ModifiedChanged += OnPlotModifiedChanged;
            m_Plot.StatusChanged += OnPlotStatusChanged;

            IFormulaCheckObject formulaCheckObject = m_Plot as IFormulaCheckObject;
            if (formulaCheckObject != null)
            {
                formulaCheckObject.SelectionChanged += OnFormulaCheckObjectSelectionChanged;
                formulaCheckObject.FormulasChanged += OnFormulaCheckObjectFormulasChanged;
                formulaCheckObject.FormulasDeleted += OnFormulaCheckObjectFormulasDeleted;
            }

            /**
             * The Undo/Redo id shouldn't be stored for single plots.
             * Unfortunately an Undo/Redo id was written to the data for all plot types. 
             * Therefore it is checked here if the Undo/Redo was stored for this plot.
             * - if the id was read it is stored (because it was a ManualPlot)
             * - otherwise a new id is added (because it was a single plot)
             * 
             */
            Guid undoRedoIdPlot = Guid.Empty;
            // The id is optional in the stream. If it is present, it is kept so that undo and redo
            // keep pointing at the same plot. If it is absent, as with clipboard data (see
            // WriteTo), the plot gets a fresh id.
            if (source.ReadGuid("UndoRedoIdPlot", ref undoRedoIdPlot, false)) //$NON-NLS-1$
            {
                m_Plot.UndoRedoId = undoRedoIdPlot;
            }
            else
            {
                m_Plot.UndoRedoId = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Writes the object data to the serialization target.
        /// </summary>
        /// <param name="target"></param>
        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);

            // Clipboard serialization leaves out the undo/redo id, so a pasted copy gets a new id
            // in ReadFrom and does not share undo history with its source.
            if (target.Conditions.GetDefinedValue("ClipboardSerializationCondition") == null)
            {
                target.WriteGuid("UndoRedoIdPlot", m_Plot.UndoRedoId); //$NON-NLS-1$
            }

            // PlotType must be written before Plot, because ReadFrom reads the type first to
            // create the matching plot instance with CreatePlot, and then fills that instance from
            // "Plot".
            target.WriteString("PlotType", m_Plot.PlotType);      //$NON-NLS-1$
            target.WriteObject("Plot", m_Plot);                   //$NON-NLS-1$
        }
        #endregion ICmFormattedSerializable

        /// <summary>
        /// Sets a <see cref="IDataPresentationEnvironment"/> which supports fetching data items for certain identifier.
        /// </summary>
        /// <param name="environment"></param>
        public override void SetEnvironment(IDataPresentationEnvironment environment)
        {
            base.SetEnvironment(environment);

            // The base gets the environment first, then the plot, so both always use the same
            // environment.
            Plot.Environment = environment;
        }

        #region ICloneable members

        /// <summary>
        /// Clones the presentation.
        /// </summary>
        public virtual object Clone()
        {
            // A clone is a round trip through the serializer. No clipboard condition is defined
            // here, so the clone keeps the same plot undo/redo id as this object.
            Mivotor.Common.Serialization.CmDataWriter writer = new Mivotor.Common.Serialization.CmDataWriter();
            writer.Conditions.AddDefine("IncludeGraphicalRendererData", "IncludeGraphicalRendererData");
            writer.Target.WriteObject("PlotObject", this);

            Mivotor.Common.Serialization.CmDataReader reader = new Mivotor.Common.Serialization.CmDataReader(writer.XmlDocument, new Type[] { typeof(PlotObject) });
            // The reader must define the same condition as the writer, so that the renderer data
            // written above is read back in.
            reader.Conditions.AddDefine("IncludeGraphicalRendererData", "IncludeGraphicalRendererData");

            return reader.Source.ReadKnownObject<PlotObject>("PlotObject", true);
        }
        #endregion

        #region IFormulaCheckObject Members

        /// <summary>
        /// Returns the plot as <see cref="IFormulaCheckObject"/>, or null if the plot does not support formula checks.
        /// </summary>
        /// <returns>The plot as <see cref="IFormulaCheckObject"/> or null.</returns>
        private IFormulaCheckObject GetFormulaCheckObject()
        {
            // This returns null for plot types that do not support formula checks. Each member
            // below falls back to an empty or neutral result in that case.
            return Plot as IFormulaCheckObject;
        }

        /// <summary>
        /// Returns a collection of <see cref="IFormulaInfo"/> that are evaluated as incorrect.
        /// </summary>
        /// <returns>A collection of <see cref="IFormulaInfo"/></returns>
        public IEnumerable<IFormulaInfo> GetIncorrectFormulas()
        {
            IFormulaCheckObject formulaCheckObject = GetFormulaCheckObject();
            if (formulaCheckObject != null)
                return formulaCheckObject.GetIncorrectFormulas();

            // The result is an empty list rather than null, so callers can enumerate it without
            // checking.
            return new List<IFormulaInfo>();
        }

        /// <summary>
        /// Determines whether or not a formula can be customized.
        /// </summary>
        public bool IsFormulaCustomizationAllowed
        {
            get
            {
                var formulaCheckObject = GetFormulaCheckObject();
                // This is false when the plot cannot check formulas.
                return formulaCheckObject != null && formulaCheckObject.IsFormulaCustomizationAllowed;
            }
        }

        /// <summary>
        /// Repairs the formula and returns a new <see cref="IFormulaMemento"/>. If inner formulas are not consistent the method
        /// throws an exception. If the formula contains syntax errors a <see cref="FormulaSyntaxErrorException"/> is thrown.
        /// Other evaluation errors are not checked by this method. 
        /// If the operation failed the return value is NULL.
        /// </summary>
        /// <param name="formula">The formula</param>
        /// <param name="formulaLocation">Identifies the formula.</param>
        /// <returns>A new formula that represents the newly add/edited/repaired formula. Is null if the operation failed.</returns>
        public IFormulaInfo RepairFormula(IFormulaLocation formulaLocation, string formula)
        {
            IFormulaCheckObject formulaCheckObject = GetFormulaCheckObject();
            if (formulaCheckObject != null)
                return formulaCheckObject.RepairFormula(formulaLocation, formula);

            // Null here means the plot cannot repair formulas, the same result the documented
            // failure case gives.
            return null;
        }

        /// <summary>
        /// Returns the current formula context - can be null.
        /// </summary>
        public IReportObject CurrentReportContext
        {
            get
            {
                IFormulaCheckObject formulaCheckObject = GetFormulaCheckObject();
                if (formulaCheckObject != null)
                    return formulaCheckObject.CurrentReportContext;

                return null;
            }
        }

        /// <summary>
        /// Returns all formulas
        /// </summary>
        /// <returns>All formulas contained</returns>
        public IEnumerable<IFormulaInfo> GetFormulas()
        {
            IFormulaCheckObject formulaCheckObject = GetFormulaCheckObject();
            if (formulaCheckObject != null)
                return formulaCheckObject.GetFormulas();

            return new List<IFormulaInfo>();
        }

        /// <summary>
        /// Returns a List of selected Formulas.
        /// </summary>
        public IEnumerable<IFormulaInfo> GetSelectedFormulas()
        {
            IFormulaCheckObject formulaCheckObject = GetFormulaCheckObject();
            if (formulaCheckObject != null)
                return formulaCheckObject.GetSelectedFormulas();

            return new List<IFormulaInfo>();
        }

        /// <summary>
        /// Selects the specified formula
        /// </summary>
        /// <param name="formulaLocation"></param>
        public void SelectFormula(IFormulaLocation formulaLocation)
        {
            IFormulaCheckObject formulaCheckObject = GetFormulaCheckObject();
            // This does nothing for plots without formula support.
            if (formulaCheckObject != null)
                formulaCheckObject.SelectFormula(formulaLocation);
        }
        #endregion
    }
}
