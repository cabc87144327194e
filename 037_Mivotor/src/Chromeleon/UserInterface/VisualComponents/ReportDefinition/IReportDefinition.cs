/*
 * Declares what the user interface can do with a report definition. It selects, inserts, deletes
 * and moves sheets, renders all or some of them into a workbook, and reports modification and
 * selection changes by event. It reads legacy XML and carries print and export settings. Through
 * its base interfaces it also takes change commands, can be cloned and disposed, and holds link
 * sources.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization.Cm6Legacy;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// A report definition as the user interface sees it: the sheets of a report template or report of a sequence,
    /// with their print and export settings, bound to a workbook renderer. Made by <see cref="Utilities.ReportDefinitionFactory"/>.
    /// </summary>
    public interface IReportDefinition
        : IChangeCommandTarget
        , ICM6Deserializable
        , ICloneable
        , IDisposable
        , ILinkSourceContainer
    {
        /// <summary>The report definition data item (can be null).</summary>
        Data.IReportDefinition DataItem { get; set; }

        ISheetDescription CurrentSheet { get; set; }

        IList<ISheetDescription> SelectedSheets { get; set; }

        bool DeleteSheet(ISheetDescription sheetDescription);

        ISheetDescription InsertSheet(int index);

        ISheetDescriptionCollection SheetCollection { get; }

        IDataPresentationEnvironment Environment { get; set; }

        /// <summary>
        /// Kept apart from the target this interface is itself, for change commands that go through
        /// undo and redo.
        /// </summary>
        IChangeCommandTarget UndoRedoChangeCommandTarget { get; }

        IReportObject CurrentReportContext { get; }

        BatchMode BatchMode { get; set; }

        bool IsModified { get; set; }

        bool Visible { get; set; }

        IPrintSettings PrintSettings { get; }

        IExportSettings ExportSettings { get; }

        bool AutoUpdateExternalReferences { get; set; }

        bool ShowFormulas { get; set; }

        bool ShowSheetObjectMarkers { get; set; }

        bool AddCommandsToUndoStack { get; set; }

        IWorkbook Renderer { get; set; }

        Uri SequenceForEditing { get; set; }

        void Render(RenderOptions options);

        /// <summary>
        /// Unlike the overload above, this one renders only the given sheets.
        /// </summary>
        void Render(IEnumerable<ISheetDescription> sheets, RenderOptions options);

        void UpdateExternalReferences();

        bool MoveCurrentSheet(int index, bool makeCopy);

        bool SaveToCache();

        void ReadXml(XmlNode node);

        /// <summary>
        /// The parameter lets the caller choose whether the workbook renderer is disposed along
        /// with the definition.
        /// </summary>
        void Dispose(bool disposeRenderer);

        event EventHandler ModifiedChanged;

        event EventHandler SelectionChanged;
    }
}
