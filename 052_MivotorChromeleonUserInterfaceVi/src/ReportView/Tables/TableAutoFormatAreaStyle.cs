/*
 * Holds one set of auto-format settings for a table area: background and text colour, an optional
 * bold/italic change and seven border slots. It also combines such sets. Transparent colours, a
 * false ChangeFontStyle and null borders mean "not set", and CopyNonEmptyFields copies only the
 * set values. Merge and MergeColors use it to lay an override on top of a base in a fresh object.
 * CreateFromXmlNode builds a style from child elements using ReadBorderStyleFromNode, ParseColor
 * and ParseBool, which throw BadImageFormatException on values they do not recognise. Static
 * properties lazily create shared border formats and ready-made border styles.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;

using Mivotor.Common;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization.Cm6Legacy;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
    /// <summary>
    /// <para>
    /// This class allows to collect all style parameters which are to be applied to a
    /// cell / group of cells / column / row / table when auto-formatting.
    /// </para>
    /// <para>
    /// It replaces BasicFormat (used in CM6) and makes its behaviour explicit, because
    /// when used in transactions, we require optimistic concurrency for which equality
    /// among properties is essential.
    /// </para>
    /// </summary>
    internal class TableAutoFormatAreaStyle
    {
        #region Public properties

        /// <summary>
        /// Color.Transparent, the initial value, counts as unset, so CopyNonEmptyFields never
        /// copies it over a target's colour.
        /// </summary>
        public Color BackgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        public Color TextColor
        {
            get { return m_TextColor; }
            set { m_TextColor = value; }
        }

        /// <summary>
        /// Bold and Italic take effect only together with this flag. CopyNonEmptyFields copies them
        /// only when it is true, and then copies both even if one of them is false.
        /// </summary>
        public bool ChangeFontStyle
        {
            get { return m_ChangeFontStyle; }
            set { m_ChangeFontStyle = value; }
        }

        public bool Bold
        {
            get { return m_Bold; }
            set { m_Bold = value; }
        }

        public bool Italic
        {
            get { return m_Italic; }
            set { m_Italic = value; }
        }

        /// <summary>
        /// A null border, the initial value of every border slot, counts as unset and is skipped
        /// when merging. A border whose style is None is set and does override.
        /// </summary>
        public CellBorderFormat OutlineBorder
        {
            get { return m_OutlineBorder; }
            set { m_OutlineBorder = value; }
        }

        public CellBorderFormat LeftBorder
        {
            get { return m_LeftBorder; }
            set { m_LeftBorder = value; }
        }

        public CellBorderFormat RightBorder
        {
            get { return m_RightBorder; }
            set { m_RightBorder = value; }
        }

        public CellBorderFormat TopBorder
        {
            get { return m_TopBorder; }
            set { m_TopBorder = value; }
        }

        public CellBorderFormat BottomBorder
        {
            get { return m_BottomBorder; }
            set { m_BottomBorder = value; }
        }

        public CellBorderFormat InsideHorizontalBorder
        {
            get { return m_InsideHorizontalBorder; }
            set { m_InsideHorizontalBorder = value; }
        }

        public CellBorderFormat InsideVerticalBorder
        {
            get { return m_InsideVerticalBorder; }
            set { m_InsideVerticalBorder = value; }
        }

        #endregion

        #region Public static properties

        /// <summary>
        /// Created on the first read, after which the same instance is returned to every caller, so
        /// the preset styles below share it.
        /// </summary>
        public static CellBorderFormat BorderMediumBlack
        {
            get
            {
                if (m_BorderMediumBlack == null)
                    m_BorderMediumBlack = new CellBorderFormat(CellBorderStyle.Solid, CellBorderWeight.Medium, Color.Black);
                return m_BorderMediumBlack;
            }
        }

        public static CellBorderFormat BorderThinBlack
        {
            get
            {
                if (m_BorderThinBlack == null)
                    m_BorderThinBlack = new CellBorderFormat(CellBorderStyle.Solid, CellBorderWeight.Thin, Color.Black);
                return m_BorderThinBlack;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Each preset style is built on first read and cached in a static field. Every caller gets
        /// the same object, so a change made through its setters is seen by all later users. Merge
        /// and MergeColors always build a new object and leave their inputs unchanged.
        /// </summary>
        public static TableAutoFormatAreaStyle StyleOutlineMediumBlackBorder
        {
            get
            {
                if (m_StyleOutlineMediumBlackBorder == null)
                {
                    m_StyleOutlineMediumBlackBorder = new TableAutoFormatAreaStyle();
                    m_StyleOutlineMediumBlackBorder.OutlineBorder = BorderMediumBlack;
                }
                return m_StyleOutlineMediumBlackBorder;
            }
        }

        public static TableAutoFormatAreaStyle StyleInsideVerticalThinBlackBorder
        {
            get
            {
                if (m_StyleInsideVerticalThinBlackBorder == null)
                {
                    m_StyleInsideVerticalThinBlackBorder = new TableAutoFormatAreaStyle();
                    m_StyleInsideVerticalThinBlackBorder.InsideVerticalBorder = BorderThinBlack;
                }
                return m_StyleInsideVerticalThinBlackBorder;
            }
        }

        public static TableAutoFormatAreaStyle StyleInsideHorizontalThinBlackBorder
        {
            get
            {
                if (m_StyleInsideHorizontalThinBlackBorder == null)
                {
                    m_StyleInsideHorizontalThinBlackBorder = new TableAutoFormatAreaStyle();
                    m_StyleInsideHorizontalThinBlackBorder.InsideHorizontalBorder = BorderThinBlack;
                }
                return m_StyleInsideHorizontalThinBlackBorder;
            }
        }

        /// <summary>
        /// Sets both inside borders but no outline, so when merged over another style it keeps that
        /// style's outline.
        /// </summary>
        public static TableAutoFormatAreaStyle StyleInsideThinBlackBorder
        {
            get
            {
                if (m_StyleInsideThinBlackBorder == null)
                {
                    m_StyleInsideThinBlackBorder = new TableAutoFormatAreaStyle();
                    m_StyleInsideThinBlackBorder.InsideHorizontalBorder = BorderThinBlack;
                    m_StyleInsideThinBlackBorder.InsideVerticalBorder = BorderThinBlack;
                }
                return m_StyleInsideThinBlackBorder;
            }
        }

        /// <summary>
        /// Combines the outline of StyleOutlineMediumBlackBorder with the inside borders of
        /// StyleInsideThinBlackBorder in one object, sharing the same two border instances.
        /// </summary>
        public static TableAutoFormatAreaStyle StyleOutlineMediumInsideThinBlackBorder
        {
            get
            {
                if (m_StyleOutlineMediumInsideThinBlackBorder == null)
                {
                    m_StyleOutlineMediumInsideThinBlackBorder = new TableAutoFormatAreaStyle();
                    m_StyleOutlineMediumInsideThinBlackBorder.OutlineBorder = BorderMediumBlack;
                    m_StyleOutlineMediumInsideThinBlackBorder.InsideHorizontalBorder = BorderThinBlack;
                    m_StyleOutlineMediumInsideThinBlackBorder.InsideVerticalBorder = BorderThinBlack;
                }
                return m_StyleOutlineMediumInsideThinBlackBorder;
            }
        }

        /// <summary>
        /// Copies the fields of source into target. If a field of source is empty (e.g.
        /// color transparent, border undefined), it is not copied into target (so that
        /// target keeps its own field value in this case).
        /// </summary>
        private static void CopyNonEmptyFields([CanBeNull] TableAutoFormatAreaStyle target,
                                               [CanBeNull] TableAutoFormatAreaStyle source)
        {
            // With no target or no source nothing happens. Merge relies on this to accept a null
            // base or override.
            if (target == null || source == null)
                return;

            // A Transparent source colour leaves the target's colour as it was, so an override
            // cannot clear a colour back to transparent by this path.
            if (source.BackgroundColor != Color.Transparent)
                target.BackgroundColor = source.BackgroundColor;
            if (source.TextColor != Color.Transparent)
                target.TextColor = source.TextColor;
            // A source with ChangeFontStyle false leaves the target's font fields alone, and a
            // true one never resets the target's flag to false.
            if (source.ChangeFontStyle)
            {
                target.ChangeFontStyle = true;
                target.Bold = source.Bold;
                target.Italic = source.Italic;
            }

            // Borders are copied by reference, so the result shares CellBorderFormat instances
            // with its sources.
            if (source.OutlineBorder != null)
                target.OutlineBorder = source.OutlineBorder;
            if (source.TopBorder != null)
                target.TopBorder = source.TopBorder;
            if (source.BottomBorder != null)
                target.BottomBorder = source.BottomBorder;
            if (source.LeftBorder != null)
                target.LeftBorder = source.LeftBorder;
            if (source.RightBorder != null)
                target.RightBorder = source.RightBorder;

            if (source.InsideHorizontalBorder != null)
                target.InsideHorizontalBorder = source.InsideHorizontalBorder;
            if (source.InsideVerticalBorder != null)
                target.InsideVerticalBorder = source.InsideVerticalBorder;
        }

        [CanBeNull]
        public static TableAutoFormatAreaStyle Merge([CanBeNull] TableAutoFormatAreaStyle basicFormat,
                                                     [CanBeNull] TableAutoFormatAreaStyle overrideFormat)
        {
            // Returns null only when both inputs are null; with one null the result is a new copy
            // of the other's set fields. Example: the base has a red background and a thin inside
            // vertical border, and the override has a blue background and no borders. The result
            // has a blue background, because the override is copied second, and keeps the thin
            // border.
            if (basicFormat == null && overrideFormat == null)
                return null;

            TableAutoFormatAreaStyle result = new TableAutoFormatAreaStyle();
            CopyNonEmptyFields(result, basicFormat);
            CopyNonEmptyFields(result, overrideFormat);
            return result;
        }

        [CanBeNull]
        public static TableAutoFormatAreaStyle MergeColors(TableAutoFormatAreaStyle basicFormat,
                                                           Color backgroundColor, Color textColor)
        {
            // basicFormat may be null, which gives an otherwise empty style. The two colours are
            // then assigned without the transparency check, so passing Color.Transparent does
            // reset a colour the base had set.
            TableAutoFormatAreaStyle result = new TableAutoFormatAreaStyle();
            CopyNonEmptyFields(result, basicFormat);
            result.BackgroundColor = backgroundColor;
            result.TextColor = textColor;
            return result;
        }

        private static CellBorderFormat ReadBorderStyleFromNode([NotNull] XmlNode node)
        {
            // A missing or empty style attribute means no border at all. Null is returned and the
            // slot stays unset, whatever weight or colour the node gives.
            string styleString = ReadXmlUtilities.GetString(node, "style");
            if (String.IsNullOrEmpty(styleString))
                return null;

            CellBorderStyle style = default(CellBorderStyle);
            // Matching is case-insensitive through the invariant culture, so "Solid" and "SOLID"
            // both give Solid. Any other text throws rather than falling back to a default.
            switch (styleString.ToLower(CultureInfo.InvariantCulture))
            {
                case "none":
                    style = CellBorderStyle.None;
                    break;
                case "solid":
                    style = CellBorderStyle.Solid;
                    break;
                case "dashed":
                    style = CellBorderStyle.Dashed;
                    break;
                case "dotted":
                    style = CellBorderStyle.Dotted;
                    break;
                case "double":
                    style = CellBorderStyle.Double;
                    break;
                default:
                    throw new BadImageFormatException("Invalid cell border style \"" + styleString + "\"");
            }

            string weightString = ReadXmlUtilities.GetString(node, "weight");
            // Weight defaults to Hairline when the attribute is missing or empty. The style
            // attribute, by contrast, is required for a border to exist.
            CellBorderWeight weight = CellBorderWeight.Hairline;
            if (!String.IsNullOrEmpty(weightString))
            {
                switch (weightString.ToLower(CultureInfo.InvariantCulture))
                {
                    case "hairline":
                        weight = CellBorderWeight.Hairline;
                        break;
                    case "medium":
                        weight = CellBorderWeight.Medium;
                        break;
                    case "thick":
                        weight = CellBorderWeight.Thick;
                        break;
                    case "thin":
                        weight = CellBorderWeight.Thin;
                        break;
                    default:
                        throw new BadImageFormatException("Invalid cell border weight \"" + weightString + "\"");
                }
            }

            // An absent border colour means black, unlike Background and Text colours, which
            // default to Transparent (unset).
            Color color = ParseColor(ReadXmlUtilities.GetString(node, "color"), Color.Black);

            return new CellBorderFormat(style, weight, color);
        }

        /// <summary>
        /// Parses a color string in format RRGGBB into the corresponding color.
        /// </summary>
        private static Color ParseColor(string colorString, Color defaultColor)
        {
            // An absent value returns the caller's default: CreateFromXmlNode passes Transparent
            // and ReadBorderStyleFromNode passes Black.
            if (String.IsNullOrEmpty(colorString))
                return defaultColor;

            // Exactly six characters are required, so forms such as "F00" or "#FF0000" are
            // rejected before parsing.
            if (colorString.Length != 6)
                throw new BadImageFormatException("Invalid color \"" + colorString + "\".");

            int colorValue;
            try
            {
                // HexNumber accepts hex digits with no 0x prefix, and six digits give at most
                // 0xFFFFFF, which fits in an int. A non-hex character, as in "GG0000", raises
                // FormatException, which is rethrown below as BadImageFormatException with the
                // original as inner exception.
                colorValue = int.Parse(colorString, NumberStyles.HexNumber);
            }
            catch (FormatException ex)
            {
                throw new BadImageFormatException("Invalid color \"" + colorString + "\".", ex);
            }

            // The parsed value has no alpha bits, so the color is made fully opaque. For example
            // "FF0000" gives an opaque red.
            return Color.FromArgb(255, Color.FromArgb(colorValue));
        }

        /// <summary>
        /// Empty text returns the default. Otherwise the text is lower-cased and must be one of
        /// five true spellings (1, y, yes, on, true) or five false spellings (0, n, no, off,
        /// false), or BadImageFormatException is thrown.
        /// </summary>
        private static bool ParseBool(string boolString, bool defaultValue)
        {
            if (String.IsNullOrEmpty(boolString))
                return defaultValue;

            switch (boolString.ToLower(CultureInfo.InvariantCulture))
            {
                case "1":
                case "y":
                case "yes":
                case "on":
                case "true":
                    return true;
                case "0":
                case "n":
                case "no":
                case "off":
                case "false":
                    return false;
                default:
                    throw new BadImageFormatException("Invalid boolean value \"" + boolString + "\"");
            }
        }

        public static TableAutoFormatAreaStyle CreateFromXmlNode(XmlNode node)
        {
            // A null node gives null, which Merge treats as no style.
            if (node == null)
                return null;

            TableAutoFormatAreaStyle style = new TableAutoFormatAreaStyle();

            // Children are matched by exact, case-sensitive name. Unknown names, text and comment
            // nodes are ignored, and a repeated name overwrites the earlier value.
            foreach (XmlNode child in node)
            {
                switch (child.Name)
                {
                    case "Background":
                        // Without a color attribute the background stays Transparent, which means
                        // unset for merging.
                        style.m_BackgroundColor = ParseColor(ReadXmlUtilities.GetString(child, "color"), Color.Transparent);
                        break;
                    case "Text":
                        style.m_TextColor = ParseColor(ReadXmlUtilities.GetString(child, "color"), Color.Transparent);
                        string bold = ReadXmlUtilities.GetString(child, "bold");
                        string italic = ReadXmlUtilities.GetString(child, "italic");
                        // The font change is switched on if either attribute is present, and the
                        // missing one then counts as false. Example: bold="yes" with no italic
                        // gives ChangeFontStyle true, Bold true and Italic false, so when merged
                        // this style also turns italic off in the target.
                        style.m_ChangeFontStyle = !String.IsNullOrEmpty(bold) || !String.IsNullOrEmpty(italic);
                        if (style.m_ChangeFontStyle)
                        {
                            style.m_Bold = ParseBool(bold, false);
                            style.m_Italic = ParseBool(italic, false);
                        }
                        break;
                    case "OutlineBorder":
                        style.m_OutlineBorder = ReadBorderStyleFromNode(child);
                        break;
                    case "InsideHorizontalBorder":
                        style.m_InsideHorizontalBorder = ReadBorderStyleFromNode(child);
                        break;
                    case "InsideVerticalBorder":
                        style.m_InsideVerticalBorder = ReadBorderStyleFromNode(child);
                        break;
                    case "LeftBorder":
                        style.m_LeftBorder = ReadBorderStyleFromNode(child);
                        break;
                    case "RightBorder":
                        style.m_RightBorder = ReadBorderStyleFromNode(child);
                        break;
                    case "TopBorder":
                        style.m_TopBorder = ReadBorderStyleFromNode(child);
                        break;
                    case "BottomBorder":
                        style.m_BottomBorder = ReadBorderStyleFromNode(child);
                        break;
                }
            }

            return style;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// These initial values (Transparent colours, false flags and null borders) are the "not
        /// set" markers that CopyNonEmptyFields and Merge rely on.
        /// </summary>
        private Color m_BackgroundColor = Color.Transparent;
        private Color m_TextColor = Color.Transparent;
        private bool m_ChangeFontStyle;
        private bool m_Bold;
        private bool m_Italic;

        private CellBorderFormat m_OutlineBorder;
        private CellBorderFormat m_LeftBorder;
        private CellBorderFormat m_RightBorder;
        private CellBorderFormat m_TopBorder;
        private CellBorderFormat m_BottomBorder;
        private CellBorderFormat m_InsideHorizontalBorder;
        private CellBorderFormat m_InsideVerticalBorder;

        /// <summary>
        /// Caches filled on first access by the static properties above and never cleared.
        /// </summary>
        private static CellBorderFormat m_BorderMediumBlack = null;
        private static CellBorderFormat m_BorderThinBlack = null;

        private static TableAutoFormatAreaStyle m_StyleOutlineMediumBlackBorder;
        private static TableAutoFormatAreaStyle m_StyleInsideVerticalThinBlackBorder;
        private static TableAutoFormatAreaStyle m_StyleInsideHorizontalThinBlackBorder;
        private static TableAutoFormatAreaStyle m_StyleInsideThinBlackBorder;
        private static TableAutoFormatAreaStyle m_StyleOutlineMediumInsideThinBlackBorder;

        #endregion
    }
}
