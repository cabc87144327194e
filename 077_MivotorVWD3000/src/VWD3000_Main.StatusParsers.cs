/*
 * Turns single status text fields from the detector into typed property values, one Parse_NNN per
 * field. Most take the same path: "-" means no value, a code letter maps to a table index, or the
 * text goes through ParseInt32 and may be scaled by 10, 100 or 100000 before Update stores it.
 * Some fields do more: leak, door and cover fields post audit messages on transitions, and error
 * and status bits trigger CalculateReady. Baseline values are also copied into channel objects,
 * and lamp intensity is recomputed from the relative and initial intensity, whichever arrives
 * second. Parse_226 and Parse_225 share five wavelength slots, which are filled in order and
 * paired with zero flags.
 */
using System;
using System.Xml.Serialization;

using Mivotor.Chromeleon.Symbols;

namespace Mivotor.VWD3000
{
	internal partial class VWD3000_Main
	{
	    /// <summary>
	    /// Maps the code to an index in table order: "rA".."rD" give 0–3, "mA".."mD" give 4–7,
	    /// "AA".."AD" give 8–11 and "D" gives 12. A "-" clears the value to null, and any other
	    /// text, including empty, throws FormatException instead of leaving the old value in place.
	    /// </summary>
	    internal void Parse_124(string newValue) 
	    {
		switch (newValue)
		{
		    case "-":
			m_prop_124.Update(null);
			break;
		    case "rA":
			m_prop_124.Update((int?)0);
			break;
		    case "rB":
			m_prop_124.Update((int?)1);
			break;
		    case "rC":
			m_prop_124.Update((int?)2);
			break;
		    case "rD":
			m_prop_124.Update((int?)3);
			break;
		    case "mA":
			m_prop_124.Update((int?)4);
			break;
		    case "mB":
			m_prop_124.Update((int?)5);
			break;
		    case "mC":
			m_prop_124.Update((int?)6);
			break;
		    case "mD":
			m_prop_124.Update((int?)7);
			break;
		    case "AA":
			m_prop_124.Update((int?)8);
			break;
		    case "AB":
			m_prop_124.Update((int?)9);
			break;
		    case "AC":
			m_prop_124.Update((int?)10);
			break;
		    case "AD":
			m_prop_124.Update((int?)11);
			break;
		    case "D":
			m_prop_124.Update((int?)12);
			break;
		    default:
			throw new FormatException();
		}
	    }
	    /// <summary>
	    /// A "-" clears the property to null; any other text goes through ParseInt32 unscaled.
	    /// Parse_126 follows the same rule for its own property.
	    /// </summary>
	    internal void Parse_125(string newValue) 
	    {
		if (newValue == "-")
		    m_prop_125.Update(null);
		else
		    m_prop_125.Update(ParseInt32(newValue));
	    }
	    internal void Parse_126(string newValue) 
	    {
		if (newValue == "-")
		    m_prop_126.Update(null);
		else
		    m_prop_126.Update(ParseInt32(newValue));
	    }
	    /// <summary>
	    /// Matching is case-sensitive. Lower-case "m", "h" and "l" give 0–2 and upper-case "M", "H"
	    /// and "L" give 3–5, so "m" and "M" store different values.
	    /// </summary>
	    internal void Parse_127(string newValue) 
	    {
		switch (newValue)
		{
		    case "-":
			m_prop_127.Update(null);
			break;
		    case "m":
			m_prop_127.Update((int?)0);
			break;
		    case "h":
			m_prop_127.Update((int?)1);
			break;
		    case "l":
			m_prop_127.Update((int?)2);
			break;
		    case "M":
			m_prop_127.Update((int?)3);
			break;
		    case "H":
			m_prop_127.Update((int?)4);
			break;
		    case "L":
			m_prop_127.Update((int?)5);
			break;
		    default:
			throw new FormatException();
		}
	    }
	    /// <summary>
	    /// Uses the same six-code table as Parse_127, for a separate property.
	    /// </summary>
	    internal void Parse_128(string newValue) 
	    {
		switch (newValue)
		{
		    case "-":
			m_prop_128.Update(null);
			break;
		    case "m":
			m_prop_128.Update((int?)0);
			break;
		    case "h":
			m_prop_128.Update((int?)1);
			break;
		    case "l":
			m_prop_128.Update((int?)2);
			break;
		    case "M":
			m_prop_128.Update((int?)3);
			break;
		    case "H":
			m_prop_128.Update((int?)4);
			break;
		    case "L":
			m_prop_128.Update((int?)5);
			break;
		    default:
			throw new FormatException();
		}
	    }
	    /// <summary>
	    /// Lamp operating times go through ParseTimeRoundDown, while the hour counters in
	    /// Parse_136, Parse_144 and Parse_172 use ParseTime.
	    /// </summary>
	    internal void Parse_134(string newValue) 
	    {
		m_prop_UVLampOperationTime.Update(ParseTimeRoundDown(newValue));
	    }
	    internal void Parse_135(string newValue) 
	    {
		m_prop_VISLampOperationTime.Update(ParseTimeRoundDown(newValue));
	    }
	    internal void Parse_136(string newValue) 
	    {
		m_prop_OperatingHours.Update(ParseTime(newValue));
	    }
	    internal void Parse_143(string newValue) 
	    {
		m_prop_143.Update(newValue);
	    }
	    internal void Parse_144(string newValue) 
	    {
		m_prop_StandbyHours.Update(ParseTime(newValue));
	    }
	    internal void Parse_145(string newValue) 
	    {
		// The old value is read before Update so the change can be detected. Only 1→0 logs a
		// normal message and only 0→1 logs a warning; a first reading (old null) or an unchanged
		// value logs nothing.
		int? oldValue = m_prop_Leak.Value;
		m_prop_Leak.Update(ParseInt32(newValue));
		if (oldValue == 1 && m_prop_Leak.Value == 0)
		    Device.AuditMessage(AuditLevel.Normal, Properties.Resources.No_leak_detected);
		if (oldValue == 0 && m_prop_Leak.Value == 1)
		    Device.AuditMessage(AuditLevel.Warning, Properties.Resources.Leak_detected);
	    }
	    internal void Parse_146(string newValue) 
	    {
		// Same transition rule as Parse_145: the message is posted only when the value flips
		// between 0 and 1.
		int? oldValue = m_prop_Door.Value;
		m_prop_Door.Update(ParseInt32(newValue));
		if (oldValue == 1 && m_prop_Door.Value == 0)
		    Device.AuditMessage(AuditLevel.Normal, Properties.Resources.Door_closed);
		if (oldValue == 0 && m_prop_Door.Value == 1)
		    Device.AuditMessage(AuditLevel.Warning, Properties.Resources.Door_opened);
	    }
	    internal void Parse_147(string newValue) 
	    {
		// Same transition rule as Parse_145, applied to the lamp cover value.
		int? oldValue = m_prop_LCov.Value;
		m_prop_LCov.Update(ParseInt32(newValue));
		if (oldValue == 1 && m_prop_LCov.Value == 0)
		    Device.AuditMessage(AuditLevel.Normal, Properties.Resources.lamp_cover_replaced);
		if (oldValue == 0 && m_prop_LCov.Value == 1)
		    Device.AuditMessage(AuditLevel.Warning, Properties.Resources.lamp_cover_removed);
	    }
	    /// <summary>
	    /// The mask depends on whether a DAC board is configured. 0x777 and 0x775 differ only in
	    /// bit 1 (value 2), so without the board that bit is cleared; for example, a raw 0x007
	    /// becomes 0x005.
	    /// </summary>
	    internal void Parse_150(string newValue) 
	    {
		m_errorBits = ParseInt32(newValue);
		if (this.Driver.Cfg.IsDACBoardConfigured() == true)
		{
		    m_errorBits &= 0x777;
		}
		else
		{
		   m_errorBits &= 0x775;
		}
		// Readiness is recalculated after every error word, just as Parse_179 does after every
		// status word.
		CalculateReady(); 
	    }
	    internal void Parse_151(string newValue) 
	    {
	    }
	    /// <summary>
	    /// A "-" marks both relative and absolute UV intensity as -1. Otherwise the relative value
	    /// is the integer divided by 100; for example, "8500" gives 85.0.
	    /// </summary>
	    internal void Parse_153(string response) 
	    {
		if (response == "-")
		{
		    m_prop_UVRelIntensity.Update(-1);
		    m_prop_UVLampIntensity.Update(-1);
		}
		else
		{
		    m_prop_UVRelIntensity.Update(ParseInt32(response) / (double)100.0);
		    // The absolute value needs both the relative and the initial intensity. If either is
		    // null it becomes null; otherwise it is relative/100 × initial, so 85.0 with 160000
		    // gives 136000.
		    if (m_prop_UVRelIntensity.Value == null || m_prop_UVInitialLampIntensity.Value == null)
			m_prop_UVLampIntensity.Update(null);
		    else
			m_prop_UVLampIntensity.Update(((double)(m_prop_UVRelIntensity.Value.Value) / 100.0) * m_prop_UVInitialLampIntensity.Value.Value);
		}
	    }
	    internal void Parse_154(string newValue) 
	    {
		// The raw value is scaled by 16 and then by 1000; for example, "10" stores 160000.
		m_prop_UVFactoryLampIntensity.Update((ParseInt32(newValue)*16) * 1000);
	    }
	    internal void Parse_155(string newValue) 
	    { 
		m_prop_UVInitialLampIntensity.Update((ParseInt32(newValue) * 16) * 1000);
		// Recomputing here keeps the absolute intensity correct whichever of Parse_153 and
		// Parse_155 runs last. A null, zero or negative relative value, including the -1 from "-",
		// stores -1.
		if (m_prop_UVRelIntensity.Value > 0)
		    m_prop_UVLampIntensity.Update(((m_prop_UVRelIntensity.Value / 100) * m_prop_UVInitialLampIntensity.Value));
		else
		    m_prop_UVLampIntensity.Update(-1); 
	    }
	    /// <summary>
	    /// VIS counterpart of Parse_153, using the VIS relative and initial intensities.
	    /// </summary>
	    internal void Parse_156(string response) 
	    {
		if (response == "-")
		{
		    m_prop_VISRelIntensity.Update(-1);
		    m_prop_VISLampIntensity.Update(-1);
		}
		else
		{
		    m_prop_VISRelIntensity.Update(ParseInt32(response) / (double)100.0);
		    if (m_prop_VISRelIntensity.Value == null || m_prop_VISInitialLampIntensity.Value == null)
			m_prop_VISLampIntensity.Update(null);
		    else
			m_prop_VISLampIntensity.Update(((double)(m_prop_VISRelIntensity.Value.Value) / 100.0) * m_prop_VISInitialLampIntensity.Value.Value);
		}
	    }
	    internal void Parse_157(string newValue) 
	    {
		m_prop_VISFactoryLampIntensity.Update((ParseInt32(newValue) * 16) * 1000);
	    }
	    /// <summary>
	    /// VIS counterpart of Parse_155: stores the scaled initial value and recomputes absolute
	    /// intensity from the current relative value.
	    /// </summary>
	    internal void Parse_158(string newValue) 
	    {
		m_prop_VISInitialLampIntensity.Update((ParseInt32(newValue) * 16) * 1000);
		if (m_prop_VISRelIntensity.Value > 0)
		    m_prop_VISLampIntensity.Update(((m_prop_VISRelIntensity.Value / 100) * m_prop_VISInitialLampIntensity.Value));
		else
		    m_prop_VISLampIntensity.Update(-1); 
	    }
	    internal void Parse_160(string newValue) 
	    {
		int? baselineTR = ParseInt32(newValue);
		Update_160(baselineTR);
	    }
	    /// <summary>
	    /// Kept apart from Parse_160 so a baseline can be applied without text. It stores the
	    /// value, then copies it into channel 0 only if that channel exists. Update_161–163 do the
	    /// same for channels 1–3, and Update_164–167 set AutozeroAU on channels 0–3.
	    /// </summary>
	    internal void Update_160(int? baselineTR)
	    {
		m_prop_160.Update(baselineTR);
		if (this.Driver.Channel(0) != null)
		{
		    this.Driver.Channel(0).AutozeroTR= baselineTR;
		}
	    }
	    internal void Parse_161(string newValue) 
	    {
		int? baselineTR = ParseInt32(newValue);
		Update_161(baselineTR);
	    }
	    internal void Update_161(int? baselineTR)
	    {
		m_prop_161.Update(baselineTR);
		if (this.Driver.Channel(1) != null)
		{
		    this.Driver.Channel(1).AutozeroTR= baselineTR;
		}
	    }
	    internal void Parse_162(string newValue) 
	    {
		int? baselineTR = ParseInt32(newValue);
		Update_162(baselineTR);
	    }
	    internal void Update_162(int? baselineTR)
	    {
		m_prop_162.Update(baselineTR);
		if (this.Driver.Channel(2) != null)
		{
		    this.Driver.Channel(2).AutozeroTR= baselineTR;
		}
	    }
	    internal void Parse_163(string newValue) 
	    {
		int? baselineTR = ParseInt32(newValue);
		Update_163(baselineTR);
	    }
	    internal void Update_163(int? baselineTR)
	    {
		m_prop_163.Update(baselineTR);
		if (this.Driver.Channel(3) != null)
		{
		    this.Driver.Channel(3).AutozeroTR= baselineTR;
		}
	    }
	    internal void Parse_164(string newValue) 
	    {
		int? baselineAU = ParseInt32(newValue);
		Update_164(baselineAU);
	    }
	    internal void Update_164(int? baselineAU)
	    {
		m_prop_164.Update(baselineAU);
		if (this.Driver.Channel(0) != null)
		{
		    this.Driver.Channel(0).AutozeroAU = baselineAU;
		}
	    }
	    internal void Parse_165(string newValue) 
	    {
		int? baselineAU = ParseInt32(newValue);
		Update_165(baselineAU);
	    }
	    internal void Update_165(int? baselineAU)
	    {
		m_prop_165.Update(baselineAU);
		if (this.Driver.Channel(1) != null)
		{
		    this.Driver.Channel(1).AutozeroAU= baselineAU;
		}
	    }
	    internal void Parse_166(string newValue) 
	    {
		int? baselineAU = ParseInt32(newValue);
		Update_166(baselineAU);
	    }
	    internal void Update_166(int? baselineAU)
	    {
		m_prop_166.Update(baselineAU);
		if (this.Driver.Channel(2) != null)
		{
		    this.Driver.Channel(2).AutozeroAU= baselineAU;
		}
	    }
	    internal void Parse_167(string newValue) 
	    {
		int? baselineAU = ParseInt32(newValue);
		Update_167(baselineAU);
	    }
	    internal void Update_167(int? baselineAU)
	    {
		m_prop_167.Update(baselineAU);
		if (this.Driver.Channel(3) != null)
		{
		    this.Driver.Channel(3).AutozeroAU= baselineAU;
		}
	    }
	    internal void Parse_169(string newValue) 
	    {
		m_prop_169.Update(ParseInt32(newValue));
	    }
	    internal void Parse_170(string newValue) 
	    {
		m_prop_170.Update(ParseInt32(newValue));
	    }
	    internal void Parse_172(string newValue) 
	    {
		m_prop_PowerOnTime.Update(ParseTime(newValue));
	    }
	    internal void Parse_176(string newValue) 
	    {
		m_prop_176.Update(ParseInt32(newValue));
	    }
	    internal void Parse_177(string newValue) 
	    {
		m_prop_177.Update(ParseInt32(newValue));
	    }
	    /// <summary>
	    /// Keeps both the raw text and the parsed status bits, then recalculates readiness.
	    /// </summary>
	    internal void Parse_179(string newValue) 
	    {
		 m_prop_179.Update(newValue);
		 m_statusBits = ParseInt32(newValue);  
		 CalculateReady(); 
	    }
	    /// <summary>
	    /// A "-" stores 0 rather than null; otherwise the value is in tenths, so "125" gives 12.5.
	    /// </summary>
	    internal void Parse_211(string newValue) 
	    {
		if (newValue == "-") 
		    m_prop_211.Update(0);
		else
		    m_prop_211.Update(ParseInt32(newValue) / (double)10);
	    }
	    internal void Parse_218(string newValue) 
	    {
		m_prop_218.Update(ParseInt32(newValue));
	    }
	    internal void Parse_219(string newValue) 
	    {
		m_prop_219.Update(ParseInt32(newValue) / (double)10);
	    }
	    /// <summary>
	    /// Same rule as Parse_211: "-" gives 0, any other text is divided by 10.
	    /// </summary>
	    internal void Parse_221(string newValue) 
	    {
		//BTP in 1/10 Min
		if (newValue == "-")
		    m_prop_221.Update(0);
		else
		    m_prop_221.Update(ParseInt32(newValue) / (double)10);
	    }
	    internal void Parse_222(string newValue) 
	    {
		if (newValue == "-")
		    m_prop_222.Update(0);
		else
		    m_prop_222.Update(ParseInt32(newValue) / (double)10);
	    }
	    /// <summary>
	    /// The value is in hundred-thousandths; for example, "150000" gives 1.5.
	    /// </summary>
	    internal void Parse_223(string newValue) 
	    {
		m_prop_223.Update(ParseInt32(newValue) / (double)100000);
	    }
	    internal void Parse_224(string newValue) 
	    {
		m_prop_224.Update(ParseInt32(newValue) / (double)100000);
	    }
	    /// <summary>
	    /// Records the zero flags against the wavelength slot most recently filled by Parse_226.
	    /// </summary>
	    internal void Parse_225(string newValue) 
	    {
		//Y zero time
		int? valueM = (ParseInt32(newValue) & 0x1) / 1;
		int? valueR = (ParseInt32(newValue) & 0x2) / 2;

// Slots are checked from 5 down to 1, and the first one whose wavelength is nonzero or null
// receives the flags and logs them. If all five slots hold 0, nothing is stored.
if(m_prop_226_5.Value != 0 || m_prop_226_5.Value == null)
{
		m_prop_225_5M.Update(valueM);
		m_prop_225_5R.Update(valueR);
	    m_prop_225_5M.LogValue();
	    m_prop_225_5R.LogValue();
}
else if(m_prop_226_4.Value != 0 || m_prop_226_4.Value == null)
{
		m_prop_225_4M.Update(valueM);
		m_prop_225_4R.Update(valueR);
	    m_prop_225_4M.LogValue();
	    m_prop_225_4R.LogValue();
}
else if(m_prop_226_3.Value != 0 || m_prop_226_3.Value == null)
{
		m_prop_225_3M.Update(valueM);
		m_prop_225_3R.Update(valueR);
	    m_prop_225_3M.LogValue();
	    m_prop_225_3R.LogValue();
}
else if(m_prop_226_2.Value != 0 || m_prop_226_2.Value == null)
{
		m_prop_225_2M.Update(valueM);
		m_prop_225_2R.Update(valueR);
	    m_prop_225_2M.LogValue();
	    m_prop_225_2R.LogValue();
}
else if(m_prop_226_1.Value != 0 || m_prop_226_1.Value == null)
{
		m_prop_225_1M.Update(valueM);
		m_prop_225_1R.Update(valueR);
	    m_prop_225_1M.LogValue();
	    m_prop_225_1R.LogValue();
}

	    }

