/*
 * Exposes a diagnostics sub-device with eight test procedures: Intensity, HolmiumOxide,
 * SecondOrderFilter, FilterMotor, GratingMotor, Fan, Calibration and DarkCurrent. Each procedure
 * has a Start command, an End command, an Abort command, a Result property and a Stage property,
 * and most also have step commands. Create must run first, because it builds the device that every
 * command and property hangs on. A Start command writes a marker reset to the audit log, switches
 * the main driver into diagnostic mode through StartDiag, and sets Result and Stage to Running.
 * Step commands forward to handlers on Driver.Main only while Driver.Main.DiagInProgress is true.
 * End, Abort and the Reload and StopRun broadcasts move the Stage to Finished or Aborted and leave
 * diagnostic mode through StopDiag.
 */
using System;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;
using Mivotor.Chromeleon.DDK;
using Mivotor.VWD3000.Properties;
 
namespace Mivotor.VWD3000 {
	/// <summary>
	/// Holds the driver reference and the DDK objects for all eight tests; the instance is usable
	/// only after Create has assigned m_dev.
	/// </summary>
	class VWD3000_Diagnostics {
		//
		//-----------------------------------------------------
		//    Intensity Test
		//-----------------------------------------------------
		// 
	
		private enum IntensityStages {
			/// <summary>
			/// Abort routines and OnBroadcast compare stages with the literal 0 rather than with
			/// this member, so NotRunning must stay 0 for that check to keep working.
			/// </summary>
			NotRunning = 0,
			Running    = 1,
			/// <summary>
			/// Finished and Aborted sit at the top of the 0 to 255 range given to ddk.CreateInt for
			/// the stage type, which is why the stage type is wider than the result type.
			/// </summary>
			Finished   = 254,
			/// <summary>
			/// Abort routines return early on this value, so a second abort of the same test does
			/// nothing.
			/// </summary>
			Aborted    = 255
		}

		// 
		//-----------------------------------------------------
		//    HolmiumOxide Test
		//-----------------------------------------------------
		// 
	
		private enum HolmiumOxideStages {
			NotRunning = 0,
			Running    = 1,
			Finished   = 254,
			Aborted    = 255
		}

		// 
		//-----------------------------------------------------
		//    SecondOrderFilter Test
		//-----------------------------------------------------
		// 
	
		private enum SecondOrderFilterStages {
			NotRunning = 0,
			Running    = 1,
			Finished   = 254,
			Aborted    = 255
		}

		// 
		//-----------------------------------------------------
		//    FilterMotor Test
		//-----------------------------------------------------
		// 
	
		private enum FilterMotorStages {
			NotRunning = 0,
			Running    = 1,
			Finished   = 254,
			Aborted    = 255
		}

		// 
		//-----------------------------------------------------
		//    GratingMotor Test
		//-----------------------------------------------------
		// 
	
		private enum GratingMotorStages {
			NotRunning = 0,
			Running    = 1,
			Finished   = 254,
			Aborted    = 255
		}

		// 
		//-----------------------------------------------------
		//    Fan Test
		//-----------------------------------------------------
		// 
	
		private enum FanStages {
			NotRunning = 0,
			Running    = 1,
			Finished   = 254,
			Aborted    = 255
		}

		// 
		//-----------------------------------------------------
		//    Calibration Test
		//-----------------------------------------------------
		// 
	
		private enum CalibrationStages {
			NotRunning = 0,
			Running    = 1,
			Finished   = 254,
			Aborted    = 255
		}

		// 
		//-----------------------------------------------------
		//    DarkCurrent Test
		//-----------------------------------------------------
		// 
	
		private enum DarkCurrentStages {
			NotRunning = 0,
			Running    = 1,
			Finished   = 254,
			Aborted    = 255
		}

		//
		//-----------------------------------------------------
		//    General
		//-----------------------------------------------------
		//   
		private enum TestResults {
			/// <summary>
			/// Unknown is the value every Result property gets from Update(0) in Create, before any
			/// test has started.
			/// </summary>
			Unknown = 0,
			Running = 1,
			/// <summary>
			/// Within this class only Running and Aborted are written by code; Success,
			/// SuccessWithLimitation and Failure reach a Result property only through its set
			/// handler, that is from a client writing the property.
			/// </summary>
			Success = 2,
			SuccessWithLimitation = 3,
			Failure = 4,
			/// <summary>
			/// Values 0 to 5 match the range passed to ddk.CreateInt(0,5) for the result type, so a
			/// new member above 5 would also need that range widened.
			/// </summary>
			Aborted = 5
		}

		/// <summary>
		/// Attribute id added to each Start command together with a zero small value; the id is
		/// passed through to IAttributeDefinition as it stands.
		/// </summary>
		const short MarkerStartAttribute = 320;
		/// <summary>
		/// Attribute id under which each Start command carries its per-test marker name string.
		/// </summary>
		const short MarkerNameAttribute  = 321;

		/// <summary>
		/// The diagnostics device created in Create and exposed through the Device property; it
		/// stays null until Create runs.
		/// </summary>
		IDevice m_dev;
		/// <summary>
		/// Set by the constructor; every call into the main driver goes through Driver.Main on this
		/// reference.
		/// </summary>
		Driver m_driver;
		/// <summary>
		/// Free-text comment property whose set handler stores whatever string a client writes.
		/// </summary>
		IStringProperty             m_prop_DiagnosticComment;
//
//---------------------------------------------------
//  Intensity
//---------------------------------------------------
//
		ICommand                    m_cmd_IntensityStart;
		/// <summary>
		/// Step command that the Intensity test forwards to Driver.Main.On_ScanBl, the same target
		/// that the HolmiumOxide and Calibration baseline scans use.
		/// </summary>
		ICommand                    m_cmd_IntensityScan;
		ICommand                    m_cmd_IntensityEnd;
		ICommand                    m_cmd_IntensityAbort;
		/// <summary>
		/// Result of the Intensity test, typed with the shared 0 to 5 result type; the other seven
		/// result fields follow the same pattern.
		/// </summary>
		IIntProperty           m_prop_IntensityResult;
		/// <summary>
		/// Stage of the Intensity test; no set handler is attached to any stage property, and as a
		/// private field it is changed only by code in this class.
		/// </summary>
		IIntProperty           m_prop_IntensityStage;
//
//---------------------------------------------------
//  HolmiumOxide
//---------------------------------------------------
//
		ICommand                    m_cmd_HolmiumOxideStart;
		/// <summary>
		/// The HolmiumOxide test has the most step commands: grating test, three filter positions,
		/// baseline scan and holmium scan, each forwarded to its own Driver.Main handler.
		/// </summary>
		ICommand                    m_cmd_HolmiumOxideStartGMTst;
		ICommand                    m_cmd_HolmiumOxideSetFilterUV;
		ICommand                    m_cmd_HolmiumOxideSetFilterSO1;
		ICommand                    m_cmd_HolmiumOxideSetFilterStd1;
		/// <summary>
		/// Shares its target, Driver.Main.On_ScanBl, with the Intensity scan and the Calibration
		/// baseline scan.
		/// </summary>
		ICommand                    m_cmd_HolmiumOxideScanBaseline;
		ICommand                    m_cmd_HolmiumOxideScan;
		ICommand                    m_cmd_HolmiumOxideEnd;
		ICommand                    m_cmd_HolmiumOxideAbort;
		IIntProperty           m_prop_HolmiumOxideResult;
		IIntProperty           m_prop_HolmiumOxideStage;
//
//---------------------------------------------------
//  SecondOrderFilter
//---------------------------------------------------
//
		ICommand                    m_cmd_SecondOrderFilterStart;
		/// <summary>
		/// Forwards to Driver.Main.On_FMTst, the same handler the FilterMotor test uses for its own
		/// FMTst step.
		/// </summary>
		ICommand                    m_cmd_SecondOrderStartFMTst;
		ICommand                    m_cmd_SecondOrderSetFilterDark;
		ICommand                    m_cmd_SecondOrderSetFilterSO1;
		ICommand                    m_cmd_SecondOrderSetFilterSO2;
		ICommand                    m_cmd_SecondOrderSetFilterUV;
		ICommand                    m_cmd_SecondOrderFilterEnd;
		ICommand                    m_cmd_SecondOrderFilterAbort;
		IIntProperty           m_prop_SecondOrderFilterResult;
		IIntProperty           m_prop_SecondOrderFilterStage;
//
//---------------------------------------------------
//  FilterMotor
//---------------------------------------------------
//
		ICommand                    m_cmd_FilterMotorStart;
		/// <summary>
		/// FilterMotor step commands for calibration, test and check forward to On_FMCal, On_FMTst
		/// and On_FMChk on the main driver.
		/// </summary>
		ICommand                    m_cmd_FilterMotorStartFMCal;
		ICommand                    m_cmd_FilterMotorStartFMTst;
		ICommand                    m_cmd_FilterMotorStartFMChk;
		ICommand                    m_cmd_FilterMotorEnd;
		ICommand                    m_cmd_FilterMotorAbort;
		IIntProperty           m_prop_FilterMotorResult;
		IIntProperty           m_prop_FilterMotorStage;
//
//---------------------------------------------------
//  GratingMotor
//---------------------------------------------------
//
		ICommand                    m_cmd_GratingMotorStart;
		/// <summary>
		/// GratingMotor step commands forward to On_GMCal, On_GMChk and On_GMI on the main driver.
		/// </summary>
		ICommand                    m_cmd_GratingMotorStartGMCal;
		ICommand                    m_cmd_GratingMotorStartGMChk;
		ICommand                    m_cmd_GratingMotorStartGMI;
		ICommand                    m_cmd_GratingMotorEnd;
		ICommand                    m_cmd_GratingMotorAbort;
		IIntProperty           m_prop_GratingMotorResult;
		IIntProperty           m_prop_GratingMotorStage;
//
//---------------------------------------------------
//  Fan
//---------------------------------------------------
//
		ICommand                    m_cmd_FanStart;
		/// <summary>
		/// The Fan test has no step commands; only Start, End and Abort exist for it.
		/// </summary>
		ICommand                    m_cmd_FanEnd;
		ICommand                    m_cmd_FanAbort;
		IIntProperty           m_prop_FanResult;
		IIntProperty           m_prop_FanStage;
//
//---------------------------------------------------
//  Calibration
//---------------------------------------------------
//
		ICommand                    m_cmd_CalibrationStart;
		/// <summary>
		/// Calibration steps forward to On_GMUC, On_ScanBl and On_GMUCStore on the main driver.
		/// </summary>
		ICommand                    m_cmd_CalibrationStartGMUC;
		ICommand                    m_cmd_CalibrationScanBaseline;
		ICommand                    m_cmd_CalibrationStoreGMUC;
		ICommand                    m_cmd_CalibrationEnd;
		ICommand                    m_cmd_CalibrationAbort;
		IIntProperty           m_prop_CalibrationResult;
		IIntProperty           m_prop_CalibrationStage;
//
//---------------------------------------------------
//  DarkCurrent
//---------------------------------------------------
//
		ICommand                    m_cmd_DarkCurrentStart;
		/// <summary>
		/// Shares its target, Driver.Main.On_FMDark, with the SecondOrderFilter dark filter step.
		/// </summary>
		ICommand                    m_cmd_DarkCurrentFilterDark;
		ICommand                    m_cmd_DarkCurrentStartDcTest;
		ICommand                    m_cmd_DarkCurrentStartAdcTest;
		ICommand                    m_cmd_DarkCurrentEnd;
		ICommand                    m_cmd_DarkCurrentAbort;
		IIntProperty           m_prop_DarkCurrentResult;
		IIntProperty           m_prop_DarkCurrentStage;


