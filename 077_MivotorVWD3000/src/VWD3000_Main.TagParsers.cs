/*
 * Turns comma-separated response strings into property updates and busy flags on the driver.
 * Long-running commands answer "." while running and "OK" when finished; their handlers set an
 * InProgress flag and then call CalculateReady, so readiness is recomputed from those shared
 * flags. Data responses are split on commas, and each field goes by position to a numbered Parse_
 * helper or to a property Update, with some fields scaled from integer tenths or quarters.
 * Unexpected shapes raise FormatException. Parse_1 also compares the reported firmware version
 * with .hex files stored beside the assembly, using VersionStrToInt to order versions.
 */
using Mivotor.Chromeleon.Symbols;
using Mivotor.VWD3000.Properties;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Mivotor.VWD3000
{
	internal partial class VWD3000_Main
	{
		/// <summary>
		/// Handles the two-state busy protocol: "." sets the flag, "OK" clears it, and anything
		/// else throws. Because the throw happens before CalculateReady, a bad response leaves both
		/// the flag and the readiness state unchanged.
		/// </summary>
		internal void Parse_FMTst(string response)
		{
			if (response == ".")
			{
				this.m_FMTstInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_FMTstInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Updates the property even when the value can't be parsed. It writes to the registry only
		/// when a number was parsed. Any registry failure is swallowed, so the property update
		/// still stands.
		/// </summary>
		internal void Parse_Feature_Capabilities(string response)
		{
			int? featureCapabilities = ParseInt32(response);
			this.m_prop_featureCapabilities.Update(featureCapabilities);
			try
			{
				if (featureCapabilities.HasValue)
				{
					Microsoft.Win32.Registry.SetValue(this.m_driver.Cfg.RegKey(), this.m_driver.Cfg.RegValue(), featureCapabilities.Value);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Same "."/"OK" busy protocol as Parse_FMTst, driving its own flag.
		/// </summary>
		internal void Parse_FMStd1(string response)
		{
			if (response == ".")
			{
				this.m_FMStd1InProgress = true;
			}
			else if (response == "OK")
			{
				this.m_FMStd1InProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Same "."/"OK" busy protocol, driving m_FMSO1InProgress.
		/// </summary>
		internal void Parse_FMSO1(string response)
		{
			if (response == ".")
			{
				this.m_FMSO1InProgress = true;
			}
			else if (response == "OK")
			{
				this.m_FMSO1InProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Same "."/"OK" busy protocol, driving m_FMSO2InProgress.
		/// </summary>
		internal void Parse_FMSO2(string response)
		{
			if (response == ".")
			{
				this.m_FMSO2InProgress = true;
			}
			else if (response == "OK")
			{
				this.m_FMSO2InProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Same "."/"OK" busy protocol, driving m_FTestInProgress.
		/// </summary>
		internal void Parse_FTest(string response)
		{
			if (response == ".")
			{
				this.m_FTestInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_FTestInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Same "."/"OK" busy protocol, driving m_FMUVInProgress.
		/// </summary>
		internal void Parse_FMUV(string response)
		{
			if (response == ".")
			{
				this.m_FMUVInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_FMUVInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Besides the busy flag, sets the wavelength calibration status to 0 while running and to
		/// 1 on "OK". A status later read by Parse_GMS overwrites these values.
		/// </summary>
		internal void Parse_GMCal(string response)
		{
			if (response == ".")
			{
				this.m_GMCalInProgress = true;
				this.m_prop_WvlCalibStatus.Update(0);
			}
			else if (response == "OK")
			{
				this.m_GMCalInProgress = false;
				this.m_prop_WvlCalibStatus.Update(1);
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Same "."/"OK" busy protocol, driving m_GMChkInProgress.
		/// </summary>
		internal void Parse_GMChk(string response)
		{
			if (response == ".")
			{
				this.m_GMChkInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_GMChkInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// While running, the validation status is cleared to null, so no earlier result shows
		/// during the test. On "OK" it becomes 1.
		/// </summary>
		internal void Parse_GMTst(string response)
		{
			if (response == ".")
			{
				this.m_GMTstInProgress = true;
				this.m_prop_WvlValStatus.Update(null);
			}
			else if (response == "OK")
			{
				this.m_GMTstInProgress = false;
				this.m_prop_WvlValStatus.Update(1);
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Accepts three response shapes: ".", "OK", or a two-field data reply. Any other field
		/// count throws.
		/// </summary>
		internal void Parse_GMUC(string response)
		{
			if (response == ".")
			{
				this.m_GMUCInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_GMUCInProgress = false;
				// On completion, sends a "?" query for GMUC. The two-field answer to that query
				// then comes back through the else branch below.
				this.TaskSend("GMUC", "?");
			}
			else
			{
				// Both fields are integers in tenths. For example, "123,456" becomes R = 12.3 and
				// M = 45.6. A field that can't be parsed sets its property to null.
				string[] contentsArray = response.Split(new char[]
				{
					','
				});
				if (contentsArray.GetLength(0) == 2)
				{
					IDoubleProperty prop_GMUC_R = this.m_prop_GMUC_R;
					double? zeroOrderReference = ParseInt32(contentsArray[0]);
					prop_GMUC_R.Update((zeroOrderReference != null) ? new double?(zeroOrderReference.GetValueOrDefault() / 10.0) : null);
					IDoubleProperty prop_GMUC_M2 = this.m_prop_GMUC_M;
					double? zeroOrderMeasurement = ParseInt32(contentsArray[1]);
					prop_GMUC_M2.Update((zeroOrderMeasurement != null) ? new double?(zeroOrderMeasurement.GetValueOrDefault() / 10.0) : null);
				}
				else
				{
					throw new FormatException();
				}
			}
			this.CalculateReady();
		}

		internal void Parse_IDet(string response)
		{
			if (response == ".")
			{
				this.m_IDetInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_IDetInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// A bare "OK" means there is nothing to store. Otherwise field 0 is parsed unless it is
		/// ".", which leaves that value untouched. A single-field reply stops there.
		/// </summary>
		internal void Parse_GMP(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) == 1 && contentsArray[0] == "OK")
			{
				return;
			}
			if (contentsArray[0] != ".")
			{
				this.Parse_38(contentsArray[0]);
			}
			if (contentsArray.GetLength(0) == 1)
			{
				return;
			}
			// With more than one field, five are expected, since index 4 is always read. Fields 1
			// to 3 use "." to mean unchanged, but field 4 is always passed on.
			if (contentsArray[1] != ".")
			{
				this.Parse_39(contentsArray[1]);
			}
			if (contentsArray[2] != ".")
			{
				this.Parse_40(contentsArray[2]);
			}
			if (contentsArray[3] != ".")
			{
				this.Parse_41(contentsArray[3]);
			}
			this.Parse_44(contentsArray[4]);
		}

		/// <summary>
		/// Only field 0 is read. Its bits are tested in priority order: 8 gives 2, then 2 gives 1,
		/// then 1 gives -1, and anything else gives -2. For example, status 10 (8|2) yields 2, and
		/// status 3 yields 1.
		/// </summary>
		internal void Parse_FMS(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) <= 0)
			{
				throw new FormatException();
			}
			int? statusForBit8 = ParseInt32(contentsArray[0]);
			// The HasValue test makes an unparsable status fall through every branch to -2.
			if (((statusForBit8 != null) ? new int?(statusForBit8.GetValueOrDefault() & 8) : null).GetValueOrDefault() == 8 && statusForBit8 != null)
			{
				this.m_prop_FilterCalibration.Update(2);
			}
			else
			{
				int? statusForBit2 = ParseInt32(contentsArray[0]);
				if (((statusForBit2 != null) ? new int?(statusForBit2.GetValueOrDefault() & 2) : null).GetValueOrDefault() == 2 && statusForBit2 != null)
				{
					this.m_prop_FilterCalibration.Update(1);
				}
				else
				{
					int? statusForBit1 = ParseInt32(contentsArray[0]);
					if (((statusForBit1 != null) ? new int?(statusForBit1.GetValueOrDefault() & 1) : null).GetValueOrDefault() == 1 && statusForBit1 != null)
					{
						this.m_prop_FilterCalibration.Update(-1);
					}
					else
					{
						this.m_prop_FilterCalibration.Update(-2);
					}
				}
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Same bit-priority mapping as Parse_FMS, but it writes the wavelength calibration status
		/// and requires exactly three fields, of which only the first is read.
		/// </summary>
		internal void Parse_GMS(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) != 3)
			{
				throw new FormatException();
			}
			int? statusForBit8 = ParseInt32(contentsArray[0]);
			if (((statusForBit8 != null) ? new int?(statusForBit8.GetValueOrDefault() & 8) : null).GetValueOrDefault() == 8 && statusForBit8 != null)
			{
				this.m_prop_WvlCalibStatus.Update(2);
			}
			else
			{
				int? statusForBit2 = ParseInt32(contentsArray[0]);
				if (((statusForBit2 != null) ? new int?(statusForBit2.GetValueOrDefault() & 2) : null).GetValueOrDefault() == 2 && statusForBit2 != null)
				{
					this.m_prop_WvlCalibStatus.Update(1);
				}
				else
				{
					int? statusForBit1 = ParseInt32(contentsArray[0]);
					if (((statusForBit1 != null) ? new int?(statusForBit1.GetValueOrDefault() & 1) : null).GetValueOrDefault() == 1 && statusForBit1 != null)
					{
						this.m_prop_WvlCalibStatus.Update(-1);
					}
					else
					{
						this.m_prop_WvlCalibStatus.Update(-2);
					}
				}
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Only the first comma field is used; any further fields are ignored.
		/// </summary>
		internal void Parse_GMRM(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_65(contentsArray[0]);
		}

		/// <summary>
		/// Passes the whole response through unsplit.
		/// </summary>
		internal void Parse_GMMC(string response)
		{
			this.Parse_43(response);
		}

		/// <summary>
		/// Passes the whole response through unsplit.
		/// </summary>
		internal void Parse_GMCT(string response)
		{
			this.Parse_42(response);
		}

		/// <summary>
		/// Only the first comma field is used.
		/// </summary>
		internal void Parse_In1(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_106(contentsArray[0]);
		}

		/// <summary>
		/// Only the first comma field is used.
		/// </summary>
		internal void Parse_In2(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_107(contentsArray[0]);
		}

		/// <summary>
		/// Only the first comma field is used.
		/// </summary>
		internal void Parse_In3(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_108(contentsArray[0]);
		}

		/// <summary>
		/// Only the first comma field is used.
		/// </summary>
		internal void Parse_In4(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_109(contentsArray[0]);
		}

		/// <summary>
		/// Requires at least two fields; a shorter reply throws IndexOutOfRangeException from the
		/// array access.
		/// </summary>
		internal void Parse_LI(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_153(contentsArray[0]);
			this.Parse_156(contentsArray[1]);
		}

		/// <summary>
		/// Requires at least four fields, which are passed on in the order 0, 1, 2, 3.
		/// </summary>
		internal void Parse_LILim(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_243(contentsArray[0]);
			this.Parse_68(contentsArray[1]);
			this.Parse_244(contentsArray[2]);
			this.Parse_69(contentsArray[3]);
		}

		/// <summary>
		/// Field 0 sets the UV auto-on value and field 1 the VIS value. Either becomes null if it
		/// can't be parsed.
		/// </summary>
		internal void Parse_LPwrOn(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.m_prop_UVAutoOn.Update(ParseInt32(contentsArray[0]));
			this.m_prop_VISAutoOn.Update(ParseInt32(contentsArray[1]));
		}

		internal void Parse_LkMode(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.m_prop_240.Update(ParseInt32(contentsArray[0]));
			this.m_prop_241.Update(ParseInt32(contentsArray[1]));
		}

		/// <summary>
		/// Stores the raw response without splitting, so any commas are kept.
		/// </summary>
		internal void Parse_MfgID(string response)
		{
			this.m_prop_MfgSN.Update(response);
		}

		/// <summary>
		/// A two-field reply uses its second field, and a one-field reply uses its only field. Any
		/// other count throws.
		/// </summary>
		internal void Parse_Out1(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) == 2)
			{
				this.Parse_90(contentsArray[1]);
				return;
			}
			if (contentsArray.GetLength(0) != 1)
			{
				throw new FormatException();
			}
			this.Parse_90(contentsArray[0]);
		}

		/// <summary>
		/// Same one-or-two-field rule as Parse_Out1, feeding Parse_91.
		/// </summary>
		internal void Parse_Out2(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) == 2)
			{
				this.Parse_91(contentsArray[1]);
				return;
			}
			if (contentsArray.GetLength(0) != 1)
			{
				throw new FormatException();
			}
			this.Parse_91(contentsArray[0]);
		}

		/// <summary>
		/// Same one-or-two-field rule as Parse_Out1, feeding Parse_92.
		/// </summary>
		internal void Parse_Out3(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) == 2)
			{
				this.Parse_92(contentsArray[1]);
				return;
			}
			if (contentsArray.GetLength(0) != 1)
			{
				throw new FormatException();
			}
			this.Parse_92(contentsArray[0]);
		}

		/// <summary>
		/// Same one-or-two-field rule as Parse_Out1, feeding Parse_93.
		/// </summary>
		internal void Parse_Out4(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) == 2)
			{
				this.Parse_93(contentsArray[1]);
				return;
			}
			if (contentsArray.GetLength(0) != 1)
			{
				throw new FormatException();
			}
			this.Parse_93(contentsArray[0]);
		}

		/// <summary>
		/// Accepts exactly 3 or 7 fields. The first three are handled the same way in both shapes,
		/// and the 7-field shape adds four more.
		/// </summary>
		internal void Parse_RDDC(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) == 3)
			{
				this.Parse_176(contentsArray[0]);
				this.Parse_177(contentsArray[1]);
				this.Parse_218(contentsArray[2]);
				return;
			}
			if (contentsArray.GetLength(0) != 7)
			{
				throw new FormatException();
			}
			this.Parse_176(contentsArray[0]);
			this.Parse_177(contentsArray[1]);
			this.Parse_218(contentsArray[2]);
			this.Parse_169(contentsArray[3]);
			this.Parse_170(contentsArray[4]);
			this.Parse_223(contentsArray[5]);
			this.Parse_224(contentsArray[6]);
		}

		/// <summary>
		/// On "OK", RestoreLastAcqOn runs before CalculateReady, so readiness is computed after
		/// that restore.
		/// </summary>
		internal void Parse_RDSDC(string response)
		{
			if (response == ".")
			{
				this.m_RDSDCInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_RDSDCInProgress = false;
				this.RestoreLastAcqOn();
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Exactly six fields are required. The lamp temperature delta and the drift are integers
		/// in tenths (for example, 25 becomes 2.5). The equilibration time is stored unscaled.
		/// </summary>
		internal void Parse_RdyChk(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) != 6)
			{
				throw new FormatException();
			}
			this.Parse_143(contentsArray[0]);
			IDoubleProperty prop_RdyChk_LampTempDelta = this.m_prop_RdyChk_LampTempDelta;
			double? lampTempDelta = ParseInt32(contentsArray[1]);
			prop_RdyChk_LampTempDelta.Update((lampTempDelta != null) ? new double?(lampTempDelta.GetValueOrDefault() / 10.0) : null);
			IDoubleProperty prop_RdyChk_Drift = this.m_prop_RdyChk_Drift;
			double? drift = ParseInt32(contentsArray[3]);
			prop_RdyChk_Drift.Update((drift != null) ? new double?(drift.GetValueOrDefault() / 10.0) : null);
			this.m_prop_RdyChk_EquilTime.Update(ParseInt32(contentsArray[4]));
			this.Parse_179(contentsArray[5]);
		}

		/// <summary>
		/// One or two fields are accepted, and either way the first field is stored. More fields
		/// throw.
		/// </summary>
		internal void Parse_SN(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) == 2)
			{
				this.m_prop_7.Update(contentsArray[0]);
				return;
			}
			if (contentsArray.GetLength(0) != 1)
			{
				throw new FormatException();
			}
			this.m_prop_7.Update(contentsArray[0]);
		}

		/// <summary>
		/// Exactly four fields are required. The limits are stored as doubles without scaling. Each
		/// attenuation limit is also kept as its raw text, so a value that won't parse as an
		/// integer is still recorded.
		/// </summary>
		internal void Parse_SOTL(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) != 4)
			{
				throw new FormatException();
			}
			IDoubleProperty prop_SO1TransmissionLimit = this.m_prop_SO1TransmissionLimit;
			double? so1TransmissionLimit = ParseInt32(contentsArray[0]);
			prop_SO1TransmissionLimit.Update((so1TransmissionLimit != null) ? new double?((double)so1TransmissionLimit.GetValueOrDefault()) : null);
			IDoubleProperty prop_SO1AttenuationLimit = this.m_prop_SO1AttenuationLimit;
			double? so1AttenuationLimit = ParseInt32(contentsArray[1]);
			prop_SO1AttenuationLimit.Update((so1AttenuationLimit != null) ? new double?((double)so1AttenuationLimit.GetValueOrDefault()) : null);
			this.m_prop_SO1AttenuationLimitString.Update(contentsArray[1]);
			IDoubleProperty prop_SO2TransmissionLimit = this.m_prop_SO2TransmissionLimit;
			double? so2TransmissionLimit = ParseInt32(contentsArray[2]);
			prop_SO2TransmissionLimit.Update((so2TransmissionLimit != null) ? new double?((double)so2TransmissionLimit.GetValueOrDefault()) : null);
			IDoubleProperty prop_SO2AttenuationLimit = this.m_prop_SO2AttenuationLimit;
			double? so2AttenuationLimit = ParseInt32(contentsArray[3]);
			prop_SO2AttenuationLimit.Update((so2AttenuationLimit != null) ? new double?((double)so2AttenuationLimit.GetValueOrDefault()) : null);
			this.m_prop_SO2AttenuationLimitString.Update(contentsArray[3]);
		}

		/// <summary>
		/// "OK" ends the scan only when one is active. Replies with any field count other than four
		/// are dropped without an error, unlike most handlers here.
		/// </summary>
		internal void Parse_Scan(string response)
		{
			if (response == "OK")
			{
				if (this.CurrentScan != null)
				{
					this.OnScanEnd();
				}
				return;
			}
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			if (contentsArray.GetLength(0) != 4)
			{
				return;
			}
			this.Parse_52(contentsArray[0]);
			this.Parse_53(contentsArray[1]);
			this.Parse_54(contentsArray[2]);
			this.Parse_55(contentsArray[3]);
		}

		/// <summary>
		/// Requires at least two fields.
		/// </summary>
		internal void Parse_TC(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_111(contentsArray[0]);
			this.Parse_112(contentsArray[1]);
		}

		/// <summary>
		/// Field 0 goes to both Parse_TIntSingle and Parse_20. At least four fields are required.
		/// An eight-field reply also carries fields 4 to 7, while other counts skip them without
		/// error.
		/// </summary>
		internal void Parse_TInt(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_TIntSingle(contentsArray[0]);
			this.Parse_20(contentsArray[0]);
			this.Parse_21(contentsArray[1]);
			this.Parse_22(contentsArray[2]);
			this.Parse_23(contentsArray[3]);
			if (contentsArray.GetLength(0) == 8)
			{
				this.Parse_230(contentsArray[4]);
				this.Parse_231(contentsArray[5]);
				this.Parse_232(contentsArray[6]);
				this.Parse_233(contentsArray[7]);
			}
		}

		/// <summary>
		/// The first field selects the layout. S uses fields 1, 2 and 5. O and F use fields 1 and
		/// 4. M uses fields 1 to 4. U and V hold the warning and limit in fields 1 and 2. An
		/// unknown tag throws.
		/// </summary>
		internal void Parse_WCnt(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			string tag = contentsArray[0];
			if (tag == null)
			{
				throw new FormatException();
			}
			if (tag != "S")
			{
				if (!(tag == "U") && !(tag == "V"))
				{
					if (!(tag == "O"))
					{
						if (!(tag == "F"))
						{
							if (!(tag == "M"))
							{
								throw new FormatException();
							}
							this.Parse_251(contentsArray[1]);
							this.Parse_252(contentsArray[2]);
							this.Parse_253(contentsArray[3]);
							this.Parse_254(contentsArray[4]);
						}
						else
						{
							this.Parse_249(contentsArray[1]);
							this.Parse_250(contentsArray[4]);
						}
					}
					else
					{
						this.Parse_247(contentsArray[1]);
						this.Parse_248(contentsArray[4]);
					}
				}
				else
				{
					// The operating times are counts of quarters. For example, 10 becomes 2.5, and
					// an unparsable field becomes null.
					int? warningQuarters = ParseInt32(contentsArray[1]);
					double? operationTimeWarning = ((warningQuarters != null) ? new double?(warningQuarters.GetValueOrDefault() / 4.0) : null);
					int? limitQuarters = ParseInt32(contentsArray[2]);
					double? operationTimeLimit = ((limitQuarters != null) ? new double?(limitQuarters.GetValueOrDefault() / 4.0) : null);
					if (tag == "U")
					{
						this.m_prop_UVLampOperationTimeWarning.Update(operationTimeWarning);
						this.m_prop_UVLampOperationTimeLimit.Update(operationTimeLimit);
					}
					else
					{
						this.m_prop_VISLampOperationTimeWarning.Update(operationTimeWarning);
						this.m_prop_VISLampOperationTimeLimit.Update(operationTimeLimit);
					}
					// Fields 3 and 4 are read only when at least five fields arrive. Shorter U/V
					// replies update just the warning and limit.
					if (contentsArray.GetLength(0) >= 5)
					{
						if (contentsArray[0] == "U")
						{
							this.Parse_134(contentsArray[3]);
							this.Parse_245(contentsArray[4]);
						}
						else
						{
							this.Parse_135(contentsArray[3]);
							this.Parse_246(contentsArray[4]);
						}
					}
				}
				return;
			}
			this.Parse_136(contentsArray[1]);
			this.Parse_172(contentsArray[2]);
			this.Parse_144(contentsArray[5]);
		}

		/// <summary>
		/// Tags F and M are accepted but ignored. O carries two time fields. U and V read fields up
		/// to index 9, so they need ten fields. Temperatures are integers in tenths, for example
		/// 452 becomes 45.2.
		/// </summary>
		internal void Parse_WGD(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			string tag = contentsArray[0];
			if (tag == "F" || tag == "M")
			{
				return;
			}
			if (tag == "O")
			{
				this.m_prop_Optics_OHUV.Update(ParseTime(contentsArray[1]));
				this.m_prop_Optics_OHVIS.Update(ParseTime(contentsArray[2]));
				return;
			}
			if (tag == "U")
			{
				// Only the U layout passes field 3 on. For both U and V, fields 5 and 6 are not
				// read.
				this.Parse_115(contentsArray[1]);
				this.Parse_116(contentsArray[2]);
				this.Parse_117(contentsArray[3]);
				int? operation = ParseInt32(contentsArray[4]);
				int? maxTempTenths = ParseInt32(contentsArray[7]);
				double? maxTemp = ((maxTempTenths != null) ? new double?(maxTempTenths.GetValueOrDefault() / 10.0) : null);
				int? temperatureTenths = ParseInt32(contentsArray[8]);
				double? temperature = ((temperatureTenths != null) ? new double?(temperatureTenths.GetValueOrDefault() / 10.0) : null);
				int? totalError = ParseInt32(contentsArray[9]);
				this.m_prop_UV_Operation.Update(operation);
				this.m_prop_UV_MaxTemp.Update(maxTemp);
				this.m_prop_UV_Temperature.Update(temperature);
				this.m_prop_UV_TotalError.Update(totalError);
				return;
			}
			if (tag == "V")
			{
				this.Parse_118(contentsArray[1]);
				this.Parse_119(contentsArray[2]);
				int? operation = ParseInt32(contentsArray[4]);
				int? maxTempTenths = ParseInt32(contentsArray[7]);
				double? maxTemp = ((maxTempTenths != null) ? new double?(maxTempTenths.GetValueOrDefault() / 10.0) : null);
				int? temperatureTenths = ParseInt32(contentsArray[8]);
				double? temperature = ((temperatureTenths != null) ? new double?(temperatureTenths.GetValueOrDefault() / 10.0) : null);
				int? totalError = ParseInt32(contentsArray[9]);
				this.m_prop_VIS_Operation.Update(operation);
				this.m_prop_VIS_MaxTemp.Update(maxTemp);
				this.m_prop_VIS_Temperature.Update(temperature);
				this.m_prop_VIS_TotalError.Update(totalError);
				return;
			}
			throw new FormatException();
		}

		/// <summary>
		/// The tags are case-sensitive: "f" carries flow-cell values in fields 4 and 5, while "F"
		/// carries text fields. p, C, B and m are accepted and ignored, and any other tag throws.
		/// </summary>
		internal void Parse_WID(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			switch (contentsArray[0])
			{
			case "f":
				this.m_propFlowCellUv.Update(ParseInt32(contentsArray[4]));
				this.m_propFlowCellVis.Update(ParseInt32(contentsArray[5]));
				return;
			case "F":
				// A bare "F" is accepted with no update. Once a second field is present, fields up
				// to index 4 are required.
				if (contentsArray.GetLength(0) > 1)
				{
					this.m_prop_7F.Update(contentsArray[1]);
					this.m_prop_7PN.Update(contentsArray[2]);
					this.m_prop_7FT.Update(contentsArray[3]);
					this.m_prop_7WM.Update(contentsArray[4]);
				}
				return;
			case "M":
				this.m_prop_7M.Update(contentsArray[1]);
				return;
			case "O":
				this.m_prop_Optics_SN.Update(contentsArray[1]);
				// An empty field 2 leaves the previous value instead of setting it to null.
				if (contentsArray[2].Length > 0)
				{
					this.m_prop_Optics_HR.Update(ParseInt32(contentsArray[2]));
				}
				this.Parse_155(contentsArray[4]);
				this.Parse_158(contentsArray[5]);
				return;
			case "U":
				this.m_prop_UV_SN.Update(contentsArray[1]);
				this.m_prop_UV_PN.Update(contentsArray[2]);
				this.m_prop_UV_Manufacturer.Update(contentsArray[3]);
				this.m_prop_UV_PrepTime.Update(ParseTimeT(contentsArray[4]));
				this.Parse_154(contentsArray[5]);
				this.m_prop_LastUVLampChangeDate.Update(ParseTimeT(contentsArray[6]));
				this.m_prop_PreviousUVLampOperationTime.Update(ParseTimeRoundDown(contentsArray[7]));
				return;
			case "V":
				this.m_prop_VIS_SN.Update(contentsArray[1]);
				this.m_prop_VIS_PN.Update(contentsArray[2]);
				this.m_prop_VIS_Manufacturer.Update(contentsArray[3]);
				this.m_prop_VIS_PrepTime.Update(ParseTimeT(contentsArray[4]));
				this.Parse_157(contentsArray[5]);
				this.m_prop_LastVISLampChangeDate.Update(ParseTimeT(contentsArray[6]));
				this.m_prop_PreviousVISLampOperationTime.Update(ParseTimeRoundDown(contentsArray[7]));
				return;
			case "p":
			case "C":
			case "B":
			case "m":
				return;
			default:
				throw new FormatException();
			}
		}

		internal void Parse_WMS(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.Parse_150(contentsArray[0]);
			this.Parse_151(contentsArray[1]);
		}

		/// <summary>
		/// Five fields are required. Field 4 is stored with any surrounding double quotes trimmed,
		/// so "\"abc\"" is stored as abc.
		/// </summary>
		internal void Parse_WQual(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.m_prop_QualificationGracePeriod.Update(ParseInt32(contentsArray[0]));
			this.m_prop_QualificationWarningPeriod.Update(ParseInt32(contentsArray[1]));
			this.m_prop_QualificationInterval.Update(ParseInt32(contentsArray[2]));
			this.m_prop_LastQualificationDate.Update(ParseDate(contentsArray[3]));
			string @operator = contentsArray[4].Trim(new char[]
			{
				'"'
			});
			this.m_prop_LastQualificationOperator.Update(@operator);
		}

		internal void Parse_WRD(string response)
		{
			if (response == ".")
			{
				this.m_WRDInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_WRDInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// A one-field reply uses that field, and a two-field reply uses the second. Any other
		/// count leaves the value empty, which falls through to FormatException.
		/// </summary>
		internal void Parse_WSPT(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			string extracted_blockInt = string.Empty;
			if (contentsArray.GetLength(0) == 1)
			{
				extracted_blockInt = contentsArray[0];
			}
			if (contentsArray.GetLength(0) == 2)
			{
				extracted_blockInt = contentsArray[1];
			}
			if (extracted_blockInt == ".")
			{
				this.m_WSPTInProgress = true;
			}
			else if (extracted_blockInt == "OK")
			{
				this.m_WSPTInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Three fields are required: warning period, interval, and last service date.
		/// </summary>
		internal void Parse_WSvc(string response)
		{
			string[] contentsArray = response.Split(new char[]
			{
				','
			});
			this.m_prop_ServiceWarningPeriod.Update(ParseInt32(contentsArray[0]));
			this.m_prop_ServiceInterval.Update(ParseInt32(contentsArray[1]));
			this.m_prop_LastServiceDate.Update(ParseDate(contentsArray[2]));
		}

		internal void Parse_WUP(string response)
		{
			if (response == ".")
			{
				this.m_WUPInProgress = true;
			}
			else if (response == "OK")
			{
				this.m_WUPInProgress = false;
			}
			else
			{
				throw new FormatException();
			}
			this.CalculateReady();
		}

		/// <summary>
		/// Packs a dotted version into an integer with two decimal digits per group. Non-digit
		/// characters other than '.' are skipped. Short versions are padded to four groups. For
		/// example, "1.2.3" gives 1, then 102, then 10203, then 1020300. "3.00" gives 3000000. Null
		/// or empty input gives 0.
		/// </summary>
		internal static int VersionStrToInt(string value)
		{
			int groupValue = 0;
			int packed = 0;
			int groupIndex = 0;
			while (!string.IsNullOrEmpty(value))
			{
				char c = value[0];
				if (char.IsDigit(c))
				{
					// A group of 100 or more spills into the group before it, so only groups below
					// 100 keep their order.
					groupValue = groupValue * 10 + (c - '0');
				}
				else if (c == '.')
				{
					packed = packed * 100 + groupValue;
					groupValue = 0;
					groupIndex++;
				}
				value = value.Remove(0, 1);
			}
			packed = packed * 100 + groupValue;
			// Pads to four groups by multiplying by 100 for each missing group. A string with four
			// or more dots therefore gets no padding.
			while (++groupIndex < 4)
			{
				packed *= 100;
			}
			return packed;
		}

		/// <summary>
		/// Records the reported firmware version. It also emits an abort audit message below 3.00,
		/// or a warning when a bundled .hex file is newer. The check is skipped when the
		/// configuration needs an emulator.
		/// </summary>
		internal void Parse_1(string newValue)
		{
			string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string[] files = Directory.GetFiles(directoryName, "*.hex");
			string pluginVersion = "0.00";
			int packedPluginVersion = 0;
			string[] array = files;
			// Only the highest version found among the .hex files is kept. With no files, or when
			// Comm is null, packedPluginVersion stays 0 and the "older than bundled" warning can never fire.
			foreach (string fileName in array)
			{
				if (this.Driver.Comm != null)
				{
					string fileVersion = this.Driver.Comm.FirmwareVersionHexFile(fileName);
					int packedFileVersion = VWD3000_Main.VersionStrToInt(fileVersion);
					if (packedFileVersion > packedPluginVersion)
					{
						pluginVersion = fileVersion;
						packedPluginVersion = packedFileVersion;
					}
				}
			}
			// Removes one leading zero and a trailing ".00" from both versions before comparing
			// and displaying them. For example, "03.10.00" becomes "3.10".
			if (newValue.StartsWith("0"))
			{
				newValue = newValue.Remove(0, 1);
			}
			if (newValue.EndsWith(".00"))
			{
				newValue = newValue.Remove(newValue.Length - 3, 3);
			}
			if (pluginVersion.StartsWith("0"))
			{
				pluginVersion = pluginVersion.Remove(0, 1);
			}
			if (pluginVersion.EndsWith(".00"))
			{
				pluginVersion = pluginVersion.Remove(pluginVersion.Length - 3, 3);
			}
			string warningMessage;
			if (!this.Driver.Cfg.NeedsEmulator)
			{
				// The value 3000000 is the packed form of "3.00", the version shown in the abort
				// message.
				if (VWD3000_Main.VersionStrToInt(newValue) < 3000000)
				{
					string abortMessage = string.Format(CultureInfo.CurrentCulture, Resources.must_update_firmware, new object[]
					{
						newValue,
						"3.00"
					});
					this.Device.AuditMessage(AuditLevel.Abort, abortMessage);
				}
				else if (VWD3000_Main.VersionStrToInt(newValue) < packedPluginVersion)
				{
					warningMessage = string.Format(CultureInfo.CurrentCulture, Resources.should_update_firmware, new object[]
					{
						newValue,
						pluginVersion
					});
					this.Device.AuditMessage(AuditLevel.Warning, warningMessage);
				}
			}
			// The stored value is the trimmed string, not the raw response.
			this.m_prop_1.Update(newValue);
		}

		/// <summary>
		/// An unparsable value updates the property to null.
		/// </summary>
		internal void Parse_9(string newValue)
		{
			this.m_prop_9.Update(ParseInt32(newValue));
		}
	}
}
