// Stands in for the host's instrument method editor on the command line: opens a V2 editor plug-in's pages on a
// method, enters them, applies edits, validates and leaves them, finishes and prints (or saves) the method.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;

namespace Mivotor.Chromeleon.InstrumentHost
{
  public static class MethodEditorProgram
  {
    /// <summary>args: --method-editor plugin.dll symbols.txt Device [--method file] [--edit Path=value]... [--select on|off] [--save file] [--show seconds]</summary>
    public static int Main(string[] args, string usage)
    {
      if (args.Length < 4)
      {
        Console.Error.WriteLine(usage);
        return 2;
      }
      string methodFile = null, saveFile = null;
      double show = 0;
      bool? select = null;
      var edits = new List<string>();
      for (int i = 4; i + 1 < args.Length; i += 2)
      {
        switch (args[i])
        {
          case "--method": methodFile = args[i + 1]; break;
          case "--edit": edits.Add(args[i + 1]); break;
          case "--select": select = args[i + 1] == "on"; break;
          case "--save": saveFile = args[i + 1]; break;
          case "--show": show = double.Parse(args[i + 1], System.Globalization.CultureInfo.InvariantCulture); break;
          default:
            Console.Error.WriteLine("unknown option " + args[i] + "\n" + usage);
            return 2;
        }
      }
      try
      {
        MethodEditorSession session = MethodEditorSession.Open(args[1], args[2], args[3], methodFile);
        Form window = session.CreateWindow();
        window.Show();
        Application.DoEvents();
        if (select.HasValue)
        {
          foreach (SelectableDevice device in session.Devices)
            device.ApplySelection(select.Value);
        }
        var reached = new HashSet<string>();
        foreach (IPage page in session.Pages)
        {
          Console.WriteLine("page {0} ({1}){2}", page.Title, page.Control.GetType().Name, page.Enabled ? string.Empty : ", disabled");
          session.Enter(page);
          Application.DoEvents();
          foreach (string edit in edits)
          {
            if (Edit(page.Control, edit, args[3]))
              reached.Add(edit);
          }
          Describe(page.Control, "  ");
          string fault = session.Leave(page);
          if (fault != null)
          {
            // The page keeps the user on it: the method is not finished, nothing is saved.
            window.Close();
            Console.Error.WriteLine("error: page {0} stays open: {1}", page.Title, fault);
            return 1;
          }
        }
        string missed = edits.FirstOrDefault(e => !reached.Contains(e));
        if (missed != null)
        {
          window.Close();
          Console.Error.WriteLine("error: --edit {0}: no control on the pages edits {1}", missed, missed.Substring(0, missed.IndexOf('=')));
          return 1;
        }
        session.Finish();
        DateTime end = DateTime.UtcNow.AddSeconds(show);
        while (DateTime.UtcNow < end)
        {
          Application.DoEvents();
          System.Threading.Thread.Sleep(20);
        }
        window.Close();
        Console.WriteLine("method{0}:", session.Method.Modified ? " (modified)" : string.Empty);
        Console.Write(session.Method.Text);
        if (saveFile != null)
          File.WriteAllText(saveFile, session.Method.Text);
        return 0;
      }
      catch (Exception e)
      {
        Console.Error.WriteLine("error: " + (e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e));
        return 1;
      }
    }

    /// <summary>
    /// "SymbolPath=value" or "Device.SymbolPath=value": picks the value in the property step control bound to that
    /// symbol; false when no control of the page is.
    /// </summary>
    private static bool Edit(Control root, string edit, string device)
    {
      string path = edit.Substring(0, edit.IndexOf('=')), value = edit.Substring(edit.IndexOf('=') + 1);
      bool reached = false;
      foreach (Control control in Controls(root).Where(c => c is IPropertyStepControl && !(c is Label)
        && (((IPropertyStepControl)c).SymbolPath == path || device + "." + ((IPropertyStepControl)c).SymbolPath == path)))
      {
        reached = true;
        if (!control.Enabled)
        {
          Console.WriteLine("  edit {0}: not possible, the box is disabled", path);
          continue;
        }
        if (control is CheckBox)
          ((CheckBox)control).Checked = value == "on";
        else
          control.Text = value;
        Console.WriteLine("  edit {0} = {1}", path, control.Text);
      }
      return reached;
    }

    private static void Describe(Control root, string indent)
    {
      var errors = new ErrorProvider();
      foreach (Control control in Controls(root).OfType<IPropertyStepControl>().Cast<Control>().Where(c => !(c is Label)))
      {
        var stepControl = (IPropertyStepControl)control;
        ISymbolValue value = stepControl.Controller.SymbolValue;
        string error = value == null ? null : value.ConstraintError.Error;
        Console.WriteLine("{0}{1} = {2}{3}{4}", indent, stepControl.SymbolPath, control is CheckBox ? (((CheckBox)control).Checked ? "on" : "off") : control.Text,
          control.Enabled ? string.Empty : " (disabled)", string.IsNullOrEmpty(error) ? string.Empty : "  (!) " + error);
      }
    }

    private static IEnumerable<Control> Controls(Control root)
    {
      foreach (Control control in root.Controls)
      {
        yield return control;
        foreach (Control child in Controls(control))
          yield return child;
      }
    }
  }
}