		/// <summary>
		/// Stores the driver only; no DDK objects exist until Create is called.
		/// </summary>
		public VWD3000_Diagnostics( Driver driver ) {
			m_driver = driver;
		}


		/// <summary>
		/// Builds the diagnostics device, then the comment property, then for each test its
		/// commands, its Result property and its Stage property, wiring a handler to every command
		/// and to every property except the stages.
		/// </summary>
		public void Create( IDDK ddk, string deviceName ) {
			// m_dev must be assigned before any other step, because every later
			// Device.CreateCommand and Device.CreateProperty call reads it through the Device
			// property.
			m_dev = ddk.CreateDevice(
				   deviceName
				  ,Resources.hidDiagnostics
				  );
			// Makes the diagnostics device a child of the main driver's device, so Driver.Main
			// must already have created its device when Create runs.
			m_dev.SetOwner(Driver.Main.Device);
			// OnBroadcast is what resets stages on Reload and aborts running tests on StopRun;
			// without this subscription those broadcasts would leave stages unchanged.
			m_dev.OnBroadcast += new BroadcastEventHandler(OnBroadcast);
			// Every command and property below also gets AuditLevel.InternalInfo, matching the
			// device itself.
			m_dev.AuditLevel = AuditLevel.InternalInfo;

			// String type built with ddk.CreateString(256) and used only for the DiagnosticComment
			// property.
			ITypeString DiagnosticCommentType = ddk.CreateString(256);
			m_prop_DiagnosticComment = Device.CreateProperty(
				  "DiagnosticComment"
				, Resources.hidDiagnosticComment
				, DiagnosticCommentType
				);
			// The handler copies the written value back into the property through Update, which is
			// how the property keeps what a client wrote.
			m_prop_DiagnosticComment.OnSetProperty += new SetPropertyEventHandler(On_DiagnosticComment);
			m_prop_DiagnosticComment.AuditLevel = AuditLevel.InternalInfo;


//
//---------------------------------------------------
//  Intensity
//---------------------------------------------------
//
			m_cmd_IntensityStart = Device.CreateCommand(
				   "Intensity_StartTest"
				  ,Resources.hidIntensityStart

				  );
			// Start handler: audit marker reset, StartDiag, then Result and Stage set to Running.
			m_cmd_IntensityStart.OnCommand += new CommandEventHandler(On_IntensityStart);
			// The two attribute calls below tag this command as the start of a diagnostic run,
			// with a marker name string specific to this test.
			m_cmd_IntensityStart.AuditLevel = AuditLevel.InternalInfo;
			(m_cmd_IntensityStart as IAttributeDefinition).AddSmall(MarkerStartAttribute ,'\0');
			(m_cmd_IntensityStart as IAttributeDefinition).AddString(MarkerNameAttribute ,"UltiMate-3000-VWD-IntensityTest");

			// The step command below does nothing but check Driver.Main.DiagInProgress and forward
			// to Driver.Main.On_ScanBl.
			m_cmd_IntensityScan = Device.CreateCommand(
				   "Intensity_Scan"
				  ,Resources.hidIntensityScan

				  );
			m_cmd_IntensityScan.OnCommand += new CommandEventHandler(On_IntensityScan);
			m_cmd_IntensityScan.AuditLevel = AuditLevel.InternalInfo;

			// End does not check the stage or the diagnostic flag; it always reports
			// DiagnosisResult.Unknown, stops diagnostics and marks the stage Finished.
			m_cmd_IntensityEnd = Device.CreateCommand(
				   "Intensity_EndTest"
				  ,Resources.hidIntensityEnd

				  );
			m_cmd_IntensityEnd.OnCommand += new CommandEventHandler(On_IntensityEnd);
			m_cmd_IntensityEnd.AuditLevel = AuditLevel.InternalInfo;

			// Abort goes through AbortIntensity with bSignal true, so a client-triggered abort
			// also ends the diagnostic run, unlike a StopRun broadcast.
			m_cmd_IntensityAbort = Device.CreateCommand(
				   "Intensity_AbortTest"
				  ,Resources.hidIntensityAbort

				  );
			m_cmd_IntensityAbort.OnCommand += new CommandEventHandler(On_IntensityAbort);
			m_cmd_IntensityAbort.AuditLevel = AuditLevel.InternalInfo;


			// The result type is created once here and then reused as the value type of all eight
			// Result properties; its named values mirror TestResults one to one.
			ITypeInt   IntensityResultType = ddk.CreateInt(0,5);
			// Named values make the integers readable to clients; each name matches its
			// TestResults member and is cast to the same number.
			IntensityResultType.AddNamedValue("Unknown", (int) TestResults.Unknown);
			IntensityResultType.AddNamedValue("Running", (int) TestResults.Running);
			IntensityResultType.AddNamedValue("Success", (int) TestResults.Success);
			IntensityResultType.AddNamedValue("SuccessWithLimitation", (int) TestResults.SuccessWithLimitation);
			IntensityResultType.AddNamedValue("Failure", (int) TestResults.Failure);
			IntensityResultType.AddNamedValue("Aborted", (int) TestResults.Aborted);

			// Intensity_TestResult is the only property created from IntensityResultType under its
			// own test name; the other seven Result properties also use this type.
			m_prop_IntensityResult = Device.CreateProperty(
				  "Intensity_TestResult"
				, Resources.hidTestResult
				, IntensityResultType
				);
			// The set handler turns the incoming event into an int with Int32FromIntEventArgs and
			// stores it, so writing a result throws ArgumentException if no value arrives.
			m_prop_IntensityResult.OnSetProperty += new SetPropertyEventHandler(On_IntensityResult);
			m_prop_IntensityResult.AuditLevel = AuditLevel.InternalInfo;
			// 0 is TestResults.Unknown, the state before the first run.
			m_prop_IntensityResult.Update(0);

			// Each test gets its own stage type object, though all eight carry the same four named
			// values.
			ITypeInt   IntensityStageType = ddk.CreateInt(0,255);
			IntensityStageType.AddNamedValue("NotRunning", (int) IntensityStages.NotRunning);
			IntensityStageType.AddNamedValue("Running",    (int) IntensityStages.Running);
			IntensityStageType.AddNamedValue("Finished",   (int) IntensityStages.Finished);
			IntensityStageType.AddNamedValue("Aborted",    (int) IntensityStages.Aborted);
			// Stage property for Intensity; it starts at 0 and only Start, End, Abort and
			// OnBroadcast change it.
			m_prop_IntensityStage = Device.CreateProperty(
				  "Intensity_TestStage"
				, Resources.hidTestStage
				, IntensityStageType
				);
			// Unlike the result property, no OnSetProperty handler is attached here.
			m_prop_IntensityStage.AuditLevel = AuditLevel.InternalInfo;
			// 0 is NotRunning, which AbortIntensity treats as nothing to abort.
			m_prop_IntensityStage.Update(0);

//
//---------------------------------------------------
//  HolmiumOxide
//---------------------------------------------------
//
			m_cmd_HolmiumOxideStart = Device.CreateCommand(
				   "HolmiumOxide_StartTest"
				  ,Resources.hidHolmiumOxideStart

				  );
			// Same Start handling as Intensity, but writing to the HolmiumOxide result and stage.
			m_cmd_HolmiumOxideStart.OnCommand += new CommandEventHandler(On_HolmiumOxideStart);
			m_cmd_HolmiumOxideStart.AuditLevel = AuditLevel.InternalInfo;
			(m_cmd_HolmiumOxideStart as IAttributeDefinition).AddSmall(MarkerStartAttribute ,'\0');
			(m_cmd_HolmiumOxideStart as IAttributeDefinition).AddString(MarkerNameAttribute ,"UltiMate-3000-VWD-HolmiumOxideTest");

			// Each HolmiumOxide step command below forwards only while DiagInProgress is true,
			// otherwise it logs a warning and returns.
			m_cmd_HolmiumOxideStartGMTst = Device.CreateCommand(
				   "HolmiumOxide_StartGMTst"
				  ,Resources.hidHolmiumOxideStartGMTst

				  );
			m_cmd_HolmiumOxideStartGMTst.OnCommand += new CommandEventHandler(On_HolmiumOxideStartGMTst);
			m_cmd_HolmiumOxideStartGMTst.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_HolmiumOxideSetFilterUV = Device.CreateCommand(
				   "HolmiumOxide_SetFilterUV"
				  ,Resources.hidHolmiumOxideSetFilterUV

				  );
			m_cmd_HolmiumOxideSetFilterUV.OnCommand += new CommandEventHandler(On_HolmiumOxideSetFilterUV);
			m_cmd_HolmiumOxideSetFilterUV.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_HolmiumOxideSetFilterSO1 = Device.CreateCommand(
				   "HolmiumOxide_SetFilterSO1"
				  ,Resources.hidHolmiumOxideSetFilterSO1

				  );
			m_cmd_HolmiumOxideSetFilterSO1.OnCommand += new CommandEventHandler(On_HolmiumOxideSetFilterSO1);
			m_cmd_HolmiumOxideSetFilterSO1.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_HolmiumOxideSetFilterStd1 = Device.CreateCommand(
				   "HolmiumOxide_SetFilterStd1"
				  ,Resources.hidHolmiumOxideSetFilterStd1

				  );
			m_cmd_HolmiumOxideSetFilterStd1.OnCommand += new CommandEventHandler(On_HolmiumOxideSetFilterStd1);
			m_cmd_HolmiumOxideSetFilterStd1.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_HolmiumOxideScanBaseline = Device.CreateCommand(
				   "HolmiumOxide_ScanBaseline"
				  ,Resources.hidHolmiumOxideScanBaseline

				  );
			m_cmd_HolmiumOxideScanBaseline.OnCommand += new CommandEventHandler(On_HolmiumOxideScanBaseline);
			m_cmd_HolmiumOxideScanBaseline.AuditLevel = AuditLevel.InternalInfo;

			// Forwards to Driver.Main.On_ScanHo, the only scan target not shared with another
			// test.
			m_cmd_HolmiumOxideScan = Device.CreateCommand(
				   "HolmiumOxide_Scan"
				  ,Resources.hidHolmiumOxideScan

				  );
			m_cmd_HolmiumOxideScan.OnCommand += new CommandEventHandler(On_HolmiumOxideScan);
			m_cmd_HolmiumOxideScan.AuditLevel = AuditLevel.InternalInfo;

			// HolmiumOxide End follows the same unconditional sequence as Intensity End.
			m_cmd_HolmiumOxideEnd = Device.CreateCommand(
				   "HolmiumOxide_EndTest"
				  ,Resources.hidHolmiumOxideEnd

				  );
			m_cmd_HolmiumOxideEnd.OnCommand += new CommandEventHandler(On_HolmiumOxideEnd);
			m_cmd_HolmiumOxideEnd.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_HolmiumOxideAbort = Device.CreateCommand(
				   "HolmiumOxide_AbortTest"
				  ,Resources.hidHolmiumOxideAbort

				  );
			m_cmd_HolmiumOxideAbort.OnCommand += new CommandEventHandler(On_HolmiumOxideAbort);
			m_cmd_HolmiumOxideAbort.AuditLevel = AuditLevel.InternalInfo;


			// Reuses the result type built for Intensity, so the HolmiumOxide result allows the
			// same 0 to 5 values.
			m_prop_HolmiumOxideResult = Device.CreateProperty(
				  "HolmiumOxide_TestResult"
				, Resources.hidTestResult
				, IntensityResultType
				);
			m_prop_HolmiumOxideResult.OnSetProperty += new SetPropertyEventHandler(On_HolmiumOxideResult);
			m_prop_HolmiumOxideResult.AuditLevel = AuditLevel.InternalInfo;
			// Starts at Unknown so a client sees no outcome before the first Start.
			m_prop_HolmiumOxideResult.Update(0);

			// Stage type for HolmiumOxide, range 0 to 255 so 254 and 255 fit.
			ITypeInt   HolmiumOxideStageType = ddk.CreateInt(0,255);
			HolmiumOxideStageType.AddNamedValue("NotRunning", (int) HolmiumOxideStages.NotRunning);
			HolmiumOxideStageType.AddNamedValue("Running",    (int) HolmiumOxideStages.Running);
			HolmiumOxideStageType.AddNamedValue("Finished",   (int) HolmiumOxideStages.Finished);
			HolmiumOxideStageType.AddNamedValue("Aborted",    (int) HolmiumOxideStages.Aborted);
			m_prop_HolmiumOxideStage = Device.CreateProperty(
				  "HolmiumOxide_TestStage"
				, Resources.hidTestStage
				, HolmiumOxideStageType
				);
			m_prop_HolmiumOxideStage.AuditLevel = AuditLevel.InternalInfo;
			// Starts at NotRunning, which AbortHolmiumOxide skips.
			m_prop_HolmiumOxideStage.Update(0);

//
//---------------------------------------------------
//  SecondOrderFilter
//---------------------------------------------------
//
			m_cmd_SecondOrderFilterStart = Device.CreateCommand(
				   "SecondOrderFilter_StartTest"
				  ,Resources.hidSecondOrderFilterStart

				  );
			// SecondOrderFilter Start follows the same sequence, writing its own result and stage.
			m_cmd_SecondOrderFilterStart.OnCommand += new CommandEventHandler(On_SecondOrderFilterStart);
			m_cmd_SecondOrderFilterStart.AuditLevel = AuditLevel.InternalInfo;
			(m_cmd_SecondOrderFilterStart as IAttributeDefinition).AddSmall(MarkerStartAttribute ,'\0');
			(m_cmd_SecondOrderFilterStart as IAttributeDefinition).AddString(MarkerNameAttribute ,"UltiMate-3000-VWD-SecondOrderFilterTest");

			// The SecondOrderFilter step commands move the filter through test, dark, SO1, SO2 and
			// UV positions via the matching Driver.Main handlers.
			m_cmd_SecondOrderStartFMTst = Device.CreateCommand(
				   "SecondOrder_StartFMTst"
				  ,Resources.hidSecondOrderStartFMTst

				  );
			m_cmd_SecondOrderStartFMTst.OnCommand += new CommandEventHandler(On_SecondOrderStartFMTst);
			m_cmd_SecondOrderStartFMTst.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_SecondOrderSetFilterDark = Device.CreateCommand(
				   "SecondOrder_SetFilterDark"
				  ,Resources.hidSecondOrderSetFilterDark

				  );
			m_cmd_SecondOrderSetFilterDark.OnCommand += new CommandEventHandler(On_SecondOrderSetFilterDark);
			m_cmd_SecondOrderSetFilterDark.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_SecondOrderSetFilterSO1 = Device.CreateCommand(
				   "SecondOrder_SetFilterSO1"
				  ,Resources.hidSecondOrderSetFilterSO1

				  );
			m_cmd_SecondOrderSetFilterSO1.OnCommand += new CommandEventHandler(On_SecondOrderSetFilterSO1);
			m_cmd_SecondOrderSetFilterSO1.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_SecondOrderSetFilterSO2 = Device.CreateCommand(
				   "SecondOrder_SetFilterSO2"
				  ,Resources.hidSecondOrderSetFilterSO2

				  );
			m_cmd_SecondOrderSetFilterSO2.OnCommand += new CommandEventHandler(On_SecondOrderSetFilterSO2);
			m_cmd_SecondOrderSetFilterSO2.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_SecondOrderSetFilterUV = Device.CreateCommand(
				   "SecondOrder_SetFilterUV"
				  ,Resources.hidSecondOrderSetFilterUV

				  );
			m_cmd_SecondOrderSetFilterUV.OnCommand += new CommandEventHandler(On_SecondOrderSetFilterUV);
			m_cmd_SecondOrderSetFilterUV.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_SecondOrderFilterEnd = Device.CreateCommand(
				   "SecondOrderFilter_EndTest"
				  ,Resources.hidSecondOrderFilterEnd

				  );
			m_cmd_SecondOrderFilterEnd.OnCommand += new CommandEventHandler(On_SecondOrderFilterEnd);
			m_cmd_SecondOrderFilterEnd.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_SecondOrderFilterAbort = Device.CreateCommand(
				   "SecondOrderFilter_AbortTest"
				  ,Resources.hidSecondOrderFilterAbort

				  );
			m_cmd_SecondOrderFilterAbort.OnCommand += new CommandEventHandler(On_SecondOrderFilterAbort);
			m_cmd_SecondOrderFilterAbort.AuditLevel = AuditLevel.InternalInfo;


			// Third Result property built from the shared result type.
			m_prop_SecondOrderFilterResult = Device.CreateProperty(
				  "SecondOrderFilter_TestResult"
				, Resources.hidTestResult
				, IntensityResultType
				);
			m_prop_SecondOrderFilterResult.OnSetProperty += new SetPropertyEventHandler(On_SecondOrderFilterResult);
			m_prop_SecondOrderFilterResult.AuditLevel = AuditLevel.InternalInfo;
			m_prop_SecondOrderFilterResult.Update(0);

			ITypeInt   SecondOrderFilterStageType = ddk.CreateInt(0,255);
			SecondOrderFilterStageType.AddNamedValue("NotRunning", (int) SecondOrderFilterStages.NotRunning);
			SecondOrderFilterStageType.AddNamedValue("Running",    (int) SecondOrderFilterStages.Running);
			SecondOrderFilterStageType.AddNamedValue("Finished",   (int) SecondOrderFilterStages.Finished);
			SecondOrderFilterStageType.AddNamedValue("Aborted",    (int) SecondOrderFilterStages.Aborted);
			m_prop_SecondOrderFilterStage = Device.CreateProperty(
				  "SecondOrderFilter_TestStage"
				, Resources.hidTestStage
				, SecondOrderFilterStageType
				);
			m_prop_SecondOrderFilterStage.AuditLevel = AuditLevel.InternalInfo;
			m_prop_SecondOrderFilterStage.Update(0);

//
//---------------------------------------------------
//  FilterMotor
//---------------------------------------------------
//
			m_cmd_FilterMotorStart = Device.CreateCommand(
				   "FilterMotor_StartTest"
				  ,Resources.hidFilterMotorStart

				  );
			// FilterMotor Start, same sequence as the others.
			m_cmd_FilterMotorStart.OnCommand += new CommandEventHandler(On_FilterMotorStart);
			m_cmd_FilterMotorStart.AuditLevel = AuditLevel.InternalInfo;
			(m_cmd_FilterMotorStart as IAttributeDefinition).AddSmall(MarkerStartAttribute ,'\0');
			(m_cmd_FilterMotorStart as IAttributeDefinition).AddString(MarkerNameAttribute ,"UltiMate-3000-VWD-FilterMotorTest");

			// The three FilterMotor steps are created in the order Cal, Tst, Chk; the handler
			// methods are declared in the order Tst, Chk, Cal, which makes no difference to the
			// wiring.
			m_cmd_FilterMotorStartFMCal = Device.CreateCommand(
				   "FilterMotor_StartFMCal"
				  ,Resources.hidFilterMotorStartFMCal

				  );
			m_cmd_FilterMotorStartFMCal.OnCommand += new CommandEventHandler(On_FilterMotorStartFMCal);
			m_cmd_FilterMotorStartFMCal.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_FilterMotorStartFMTst = Device.CreateCommand(
				   "FilterMotor_StartFMTst"
				  ,Resources.hidFilterMotorStartFMTst

				  );
			m_cmd_FilterMotorStartFMTst.OnCommand += new CommandEventHandler(On_FilterMotorStartFMTst);
			m_cmd_FilterMotorStartFMTst.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_FilterMotorStartFMChk = Device.CreateCommand(
				   "FilterMotor_StartFMChk"
				  ,Resources.hidFilterMotorStartFMChk

				  );
			m_cmd_FilterMotorStartFMChk.OnCommand += new CommandEventHandler(On_FilterMotorStartFMChk);
			m_cmd_FilterMotorStartFMChk.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_FilterMotorEnd = Device.CreateCommand(
				   "FilterMotor_EndTest"
				  ,Resources.hidFilterMotorEnd

				  );
			m_cmd_FilterMotorEnd.OnCommand += new CommandEventHandler(On_FilterMotorEnd);
			m_cmd_FilterMotorEnd.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_FilterMotorAbort = Device.CreateCommand(
				   "FilterMotor_AbortTest"
				  ,Resources.hidFilterMotorAbort

				  );
			m_cmd_FilterMotorAbort.OnCommand += new CommandEventHandler(On_FilterMotorAbort);
			m_cmd_FilterMotorAbort.AuditLevel = AuditLevel.InternalInfo;


			// FilterMotor result, again built from the shared 0 to 5 result type.
			m_prop_FilterMotorResult = Device.CreateProperty(
				  "FilterMotor_TestResult"
				, Resources.hidTestResult
				, IntensityResultType
				);
			m_prop_FilterMotorResult.OnSetProperty += new SetPropertyEventHandler(On_FilterMotorResult);
			m_prop_FilterMotorResult.AuditLevel = AuditLevel.InternalInfo;
			m_prop_FilterMotorResult.Update(0);

			ITypeInt   FilterMotorStageType = ddk.CreateInt(0,255);
			FilterMotorStageType.AddNamedValue("NotRunning", (int) FilterMotorStages.NotRunning);
			FilterMotorStageType.AddNamedValue("Running",    (int) FilterMotorStages.Running);
			FilterMotorStageType.AddNamedValue("Finished",   (int) FilterMotorStages.Finished);
			FilterMotorStageType.AddNamedValue("Aborted",    (int) FilterMotorStages.Aborted);
			m_prop_FilterMotorStage = Device.CreateProperty(
				  "FilterMotor_TestStage"
				, Resources.hidTestStage
				, FilterMotorStageType
				);
			m_prop_FilterMotorStage.AuditLevel = AuditLevel.InternalInfo;
			m_prop_FilterMotorStage.Update(0);

//
//---------------------------------------------------
//  GratingMotor
//---------------------------------------------------
//
			m_cmd_GratingMotorStart = Device.CreateCommand(
				   "GratingMotor_StartTest"
				  ,Resources.hidGratingMotorStart

				  );
			// GratingMotor Start, same sequence as the others.
			m_cmd_GratingMotorStart.OnCommand += new CommandEventHandler(On_GratingMotorStart);
			m_cmd_GratingMotorStart.AuditLevel = AuditLevel.InternalInfo;
			(m_cmd_GratingMotorStart as IAttributeDefinition).AddSmall(MarkerStartAttribute ,'\0');
			(m_cmd_GratingMotorStart as IAttributeDefinition).AddString(MarkerNameAttribute ,"UltiMate-3000-VWD-GratingMotorTest");

			m_cmd_GratingMotorStartGMCal = Device.CreateCommand(
				   "GratingMotor_StartGMCal"
				  ,Resources.hidGratingMotorStartGMCal

				  );
			m_cmd_GratingMotorStartGMCal.OnCommand += new CommandEventHandler(On_GratingMotorStartGMCal);
			m_cmd_GratingMotorStartGMCal.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_GratingMotorStartGMChk = Device.CreateCommand(
				   "GratingMotor_StartGMChk"
				  ,Resources.hidGratingMotorStartGMChk

				  );
			m_cmd_GratingMotorStartGMChk.OnCommand += new CommandEventHandler(On_GratingMotorStartGMChk);
			m_cmd_GratingMotorStartGMChk.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_GratingMotorStartGMI = Device.CreateCommand(
				   "GratingMotor_StartGMI"
				  ,Resources.hidGratingMotorStartGMI

				  );
			m_cmd_GratingMotorStartGMI.OnCommand += new CommandEventHandler(On_GratingMotorStartGMI);
			m_cmd_GratingMotorStartGMI.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_GratingMotorEnd = Device.CreateCommand(
				   "GratingMotor_EndTest"
				  ,Resources.hidGratingMotorEnd

				  );
			m_cmd_GratingMotorEnd.OnCommand += new CommandEventHandler(On_GratingMotorEnd);
			m_cmd_GratingMotorEnd.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_GratingMotorAbort = Device.CreateCommand(
				   "GratingMotor_AbortTest"
				  ,Resources.hidGratingMotorAbort

				  );
			m_cmd_GratingMotorAbort.OnCommand += new CommandEventHandler(On_GratingMotorAbort);
			m_cmd_GratingMotorAbort.AuditLevel = AuditLevel.InternalInfo;


			// GratingMotor result, built from the shared result type.
			m_prop_GratingMotorResult = Device.CreateProperty(
				  "GratingMotor_TestResult"
				, Resources.hidTestResult
				, IntensityResultType
				);
			m_prop_GratingMotorResult.OnSetProperty += new SetPropertyEventHandler(On_GratingMotorResult);
			m_prop_GratingMotorResult.AuditLevel = AuditLevel.InternalInfo;
			m_prop_GratingMotorResult.Update(0);

			ITypeInt   GratingMotorStageType = ddk.CreateInt(0,255);
			GratingMotorStageType.AddNamedValue("NotRunning", (int) GratingMotorStages.NotRunning);
			GratingMotorStageType.AddNamedValue("Running",    (int) GratingMotorStages.Running);
			GratingMotorStageType.AddNamedValue("Finished",   (int) GratingMotorStages.Finished);
			GratingMotorStageType.AddNamedValue("Aborted",    (int) GratingMotorStages.Aborted);
			m_prop_GratingMotorStage = Device.CreateProperty(
				  "GratingMotor_TestStage"
				, Resources.hidTestStage
				, GratingMotorStageType
				);
			m_prop_GratingMotorStage.AuditLevel = AuditLevel.InternalInfo;
			m_prop_GratingMotorStage.Update(0);

//
//---------------------------------------------------
//  Fan
//---------------------------------------------------
//
			m_cmd_FanStart = Device.CreateCommand(
				   "Fan_StartTest"
				  ,Resources.hidFanStart

				  );
			// Fan Start, same sequence as the others; the Fan test has nothing between Start and
			// End except what the main driver does while diagnostics are active.
			m_cmd_FanStart.OnCommand += new CommandEventHandler(On_FanStart);
			m_cmd_FanStart.AuditLevel = AuditLevel.InternalInfo;
			(m_cmd_FanStart as IAttributeDefinition).AddSmall(MarkerStartAttribute ,'\0');
			(m_cmd_FanStart as IAttributeDefinition).AddString(MarkerNameAttribute ,"UltiMate-3000-VWD-FanTest");

			// With no step commands, Fan End is the next command a client can usefully send after
			// Start.
			m_cmd_FanEnd = Device.CreateCommand(
				   "Fan_EndTest"
				  ,Resources.hidFanEnd

				  );
			m_cmd_FanEnd.OnCommand += new CommandEventHandler(On_FanEnd);
			m_cmd_FanEnd.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_FanAbort = Device.CreateCommand(
				   "Fan_AbortTest"
				  ,Resources.hidFanAbort

				  );
			m_cmd_FanAbort.OnCommand += new CommandEventHandler(On_FanAbort);
			m_cmd_FanAbort.AuditLevel = AuditLevel.InternalInfo;


			// Fan result, built from the shared result type.
			m_prop_FanResult = Device.CreateProperty(
				  "Fan_TestResult"
				, Resources.hidTestResult
				, IntensityResultType
				);
			m_prop_FanResult.OnSetProperty += new SetPropertyEventHandler(On_FanResult);
			m_prop_FanResult.AuditLevel = AuditLevel.InternalInfo;
			m_prop_FanResult.Update(0);

			// Fan stage type, same four named values as the others.
			ITypeInt   FanStageType = ddk.CreateInt(0,255);
			FanStageType.AddNamedValue("NotRunning", (int) FanStages.NotRunning);
			FanStageType.AddNamedValue("Running",    (int) FanStages.Running);
			FanStageType.AddNamedValue("Finished",   (int) FanStages.Finished);
			FanStageType.AddNamedValue("Aborted",    (int) FanStages.Aborted);
			m_prop_FanStage = Device.CreateProperty(
				  "Fan_TestStage"
				, Resources.hidTestStage
				, FanStageType
				);
			m_prop_FanStage.AuditLevel = AuditLevel.InternalInfo;
			m_prop_FanStage.Update(0);

//
//---------------------------------------------------
//  Calibration
//---------------------------------------------------
//
			m_cmd_CalibrationStart = Device.CreateCommand(
				   "Calibration_StartTest"
				  ,Resources.hidCalibrationStart

				  );
			// Calibration Start, same sequence as the others.
			m_cmd_CalibrationStart.OnCommand += new CommandEventHandler(On_CalibrationStart);
			m_cmd_CalibrationStart.AuditLevel = AuditLevel.InternalInfo;
			(m_cmd_CalibrationStart as IAttributeDefinition).AddSmall(MarkerStartAttribute ,'\0');
			(m_cmd_CalibrationStart as IAttributeDefinition).AddString(MarkerNameAttribute ,"UltiMate-3000-VWD-CalibrationTest");

			m_cmd_CalibrationStartGMUC = Device.CreateCommand(
				   "Calibration_StartGMUC"
				  ,Resources.hidCalibrationStartGMUC

				  );
			m_cmd_CalibrationStartGMUC.OnCommand += new CommandEventHandler(On_CalibrationStartGMUC);
			m_cmd_CalibrationStartGMUC.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_CalibrationScanBaseline = Device.CreateCommand(
				   "Calibration_ScanBaseline"
				  ,Resources.hidCalibrationScanBaseline

				  );
			m_cmd_CalibrationScanBaseline.OnCommand += new CommandEventHandler(On_CalibrationScanBaseline);
			m_cmd_CalibrationScanBaseline.AuditLevel = AuditLevel.InternalInfo;

			// Store step created after the baseline scan step; the handlers do not enforce any
			// order between StartGMUC, ScanBaseline and StoreGMUC.
			m_cmd_CalibrationStoreGMUC = Device.CreateCommand(
				   "Calibration_StoreGMUC"
				  ,Resources.hidCalibrationStoreGMUC

				  );
			m_cmd_CalibrationStoreGMUC.OnCommand += new CommandEventHandler(On_CalibrationStoreGMUC);
			m_cmd_CalibrationStoreGMUC.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_CalibrationEnd = Device.CreateCommand(
				   "Calibration_EndTest"
				  ,Resources.hidCalibrationEnd

				  );
			m_cmd_CalibrationEnd.OnCommand += new CommandEventHandler(On_CalibrationEnd);
			m_cmd_CalibrationEnd.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_CalibrationAbort = Device.CreateCommand(
				   "Calibration_AbortTest"
				  ,Resources.hidCalibrationAbort

				  );
			m_cmd_CalibrationAbort.OnCommand += new CommandEventHandler(On_CalibrationAbort);
			m_cmd_CalibrationAbort.AuditLevel = AuditLevel.InternalInfo;


			m_prop_CalibrationResult = Device.CreateProperty(
				  "Calibration_TestResult"
				, Resources.hidTestResult
				, IntensityResultType
				);
			m_prop_CalibrationResult.OnSetProperty += new SetPropertyEventHandler(On_CalibrationResult);
			m_prop_CalibrationResult.AuditLevel = AuditLevel.InternalInfo;
			m_prop_CalibrationResult.Update(0);

			// Calibration stage type, same four named values as the others.
			ITypeInt   CalibrationStageType = ddk.CreateInt(0,255);
			CalibrationStageType.AddNamedValue("NotRunning", (int) CalibrationStages.NotRunning);
			CalibrationStageType.AddNamedValue("Running",    (int) CalibrationStages.Running);
			CalibrationStageType.AddNamedValue("Finished",   (int) CalibrationStages.Finished);
			CalibrationStageType.AddNamedValue("Aborted",    (int) CalibrationStages.Aborted);
			m_prop_CalibrationStage = Device.CreateProperty(
				  "Calibration_TestStage"
				, Resources.hidTestStage
				, CalibrationStageType
				);
			m_prop_CalibrationStage.AuditLevel = AuditLevel.InternalInfo;
			m_prop_CalibrationStage.Update(0);

//
//---------------------------------------------------
//  DarkCurrent
//---------------------------------------------------
//
			m_cmd_DarkCurrentStart = Device.CreateCommand(
				   "DarkCurrent_StartTest"
				  ,Resources.hidDarkCurrentStart

				  );
			// DarkCurrent Start, the last of the eight with the same sequence.
			m_cmd_DarkCurrentStart.OnCommand += new CommandEventHandler(On_DarkCurrentStart);
			m_cmd_DarkCurrentStart.AuditLevel = AuditLevel.InternalInfo;
			(m_cmd_DarkCurrentStart as IAttributeDefinition).AddSmall(MarkerStartAttribute ,'\0');
			(m_cmd_DarkCurrentStart as IAttributeDefinition).AddString(MarkerNameAttribute ,"UltiMate-3000-VWD-DarkCurrentTest");

			// DarkCurrent steps set the dark filter and start the DC and ADC tests through
			// On_FMDark, On_RDSDC and On_ADCTest.
			m_cmd_DarkCurrentFilterDark = Device.CreateCommand(
				   "DarkCurrent_FilterDark"
				,Resources.hidDarkCurrentFilterDark

				  );
			m_cmd_DarkCurrentFilterDark.OnCommand += new CommandEventHandler(On_DarkCurrentFilterDark);
			m_cmd_DarkCurrentFilterDark.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_DarkCurrentStartDcTest = Device.CreateCommand(
				   "DarkCurrent_StartDcTest"
				  ,Resources.hidDarkCurrentStartDcTest

				  );
			m_cmd_DarkCurrentStartDcTest.OnCommand += new CommandEventHandler(On_DarkCurrentStartDcTest);
			m_cmd_DarkCurrentStartDcTest.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_DarkCurrentStartAdcTest = Device.CreateCommand(
				   "DarkCurrent_StartAdcTest"
				  ,Resources.hidDarkCurrentStartAdcTest

				  );
			m_cmd_DarkCurrentStartAdcTest.OnCommand += new CommandEventHandler(On_DarkCurrentStartAdcTest);
			m_cmd_DarkCurrentStartAdcTest.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_DarkCurrentEnd = Device.CreateCommand(
				   "DarkCurrent_EndTest"
				  ,Resources.hidDarkCurrentEnd

				  );
			m_cmd_DarkCurrentEnd.OnCommand += new CommandEventHandler(On_DarkCurrentEnd);
			m_cmd_DarkCurrentEnd.AuditLevel = AuditLevel.InternalInfo;

			m_cmd_DarkCurrentAbort = Device.CreateCommand(
				   "DarkCurrent_AbortTest"
				  ,Resources.hidDarkCurrentAbort

				  );
			m_cmd_DarkCurrentAbort.OnCommand += new CommandEventHandler(On_DarkCurrentAbort);
			m_cmd_DarkCurrentAbort.AuditLevel = AuditLevel.InternalInfo;


			// Eighth and last Result property built from the shared result type.
			m_prop_DarkCurrentResult = Device.CreateProperty(
				  "DarkCurrent_TestResult"
				, Resources.hidTestResult
				, IntensityResultType
				);
			m_prop_DarkCurrentResult.OnSetProperty += new SetPropertyEventHandler(On_DarkCurrentResult);
			m_prop_DarkCurrentResult.AuditLevel = AuditLevel.InternalInfo;
			m_prop_DarkCurrentResult.Update(0);

			// DarkCurrent stage type; after this the device holds every command and property the
			// handlers below rely on.
			ITypeInt   DarkCurrentStageType = ddk.CreateInt(0,255);
			DarkCurrentStageType.AddNamedValue("NotRunning", (int) DarkCurrentStages.NotRunning);
			DarkCurrentStageType.AddNamedValue("Running",    (int) DarkCurrentStages.Running);
			DarkCurrentStageType.AddNamedValue("Finished",   (int) DarkCurrentStages.Finished);
			DarkCurrentStageType.AddNamedValue("Aborted",    (int) DarkCurrentStages.Aborted);
			m_prop_DarkCurrentStage = Device.CreateProperty(
				  "DarkCurrent_TestStage"
				, Resources.hidTestStage
				, DarkCurrentStageType
				);
			m_prop_DarkCurrentStage.AuditLevel = AuditLevel.InternalInfo;
			m_prop_DarkCurrentStage.Update(0);
		}

