/*
 * Turns reply lines from the detector into property updates, audit messages and progress flags.
 * ParseNumericPropertyUpdate splits a line into a numeric property ID and its contents and sends
 * error replies to ParseError. It then switches on the ID, either updating an m_prop_ field
 * directly or handing the contents to a Parse_ method. Several Parse_ methods split
 * comma-separated composite replies and pass each field on to the per-property parsers. Others
 * track a long-running operation, where "." means running and "OK" means finished, storing the
 * state in an m_...InProgress flag and then calling CalculateReady.
 */
using System;
using System.Text;
using Mivotor.Chromeleon.Symbols;
using System.Globalization;
using Mivotor.VWD3000.Properties;
using Mivotor.Chromeleon;

namespace Mivotor.VWD3000
{
	/// <summary>
	/// This module parses the messages from the VWD-3x00.
	/// This module also send messages to the VWD-3x00.
	/// This module handles timeouts and protocol errors.
	/// This module provides asyncronous commands to the VWD-3x00.
	/// </summary>
	internal partial class VWD3000_Main
	{
		/// <summary>
		/// Entry point for one reply line of the form "&lt;id&gt;=&lt;value&gt;" or
		/// "&lt;id&gt;!&lt;error&gt;". An ID not named in the switch throws FormatException, as
		/// does a detector type reply with an unknown model string.
		/// </summary>
		internal void ParseNumericPropertyUpdate(string response)
		{
			// Strip off Line termination.
			string parseString = response;
			// Only trailing '\n' characters are removed; any other trailing character stays part
			// of the contents passed to the parsers.
			parseString = parseString.TrimEnd(new char[] { ('\n') });

			char[] parsingChars = @"=!".ToCharArray();
			// The count of 2 splits at the first '=' or '!' only, so commas or further '=' signs
			// stay in the contents; for example "20=123,4" gives ID "20" and contents "123,4".
			string[] splitResult = parseString.Split(parsingChars, 2);

			// Retrieve the current Device Property ID.
			string responsePropertyId = splitResult[0];
			// Get the remainder of the properties after the "Property="
			string contents = null;
			// With no separator the split yields one element, so contents stays null and that null
			// is what the switch hands to the parsers and Update calls.
			if (splitResult.GetLength(0) == 2)
			{
				// Retrieve the property.
				contents = splitResult[1];
				// Check for multiple error responses.
				if (response.StartsWith(responsePropertyId + "!E"))
				{
					// For "45!E1,3,\"E1\"" the contents are "E1,3,\"E1\""; removing the first
					// character drops the 'E', so ParseError receives "1,3,\"E1\"" and the switch
					// is skipped.
					ParseError(contents.Remove(0, 1), responsePropertyId);
					return;
				}
			}

			//// Parse VWD Responses.
			switch (ParseInt32(responsePropertyId))
			{
				// Request errors.
				case 4:
				// Every ID in this group, through case 195, ends up here. Error replies for them
				// have already returned above, and any other reply for these IDs is ignored here
				// instead of reaching the default throw.
				case 5:
				case 6:
				case 10:
				case 28:
				case 29:
				case 30:
				case 32:
				case 35:
				case 45:
				case 46:
				case 48:
				case 49:
				case 50:
				case 51:
				case 58:
				case 60:
				case 62:
				case 70:
				case 71:
				case 72:
				case 74:
				case 75:
				case 76:
				case 78:
				case 79:
				case 80:
				case 81:
				case 82:
				case 83:
				case 84:
				case 94:
				case 95:
				case 96:
				case 97:
				case 98:
				case 99:
				case 100:
				case 101:
				case 102:
				case 103:
				case 104:
				case 105:
				case 110:
				case 141:
				case 152:
				case 174:
				case 175:
				case 188:
				case 189:
				case 190:
				case 191:
				case 192:
				case 193:
				case 194:
				case 195:
					// Errors already handled
					break;

				// Special parser for Detector Type
				case 0:
					// The model property is updated before the configuration check. A model that
					// contradicts the configured one is audited as fatal and stops parsing with
					// ConfigurationErrorException.
					if (contents == "VWD-3100")
					{
						m_prop_0.Update("VWD-3100");
						if (this.Driver.Cfg.IsVWD3400())
						{
							DDK.AuditMessage(AuditLevel.Fatal, Resources.VWD3400_configured);
							throw new ConfigurationErrorException();
						}
					}
					else if (contents == "VWD-3400")
					{
						// The reported "VWD-3400" is stored under a different text, "VWD-3400RS",
						// so code reading m_prop_0 sees the stored form.
						m_prop_0.Update("VWD-3400RS");
						if (this.Driver.Cfg.IsVWD3100())
						{
							DDK.AuditMessage(AuditLevel.Fatal, Resources.VWD3100_configured);
							throw new ConfigurationErrorException();
						}
					}
					else
					{
						throw new FormatException();
					}
					break;
				case 1:
					Parse_1(contents);
					break;
				case 2:
					m_prop_2.Update(contents);
					break;
				case 3:
					m_prop_3.Update(contents);
					break;
				case 7:
					m_prop_7.Update(contents);
					break;
				case 9:
					Parse_9(contents);
					break;
				case 11:
					m_prop_11.Update(ParseInt32(contents));
					break;
				case 12:
					m_prop_12.Update(ParseInt32(contents));
					break;
				case 13:
					Parse_13(contents);
					break;
				case 20:
					Parse_TIntSingle(contents);
					// Both parsers receive the same contents, Parse_TIntSingle first and then
					// Parse_20.
					Parse_20(contents);
					break;
				case 21:
					Parse_21(contents);
					break;
				case 22:
					Parse_22(contents);
					break;
				case 23:
					Parse_23(contents);
					break;
				case 24:
					Parse_24(contents);
					break;
				case 25:
					Parse_25(contents);
					break;
				case 26:
					Parse_26(contents);
					break;
				case 27:
					Parse_27(contents);
					break;
				case 31:
					m_prop_UVLampVoltage.Update(ParseInt32(contents));
					break;
				case 38:
					Parse_38(contents);
					break;
				case 39:
					Parse_39(contents);
					break;
				case 40:
					Parse_40(contents);
					break;
				case 41:
					Parse_41(contents);
					break;
				case 42:
					Parse_42(contents);
					break;
				case 43:
					Parse_43(contents);
					break;
				case 44:
					Parse_44(contents);
					break;
				case 47:
					Parse_47(contents);
					break;
				case 52:
					Parse_52(contents);
					break;
				case 53:
					Parse_53(contents);
					break;
				case 54:
					Parse_54(contents);
					break;
				case 55:
					Parse_55(contents);
					break;
				case 56:
					Parse_56(contents);
					break;
				case 57:
					Parse_57(contents);
					break;
				case 59:
					Parse_59(contents);
					break;
				case 61:
					Parse_61(contents);
					break;
				case 65:
					Parse_65(contents);
					break;
				case 66:
					Parse_66(contents);
					break;
				case 68:
					Parse_68(contents);
					break;
				case 69:
					Parse_69(contents);
					break;
				case 73:
					// The device sends tenths as an integer, so "125" is stored as 12.5; the same
					// scaling is used by the other cases that divide by 10.0.
					m_prop_73.Update((ParseInt32(contents) / 10.0));
					break;
				case 77:
					m_prop_77.Update((ParseInt32(contents) / 10.0));
					break;
				case 88:
					m_prop_BaselineBehavior.Update(ParseInt32(contents));
					break;
				case 90:
					Parse_90(contents);
					break;
				case 91:
					Parse_91(contents);
					break;
				case 92:
					Parse_92(contents);
					break;
				case 93:
					Parse_93(contents);
					break;
				case 106:
					Parse_106(contents);
					break;
				case 107:
					Parse_107(contents);
					break;
				case 108:
					Parse_108(contents);
					break;
				case 109:
					Parse_109(contents);
					break;
				case 111:
					Parse_111(contents);
					break;
				case 112:
					Parse_112(contents);
					break;
				case 115:
					Parse_115(contents);
					break;
				case 116:
					Parse_116(contents);
					break;
				case 117:
					Parse_117(contents);
					break;
				case 118:
					Parse_118(contents);
					break;
				case 119:
					Parse_119(contents);
					break;
				case 121:
					// Only the "-" reply is compared against whether a DAC board is configured. A
					// mismatch in either direction produces a warning, no property is updated and
					// parsing continues.
					if ((contents == "-") && (this.Driver.Cfg.IsDACBoardConfigured()))
					{
						Device.AuditMessage(AuditLevel.Warning, Resources.DAC_1_configured);
					}
					if ((contents != "-") && (!this.Driver.Cfg.IsDACBoardConfigured()))
					{
						Device.AuditMessage(AuditLevel.Warning, Resources.DAC_1_not_configured);
					}
					break;
				case 122:
					if ((contents == "-") && (this.Driver.Cfg.IsDACBoardConfigured()))
					{
						Device.AuditMessage(AuditLevel.Warning, Resources.DAC_2_configured);
					}
					if ((contents != "-") && (!this.Driver.Cfg.IsDACBoardConfigured()))
					{
						Device.AuditMessage(AuditLevel.Warning, Resources.DAC_2_not_configured);
					}
					break;
				case 123:
					Parse_123(contents);
					break;
				case 124:
					Parse_124(contents);
					break;
				case 125:
					Parse_125(contents);
					break;
				case 126:
					Parse_126(contents);
					break;
				case 127:
					Parse_127(contents);
					break;
				case 128:
					Parse_128(contents);
					break;
				case 134:
					Parse_134(contents);
					break;
				case 135:
					Parse_135(contents);
					break;
				case 136:
					Parse_136(contents);
					break;
				case 137:
					// A "-" reply is stored as null; any other reply is read as tenths, for
					// example "35" becomes 3.5.
					if (contents == "-")
					{
						// Not supported
						m_prop_137.Update(null);
					}
					else
					{
						m_prop_137.Update((ParseInt32(contents) / 10.0));
					}
					break;
				case 138:
					if (contents == "-")
					{
						// Not supported
						m_prop_138.Update(null);
					}
					else
					{
						m_prop_138.Update((ParseInt32(contents) / 10.0));
					}
					break;
				case 139:
					if (contents == "-")
					{
						// Not supported
						m_prop_139.Update(null);
					}
					else
					{
						m_prop_139.Update((ParseInt32(contents) / 10.0));
					}
					break;
				case 140:
					if (contents == "-")
					{
						// Not supported
						m_prop_140.Update(null);
					}
					else
					{
						m_prop_140.Update((ParseInt32(contents) / 10.0));
					}
					break;
				case 142:
					if (contents == "-")
					{
						// Not supported
						m_prop_142.Update(null);
					}
					else
					{
						m_prop_142.Update((ParseInt32(contents) / 10.0));
					}
					break;
				case 143:
					Parse_143(contents);
					break;
				case 144:
					Parse_144(contents);
					break;
				case 145:
					Parse_145(contents);
					break;
				case 146:
					Parse_146(contents);
					break;
				case 147:
					Parse_147(contents);
					break;
				case 150:
					Parse_150(contents);
					break;
				case 151:
					Parse_151(contents);
					break;
				case 153:
					Parse_153(contents);
					break;
				case 154:
					Parse_154(contents);
					break;
				case 155:
					Parse_155(contents);
					break;
				case 156:
					Parse_156(contents);
					break;
				case 157:
					Parse_157(contents);
					break;
				case 158:
					Parse_158(contents);
					break;
				case 159:
					m_prop_159.Update(ParseInt32(contents));
					break;
				case 160:
					Parse_160(contents);
					break;
				case 161:
					Parse_161(contents);
					break;
				case 162:
					Parse_162(contents);
					break;
				case 163:
					Parse_163(contents);
					break;
				case 164:
					Parse_164(contents);
					break;
				case 165:
					Parse_165(contents);
					break;
				case 166:
					Parse_166(contents);
					break;
				case 167:
					Parse_167(contents);
					break;
				case 169:
					Parse_169(contents);
					break;
				case 170:
					Parse_170(contents);
					break;
				case 172:
					Parse_172(contents);
					break;
				case 173:
					m_prop_173.Update(ParseInt32(contents));
					break;
				case 176:
					Parse_176(contents);
					break;
				case 177:
					Parse_177(contents);
					break;
				case 179:
					Parse_179(contents);
					break;
				case 180:
					m_prop_180.Update(ParseInt32(contents));
					break;
				case 181:
					m_prop_181.Update(ParseInt32(contents));
					break;
				case 182:
					m_prop_182.Update((ParseInt32(contents) / 10.0));
					break;
				case 183:
					m_prop_183.Update((ParseInt32(contents) / 10.0));
					break;
				case 184:
					m_prop_184.Update(ParseInt32(contents));
					break;
				case 185:
					m_prop_185.Update(ParseInt32(contents));
					break;
				case 186:
					m_prop_186.Update((ParseInt32(contents) / 10.0));
					break;
				case 187:
					m_prop_187.Update((ParseInt32(contents) / 10.0));
					break;
				case 200:
					m_prop_200.Update(ParseInt32(contents));
					break;
				case 201:
					m_prop_201.Update(ParseInt32(contents));
					break;
				case 202:
					m_prop_202.Update(ParseInt32(contents));
					break;
				case 203:
					m_prop_203.Update(ParseInt32(contents));
					break;
				case 204:
					m_prop_204.Update(ParseInt32(contents));
					break;
				case 205:
					m_prop_205.Update(ParseInt32(contents));
					break;
				case 206:
					m_prop_206.Update(ParseInt32(contents));
					break;
				case 207:
					m_prop_207.Update(ParseInt32(contents));
					break;
				case 208:
					m_prop_208.Update(ParseInt32(contents));
					break;
				case 209:
					m_prop_209.Update(ParseInt32(contents));
					break;
				case 210:
					m_prop_210.Update(ParseInt32(contents));
					break;
				case 211:
					Parse_211(contents);
					break;
				case 212:
					m_prop_212.Update(ParseInt32(contents));
					break;
				case 213:
					m_prop_213.Update(ParseInt32(contents));
					break;
				case 214:
					m_prop_214.Update(ParseInt32(contents));
					break;
				case 215:
					m_prop_215.Update(ParseInt32(contents));
					break;
				case 218:
					Parse_218(contents);
					break;
				case 219:
					Parse_219(contents);
					break;
				case 221:
					Parse_221(contents);
					break;
				case 222:
					Parse_222(contents);
					break;
				case 223:
					Parse_223(contents);
					break;
				case 224:
					Parse_224(contents);
					break;
				case 225:
					Parse_225(contents);
					break;
				case 226:
					Parse_226(contents);
					break;
				case 227:
					Parse_227(contents);
					break;
				case 228:
					Parse_228(contents);
					break;
				case 230:
					Parse_230(contents);
					break;
				case 231:
					Parse_231(contents);
					break;
				case 232:
					Parse_232(contents);
					break;
				case 233:
					Parse_233(contents);
					break;
				case 234:
					Parse_234(contents);
					break;
				case 235:
					Parse_235(contents);
					break;
				case 236:
					Parse_236(contents);
					break;
				case 237:
					Parse_237(contents);
					break;
				case 240:
					m_prop_240.Update(ParseInt32(contents));
					break;
				case 241:
					m_prop_241.Update(ParseInt32(contents));
					break;
				case 242:
					Parse_242(contents);
					break;
				case 243:
					Parse_243(contents);
					break;
				case 244:
					Parse_244(contents);
					break;
				case 245:
					Parse_245(contents);
					break;
				case 246:
					Parse_246(contents);
					break;
				case 247:
					Parse_247(contents);
					break;
				case 248:
					Parse_248(contents);
					break;
				case 249:
					Parse_249(contents);
					break;
				case 250:
					Parse_250(contents);
					break;
				case 251:
					Parse_251(contents);
					break;
				case 252:
					Parse_252(contents);
					break;
				case 253:
					Parse_253(contents);
					break;
				case 254:
					Parse_254(contents);
					break;
				case 255:
					// The serial number is passed twice, followed by the firmware version and the
					// stored model text, for the Resources.VWD_3000 format string to pick from.
					string txt = string.Format(CultureInfo.CurrentCulture, Resources.VWD_3000, (object)SerialNumberModule, (object)SerialNumberModule, (object)FirmwareVersionModule, m_prop_0.Value);
					Device.AuditMessage(AuditLevel.Info, txt);
					break;
				default:
					// IDs that are neither handled nor listed as request errors are treated as a
					// malformed reply.
					throw new FormatException();
			}
		}
		/// <summary>
		/// Expects the device's error text split by commas as code, level and quoted code; fewer
		/// than three fields fail on the array access. For "12,3,\"E12\"" the level "3" becomes
		/// AuditLevel.Error, and if "errCode12" has no resource the text "E12" is used, giving the
		/// audit "E12 [45]" for property 45.
		/// </summary>
		internal void ParseError(string response, string propertyID)
		{
			string[] contentsArray = response.Split(',');
			int? errorCode = ParseInt32(contentsArray[0]);
			string errorLevel = contentsArray[1];
			string eCode = contentsArray[2].Trim(new char[] { '\"' });
			// A localized text is looked up as "errCode<errorCode>". If there is none, the quoted code
			// sent by the device is used instead.
			string errorText = Resources.ResourceManager.GetString("errCode" + errorCode.ToString(), Resources.Culture);
			if (errorText == null)
			{
				errorText = eCode;
			}
			AuditLevel obLevel = AuditLevel.Fatal;
			switch (errorLevel)
			{
				case "1":
					obLevel = AuditLevel.Info;
					break;
				case "2":
					obLevel = AuditLevel.Warning;
					break;
				case "3":
					obLevel = AuditLevel.Error;
					break;
				case "4":
					obLevel = AuditLevel.Fatal;
					break;
				default:
					// An unknown level throws before any audit is written, so neither the message
					// nor ErrorText and ErrorCode are recorded.
					throw new FormatException(Resources.unknown_error_level);
			}
			string txt = string.Format(CultureInfo.CurrentCulture, "{0} [{1}]", errorText, propertyID);
			Device.AuditMessage(obLevel, txt);

			// ErrorText and ErrorCode are only overwritten when the code field parsed to a value;
			// otherwise the previous error stays in place.
			if (errorCode != null)
			{
				this.ErrorText = errorText;
				this.ErrorCode = (int)errorCode;
			}
		}
		/// <summary>
		/// Accepts one, four or eight comma-separated fields and throws FormatException for any
		/// other count. In the four- and eight-field forms the first field is handed to both
		/// Parse_24 and Parse_24A.
		/// </summary>
		internal void Parse_Avrg(string response)
		{
			string[] contentsArray = response.Split(new char[] { (',') });
			int params_length = contentsArray.GetLength(0);
			if (params_length == 1)
			{
				// old type response without Ch_DcA, Ch_DcB, Ch_DcC, Ch_DcD, Ch_Ref, dummy
				Parse_24(contentsArray[0]);
			}
			else if (params_length == 4)
			{
				// response for a single channel setup with diode array
				Parse_24(contentsArray[0]);
				Parse_24A(contentsArray[0]);
				Parse_24B(contentsArray[1]);
				Parse_24C(contentsArray[2]);
				Parse_24D(contentsArray[3]);
			}
			else if (params_length == 8)
			{
				// response for a dual channel setup with diode array
				Parse_24(contentsArray[0]);
				Parse_24A(contentsArray[0]);
				Parse_24B(contentsArray[1]);
				Parse_24C(contentsArray[2]);
				Parse_24D(contentsArray[3]);
				// The extra four fields of the dual channel form go to Parse_234 through
				// Parse_237, in that order.
				Parse_234(contentsArray[4]);
				Parse_235(contentsArray[5]);
				Parse_236(contentsArray[6]);
				Parse_237(contentsArray[7]);
			}
			else
			{
				throw new FormatException();
			}
		}
		/// <summary>
		/// "." marks the ADC test as running and "OK" marks it finished. Anything else throws
		/// before CalculateReady, so readiness is only recomputed after a valid reply.
		/// </summary>
		internal void Parse_ADCTest(string response)
		{
			if (response == ".")
			{
				this.m_ADCTestInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_ADCTestInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			CalculateReady();
		}
		/// <summary>
		/// "OK" is checked before splitting and ends the operation. A two-field reply such as ".,5"
		/// must start with "." and marks it as running. One- and four-field replies are accepted
		/// without changing state, and other counts throw.
		/// </summary>
		internal void Parse_AZD(string response)
		{
			if (response == "OK")
			{
				this.m_AZDInProgress = false;
				CalculateReady();
				return;
			}
			string[] contentsArray = response.Split(new char[] { (',') });
			int params_length = contentsArray.GetLength(0);
			if (params_length == 1)
			{
			}
			else if (params_length == 2)
			{
				// A two-field reply whose first field is not "." is rejected, so only "." can set
				// the running flag.
				if (contentsArray[0] != ".")
				{
					throw new FormatException();
				}
				this.m_AZDInProgress = true;
				CalculateReady();
			}
			else if (params_length == 4)
			{
			}
			else
			{
				throw new FormatException();
			}
		}
		/// <summary>
		/// Same reply handling as Parse_AZD, applied to the m_AZTInProgress flag.
		/// </summary>
		internal void Parse_AZT(string response)
		{
			if (response == "OK")
			{
				this.m_AZTInProgress = false;
				CalculateReady();
				return;
			}
			string[] contentsArray = response.Split(new char[] { (',') });
			int params_length = contentsArray.GetLength(0);
			if (params_length == 1)
			{
			}
			else if (params_length == 2)
			{
				if (contentsArray[0] != ".")
				{
					throw new FormatException();
				}
				this.m_AZTInProgress = true;
				CalculateReady();
			}
			else if (params_length == 4)
			{
			}
			else
			{
				throw new FormatException();
			}
		}
		/// <summary>
		/// Uses the first two comma-separated fields, for properties 125 and 126. Extra fields are
		/// ignored, and fewer than two fail on the array access; Parse_DACMode and Parse_DACRes
		/// follow the same pattern.
		/// </summary>
		internal void Parse_DACZO(string response)
		{
			string[] contentsArray = response.Split(new char[] { (',') });
			Parse_125(contentsArray[0]);
			Parse_126(contentsArray[1]);
		}
		internal void Parse_DACMode(string response)
		{
			string[] contentsArray = response.Split(new char[] { (',') });
			Parse_123(contentsArray[0]);
			Parse_124(contentsArray[1]);
		}
		internal void Parse_DACRes(string response)
		{
			string[] contentsArray = response.Split(new char[] { (',') });
			Parse_127(contentsArray[0]);
			Parse_128(contentsArray[1]);
		}
		/// <summary>
		/// Needs at least four comma-separated integer fields, stored in order in the A to D dummy
		/// properties.
		/// </summary>
		internal void Parse_Dummy(string response)
		{
			string[] contentsArray = response.Split(new char[] { (',') });
			m_prop_dummyA.Update(ParseInt32(contentsArray[0]));
			m_prop_dummyB.Update(ParseInt32(contentsArray[1]));
			m_prop_dummyC.Update(ParseInt32(contentsArray[2]));
			m_prop_dummyD.Update(ParseInt32(contentsArray[3]));
		}
		/// <summary>
		/// Builds one audit entry from an event log reply. Fields 3 to 6 are source, subsource,
		/// text and timestamp, and an optional field 7 is the firmware version. Field 2 is the
		/// error ID, and fields 0 and 1 are not used.
		/// </summary>
		internal void Parse_ELog(string response)
		{
			string[] contentsArray = response.Split(new char[] { (',') });
			string source = "";
			string subsource = "";
			string text = "";
			string timestamp = "";
			string fwver = "";
			// Once more than three fields are present, fields 4 to 6 are read without a further
			// check, so four to six fields fail on the array access.
			if (contentsArray.GetLength(0) > 3)
			{
				source = contentsArray[3];
				subsource = contentsArray[4];
				text = contentsArray[5];
				timestamp = contentsArray[6];
				if (contentsArray.GetLength(0) > 7)
				{
					fwver = contentsArray[7];
				}
			}

			// The timestamp is converted with ParseInt64 and TimeStampAsIsoDateTime before it goes
			// into the message.
			string tStampStr = TimeStampAsIsoDateTime(ParseInt64(timestamp));

			int? errid = ParseInt32(contentsArray[(2)]);
			// Unlike ParseError, an error ID with no localized text falls back to
			// Resources.errCodeUnknown rather than to text from the device.
			string errTxt = Resources.ResourceManager.GetString("errCode" + errid.ToString(), Resources.Culture);
			if (errTxt == null)
			{
				errTxt = Resources.errCodeUnknown;
			}
			// Argument order for the Resources.timeStamp format: time, subsource, source, ID,
			// firmware version, text, localized error text.
			string errorText = string.Format(CultureInfo.CurrentCulture, Resources.timeStamp, tStampStr, subsource, source, errid, fwver, text, errTxt);
			Device.AuditMessage(AuditLevel.Unknown, errorText);
		}
		/// <summary>
		/// The first field selects a branch. "H" is ignored. "L" writes m_prop_139S and m_prop_73,
		/// and "E" writes the same pair of values to m_prop_137S and m_prop_77. Any other first
		/// field throws FormatException.
		/// </summary>
		internal void Parse_FCtrl(string response)
		{
			string[] contentsArray = response.Split(new char[] { (',') });

			switch (contentsArray[0])
			{
				case "H":
					return;
				case "L":
					// contentsArray[4] == "-" -> not supported

					if (contentsArray.GetLength(0) == 5)
					{
						// In the five-field form, "-" sets m_prop_139S to 0.0 and returns without
						// touching m_prop_73; a number in tenths goes to m_prop_139S and clears
						// m_prop_73 to null.
						if (contentsArray[4] == "-")
						{
							m_prop_139S.Update(0.0);
							return;
						}
						m_prop_139S.Update(ParseInt32(contentsArray[4])/10.0);
						m_prop_73.Update(null);
						return;
					}
					if (contentsArray.GetLength(0) == 6)
					{
						// In the six-field form, field 5 decides which property gets the value.
						// For "L,a,b,c,250,1", m_prop_139S becomes 0.0 and m_prop_73 becomes 25.0;
						// with any other flag the 25.0 goes to m_prop_139S and m_prop_73 becomes
						// null.
						if (contentsArray[5] == "1")
						{
							// Pump frequency controlled
							m_prop_139S.Update(0.0);
							m_prop_73.Update(ParseInt32(contentsArray[4])/10.0);
						}
						else
						{
							// Wavelength (or number of wavelength) controlled
							m_prop_139S.Update(ParseInt32(contentsArray[4])/10.0);
							m_prop_73.Update(null);
						}
						return;
					}
					// An "L" reply with neither five nor six fields is malformed.
					throw new FormatException();
				// Same rules as the "L" branch, applied to m_prop_137S and m_prop_77.
				case "E":
					// contentsArray[4] == "-" -> not supported
					if (contentsArray.GetLength(0) == 5)
					{
						if (contentsArray[4] == "-")
						{
							m_prop_137S.Update(0.0);
							return;
						}
						m_prop_137S.Update(ParseInt32(contentsArray[4]) / 10.0);
						m_prop_77.Update(null);
						return;
					}
					if (contentsArray.GetLength(0) == 6)
					{
						if (contentsArray[5] == "1")
						{
							// Pump frequency controlled
							m_prop_137S.Update(0.0);
							m_prop_77.Update(ParseInt32(contentsArray[4]) / 10.0);
						}
						else
						{
							// Wavelength (or number of wavelength) controlled
							m_prop_137S.Update(ParseInt32(contentsArray[4]) / 10.0);
							m_prop_77.Update(null);
						}
						return;
					}
					// An "E" reply with neither five nor six fields is malformed.
					throw new FormatException();
				default:
					throw new FormatException();
			}
		}
		/// <summary>
		/// Only checks that the reply is "." or "OK"; no state is changed and CalculateReady is not
		/// called.
		/// </summary>
		internal void Parse_FMAuto(string response)
		{
			if (response == ".")
			{
			}
			else if (response == "OK")
			{
			}
			else
			{
				throw new FormatException();
			}
		}
		/// <summary>
		/// Besides the progress flag, m_prop_FilterCalibration is set to 0 while the calibration
		/// runs and to 1 when "OK" arrives. An invalid reply throws before either property or
		/// readiness changes.
		/// </summary>
		internal void Parse_FMCal(string response)
		{
			if (response == ".")
			{
				this.m_FMCalInProgress = true;
				m_prop_FilterCalibration.Update(0);
			}
			else if (response == "OK")
			{
				this.m_FMCalInProgress = false;
				m_prop_FilterCalibration.Update(1);
			}
			else
			{
				throw new FormatException();
			}
			CalculateReady();
		}
		/// <summary>
		/// "." marks the check as running and "OK" marks it finished; CalculateReady runs only
		/// after a valid reply.
		/// </summary>
		internal void Parse_FMChk(string response)
		{
			if (response == ".")
			{
				this.m_FMChkInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_FMChkInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			CalculateReady();
		}
		/// <summary>
		/// Same progress handling as Parse_FMChk, applied to the m_FMDarkInProgress flag.
		/// </summary>
		internal void Parse_FMDark(string response)
		{
			if (response == ".")
			{
				this.m_FMDarkInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_FMDarkInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			CalculateReady();
		}
	}
}
