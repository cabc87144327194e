// Namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls is continued by no part below
// its users (040, 044): the control panel framework the panel controls plug into. Only what 040 calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls
{
    /// <summary>A control panel: the instrument its controls show.</summary>
    public interface IControlPanel
    {
        IInstrument Instrument { get; }

        /// <summary>Whether the panel is the one a view opened (not a sub panel opened from it).</summary>
        bool IsMainPanel { get; }

        /// <summary>Closes the panel: its controls no longer follow the instrument.</summary>
        void Close();
    }

    /// <summary>A control placed on a control panel; the panel passes its changes on.</summary>
    public interface IPanelControl
    {
        void OnSymbolTableChanged(object sender, SymbolTableChangedEventArgs args);

        void OnMacrosChanged(object sender, DataEventArgs<PanelMacrosDictionary> args);

        void OnParentLinkChanged(object sender, ParentLinkChangedEventArgs args);

        void OnParentFontChanged(object sender, EventArgs args);
    }

    public interface INeedsPanelInfo
    {
        IControlPanel OwnerPanel { get; set; }
    }

    /// <summary>Resolves the macros used in the expressions of a control.</summary>
    public interface ISymbolMacros
    {
        bool TryGetValue(string macro, out string expression);
    }

    public interface IControlVisible
    {
        void SetVisible(bool condition);
    }

    public interface IControlEnabled
    {
        void SetEnabled(bool condition);
    }

    public interface ICaptionAsText
    {
        void SetText(string text);
    }

    public class SymbolTableChangedEventArgs : EventArgs
    {
        public SymbolTableChangedEventArgs(ISymbolTable symbolTable)
        {
            SymbolTable = symbolTable;
        }

        public ISymbolTable SymbolTable { get; private set; }
    }

    public class ParentLinkChangedEventArgs : EventArgs
    {
    }

    /// <summary>The macros of a panel: name to expression.</summary>
    public class PanelMacrosDictionary : Dictionary<string, string>, ISymbolMacros
    {
        public PanelMacrosDictionary()
        {
        }

        /// <summary>A copy of the macros given (044's macro assignment edits a copy).</summary>
        public PanelMacrosDictionary(IDictionary<string, string> macros) : base(macros)
        {
        }
    }

    /// <summary>Resolves the macros of an expression.</summary>
    public class ExpressionManager
    {
        public ISymbolMacros SymbolMacros { get; set; }
    }

    /// <summary>
    /// A condition on the symbols of the panel that shows or enables a control. While no condition
    /// text is given the condition holds.
    /// </summary>
    public class PanelControlConditionalExpression
    {
        private ISymbolTable m_SymbolTable;
        private Control m_ControlVisible;
        private Control m_ControlEnabled;

        public ISymbolTable SymbolTable
        {
            get { return m_SymbolTable; }
            set { m_SymbolTable = value; Apply(); }
        }

        public ISymbolMacros SymbolMacros { get; set; }

        /// <summary>The control whose visibility follows the condition.</summary>
        public Control ControlVisible
        {
            get { return m_ControlVisible; }
            set { m_ControlVisible = value; Apply(); }
        }

        /// <summary>The control whose Enabled state follows the condition.</summary>
        public Control ControlEnabled
        {
            get { return m_ControlEnabled; }
            set { m_ControlEnabled = value; Apply(); }
        }

        private void Apply()
        {
            if (m_SymbolTable == null)
                return;
            var visible = m_ControlVisible as IControlVisible;
            if (visible != null)
                visible.SetVisible(true);
            var enabled = m_ControlEnabled as IControlEnabled;
            if (enabled != null)
                enabled.SetEnabled(true);
        }
    }

    /// <summary>The caption of a control: a text that may name symbols.</summary>
    public class PanelControlCaption
    {
        private readonly ExpressionManager m_ExpressionManager = new ExpressionManager();

        /// <summary>The control showing the caption (it has a SetText(string) method).</summary>
        public Control CaptionDisplay { get; set; }

        public ISymbolTable SymbolTable { get; set; }

        public ISymbol Link { get; set; }

        /// <summary>The caption as it is shown: its formula with the name of the linked symbol for {Link} (044's tab texts).</summary>
        public string FormulaPreview
        {
            get { return Link == null || m_Formula == null ? m_Formula : m_Formula.Replace("{Link}", Link.Name); }
            set { m_Formula = value; }
        }

        private string m_Formula;

        public ExpressionManager ExpressionManager
        {
            get { return m_ExpressionManager; }
        }
    }

    public class PanelControlDesigner : ControlDesigner
    {
    }

    /// <summary>Shows in the property grid only the properties the type lets be browsed.</summary>
    public class PropertiesDeluxeHideTypeConverter : TypeConverter
    {
    }

    public static class PanelControlHelper
    {
        public static Font DefaultFont
        {
            get { return Control.DefaultFont; }
        }

        public static void UpdateFont(Control control, bool useParentFont, Font nonParentFont)
        {
            if (useParentFont)
                control.Font = control.Parent != null ? control.Parent.Font : DefaultFont;
            else if (nonParentFont != null)
                control.Font = nonParentFont;
        }

        public static void SetUseParentFont(Control control, ref bool useParentFont, bool value, Font nonParentFont)
        {
            useParentFont = value;
            UpdateFont(control, useParentFont, nonParentFont);
        }

        public static void SetNonParentFont(Control control, FontSerializationAdapter adapter, Font font, bool useParentFont)
        {
            adapter.Font = font;
            UpdateFont(control, useParentFont, font);
        }

        public static void AssignFontAdapter(ref FontSerializationAdapter adapter, FontSerializationAdapter value)
        {
            adapter = value;
        }

        public static void DisposeFont(FontSerializationAdapter adapter)
        {
            if (adapter.Font != null && !ReferenceEquals(adapter.Font, DefaultFont))
                adapter.Font.Dispose();
        }

        /// <summary>A panel control holds no other panel control.</summary>
        public static void PreventAddingPanelControlAsChild(Control control, ControlEventArgs e)
        {
            if (e.Control is IPanelControl)
                control.Controls.Remove(e.Control);
        }

        /// <summary>Resolves a macro through the macros of the control's parents.</summary>
        public static bool TryGetMacroExpression(Control control, string macro, out string expression)
        {
            for (Control parent = control.Parent; parent != null; parent = parent.Parent)
            {
                var macros = parent as ISymbolMacros;
                if (macros != null)
                    return macros.TryGetValue(macro, out expression);
            }
            expression = null;
            return false;
        }
    }

    /// <summary>Finds devices and reads values in the symbol table of an instrument.</summary>
    public static class SymbolHelper
    {
        /// <summary>The device whose DriverID property names the given driver, or null.</summary>
        public static ISymbol GetDriverIDDevice(ISymbolTable symbolTable, string driverId)
        {
            if (symbolTable == null)
                return null;
            foreach (ISymbol device in symbolTable.Devices)
            {
                var id = device.Child("DriverID") as IStringProperty;
                var value = id == null ? null : id.OnlineSymbolValue as IStringValue;
                if (value != null && value.Value == driverId)
                    return device;
            }
            return null;
        }

        public static string GetThirdPartyData(ISymbol device)
        {
            var data = device.Child("ThirdPartyData") as IStringProperty;
            var value = data == null ? null : data.OnlineSymbolValue as IStringValue;
            return value == null ? null : value.Value;
        }

        /// <summary>The unit of a numeric symbol's type; empty when it has none.</summary>
        public static string GetUnit(ISymbol symbol)
        {
            var property = symbol as INumericProperty;
            var type = property == null || property.OnlineSymbolValue == null ? null : property.OnlineSymbolValue.ChromeleonType as INumericType;
            return type == null || type.Unit == null ? string.Empty : type.Unit;
        }

        public static double? GetSymbolNumericValue(ISymbol symbol)
        {
            var property = symbol as INumericProperty;
            var value = property == null ? null : property.OnlineSymbolValue as INumericValue;
            return value == null ? null : value.Value;
        }
    }
}

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PanelControls.Serialization
{
}