		/// <summary>
		/// Each Start handler passes "{clearallmarkers}" here; the text goes to the audit log with
		/// a fixed prefix.
		/// </summary>
		void WriteDiagnosticMarkerToAudit(string markerDescription) {
			// Logged at InternalInfo, the same level as the device and its commands.
			m_dev.AuditMessage(AuditLevel.InternalInfo, "diagnostic marker: " + markerDescription);
		}

		/// <summary>
		/// Logs the result, then passes it to the DDK through the device's IDiagnostics interface;
		/// End handlers pass Unknown and Abort routines pass Aborted.
		/// </summary>
		void EndDiagnosticRun(DiagnosisResult result) {
			// The message text includes the enum value's name, for example "ending diagnostic run:
			// Aborted".
			m_dev.AuditMessage(AuditLevel.InternalInfo, "ending diagnostic run: " + result);
			(Device as IDiagnostics).EndDiagnosticRun(result);
		}

		/// <summary>
		/// Returns m_dev, so it is null until Create has run.
		/// </summary>
		internal IDevice Device {
			get {return m_dev;}
		}

		/// <summary>
		/// Returns the driver given to the constructor.
		/// </summary>
		internal Driver Driver {
			get {return m_driver;}
		}

		/// <summary>
		/// Delegates to the main driver, whose DiagInProgress flag then gates all step commands of
		/// all eight tests.
		/// </summary>
		internal void StartDiag(){
			Driver.Main.StartDiag();
		}

