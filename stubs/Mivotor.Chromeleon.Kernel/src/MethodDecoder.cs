// Stands in for the real-time kernel: reads a method as the instrument controller compiles it (its instructions)
// into the steps of a program of the stand-in host ("[minutes] set Device.Property=value", "[minutes] run
// Device.Command Parameter=value ..."), the values computed from the instrument's current values. It runs the
// instructions of a straight method (constants, properties read, arithmetic, property steps, commands and time
// marks); for others (branches, waits, triggers) it tells that it does not run them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Mivotor.Chromeleon.Instruments.Server.Bridge;

namespace Mivotor.Chromeleon.Kernel
{
  internal class MethodDecoder
  {
    private readonly KernelSymbols m_Symbols;
    private readonly Func<string, string> m_Value;
    private readonly Stack<object> m_Stack = new Stack<object>();
    private double m_Minutes;

    public MethodDecoder(KernelSymbols symbols, Func<string, string> value)
    {
      m_Symbols = symbols;
      m_Value = value;
    }

    /// <summary>The program's steps.</summary>
    public List<string> Lines { get; } = new List<string>();

    /// <summary>Why the method cannot run here (empty when it can).</summary>
    public List<string> Problems { get; } = new List<string>();

    /// <summary>Reads the method's main code and its data blocks of other programs (from the offset of ThirdPartyData).</summary>
    public void Decode(byte[] code, int? thirdPartyData)
    {
      using (var reader = new BinaryReader(new MemoryStream(code)))
      {
        try
        {
          DecodeMain(reader);
          if (thirdPartyData.HasValue)
          {
            reader.BaseStream.Position = thirdPartyData.Value;
            DecodeBlocks(reader);
          }
        }
        catch (EndOfStreamException)
        {
          Problems.Add("The compiled method ends in the middle of an instruction.");
        }
      }
    }

    private void DecodeMain(BinaryReader reader)
    {
      while (true)
      {
        var opcode = (InstrumentMethodOpcode)reader.ReadByte();
        switch (opcode)
        {
          case InstrumentMethodOpcode.End:
            return;
          case InstrumentMethodOpcode.LogLineNo:
          case InstrumentMethodOpcode.LogNodeId:
            reader.ReadInt32();
            break;
          case InstrumentMethodOpcode.TimeMark:
            m_Minutes = reader.ReadInt32() / 60000.0;
            break;
          case InstrumentMethodOpcode.RetentionZeroCrossed:
            break;
          case InstrumentMethodOpcode.StageChange:
            ReadText(reader);
            ReadText(reader);
            break;
          case InstrumentMethodOpcode.PushDoubleConstant:
            m_Stack.Push(reader.ReadDouble());
            break;
          case InstrumentMethodOpcode.PushStringConstant:
            m_Stack.Push(ReadText(reader));
            break;
          case InstrumentMethodOpcode.PushEmpty:
            m_Stack.Push(null);
            break;
          case InstrumentMethodOpcode.PushShort:
          case InstrumentMethodOpcode.PushLong:
          case InstrumentMethodOpcode.PushInt32:
          case InstrumentMethodOpcode.PushSingle:
          case InstrumentMethodOpcode.PushDouble:
          case InstrumentMethodOpcode.PushString:
            PushProperty(reader.ReadInt32(), opcode == InstrumentMethodOpcode.PushString);
            break;
          case InstrumentMethodOpcode.Add:
          case InstrumentMethodOpcode.Sub:
          case InstrumentMethodOpcode.Mul:
          case InstrumentMethodOpcode.Div:
          case InstrumentMethodOpcode.Mod:
          case InstrumentMethodOpcode.Exp:
          case InstrumentMethodOpcode.ConcatStr:
            Binary(opcode);
            break;
          case InstrumentMethodOpcode.Neg:
            m_Stack.Push(-Number(m_Stack.Pop()));
            break;
          case InstrumentMethodOpcode.AssignValue:
          case InstrumentMethodOpcode.GradientStep:
            Assign(reader);
            break;
          case InstrumentMethodOpcode.ExecuteCommand:
            Command(reader);
            break;
          case InstrumentMethodOpcode.EndCommand:
            // The End step ends the program.
            return;
          default:
            Problems.Add(string.Format(CultureInfo.InvariantCulture, "The kernel stand-in does not run the instruction {0} of the method.", opcode));
            return;
        }
      }
    }

