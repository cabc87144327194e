/*
 * Binds WinForms controls to one method property through a PropertyStepController: a combo box
 * that picks a value name, a check box that switches between the names of 0 and 1, and a label
 * that lists the names or the range with its unit. Each control hands its Show method to its
 * controller and sends user changes back through Controller.Write as value names.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
  /// <summary>Picks one of the value names of a property for the method.</summary>
  public class PropertyStepComboBox : ComboBox, IPropertyStepControl
  {
    public PropertyStepComboBox()
    {
      // Show is handed to the controller; nothing in this class calls it, so what the box displays
      // changes only through the controller.
      Controller = new PropertyStepController(this, Show);
    }

    [DefaultValue(null)]
    public string SymbolPath { get; set; }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PropertyStepController Controller { get; private set; }

    private void Show(object value)
    {
      // The list is rebuilt on every show, ordered by value rather than by name: Off = 0 and On =
      // 1 give the items Off, On; a value type that is not ITypeNumeric leaves the list empty.
      Items.Clear();
      var type = Controller.Symbol == null ? null : Controller.Symbol.ValueType as ITypeNumeric;
      if (type != null)
        Items.AddRange(type.NamedValues.OrderBy(named => named.Value).Select(named => (object)named.Key).ToArray());
      // The value is matched by its invariant text, so a value that is no name gives -1 and no
      // selection; a found index raises OnSelectedIndexChanged, which writes the name back.
      SelectedIndex = value == null ? -1 : Items.IndexOf(Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      if (SelectedIndex >= 0)
        Controller.Write(SelectedItem);
      base.OnSelectedIndexChanged(e);
    }
  }

  /// <summary>Switches a two-valued property (Off/On) for the method.</summary>
  public class PropertyStepCheckBox : CheckBox, IPropertyStepControl
  {
    public PropertyStepCheckBox()
    {
      Controller = new PropertyStepController(this, Show);
    }

    [DefaultValue(null)]
    public string SymbolPath { get; set; }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PropertyStepController Controller { get; private set; }

    /// <summary>The name of a value of the property's type (the value itself when it has no name).</summary>
    private string NameOf(double value)
    {
      var type = Controller.Symbol == null ? null : Controller.Symbol.ValueType as ITypeNumeric;
      string name = type == null ? null : type.NamedValues.Where(named => named.Value == value).Select(named => named.Key).FirstOrDefault();
      return name ?? value.ToString(CultureInfo.InvariantCulture);
    }

    private void Show(object value)
    {
      // With Off = 0 and On = 1 only the text On checks the box; without names NameOf(1) is 1, so
      // the value 1 checks it. A null value unchecks it.
      Checked = value != null && Convert.ToString(value, CultureInfo.InvariantCulture) == NameOf(1);
    }

    protected override void OnCheckedChanged(EventArgs e)
    {
      // Writes the name of 1 or 0, or the bare number when it has no name; this also runs when
      // Show changes Checked.
      Controller.Write(NameOf(Checked ? 1 : 0));
      base.OnCheckedChanged(e);
    }
  }

  /// <summary>Shows the values a property takes: its value names or its range with the unit.</summary>
  public class PropertyRangeLabel : Label, IPropertyStepControl
  {
    public PropertyRangeLabel()
    {
      Controller = new PropertyStepController(this, Show);
    }

    [DefaultValue(null)]
    public string SymbolPath { get; set; }

    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public PropertyStepController Controller { get; private set; }

    private void Show(object value)
    {
      var type = Controller.Symbol == null ? null : Controller.Symbol.ValueType as ITypeNumeric;
      if (type == null)
        Text = string.Empty;
      else if (type.NamedValues.Count > 0)
        Text = string.Join(", ", type.NamedValues.OrderBy(named => named.Value).Select(named => named.Key));
      else
        Text = string.Format(CultureInfo.CurrentCulture, "[{0} - {1}] {2}", type.Minimum, type.Maximum, type.Unit).TrimEnd();
    }
  }

  /// <summary>Keeps a control from redrawing until disposed; nests.</summary>
  public sealed class RedrawSuspend : IDisposable
  {
    private readonly Control m_Control;

    public RedrawSuspend(Control control)
    {
      m_Control = control;
      // SuspendLayout counts nested calls, so each instance must be disposed once for layout to
      // resume.
      m_Control.SuspendLayout();
    }

    public void Dispose()
    {
      // Performs the pending layout once the outermost suspension ends, then invalidates the
      // control and its children.
      m_Control.ResumeLayout(true);
      m_Control.Invalidate(true);
    }
  }
}