		/// <summary>
		/// Delegates to the main driver; called by End, Abort and the Reload broadcast.
		/// </summary>
		void StopDiag(){
			Driver.Main.StopDiag();
		}

		/// <summary>
		/// Stores the written string as the comment; StringFromStringEventArgs throws
		/// ArgumentException if the new value is null.
		/// </summary>
		void On_DiagnosticComment(SetPropertyEventArgs e){
			// Update is what makes the written value visible, since the handler alone does not
			// change the property.
			m_prop_DiagnosticComment.Update(StringFromStringEventArgs(e));
		}

//
//---------------------------------------------------
//  Intensity
//---------------------------------------------------
//
		void On_IntensityStart(CommandEventArgs e){
			// The marker reset is written before StartDiag, so it precedes anything the main
			// driver logs for this run.
			WriteDiagnosticMarkerToAudit("{clearallmarkers}");

			// Sets the shared diagnostic mode on the main driver; from here on, step commands of
			// any test pass their DiagInProgress gate, not only Intensity's.
			StartDiag();
			// Result becomes Running (1) even if an earlier run left it at Aborted or a
			// client-written outcome.
			m_prop_IntensityResult.Update((int) TestResults.Running);
			// Stage becomes Running (1), the only value from which AbortIntensity actually aborts.
			m_prop_IntensityStage.Update((int) IntensityStages.Running);
		}

