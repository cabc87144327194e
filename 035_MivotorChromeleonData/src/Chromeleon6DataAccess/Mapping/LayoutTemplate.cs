/*
 * Loads an XML layout template whose CustomTabPages element holds one item per tab page, and
 * exposes those items as editable panes and columns. The constructor wraps each item in a PaneInfo
 * and can add an MS tracking pane, cloned from the peak table pane, and an MS settings pane parsed
 * from an embedded resource. Each PaneInfo finds its grid element from the page id and wraps the
 * grid's column entries as ColumnInfo objects, which edit their XML values in place. Callers
 * reorder, replace or create panes and columns in the in-memory lists. ToXml then rebuilds the
 * document's children from those lists, so list order becomes element order.
 */
namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Linq;
    using System.Xml.XPath;

    using Mivotor.Common.Utilities;

    internal class LayoutTemplate
    {
        //IDs of the Chromeleon 6 TabPages used as template id to restore the information
        //about the type and Id of the page when it is stored as CustomTabPage 
        public const string GeneralTabPageId = "GeneralTabPageText";
        public const string DetectionTabPageId = "DetectionTabPageText";
        public const string PeakTableTabPageId = "PeakTableTabPageText";
        public const string ComponentTablePageId = "ComponentTableTabPageText";
        public const string AmountTableTabPageId = "AmountTableTabPageText";
        public const string PeakTrackingTabPageId = "PeakTrackingTabPageText";
        public const string CalibrationTabPageId = "CalibrationTabPageText";
        public const string UnidentifiedPeakGroupTableTabPageId = "UnidentifiedPeakGroupTableTabPageText";
        public const string SpectralLibraryScreeningTabPageId = "SpectralLibraryScreeningTabPageText";
        public const string UvTabPageId = "UvTabPageText";
        public const string SstTabPageId = "SstTabPageText";
        public const string MSSettingsTabPageId = "MsSettingsTabPageText";
        public const string MSTrackingTabPageId = "MsTrackingTabPage";

        private const string CustomTabPagesXPath = "//CustomTabPages";
        private const string ItemElementName = "Item";
        public const string Cm6TemplateFilename = "Chromeleon 6.xml";

        public IList<PaneInfo> Panes { get { return m_Panes; } }

        private XDocument Document { get; set; }
        /// <summary>
        /// Replaced in the constructor by the list built from the document; ReplacePanes then
        /// refills this same instance, so Panes keeps returning one list for the object's lifetime.
        /// </summary>
        readonly List<PaneInfo> m_Panes = new List<PaneInfo>();

        private LayoutTemplate(XDocument document, LayoutTemplateCreationOptions options)
        {
            try
            {
                Document = document;

                // XPathSelectElement returns the first CustomTabPages element anywhere in the
                // document; if there is none, Elements() on null throws, and the catch below turns
                // that into InvalidLayoutTemplateException.
                m_Panes = (from p in document.XPathSelectElement(CustomTabPagesXPath).Elements()
                           select new PaneInfo(p)).ToList();

                // Adds the MS tracking pane only once and only when a peak table pane exists to
                // clone; without a peak table pane nothing is added and no error is raised.
                if (options.HasFlag(LayoutTemplateCreationOptions.CreateMSTrackingPane) && FindPaneInfoById(MSTrackingTabPageId) == null)
                {
                    var pa = FindPaneInfoById(PeakTableTabPageId);
                    if (pa != null)
                    {
                        // new XElement makes a deep copy, so column edits on the tracking pane
                        // never touch the peak table pane. The copy already carries
                        // OriginalTextResourceKey (renamed when the peak table pane was wrapped),
                        // and passing the id makes PaneInfo overwrite it with MsTrackingTabPage,
                        // so the saved XML is recognised as a tracking pane on the next load.
                        m_Panes.Add(new PaneInfo(new XElement(pa.Element), MSTrackingTabPageId));
                    }
                }

                if (options.HasFlag(LayoutTemplateCreationOptions.CreateMSSettingsPane) && FindPaneInfoById(MSSettingsTabPageId) == null)
                {
                    var content = MappingHelper.GetEmbeddedResourceString(Assembly.GetExecutingAssembly(), "Mivotor.Chromeleon.Data.Chromeleon6Mapping.MSSettingsPageTemplate.xml");
                    var newDocument = XDocument.Parse(content);
                    // The resource's root must be named Item; otherwise Element returns null,
                    // PaneInfo throws ArgumentNullException, and that is wrapped as
                    // InvalidLayoutTemplateException below.
                    m_Panes.Add(new PaneInfo(newDocument.Element(ItemElementName), MSSettingsTabPageId));
                }
            }
            catch (InvalidLayoutTemplateException)
            {
                // Lets an InvalidLayoutTemplateException thrown by PaneInfo pass through unchanged
                // instead of being wrapped a second time; any other failure is wrapped, with the
                // original kept as the inner exception.
                throw;
            }
            catch (Exception ex)
            {
                throw new InvalidLayoutTemplateException(Chromeleon6MappingResources.InvalidLayoutTemplate, ex);
            }
        }

        /// <summary>
        /// An empty string is rejected with ArgumentNullException, the same as null.
        /// XDocument.Parse runs before the constructor's try block, so malformed XML surfaces as
        /// the parser's own exception, not as InvalidLayoutTemplateException.
        /// </summary>
        internal static LayoutTemplate FromXml(string xml, LayoutTemplateCreationOptions options = LayoutTemplateCreationOptions.None)
        {
            if (string.IsNullOrEmpty(xml))
                throw new ArgumentNullException(nameof(xml));

            return new LayoutTemplate(XDocument.Parse(xml), options);
        }

        public static LayoutTemplate FromTemplateFile(string templateName, LayoutTemplateCreationOptions options)
        {
            // Resolves to InstallationPath\ProcessingMethodTemplates\templateName. As with
            // FromXml, load or parse errors happen outside the constructor's wrapping.
            string layoutTemplatePath = Path.Combine(AssemblyHelper.InstallationPath, @"ProcessingMethodTemplates", templateName);
            return new LayoutTemplate(XDocument.Load(layoutTemplatePath), options);
        }

        public void ReplacePanes(IEnumerable<LayoutTemplate.PaneInfo> panes)
        {
            // The snapshot is taken before Clear, so passing Panes itself or a lazy query over it
            // still works; without it, clearing would empty the source before it is read.
            var array = panes.ToArray();
            m_Panes.Clear();
            m_Panes.AddRange(array);
        }

        public PaneInfo FindPaneInfoById(string id)
        {
            // Ordinal, case-sensitive match; returns the first pane with that id, or null if none
            // matches.
            return (from p in Panes
                    where string.Equals(p.Id, id)
                    select p).FirstOrDefault();
        }

        public string ToXml()
        {
            // Changes the document on every call, so ToXml is the step that writes list edits back
            // into the XML.
            ArrangePanes();
            return Document.ToString();
        }

        private void ArrangePanes()
        {
            // Removes every pane element and re-adds them in list order, so panes dropped from the
            // list disappear from the output and reordered panes are saved in their new order.
            // Columns are arranged right after each pane is added.
            var tabPagesElement = Document.XPathSelectElement(CustomTabPagesXPath);
            tabPagesElement.Elements().Remove();
            foreach (var pane in Panes)
            {
                tabPagesElement.Add(pane.Element);
                pane.ArrangeColumns();
            }
        }

        /// <summary>
        /// Wraps one column element of a grid. Id is read from OriginalName once, at construction,
        /// so later edits to that child do not change Id.
        /// </summary>
        public class ColumnInfo
        {
            private const string ColumnInfoTypeName = "ColumnInfo";
            private const string GroupedColumnInfoTypeName = "GroupedColumnInfo";
            private const string CalibrationColumnInfoTypeName = "CalibrationColumnInfo";
            public const string HeaderTextElementName = "HeaderText";
            public const string DescriptionElementName = "Description";
            public const string IsCustomElementName = "IsCustom";
            public const string VisibleElementName = "Visible";
            public const string OriginalNameElementName = "OriginalName";

            public string Id { get; private set; }

            public XElement Element { get; private set; }

            public bool IsVisible
            {
                // True only when the Visible value equals "Y" in any letter case; any other text
                // reads as false.
                get { return string.Equals(XmlHelper.GetStringValue(VisibleElement), "Y", StringComparison.OrdinalIgnoreCase); }
                set { XmlHelper.SetStringValue(VisibleElement, XmlHelper.ToYesNoValue(value)); }
            }

            XElement VisibleElement { get; set; }

            /// <summary>
            /// Kept only in memory and never written to the XML; ComputeFrozenColumns reads it, and
            /// it starts as false.
            /// </summary>
            public bool IsFrozen { get; set; }

            public ColumnInfo(XElement element)
            {
                XmlHelper.AssureType(element, GroupedColumnInfoTypeName, ColumnInfoTypeName, CalibrationColumnInfoTypeName);

                Element = element;
                Id = XmlHelper.GetChildStringValue(element, OriginalNameElementName);

                VisibleElement = XmlHelper.GetChildValueElement(element, VisibleElementName);
            }

            public override string ToString()
            {
                return Id;
            }

            public static ColumnInfo CreateFieldColumn(ColumnInfo template, string fieldName, bool isCustom, bool visible)
            {
                // The deep copy inherits all of the template's other settings. Example: fieldName
                // "Area" with isCustom true gives HeaderText "*Area", OriginalName and Description
                // "Area", and IsCustom set to the yes value. The new column belongs to no pane
                // until a caller adds it to a column list.
                var element = new XElement(template.Element);
                XmlHelper.SetChildStringValue(element, HeaderTextElementName, isCustom ? "*" + fieldName : fieldName);
                XmlHelper.SetChildStringValue(element, OriginalNameElementName, fieldName);
                XmlHelper.SetChildStringValue(element, DescriptionElementName, fieldName);
                XmlHelper.SetChildStringValue(element, IsCustomElementName, XmlHelper.ToYesNoValue(isCustom));
                XmlHelper.SetChildStringValue(element, VisibleElementName, XmlHelper.ToYesNoValue(visible));

                return new ColumnInfo(element);
            }
        }

        /// <summary>
        /// Wraps one CustomTabPage element. Its Id selects which grid element, if any, holds the
        /// columns.
        /// </summary>
        public class PaneInfo
        {
            private const string ClassicColumnManagementElementName = "ClassicColumnManagement";
            private const string CustomTabPageTypeName = "CustomTabPage";
            private const string TextElementName = "Text";
            private const string FrozenColumnsElementName = "FrozenColumns";
            private const string HideDefaultColumnsElementName = "HideDefaultColumns";
            private const string TextResourceKeyElementName = "TextResourceKey";
            private const string ColumnVisibilityManagementElementName = "IColumnVisibilityManagement";
            private const string ColumnManagementElementName = "ColumnManagment";
            private const string ProcessingMethodColumnManagementElementName = "ProcessingMethodColumnManagement";
            private const string OriginalTextResourceKeyElementName = "OriginalTextResourceKey";

            public string Id { get; private set; }

            public XElement Element { get; private set; }

            /// <summary>
            /// Filled once by GetColumns; ReplaceColumns refills this same instance, and
            /// ArrangeColumns writes its order back to the grid.
            /// </summary>
            readonly List<ColumnInfo> m_Columns;
            XElement GridElement { get; set; }

            XElement TitleElement { get; set; }

            XElement FrozenColumnsElement { get; set; }

            public IList<ColumnInfo> Columns { get { return m_Columns; } }

            public string Title
            {
                get { return XmlHelper.GetStringValue(TitleElement); }
                set { XmlHelper.SetStringValue(TitleElement, value); }
            }

            public int FrozenColumns
            {
                get
                {
                    // Returns 0 when the pane has no grid or the grid has no FrozenColumns child.
                    // The stored text is parsed with the invariant culture, matching the setter.
                    if (FrozenColumnsElement != null)
                    {
                        return int.Parse(XmlHelper.GetStringValue(FrozenColumnsElement), System.Globalization.CultureInfo.InvariantCulture);
                    }

                    return 0;
                }

                set
                {
                    // Unlike the getter, the setter has no fallback and fails on panes without a
                    // FrozenColumns element.
                    if (FrozenColumnsElement == null)
                    {
                        throw new InvalidOperationException(Chromeleon6MappingResources.FrozenColumnsElementMissing);
                    }

                    XmlHelper.SetStringValue(FrozenColumnsElement, value.ToString(CultureInfo.InvariantCulture));
                }
            }

            public IEnumerable<ColumnInfo> TryGetColumnInfo(string id)
            {
                // Lazy: it is evaluated when enumerated, against the column list as it is at that
                // moment, and yields zero or more columns with an ordinal match on Id.
                return from p in Columns
                       where string.Equals(p.Id, id)
                       select p;
            }

            public IEnumerable<ColumnInfo> TryGetMultipleColumnInfo(string firstId, string secondId)
            {
                // Matches for firstId come before those for secondId.
                return TryGetColumnInfo(firstId).Concat(TryGetColumnInfo(secondId));
            }

            public PaneInfo(XElement element, string id = null)
            {
                if (element == null)
                    throw new ArgumentNullException(nameof(element));

                try
                {
                    XmlHelper.AssureType(element, CustomTabPageTypeName);

                    Element = element;

                    // An explicit id overrides whatever the element stores. Id must be set before
                    // GetGridElement, which switches on it.
                    Id = id == null ? GetId(element) : id;

                    TitleElement = XmlHelper.GetChildValueElement(Element, TextElementName);

                    GridElement = GetGridElement(Id, Element);

                    m_Columns = GetColumns(GridElement);

                    if (GridElement != null)
                    {
                        FrozenColumnsElement = XmlHelper.GetChildValueElement(GridElement, FrozenColumnsElementName);
                    }

                    // Runs after GetId. GetId prefers OriginalTextResourceKey, so an element that
                    // was already renamed on an earlier load still yields the same id.
                    SaveIdInOriginalTextResourceKey(id);

                    if (GridElement != null)
                    {
                        // Every pane with a grid is saved with HideDefaultColumns set to Y,
                        // whether or not the element had that child before.
                        XmlHelper.AddOrSetChildStringValue(GridElement, HideDefaultColumnsElementName, "Y");
                    }
                }
                catch (InvalidLayoutTemplateException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new InvalidLayoutTemplateException(Chromeleon6MappingResources.InvalidLayoutTemplate, ex);
                }
            }

            private void SaveIdInOriginalTextResourceKey(string id)
            {
                XElement textResourceKeyElement = Element.Element(TextResourceKeyElementName);
                if (textResourceKeyElement != null)
                {
                    // Renaming keeps the value but moves it to OriginalTextResourceKey. Example: a
                    // peak table item with TextResourceKey PeakTableTabPageText is saved with
                    // OriginalTextResourceKey PeakTableTabPageText.
                    textResourceKeyElement.Name = OriginalTextResourceKeyElementName;
                }

                if (id != null)
                {
                    XElement originalTextResourceKeyElement = Element.Element(OriginalTextResourceKeyElementName);
                    if (originalTextResourceKeyElement != null)
                    {
                        XmlHelper.SetStringValue(originalTextResourceKeyElement, id);
                    }
                }
            }

            private static string GetId(XElement element)
            {
                if (element.Element(OriginalTextResourceKeyElementName) != null)
                {
                    return XmlHelper.GetChildStringValue(element, OriginalTextResourceKeyElementName);
                }
                else
                {
                    return XmlHelper.GetChildStringValue(element, TextResourceKeyElementName);
                }
            }

            private static List<ColumnInfo> GetColumns(XElement gridElement)
            {
                if (gridElement != null)
                {
                    // Collects column entries at any depth below the grid, in document order.
                    return (from e in gridElement.Descendants(ColumnVisibilityManagementElementName)
                            select new ColumnInfo(e)).ToList();
                }

                return new List<ColumnInfo>();
            }

            private static XElement GetGridElement(string id, XElement tabPageElement)
            {
                switch (id)
                {
                    case DetectionTabPageId:
                        // Single throws when there are zero or several matching descendants; the
                        // constructor wraps that as InvalidLayoutTemplateException.
                        return tabPageElement.Descendants(ClassicColumnManagementElementName).Single();

                    case LayoutTemplate.SstTabPageId:
                    case LayoutTemplate.CalibrationTabPageId:
                        return tabPageElement.Descendants(ColumnManagementElementName).Single();

                    case PeakTableTabPageId:
                    case PeakTrackingTabPageId:
                    case AmountTableTabPageId:
                    case MSTrackingTabPageId:
                        return tabPageElement.Descendants(ProcessingMethodColumnManagementElementName).Single();

                    default:
                        // Pages with any other id, such as General or MS settings, have no grid,
                        // so they get an empty column list and 0 frozen columns.
                        return null;
                }
            }

            internal void ArrangeColumns()
            {
                if (GridElement != null)
                {
                    // Removes column entries at any depth, then appends the list's elements
                    // directly under the grid element. Columns removed from the list are dropped
                    // from the output, and nested entries end up as direct children.
                    GridElement.Descendants(ColumnVisibilityManagementElementName).Remove();

                    foreach (var column in Columns)
                    {
                        GridElement.Add(column.Element);
                    }
                }
            }

            public void ReplaceColumns(IEnumerable<ColumnInfo> columns)
            {
                // Snapshot before Clear, for the same reason as ReplacePanes, so
                // MoveColumnsToFront can pass a query over m_Columns.
                var array = columns.ToArray();
                m_Columns.Clear();
                m_Columns.AddRange(array);
            }

            public void HideAllColumns()
            {
                foreach (var columnInfo in Columns)
                {
                    columnInfo.IsVisible = false;
                }
            }

            public void MoveColumnsToFront(IEnumerable<ColumnInfo> columns)
            {
                var columnsArray = columns.ToArray();
                // The given columns come first in the given order, followed by the remaining ones
                // in their current order. Except compares by reference, since ColumnInfo does not
                // override Equals. Example: [A,B,C,D] with [C,A] becomes [C,A,B,D].
                ReplaceColumns(columnsArray.Concat(m_Columns.Except(columnsArray)));
            }

            public int ComputeFrozenColumns()
            {
                // Hidden columns are skipped, not counted, and the count stops at the first
                // visible column that is not frozen. Example: A visible frozen, B hidden, C
                // visible frozen, D visible not frozen, E visible frozen gives 2 (A and C).
                return (from c in Columns
                        where c.IsVisible
                        select c).TakeWhile(c => c.IsFrozen).Count();
            }

            internal ColumnInfo CreateCustomFieldColumn(string customFieldName, bool visible = true)
            {
                return CreateFieldColumn(customFieldName, true, visible);
            }

            internal ColumnInfo CreateFieldColumn(string fieldName, bool isCustom, bool visible)
            {
                // The first existing column serves as the template for copying, so a pane with no
                // grid or with an empty grid cannot create columns.
                var template = m_Columns.FirstOrDefault();
                if (template == null)
                {
                    throw new InvalidOperationException(Chromeleon6MappingResources.CustomColumnsNotSupported);
                }

                return ColumnInfo.CreateFieldColumn(template, fieldName, isCustom, visible);
            }
        }
    }
}