    /// <summary>"blob Key base64" lines for the data blocks of other programs (the host hands them to the run).</summary>
    private void DecodeBlocks(BinaryReader reader)
    {
      while ((InstrumentMethodOpcode)reader.ReadByte() == InstrumentMethodOpcode.AddThirdPartyData)
      {
        string id = ReadText(reader);
        int length = reader.ReadInt32();
        Lines.Add("blob " + id + " " + Convert.ToBase64String(reader.ReadBytes(length)));
      }
    }

    private string Time()
    {
      return m_Minutes.ToString("0.000", CultureInfo.InvariantCulture) + " ";
    }

    private void PushProperty(int address, bool text)
    {
      KernelSymbol symbol = m_Symbols.ByAddress(address);
      if (symbol == null)
      {
        Problems.Add(string.Format(CultureInfo.InvariantCulture, "The method reads a property the instrument does not have (address {0}).", address));
        m_Stack.Push(null);
        return;
      }
      string value = m_Value(symbol.Path);
      double number;
      m_Stack.Push(!text && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : value);
    }

    private void Binary(InstrumentMethodOpcode opcode)
    {
      object right = m_Stack.Pop();
      object left = m_Stack.Pop();
      if (opcode == InstrumentMethodOpcode.ConcatStr)
      {
        m_Stack.Push(Text(left) + Text(right));
        return;
      }
      double a = Number(left), b = Number(right);
      m_Stack.Push(opcode == InstrumentMethodOpcode.Add ? a + b : opcode == InstrumentMethodOpcode.Sub ? a - b
        : opcode == InstrumentMethodOpcode.Mul ? a * b : opcode == InstrumentMethodOpcode.Div ? a / b
        : opcode == InstrumentMethodOpcode.Mod ? a % b : Math.Pow(a, b));
    }

    private static double Number(object value)
    {
      return value is double ? (double)value : double.Parse(Text(value), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    private static string Text(object value)
    {
      return value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : (string)value ?? string.Empty;
    }

    private KernelSymbol Target(BinaryReader reader)
    {
      reader.ReadInt32();   // device
      reader.ReadInt32();   // offset or command id
      int count = reader.ReadByte();
      reader.ReadByte();    // kind
      int last = 0;
      for (int i = 0; i < count; i++)
        last = reader.ReadInt32();
      return m_Symbols.ByPointer(last);
    }

    private void Assign(BinaryReader reader)
    {
      KernelSymbol symbol = Target(reader);
      object value = m_Stack.Pop();
      if (symbol == null || symbol.Kind != "Property")
      {
        Problems.Add("The method sets a property the instrument does not have.");
        return;
      }
      Lines.Add(Time() + "set " + symbol.Path + "=" + Text(value));
    }

    private void Command(BinaryReader reader)
    {
      KernelSymbol symbol = Target(reader);
      if (symbol == null || symbol.Kind != "Command")
      {
        Problems.Add("The method runs a command the instrument does not have.");
        return;
      }
      var line = new StringBuilder(Time() + "run " + symbol.Path);
      // The parameters were pushed last first: the first is on top.
      for (int i = 0; i < symbol.Parameters.Count && m_Stack.Count > 0; i++)
      {
        object value = m_Stack.Pop();
        if (value != null)
          line.Append(' ').Append(symbol.Parameters[i]).Append('=').Append(Text(value));
      }
      Lines.Add(line.ToString());
    }

    private static string ReadText(BinaryReader reader)
    {
      var bytes = new List<byte>();
      byte b;
      while ((b = reader.ReadByte()) != 0)
        bytes.Add(b);
      return Encoding.Default.GetString(bytes.ToArray());
    }
  }
}