		/// <summary>
		/// Gate then forward: with DiagInProgress false the command only logs a warning and the
		/// scan is not started.
		/// </summary>
		void On_IntensityScan(CommandEventArgs e) {
			// The flag lives on Driver.Main and is not tied to which test called Start, so this
			// check passes for any active test.
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// The CommandEventArgs are handed on unchanged to the main driver's handler.
			Driver.Main.On_ScanBl( e);
		}

		/// <summary>
		/// Runs regardless of the current stage, so End after Abort still reports Unknown and moves
		/// the stage from Aborted to Finished.
		/// </summary>
		void On_IntensityEnd(CommandEventArgs e){
			// The run is ended before StopDiag here, the reverse of the order in AbortIntensity.
			EndDiagnosticRun(DiagnosisResult.Unknown);

			// Leaves diagnostic mode, after which step commands of every test are rejected with a
			// warning.
			StopDiag();

			// The result property is not touched, so it stays at Running unless a client has
			// written an outcome through its set handler.
			m_prop_IntensityStage.Update((int) IntensityStages.Finished);
		}

		/// <summary>
		/// bSignal true makes AbortIntensity also end the diagnostic run with
		/// DiagnosisResult.Aborted.
		/// </summary>
		void On_IntensityAbort(CommandEventArgs e){
			AbortIntensity(true);
		}

