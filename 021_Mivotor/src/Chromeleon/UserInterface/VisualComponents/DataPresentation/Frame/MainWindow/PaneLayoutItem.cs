using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.Globalization;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// This class describes the position and kind of the pane items inside the main DataPresentationFrame window.
    /// It is sufficent to know the TypeId of the pane in order to be able to construct (create) the pane.
    /// </summary>
    [CmDataContract]
    public class PaneLayoutItem : ICmSerializable
    {
        /// <summary>
        /// Layout XML is matched on these element and attribute names by exact, case-sensitive
        /// comparison, so renaming any of them changes which stored layouts still parse.
        /// </summary>
        internal const string SplitterNodeName = "Splitter";
        internal const string SplitterOrientationAttributeName = "orientation";
        internal const string SplitterOrientationAttributeValueVertical = "vertical";
        internal const string SplitterOrientationAttributeValueHorizontal = "horizontal";
        internal const string SplitterFirstPaneSizeAttributeName = "pane1size";

        internal const string PaneNodeName = "Pane";
        internal const string PaneTypeAttributeName = "objecttype";

        #region Member variables
        /// <summary>
        /// Holds the pane type only for leaf items; splitters created through the factories carry
        /// an empty string here.
        /// </summary>
        private string m_TypeId;

        private bool m_IsSplitter;
        private Orientation m_SplitterOrientation;
        /// <summary>
        /// Default used when the private serialization constructor is followed by ReadFrom and no
        /// size is stored.
        /// </summary>
        private double m_RelativeFirstSplitPaneSize = 0.5;

        private PaneLayoutItem m_SubItem1;
        private PaneLayoutItem m_SubItem2;
        private object m_Tag;
        #endregion

        #region Constructors

        /// <summary>
        /// Empty private constructor for serializing
        /// </summary>
        private PaneLayoutItem()
        {
        }

        /// <summary>
        /// All factory methods go through this constructor; a leaf passes null sub items, and a
        /// splitter passes an empty TypeId.
        /// </summary>
        private PaneLayoutItem(string typeId, bool isSplitter, Orientation splitterOrientation, 
            double relativeFirstSplitPaneSize, PaneLayoutItem subItem1, PaneLayoutItem subItem2, 
            object tag)
        {
            m_TypeId = typeId;

            m_IsSplitter = isSplitter;
            m_SplitterOrientation = splitterOrientation;
            m_RelativeFirstSplitPaneSize = relativeFirstSplitPaneSize;
            if(isSplitter && m_RelativeFirstSplitPaneSize < 0 || m_RelativeFirstSplitPaneSize > 1)
            {
                m_RelativeFirstSplitPaneSize = 0.5;
            }

            m_SubItem1 = subItem1;
            m_SubItem2 = subItem2;
            m_Tag = tag;
        }
        #endregion

        #region Public properties

        /// <summary>
        /// True if the item holds a DataPresentationObject (i.e. it is not a splitter).
        /// </summary>
        public bool IsDataPresentationObject
        {
            get
            {
                return !m_IsSplitter;
            }
        }

        /// <summary>
        /// True if the <see cref="PaneLayoutItem"/> is a splitter item (with two subitems).
        /// If false <see cref="IsDataPresentationObject"/> will be true.
        /// </summary>
        public bool IsSplitter
        {
            get { return m_IsSplitter; }
        }

        /// <summary>
        /// If this item holds a DataPresentationObject instead of a sub item this property should 
        /// contain the TypId of the holded object. 
        /// This object can only be created with the DataPresenationFrame as ports.
        /// </summary>
        public string TypeId
        {
            get { return m_TypeId; }
        }

        /// <summary>
        /// Returns the orientation of the splitting bar between Subitem1 and Subitem2.
        /// For more Information see <see cref="Orientation"/>.
        /// </summary>
        public Orientation SplitterOrientation
        {
            get
            {
                return m_SplitterOrientation;
            }
        }

        /// <summary>
        /// Returns the relative position of the pane splitter (a value between 0 and 1).
        /// </summary>
        public double RelativeFirstSplitPaneSize
        {
            get
            {
                return m_RelativeFirstSplitPaneSize;
            }
        }

        /// <summary>
        /// Returns the <see cref="PaneLayoutItem"/> item that is displayed at the left or top of
        /// the splitter.
        /// </summary>
        public PaneLayoutItem SubItem1
        {
            get
            {
                return m_SubItem1;
            }
        }

        /// <summary>
        /// Returns the <see cref="PaneLayoutItem"/> item that is displayed at the right or bottom of
        /// the splitter.
        /// </summary>
        public PaneLayoutItem SubItem2
        {
            get
            {
                return m_SubItem2;
            }
        }

        /// <summary>
        /// Property to store additional meta data.
        /// </summary>
        public object Tag
        {
            get
            {
                return m_Tag;
            }
            set
            {
                m_Tag = value;
            }
        }
        #endregion

        #region Private mehtods

        /// <summary>
        /// Walks depth-first with SubItem1 before SubItem2, so ids come out in left/top to
        /// right/bottom order and duplicates are kept.
        /// </summary>
        private void AddAllDataPresentationObjectIdsTo(List<string> list)
        {
            if (IsSplitter)
            {
                if (SubItem1 != null)
                {
                    SubItem1.AddAllDataPresentationObjectIdsTo(list);
                }
                if (SubItem2 != null)
                {
                    SubItem2.AddAllDataPresentationObjectIdsTo(list);
                }
            }
            else if (IsDataPresentationObject)
            {
                list.Add(TypeId);
            }
        }

        /// <summary>
        /// Returns a new copy of the <paramref name="splitterPane"/> without the DataPresentationObject 
        /// specified by the <paramref name="id"/>. The returned pane will be <c>null</c> if nothing was removed.
        /// This method is called recursively.
        /// </summary>
        /// <param name="splitterPane">
        /// The <see cref="PaneLayoutItem"/>. Should be <see cref="IsSplitter"/> (not return null).
        /// Be aware that this pane will not be modified (no matter if the return value is null 
        /// or a new item).
        /// </param>
        /// <param name="id">
        /// The Id of the DataPresentationObject to remove. Must not be null or empty.
        /// </param>
        /// <param name="closedPaneItem">This out parameter contains the pane with the closed object.</param>
        /// <returns>True if the object was found and removed, otherwise false.</returns>
        private static bool CreateNewPaneWithClosedObject(PaneLayoutItem splitterPane, string id,
            out PaneLayoutItem closedPaneItem)
        {
            // A leaf has nothing below it to remove; GetLayoutWithOneRemovedPane handles a leaf
            // root itself.
            if (!splitterPane.IsSplitter)
            {
                closedPaneItem = null;
                return false;
            }

            if (splitterPane.SubItem1 != null)
            {
                PaneLayoutItem closedSubItem1;
                // The nested splitter is tried first. If it changes, only this level is rebuilt
                // with the same orientation, size and tag, and the untouched sibling is reused by
                // reference, so the new tree shares nodes with the old one.
                if (splitterPane.SubItem1.IsSplitter && CreateNewPaneWithClosedObject(splitterPane.SubItem1, id, out closedSubItem1))
                {
                    closedPaneItem = CreateSplitPane(splitterPane.SplitterOrientation, splitterPane.RelativeFirstSplitPaneSize, closedSubItem1, splitterPane.SubItem2, splitterPane.Tag);
                    return true;
                }
                else if (splitterPane.SubItem1.IsDataPresentationObject && splitterPane.SubItem1.TypeId == id)
                {
                    // The sibling may be null, so the method can return true with a null result.
                    closedPaneItem = splitterPane.SubItem2;
                    return true;
                }
            }

            // SubItem2 is searched only when SubItem1 yielded nothing, so only the first matching
            // pane is removed.
            if (splitterPane.SubItem2 != null)
            {
                PaneLayoutItem closedSubItem2;
                if (splitterPane.SubItem2.IsSplitter && CreateNewPaneWithClosedObject(splitterPane.SubItem2, id, out closedSubItem2))
                {
                    closedPaneItem = CreateSplitPane(splitterPane.SplitterOrientation, splitterPane.RelativeFirstSplitPaneSize, splitterPane.SubItem1, closedSubItem2, splitterPane.Tag);
                    return true;
                }
                else if (splitterPane.SubItem2.IsDataPresentationObject && splitterPane.SubItem2.TypeId == id)
                {
                    closedPaneItem = splitterPane.SubItem1;
                    return true;
                }
            }
            closedPaneItem = null;
            return false;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Returns all TypeIds of <see cref="DataPresentationObjects"/> that are contained within this layout (recursively).
        /// Can be useful to determine if the object is part of this layout some this layout has to replaced.
        /// </summary>
        /// <returns>The TypeIds of all contained <see cref="DataPresentationObjects"/>.</returns>
        public IEnumerable<string> GetDataPresentationObjectIdList()
        {
            List<string> list = new List<string>();
            AddAllDataPresentationObjectIdsTo(list);
            return list;
        }

        /// <summary>
        /// Can be used to determine if this layout already contains the pane <paramref name="paneId"/>.
        /// </summary>
        /// <param name="paneId">The TypeId of the pane.</param>
        /// <returns>True if this layout contains the pane, otherwise false.</returns>
        public bool ContainsPaneWithId(string paneId)
        {
            // Ids are compared with string ==, which is ordinal and case-sensitive.
            if(IsSplitter)
            {
                if(SubItem1 != null && SubItem1.ContainsPaneWithId(paneId))
                {
                    return true;
                }
                if(SubItem2 != null && SubItem2.ContainsPaneWithId(paneId))
                {
                    return true;
                }
            }
            else if(IsDataPresentationObject)
            {
                return TypeId == paneId;
            }
            return false;
        }

        /// <summary>
        /// Checks whether one of the Ids of the specified <see cref="DataPresentationObjects"/>
        /// are part of this layout.
        /// </summary>
        /// <param name="paneIds">The TypeIds of the <see cref="DataPresentationObjects"/>.</param>
        /// <returns>True if one of the specified <see cref="DataPresentationObjects"/> is contained.</returns>
        public bool ContainsPaneWithOneOfTheIds(IEnumerable<string> paneIds)
        {
            // A null id list counts as no match, and so does an empty one.
            if(paneIds == null)
            {
                return false;
            }
            if(IsSplitter)
            {
                if(SubItem1 != null && SubItem1.ContainsPaneWithOneOfTheIds(paneIds))
                {
                    return true;
                }
                if (SubItem2 != null && SubItem2.ContainsPaneWithOneOfTheIds(paneIds))
                {
                    return true;
                }
            } 
            else if(IsDataPresentationObject)
            {
                foreach(string paneId in paneIds)
                {
                    if(TypeId == paneId)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a new <see cref="PaneLayoutItem"/> based on the given <paramref name="layout"/> and the <paramref name="paneIdToRemove"/>.
        /// </summary>
        /// <param name="layout">
        /// The <see cref="PaneLayoutItem"/> from which the new instance should be generated. The instance will be reused if the 
        /// <paramref name="layout"/> doesn't change.
        /// </param>
        /// <param name="paneIdToRemove">
        /// The Id of the <see cref="DataPresentationObjects"/> that shuold be removed. 
        /// If this value is null the original <paramref name="layout"/> will be returned.
        /// </param>
        /// <returns>
        /// Returns the original <paramref name="layout"/> if the Id of the Pane is not contained or if the new <see cref="PaneLayoutItem"/>
        /// without the designed pane will be remove.
        /// </returns>
        public static PaneLayoutItem GetLayoutWithOneRemovedPane(PaneLayoutItem layout, string paneIdToRemove)
        {
            if(layout == null)
            {
                return null;
            }
            // A root leaf that matches becomes null, which means the layout is left with no panes
            // at all.
            if(layout.IsDataPresentationObject)
            {
                if(layout.TypeId == paneIdToRemove)
                {
                    return null;
                }
                else
                {
                    return layout;
                }
            }
            PaneLayoutItem closedPaneItem;
            // When nothing is removed, the same instance is returned, so callers can detect "no
            // change" by reference equality.
            if(layout.IsSplitter && CreateNewPaneWithClosedObject(layout, paneIdToRemove, out closedPaneItem))
            {
                return closedPaneItem;
            }
            return layout;
        }

        /// <summary>
        /// Creates a new <see cref="PaneLayoutItem"/> based on a given <paramref name="layout"/> with an additional
        /// pane that should be added.
        /// </summary>
        /// <param name="layout">
        /// The <see cref="PaneLayoutItem"/> from which the new instance should be generated.
        /// </param>
        /// <param name="paneIdToAdd">
        /// The Id of the <see cref="DataPresentationObjects"/> that shuold be added. 
        /// </param>
        /// <returns>
        /// Returns the new <paramref name="layout"/> with the additional pane.
        /// </returns>
        public static PaneLayoutItem GetLayoutWithOneAddedPane(PaneLayoutItem layout, string paneIdToAdd)
        {
            // A new manager is created on every call, so no state is carried between additions.
            LayoutPaneCombinationManager manager = new LayoutPaneCombinationManager();
            return manager.FindOrCreateLayoutWithAdditionalPane(layout, paneIdToAdd);
        }
        #endregion

        #region Public factory methods

        #region Splitter
        /// <summary>
        /// Creates a new splitter <see cref="PaneLayoutItem"/>.
        /// </summary>
        /// <param name="orientation">The orientation of the splitter.</param>
        /// <param name="relativeFirstSplitPaneSize"><c>0.0 &lt;= value &lt;= 1.0</c>.</param>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <param name="tag">The optional tag.</param>
        /// <returns>The new splitter <see cref="PaneLayoutItem"/>.</returns>
        public static PaneLayoutItem CreateSplitPane(Orientation orientation, double relativeFirstSplitPaneSize, 
            PaneLayoutItem subItem1, PaneLayoutItem subItem2, object tag)
        {
            // The splitter size passed here is range-checked in the constructor, not in the
            // factories.
            return new PaneLayoutItem(string.Empty, true, orientation, relativeFirstSplitPaneSize, subItem1, subItem2, tag);
        }

        /// <summary>
        /// Creates a new horizontal spiller <see cref="PaneLayoutItem"/>.
        /// </summary>
        /// <param name="relativeFirstSplitPaneSize"><c>0.0 &lt;= value &lt;= 1.0</c>.</param>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <returns>The new horizontal spiller <see cref="PaneLayoutItem"/>.</returns>
        public static PaneLayoutItem CreateHorizontalSplitPane(double relativeFirstSplitPaneSize, 
            PaneLayoutItem subItem1, PaneLayoutItem subItem2 )
        {
            return CreateSplitPane(Orientation.Horizontal, relativeFirstSplitPaneSize, subItem1, subItem2, null);
        }

        /// <summary>
        /// Creates a new horizontal spiller <see cref="PaneLayoutItem"/> with a tag.
        /// </summary>
        /// <param name="relativeFirstSplitPaneSize"><c>0.0 &lt;= value &lt;= 1.0</c>.</param>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <param name="tag">The optional tag.</param>
        /// <returns>The new horizontal spiller <see cref="PaneLayoutItem"/>.</returns>
        public static PaneLayoutItem CreateHorizontalSplitPane(double relativeFirstSplitPaneSize, 
            PaneLayoutItem subItem1, PaneLayoutItem subItem2, object tag)
        {
            return CreateSplitPane(Orientation.Horizontal, relativeFirstSplitPaneSize , subItem1, subItem2,tag);
        }

        /// <summary>
        /// Creates a new horizontal spiller <see cref="PaneLayoutItem"/>.
        /// </summary>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <returns>The horizontal spiller new <see cref="PaneLayoutItem"/>.</returns>
       public static PaneLayoutItem CreateHorizontalSplitPane(PaneLayoutItem subItem1, PaneLayoutItem subItem2)
        {
            return CreateSplitPane(Orientation.Horizontal, 0.5, subItem1, subItem2, null);
        }

        /// <summary>
        /// Creates a new horizontal spiller <see cref="PaneLayoutItem"/> with a tag.
        /// </summary>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <param name="tag">The optional tag.</param>
        /// <returns>The horizontal spiller new <see cref="PaneLayoutItem"/>.</returns>
        public static PaneLayoutItem CreateHorizontalSplitPane(PaneLayoutItem subItem1, PaneLayoutItem subItem2, object tag)
        {
            return CreateSplitPane(Orientation.Horizontal, 0.5, subItem1, subItem2, tag);
        }

        /// <summary>
        /// Creates a new vertical spiller <see cref="PaneLayoutItem"/>.
        /// </summary>
        /// <param name="relativeFirstSplitPaneSize"><c>0.0 &lt;= value &lt;= 1.0</c>.</param>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <returns>The new vertical spiller <see cref="PaneLayoutItem"/>.</returns>
       public static PaneLayoutItem CreateVerticalSplitPane(double relativeFirstSplitPaneSize, 
            PaneLayoutItem subItem1, PaneLayoutItem subItem2)
        {
           return CreateSplitPane(Orientation.Vertical, relativeFirstSplitPaneSize, subItem1, subItem2, null);
        }

        /// <summary>
        /// Creates a new vertical spiller <see cref="PaneLayoutItem"/> with a tag.
        /// </summary>
        /// <param name="relativeFirstSplitPaneSize"><c>0.0 &lt;= value &lt;= 1.0</c>.</param>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <param name="tag">The optional tag.</param>
        /// <returns>The new vertical spiller <see cref="PaneLayoutItem"/>.</returns>
        public static PaneLayoutItem CreateVerticalSplitPane(double relativeFirstSplitPaneSize,
            PaneLayoutItem subItem1, PaneLayoutItem subItem2, object tag)
        {
            return CreateSplitPane(Orientation.Vertical, relativeFirstSplitPaneSize, subItem1, subItem2, tag);
        }

        /// <summary>
        /// Creates a new vertical spiller <see cref="PaneLayoutItem"/>.
        /// </summary>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <returns>The new vertical spiller <see cref="PaneLayoutItem"/>.</returns>
        public static PaneLayoutItem CreateVerticalSplitPane(PaneLayoutItem subItem1, PaneLayoutItem subItem2)
        {
            return CreateSplitPane(Orientation.Vertical, 0.5, subItem1, subItem2, null);
        }

        /// <summary>
        /// Creates a new vertical spiller <see cref="PaneLayoutItem"/>.
        /// </summary>
        /// <param name="subItem1">The first (left or top) sub pane.</param>
        /// <param name="subItem2">The second (right or bottom) sub pane.</param>
        /// <param name="tag">The optional tag.</param>
        /// <returns>The vertical spiller new <see cref="PaneLayoutItem"/>.</returns>
        public static PaneLayoutItem CreateVerticalSplitPane(PaneLayoutItem subItem1, PaneLayoutItem subItem2, object tag)
        {
            return CreateSplitPane(Orientation.Vertical, 0.5, subItem1, subItem2, tag);
        }
        #endregion

        /// <summary>
        /// Creates a new <see cref="PaneLayoutItem"/> item based on the given TypeId of the DataPresentationObject.
        /// </summary>
        /// <param name="dataPresentationObjectId">The Id of the pane that should be created.</param>
        /// <returns>The new layout.</returns>
        public static PaneLayoutItem CreateDataPresentationObjectPane(string dataPresentationObjectId)
        {
            // Orientation and size have no meaning for a leaf; fixed values are stored only so the
            // fields are defined.
            return new PaneLayoutItem(dataPresentationObjectId, false, Orientation.Vertical, 0.5, null, null, null);
        }

        /// <summary>
        /// Creates a new <see cref="PaneLayoutItem"/> item based on the given TypeId of the DataPresentationObject with a tag.
        /// </summary>
        /// <param name="dataPresentationObjectId">The Id of the pane that should be created.</param>
        /// <param name="tag">The optional tag.</param>
        /// <returns>The new layout.</returns>
        public static PaneLayoutItem CreateDataPresentationObjectPane(string dataPresentationObjectId, object tag)
        {
            return new PaneLayoutItem(dataPresentationObjectId, false, Orientation.Vertical, 0.5, null, null, tag);
        }

        /// <summary>
        /// Creates a new <see cref="PaneLayoutItem"/> item based on the given XmlNode.
        /// </summary>
        /// <param name="node">The XmlNode to use to create the new layout.</param>
        /// <returns>The new layout.</returns>
        public static PaneLayoutItem CreateFromXmlNode(XmlNode node)
        {
            if(node == null)
            {
                return null;
            }
            // Any other element name, including one with different casing, yields null rather than
            // an exception.
            switch(node.Name)
            {
                case SplitterNodeName:
                    return CreateSplitterFromXmlNode(node);
                case PaneNodeName:
                    return CreateDataPresentationPaneFromXmlNode(node);
                default:
                    break;
            }
            return null;
        }
        #endregion

        #region Private static methods
        /// <summary>
        /// The XML node itself becomes the splitter's Tag. Any orientation value other than exactly
        /// "vertical" is treated as horizontal.
        /// </summary>
        private static PaneLayoutItem CreateSplitterFromXmlNode(XmlNode node)
        {
            // Parse the Orientation attribute
            string orientation = SplitterOrientationAttributeValueHorizontal;
            Orientation orientationValue = Orientation.Horizontal;
            if (node.Attributes[SplitterOrientationAttributeName] != null)
            {
                orientation = node.Attributes[SplitterOrientationAttributeName].Value;
                if (orientation == SplitterOrientationAttributeValueVertical)
                {
                    orientationValue = Orientation.Vertical;
                }
            }
            // Parse the pane1size attribute
            double pane1Size = 0.5;
            if (node.Attributes[SplitterFirstPaneSizeAttributeName] != null)
            {
                string pane1SizeValue = node.Attributes[SplitterFirstPaneSizeAttributeName].Value;
                // The invariant culture makes "0.3" parse the same under every locale.
                // Out-of-range values are clamped, so 1.7 becomes 1.0 and -0.2 becomes 0.0.
                // Unparsable text falls back to 0.5.
                if (double.TryParse(pane1SizeValue, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out pane1Size))
                {
                    if (pane1Size < 0.0)
                    {
                        pane1Size = 0.0;
                    }
                    if (pane1Size > 1.0)
                    {
                        pane1Size = 1.0;
                    }
                }
                else
                {
                    pane1Size = 0.5;
                }
            }
            // Parse the sub pane nodes
            PaneLayoutItem subLayoutItem1 = null;
            PaneLayoutItem subLayoutItem2 = null;
            // Only the first two Pane or Splitter children count; comments, text and other
            // elements are skipped. If fewer than two are present, the missing sub items stay
            // null.
            int parsePaneLevel = 0;
            foreach (XmlNode subNode in node)
            {
                if (subNode.Name == PaneNodeName || subNode.Name == SplitterNodeName)
                {
                    if (parsePaneLevel == 0)
                    {
                        subLayoutItem1 = CreateFromXmlNode(subNode);
                        parsePaneLevel = 1;
                    }
                    else if (parsePaneLevel == 1)
                    {
                        subLayoutItem2 = CreateFromXmlNode(subNode);
                        parsePaneLevel = 2;
                        break; // two subnodes of splitter parsed -> break parse loop
                    }
                }
            }

            // Return the resulting splitter item
            return CreateSplitPane(orientationValue, pane1Size, subLayoutItem1, subLayoutItem2, node);
        }

        private static PaneLayoutItem CreateDataPresentationPaneFromXmlNode(XmlNode node)
        {
            string paneType = node.Attributes[PaneTypeAttributeName].InnerText;
            return CreateDataPresentationObjectPane(paneType);
        }
        #endregion

        #region Overridden methods

        /// <summary>
        /// Creates a new string containing the relevant information.
        /// </summary>
        /// <returns>The pretty printed string.</returns>
        public override string ToString()
        {
            // Produces text such as "V-Splitter(0.5) [ObjPane(A)] [ObjPane(B)]"; the size is
            // formatted with the current culture.
            if (IsSplitter)
            {
                return string.Format("{0}-Splitter({1}) [{2}] [{3}]",
                    (SplitterOrientation == Orientation.Horizontal) ? "H" : "V",
                    RelativeFirstSplitPaneSize,
                    (SubItem1 != null) ? SubItem1.ToString() : string.Empty,
                    (SubItem2 != null) ? SubItem2.ToString() : string.Empty);
            }
            else
            {
                return string.Format("ObjPane({0})", TypeId);
            }
        }
        #endregion

        #region ICmSerializable Members

        /// <summary>
        /// Initalizes the <see cref="PaneLayoutItem"/> object from XML.
        /// </summary>
        /// <param name="source">The XML source.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Determine whether we are reading a splitter or a pane
            source.ReadBoolean(SplitterNodeName, ref m_IsSplitter, true);

            if (m_IsSplitter)
            {
                // Read the type information
                string orientation;
                // A missing orientation means horizontal. Unlike the XML attribute parser, any
                // other stored text here means vertical.
                if (!source.ReadString("Orientation", out orientation, false))
                {
                    orientation = SplitterOrientationAttributeValueHorizontal;
                }
                if (orientation == SplitterOrientationAttributeValueHorizontal)
                {
                    m_SplitterOrientation = Orientation.Horizontal;
                }
                else
                {
                    m_SplitterOrientation = Orientation.Vertical;
                }
                // A missing size falls back to 0.5. A stored value is taken as it is, without
                // clamping to 0..1.
                if (!source.ReadDouble("FirstPaneSize", ref m_RelativeFirstSplitPaneSize, false))
                {
                    m_RelativeFirstSplitPaneSize = 0.5;
                }

                // Read the layout items (this is only done if one or two subpanes were available in the original layout)
                m_SubItem1 = source.ReadKnownObject<PaneLayoutItem>("SubPane1", false);
                // Absent sub panes read back as null, matching WriteTo, which omits null sub
                // items.
                m_SubItem2 = source.ReadKnownObject<PaneLayoutItem>("SubPane2", false);
            }
            else
            {
                // Read the type id
                source.ReadString("Type", out m_TypeId, true);
            }
        }

        /// <summary>
        /// Serializes the <see cref="PaneLayoutItem"/> object to XML.
        /// </summary>
        /// <param name="target">The XML target.</param>
        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            // Write whether we are writting a splitter or a pane
            target.WriteBoolean(SplitterNodeName, m_IsSplitter);

            // The keys and their order must stay in step with ReadFrom, or previously saved
            // layouts will no longer read back.
            if (m_IsSplitter)
            {
                // Write the type information 
                string oriValue = (m_SplitterOrientation == Orientation.Horizontal) ? SplitterOrientationAttributeValueHorizontal : SplitterOrientationAttributeValueVertical;
                target.WriteString("Orientation", oriValue);
                target.WriteDouble("FirstPaneSize", m_RelativeFirstSplitPaneSize);
                // Write the layout items (this is saved only if subpanes are available in the original layout)
                if (m_SubItem1 != null)
                {
                    target.WriteObject("SubPane1", m_SubItem1);
                }
                if (m_SubItem2 != null)
                {
                    target.WriteObject("SubPane2", m_SubItem2);
                }
            }
            else
            {
                target.WriteString("Type", m_TypeId);
            }
        }
        #endregion

        #region Visualization
        /// <summary>
        /// Recurses through the tree in the same SubItem1-then-SubItem2 order; null sub items are
        /// left out of the output.
        /// </summary>
        public void AddFormattedVisualizationTo(ICmFormattedSerializationTarget target, string name, string description)
        {
            if (IsSplitter)
            {
                ICmFormattedSerializationTarget splitter = target.AddSubObject(name, this.GetType().ToString());
                string orientationString = (m_SplitterOrientation == 
                    Orientation.Horizontal) ? Properties.Resources.FORMATTED_PANE_SPLITTER_HORIZONTAL :
                    Properties.Resources.FORMATTED_PANE_SPLITTER_VERTICAL;
                // The ratio is shown as a percentage; for example 0.25 is formatted as 25.
                string percent = string.Format(Properties.Resources.FORMATTED_PANE_SPLITTER_LOCATION_VALUE_1, m_RelativeFirstSplitPaneSize * 100.0);
                splitter.WriteProperty(Properties.Resources.FORMATTED_PANE_TYPE, orientationString);
                splitter.WriteProperty(Properties.Resources.FORMATTED_PANE_SPLITTER_LOCATION, percent);
                if (m_SubItem1 != null)
                {
                    m_SubItem1.AddFormattedVisualizationTo(splitter, Properties.Resources.FORMATTED_FIRST_PANE, null);
                }
                if (m_SubItem2 != null)
                {
                    m_SubItem2.AddFormattedVisualizationTo(splitter, Properties.Resources.FORMATTED_SECOND_PANE, null);
                }
            }
            else
            {
                ICmFormattedSerializationTarget pane = target.AddSubObject(name, this.GetType().ToString());
                // Leaves show the display name for their TypeId instead of the raw id.
                string paneType = DataPresentationObjectFactory.DisplayName(m_TypeId);
                pane.WriteProperty(Properties.Resources.FORMATTED_PANE_TYPE, paneType);
            }
        }
        #endregion
    }
}