	    /// <summary>
	    /// A "-" leaves every slot unchanged.
	    /// </summary>
	    internal void Parse_226(string newValue) 
	    {
		//WL
		if (newValue == "-")
		    return ;
		// The reading goes into the first slot still holding 0, in tenths, so "2540" stores 254.0.
		// A null slot is not 0 and is skipped. When no slot holds 0, the reading is dropped.
		if (m_prop_226_1.Value == 0)
		{
		    m_prop_226_1.Update(ParseInt32(newValue) / (double)10);
		    m_prop_226_1.LogValue();
		}
		else if (m_prop_226_2.Value == 0)
		{
		    m_prop_226_2.Update(ParseInt32(newValue) / (double)10);
		    m_prop_226_2.LogValue();
		}
		else if (m_prop_226_3.Value == 0)
		{
		    m_prop_226_3.Update(ParseInt32(newValue) / (double)10);
		    m_prop_226_3.LogValue();
		}
		else if (m_prop_226_4.Value == 0)
		{
		    m_prop_226_4.Update(ParseInt32(newValue) / (double)10);
		    m_prop_226_4.LogValue();
		}
		else if (m_prop_226_5.Value == 0)
		{
		    m_prop_226_5.Update(ParseInt32(newValue) / (double)10);
		    m_prop_226_5.LogValue();
		}
	    }
	} // class VWD3000_Main
} // namespace