		/// <summary>
		/// Stores a result written by a client; this is how Success, SuccessWithLimitation or
		/// Failure get set.
		/// </summary>
		void On_IntensityResult(SetPropertyEventArgs e) {
			// Throws ArgumentException through Int32FromIntEventArgs when the event carries no
			// value, leaving the result unchanged.
			m_prop_IntensityResult.Update(Int32FromIntEventArgs(e));
		}

		/// <summary>
		/// Aborts only a running test; bSignal decides whether the DDK diagnostic run is ended too,
		/// true from the Abort command and false from a StopRun broadcast.
		/// </summary>
		void AbortIntensity(bool bSignal){
			// Stage 0 means the test never started, so there is nothing to stop.
			if( 0 == m_prop_IntensityStage.Value) return;
			// A test that already reached Finished is not turned into Aborted.
			if( (int)IntensityStages.Finished == m_prop_IntensityStage.Value) return;
			if( (int)IntensityStages.Aborted == m_prop_IntensityStage.Value) return;

			// StopDiag comes first, so the main driver leaves diagnostic mode before the
			// properties change.
			StopDiag();

			// Example: with stage 1 the result goes to 5 (Aborted) and the stage below to 255; a
			// later call then returns at the Aborted check.
			m_prop_IntensityResult.Update((int) TestResults.Aborted);
			m_prop_IntensityStage.Update((int) IntensityStages.Aborted);

			// Skipped for StopRun broadcasts, which pass false.
			if(bSignal == true) {
				EndDiagnosticRun(DiagnosisResult.Aborted);
			}
		}
//
//---------------------------------------------------
//  HolmiumOxide
//---------------------------------------------------
//
		void On_HolmiumOxideStart(CommandEventArgs e){
			// Start of HolmiumOxide: same marker, StartDiag and Running updates as Intensity.
			WriteDiagnosticMarkerToAudit("{clearallmarkers}");

			StartDiag();
			m_prop_HolmiumOxideResult.Update((int) TestResults.Running);
			m_prop_HolmiumOxideStage.Update((int) HolmiumOxideStages.Running);
		}

		/// <summary>
		/// Each HolmiumOxide step handler below follows the gate-then-forward pattern of
		/// On_IntensityScan.
		/// </summary>
		void On_HolmiumOxideStartGMTst(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// Forwards to On_GMTst on the main driver.
			Driver.Main.On_GMTst( e);
		}

		void On_HolmiumOxideSetFilterUV(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// On_FMUV is also the target of the SecondOrderFilter UV step.
			Driver.Main.On_FMUV( e);
		}

		void On_HolmiumOxideSetFilterSO1(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_FMSO1( e);
		}

		void On_HolmiumOxideSetFilterStd1(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_FMStd1( e);
		}

		void On_HolmiumOxideScanBaseline(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// Same On_ScanBl target as the Intensity scan and the Calibration baseline.
			Driver.Main.On_ScanBl( e);
		}

		void On_HolmiumOxideScan(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// On_ScanHo is used only by this test.
			Driver.Main.On_ScanHo( e);
		}

		/// <summary>
		/// Same unconditional End sequence as Intensity, applied to the HolmiumOxide stage.
		/// </summary>
		void On_HolmiumOxideEnd(CommandEventArgs e){
			EndDiagnosticRun(DiagnosisResult.Unknown);

			StopDiag();

			m_prop_HolmiumOxideStage.Update((int) HolmiumOxideStages.Finished);
		}

		void On_HolmiumOxideAbort(CommandEventArgs e){
			AbortHolmiumOxide(true);
		}

		void On_HolmiumOxideResult(SetPropertyEventArgs e) {
			m_prop_HolmiumOxideResult.Update(Int32FromIntEventArgs(e));
		}

		/// <summary>
		/// Same guard and order as AbortIntensity, applied to the HolmiumOxide properties.
		/// </summary>
		void AbortHolmiumOxide(bool bSignal){
			if( 0 == m_prop_HolmiumOxideStage.Value) return;
			if( (int)HolmiumOxideStages.Finished == m_prop_HolmiumOxideStage.Value) return;
			if( (int)HolmiumOxideStages.Aborted == m_prop_HolmiumOxideStage.Value) return;

			StopDiag();

			m_prop_HolmiumOxideResult.Update((int) TestResults.Aborted);
			m_prop_HolmiumOxideStage.Update((int) HolmiumOxideStages.Aborted);

			if(bSignal == true) {
				EndDiagnosticRun(DiagnosisResult.Aborted);
			}
		}
//
//---------------------------------------------------
//  SecondOrderFilter
//---------------------------------------------------
//
		void On_SecondOrderFilterStart(CommandEventArgs e){
			WriteDiagnosticMarkerToAudit("{clearallmarkers}");

			StartDiag();
			m_prop_SecondOrderFilterResult.Update((int) TestResults.Running);
			m_prop_SecondOrderFilterStage.Update((int) SecondOrderFilterStages.Running);
		}

		/// <summary>
		/// SecondOrderFilter step handlers use the same gate; none of them checks the
		/// SecondOrderFilter stage itself.
		/// </summary>
		void On_SecondOrderStartFMTst(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_FMTst( e);
		}

		void On_SecondOrderSetFilterDark(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// On_FMDark is also the target of the DarkCurrent dark filter step.
			Driver.Main.On_FMDark( e);
		}

		void On_SecondOrderSetFilterSO1(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_FMSO1( e);
		}

		void On_SecondOrderSetFilterSO2(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// On_FMSO2 is used only by this test.
			Driver.Main.On_FMSO2( e);
		}

		void On_SecondOrderSetFilterUV(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_FMUV( e);
		}

		/// <summary>
		/// Same unconditional End sequence, applied to the SecondOrderFilter stage.
		/// </summary>
		void On_SecondOrderFilterEnd(CommandEventArgs e){
			EndDiagnosticRun(DiagnosisResult.Unknown);

			StopDiag();

			m_prop_SecondOrderFilterStage.Update((int) SecondOrderFilterStages.Finished);
		}

		void On_SecondOrderFilterAbort(CommandEventArgs e){
			AbortSecondOrderFilter(true);
		}

		void On_SecondOrderFilterResult(SetPropertyEventArgs e) {
			m_prop_SecondOrderFilterResult.Update(Int32FromIntEventArgs(e));
		}

		/// <summary>
		/// Same guard and order as AbortIntensity, applied to the SecondOrderFilter properties.
		/// </summary>
		void AbortSecondOrderFilter(bool bSignal){
			if( 0 == m_prop_SecondOrderFilterStage.Value) return;
			if( (int)SecondOrderFilterStages.Finished == m_prop_SecondOrderFilterStage.Value) return;
			if( (int)SecondOrderFilterStages.Aborted == m_prop_SecondOrderFilterStage.Value) return;

			StopDiag();

			m_prop_SecondOrderFilterResult.Update((int) TestResults.Aborted);
			m_prop_SecondOrderFilterStage.Update((int) SecondOrderFilterStages.Aborted);

			if(bSignal == true) {
				EndDiagnosticRun(DiagnosisResult.Aborted);
			}
		}
//
//---------------------------------------------------
//  FilterMotor
//---------------------------------------------------
//
		void On_FilterMotorStart(CommandEventArgs e){
			WriteDiagnosticMarkerToAudit("{clearallmarkers}");

			StartDiag();
			m_prop_FilterMotorResult.Update((int) TestResults.Running);
			m_prop_FilterMotorStage.Update((int) FilterMotorStages.Running);
		}

		/// <summary>
		/// On_FMTst is shared with the SecondOrderFilter test.
		/// </summary>
		void On_FilterMotorStartFMTst(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_FMTst( e);
		}

		void On_FilterMotorStartFMChk(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_FMChk( e);
		}

		void On_FilterMotorStartFMCal(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// Forwards filter motor calibration to the main driver once the gate passes.
			Driver.Main.On_FMCal( e);
		}

		void On_FilterMotorEnd(CommandEventArgs e){
			EndDiagnosticRun(DiagnosisResult.Unknown);

			StopDiag();

			m_prop_FilterMotorStage.Update((int) FilterMotorStages.Finished);
		}

		void On_FilterMotorAbort(CommandEventArgs e){
			AbortFilterMotor(true);
		}

		void On_FilterMotorResult(SetPropertyEventArgs e) {
			m_prop_FilterMotorResult.Update(Int32FromIntEventArgs(e));
		}

		/// <summary>
		/// Same guard and order as AbortIntensity, applied to the FilterMotor properties.
		/// </summary>
		void AbortFilterMotor(bool bSignal){
			if( 0 == m_prop_FilterMotorStage.Value) return;
			if( (int)FilterMotorStages.Finished == m_prop_FilterMotorStage.Value) return;
			if( (int)FilterMotorStages.Aborted == m_prop_FilterMotorStage.Value) return;

			StopDiag();

			m_prop_FilterMotorResult.Update((int) TestResults.Aborted);
			m_prop_FilterMotorStage.Update((int) FilterMotorStages.Aborted);

			if(bSignal == true) {
				EndDiagnosticRun(DiagnosisResult.Aborted);
			}
		}
//
//---------------------------------------------------
//  GratingMotor
//---------------------------------------------------
//
		void On_GratingMotorStart(CommandEventArgs e){
			WriteDiagnosticMarkerToAudit("{clearallmarkers}");

			StartDiag();
			m_prop_GratingMotorResult.Update((int) TestResults.Running);
			m_prop_GratingMotorStage.Update((int) GratingMotorStages.Running);
		}

		/// <summary>
		/// GratingMotor steps follow the same gate-then-forward pattern.
		/// </summary>
		void On_GratingMotorStartGMChk(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_GMChk( e);
		}

		void On_GratingMotorStartGMCal(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_GMCal( e);
		}

		void On_GratingMotorStartGMI(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// Forwards to On_GMI on the main driver.
			Driver.Main.On_GMI( e);
		}

		void On_GratingMotorEnd(CommandEventArgs e){
			EndDiagnosticRun(DiagnosisResult.Unknown);

			StopDiag();

			m_prop_GratingMotorStage.Update((int) GratingMotorStages.Finished);
		}

		void On_GratingMotorAbort(CommandEventArgs e){
			AbortGratingMotor(true);
		}

		void On_GratingMotorResult(SetPropertyEventArgs e) {
			m_prop_GratingMotorResult.Update(Int32FromIntEventArgs(e));
		}

		/// <summary>
		/// Same guard and order as AbortIntensity, applied to the GratingMotor properties.
		/// </summary>
		void AbortGratingMotor(bool bSignal){
			if( 0 == m_prop_GratingMotorStage.Value) return;
			if( (int)GratingMotorStages.Finished == m_prop_GratingMotorStage.Value) return;
			if( (int)GratingMotorStages.Aborted == m_prop_GratingMotorStage.Value) return;

			StopDiag();

			m_prop_GratingMotorResult.Update((int) TestResults.Aborted);
			m_prop_GratingMotorStage.Update((int) GratingMotorStages.Aborted);

			if(bSignal == true) {
				EndDiagnosticRun(DiagnosisResult.Aborted);
			}
		}
//
//---------------------------------------------------
//  Fan
//---------------------------------------------------
//
		void On_FanStart(CommandEventArgs e){
			WriteDiagnosticMarkerToAudit("{clearallmarkers}");

			StartDiag();
			m_prop_FanResult.Update((int) TestResults.Running);
			m_prop_FanStage.Update((int) FanStages.Running);
		}

		/// <summary>
		/// Same unconditional End sequence, applied to the Fan stage.
		/// </summary>
		void On_FanEnd(CommandEventArgs e){
			EndDiagnosticRun(DiagnosisResult.Unknown);

			StopDiag();

			m_prop_FanStage.Update((int) FanStages.Finished);
		}

		/// <summary>
		/// bSignal true, so the DDK run ends with Aborted if the Fan test was running.
		/// </summary>
		void On_FanAbort(CommandEventArgs e){
			AbortFan(true);
		}

		void On_FanResult(SetPropertyEventArgs e) {
			m_prop_FanResult.Update(Int32FromIntEventArgs(e));
		}

		/// <summary>
		/// Same guard and order as AbortIntensity, applied to the Fan properties.
		/// </summary>
		void AbortFan(bool bSignal){
			if( 0 == m_prop_FanStage.Value) return;
			if( (int)FanStages.Finished == m_prop_FanStage.Value) return;
			if( (int)FanStages.Aborted == m_prop_FanStage.Value) return;

			StopDiag();

			m_prop_FanResult.Update((int) TestResults.Aborted);
			m_prop_FanStage.Update((int) FanStages.Aborted);

			if(bSignal == true) {
				EndDiagnosticRun(DiagnosisResult.Aborted);
			}
		}
//
//---------------------------------------------------
//  Calibration
//---------------------------------------------------
//
		void On_CalibrationStart(CommandEventArgs e){
			WriteDiagnosticMarkerToAudit("{clearallmarkers}");

			StartDiag();
			m_prop_CalibrationResult.Update((int) TestResults.Running);
			m_prop_CalibrationStage.Update((int) CalibrationStages.Running);
		}

		/// <summary>
		/// Calibration steps follow the same gate-then-forward pattern.
		/// </summary>
		void On_CalibrationStartGMUC(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_GMUC( e);
		}

		void On_CalibrationScanBaseline(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// Third test that forwards to On_ScanBl.
			Driver.Main.On_ScanBl( e);
		}

		void On_CalibrationStoreGMUC(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// Forwards to On_GMUCStore; nothing here checks that StartGMUC ran first.
			Driver.Main.On_GMUCStore( e);
		}

		void On_CalibrationEnd(CommandEventArgs e){
			EndDiagnosticRun(DiagnosisResult.Unknown);

			StopDiag();

			m_prop_CalibrationStage.Update((int) CalibrationStages.Finished);
		}

		void On_CalibrationAbort(CommandEventArgs e){
			AbortCalibration(true);
		}

		void On_CalibrationResult(SetPropertyEventArgs e) {
			m_prop_CalibrationResult.Update(Int32FromIntEventArgs(e));
		}

		/// <summary>
		/// Same guard and order as AbortIntensity, applied to the Calibration properties.
		/// </summary>
		void AbortCalibration(bool bSignal){
			if( 0 == m_prop_CalibrationStage.Value) return;
			if( (int)CalibrationStages.Finished == m_prop_CalibrationStage.Value) return;
			if( (int)CalibrationStages.Aborted == m_prop_CalibrationStage.Value) return;

			StopDiag();

			m_prop_CalibrationResult.Update((int) TestResults.Aborted);
			m_prop_CalibrationStage.Update((int) CalibrationStages.Aborted);

			if(bSignal == true) {
				EndDiagnosticRun(DiagnosisResult.Aborted);
			}
		}
//
//---------------------------------------------------
//  DarkCurrent
//---------------------------------------------------
//
		void On_DarkCurrentStart(CommandEventArgs e){
			WriteDiagnosticMarkerToAudit("{clearallmarkers}");

			StartDiag();
			m_prop_DarkCurrentResult.Update((int) TestResults.Running);
			m_prop_DarkCurrentStage.Update((int) DarkCurrentStages.Running);
		}

		/// <summary>
		/// DarkCurrent steps follow the same gate-then-forward pattern.
		/// </summary>
		void On_DarkCurrentFilterDark(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			Driver.Main.On_FMDark( e);
		}

		void On_DarkCurrentStartDcTest(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// Forwards the DC test to On_RDSDC on the main driver.
			Driver.Main.On_RDSDC( e);
		}

		void On_DarkCurrentStartAdcTest(CommandEventArgs e) {
			if(false == Driver.Main.DiagInProgress) {
				Device.AuditMessage(AuditLevel.Warning, Resources.DiagnosticsIsNotActive);
				return;
			}
			// Forwards the ADC test to On_ADCTest on the main driver.
			Driver.Main.On_ADCTest( e);
		}

		void On_DarkCurrentEnd(CommandEventArgs e){
			EndDiagnosticRun(DiagnosisResult.Unknown);

			StopDiag();

			m_prop_DarkCurrentStage.Update((int) DarkCurrentStages.Finished);
		}

		void On_DarkCurrentAbort(CommandEventArgs e){
			AbortDarkCurrent(true);
		}

		void On_DarkCurrentResult(SetPropertyEventArgs e) {
			m_prop_DarkCurrentResult.Update(Int32FromIntEventArgs(e));
		}

		/// <summary>
		/// Same guard and order as AbortIntensity, applied to the DarkCurrent properties.
		/// </summary>
		void AbortDarkCurrent(bool bSignal){
			if( 0 == m_prop_DarkCurrentStage.Value) return;
			if( (int)DarkCurrentStages.Finished == m_prop_DarkCurrentStage.Value) return;
			if( (int)DarkCurrentStages.Aborted == m_prop_DarkCurrentStage.Value) return;

			StopDiag();

			m_prop_DarkCurrentResult.Update((int) TestResults.Aborted);
			m_prop_DarkCurrentStage.Update((int) DarkCurrentStages.Aborted);

			if(bSignal == true) {
				EndDiagnosticRun(DiagnosisResult.Aborted);
			}
		}

		/// <summary>
		/// Reacts to only two broadcast combinations, each with the Synchronous flag; any other
		/// broadcast value matches no case and changes nothing.
		/// </summary>
		internal void OnBroadcast(BroadcastEventArgs args) {
			switch(args.Broadcast) {
				// On Reload every stage that is not 0 becomes Finished, including stages at
				// Aborted (255), which become 254.
				case (Broadcast.Reload | Broadcast.Synchronous):
					// Stages at 0 stay NotRunning, so tests that never ran are not shown as
					// finished.
					if (0 != m_prop_IntensityStage.Value) {
						m_prop_IntensityStage.Update((int) IntensityStages.Finished);
					}
					if (0 != m_prop_HolmiumOxideStage.Value) {
						m_prop_HolmiumOxideStage.Update((int) HolmiumOxideStages.Finished);
					}
					if (0 != m_prop_SecondOrderFilterStage.Value) {
						m_prop_SecondOrderFilterStage.Update((int) SecondOrderFilterStages.Finished);
					}
					if (0 != m_prop_FilterMotorStage.Value) {
						m_prop_FilterMotorStage.Update((int) FilterMotorStages.Finished);
					}
					if (0 != m_prop_GratingMotorStage.Value) {
						m_prop_GratingMotorStage.Update((int) GratingMotorStages.Finished);
					}
					if (0 != m_prop_FanStage.Value) {
						m_prop_FanStage.Update((int) FanStages.Finished);
					}
					if (0 != m_prop_CalibrationStage.Value) {
						m_prop_CalibrationStage.Update((int) CalibrationStages.Finished);
					}
					if (0 != m_prop_DarkCurrentStage.Value) {
						m_prop_DarkCurrentStage.Update((int) DarkCurrentStages.Finished);
					}
					// Called once after all eight checks, even when every stage was 0.
					StopDiag();
					break;
				// On StopRun each test is aborted without ending the DDK diagnostic run, because
				// bSignal is false.
				case (Broadcast.StopRun| Broadcast.Synchronous):
					// Each Abort routine checks its own stage, so only tests at Running are
					// changed; if two were running, StopDiag is called once per test.
					AbortIntensity(false);
					AbortHolmiumOxide(false);
					AbortSecondOrderFilter(false);
					AbortFilterMotor(false);
					AbortGratingMotor(false);
					AbortFan(false);
					AbortCalibration(false);
					AbortDarkCurrent(false);
					break;
			}
		}

		/// <summary>
		/// Pulls the int out of a property set event and throws ArgumentException when the nullable
		/// NewValue has no value.
		/// </summary>
		static int Int32FromIntEventArgs(SetPropertyEventArgs e) {
			// The as cast gives null for an event of another type; the Result handlers that call
			// this are attached only to int properties.
			SetIntPropertyEventArgs i = e as SetIntPropertyEventArgs;
			// An empty NewValue is rejected before reading, so the caller's Update is never
			// reached with an undefined value.
			if(!i.NewValue.HasValue) {
				throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
			}
			// Example: a client writing 2 makes the handler store Success.
			return i.NewValue.Value;
		}

		
		/// <summary>
		/// String counterpart of Int32FromIntEventArgs, used only by the DiagnosticComment handler.
		/// </summary>
		static string StringFromStringEventArgs(SetPropertyEventArgs e) {
			SetStringPropertyEventArgs s = e as SetStringPropertyEventArgs;
			// A null string is rejected with ArgumentException; an empty string is not null and
			// passes through.
			if (s.NewValue == null) {
				throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
			}
			return s.NewValue;
		}
	}
}
