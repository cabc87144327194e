/*
 * Turns a finished wavelength scan, collected in m_scanCur, into saved spectra, and handles the
 * device commands and settings that go out through TaskSend. OnScanEnd picks its work by
 * Spec.Name. For each point it takes the summed detector data, removes the dark-current offset and
 * averages it. A smoothing spline then resamples the values onto an even grid that starts at
 * WavelengthMinimum and steps by m_scanStep. The values are scaled to integers and written with
 * Spec.Save, reusing the one Spec object for each output. Most command handlers set an in-progress
 * flag, call CalculateReady, then send the command. The service and qualification setters first
 * check user privileges and wrap the write in ServiceEnable and ServiceDisable.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Threading;   // Thread.Sleep

using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.Symbols.Extensions;

using Mivotor.VWD3000.Properties;

using CmHelpers;

namespace Mivotor.VWD3000
{
    partial class VWD3000_Main
    {
        #region scan processing 

        /// <summary>
        /// Only the names "baseline", "absorption" and "holmium" lead to processing; any other name
        /// skips straight to the logging and cleanup after the try block. That cleanup runs whether
        /// or not a branch threw, so the scan flag and readiness are always reset.
        /// </summary>
        internal void OnScanEnd()
        {
            try
            {
                // Baseline: for each point, computes the dark-corrected mean intensity of the
                // measurement and reference channels, then saves two spectra, "baseline - r" and
                // "baseline - m".
                if (Spec.Name == "baseline")
                {
                    Device.AuditMessage(AuditLevel.AuditLevelCode | AuditLevel.AuditLevelInstrument | AuditLevel.AuditLevelUserAction, 
                                        "Processing baseline scan, count=" + m_scanCur.Count);

                    UnitConversion ucon = new UnitConversion();

                    // An empty scan gets three placeholder points at the minimum, middle and
                    // maximum wavelength so the spline has something to fit, e.g. 190/400 gives
                    // 190, 295, 400.
                    if (m_scanCur.Count == 0)
                    {
                        m_scanCur.Add(Spec.WavelengthMinimum, 1, 0, 0, 1);
                        m_scanCur.Add((Spec.WavelengthMinimum + Spec.WavelengthMaximum) / 2, 1, 0, 0, 1);
                        m_scanCur.Add(Spec.WavelengthMaximum, 1, 0, 0, 1);
                    }

                    // The saved points are halved below; SignalFactor 2 is set on the same Spec
                    // before those saves.
                    Spec.SignalFactor = 2;
                    Spec.Unit = ucon.PhysUnitName(UnitConversion.PhysUnitEnum.PhysSignalPM);

                    CmHelpers.SmoothingSpline s = new CmHelpers.SmoothingSpline(m_scanCur.Count);
                    double[] lambdas = new double[m_scanCur.Count];
                    // lmbr is one element longer than the point count, and its last entry is left
                    // at zero by the fill loop below.
                    UInt32[] lmbr = new UInt32[m_scanCur.Count + 1];
                    double[] weight = new double[m_scanCur.Count];
                    m_scanCur.CopyLambdasTo(lambdas);
                    double[] pomm = new double[m_scanCur.Count];
                    double[] pomr = new double[m_scanCur.Count];

                    for (int i = 0; i < m_scanCur.Count; i++)
                    {
                        pomm[i] = m_scanCur.MeasmDataSum(i);
                        pomr[i] = m_scanCur.RefDataSum(i);

                        uint nsumm = m_scanCur.NofSamples(i);
                        // The dark offset per sample grows linearly with the integration value: DC
                        // + 0.01*DCSlope*(TInt/2 - 1). Example: DCMeasm 100, DCSlopeMeasm 50,
                        // TIntValue 6 gives slope 3 and an offset of 101 per sample.
                        double slope = m_scanCur.TIntValue(i) / 2;
                        double offsm = (double)DCMeasm + 0.01 * (double)DCSlopeMeasm * (double)(slope - 1);
                        double offsr = (double)DCRef + 0.01 * (double)DCSlopeRef * (double)(slope - 1);

                        // The data are sums over nsumm samples, so the per-sample offset is
                        // multiplied before it is subtracted; with nsumm 4 the example subtracts
                        // 404, then the division gives the mean.
                        offsm *= (nsumm);
                        offsr *= (nsumm);

                        pomm[i] -= offsm;
                        pomr[i] -= offsr;
                        pomm[i] /= nsumm;
                        pomr[i] /= nsumm;
                        // Only the measurement channel is divided by FlowCell at that point's
                        // wavelength and turned into a percentage; the reference stays a plain
                        // mean.
                        pomm[i] = 100 * pomm[i] / FlowCell(m_scanCur.Lambda(i));

                        // Negative results after dark subtraction are clamped to zero in both
                        // channels.
                        if (pomm[i] < 0) pomm[i] = 0;
                        if (pomr[i] < 0) pomr[i] = 0;
                    }

                    // len is the number of grid steps, rounded up, and len1 counts the points
                    // including both ends. Example: 190 to 400 at step 4 gives 52.5, so len is 53,
                    // len1 is 54, and the maximum is later rewritten to 402.
                    int len = (int)Math.Ceiling((Spec.WavelengthMaximum - Spec.WavelengthMinimum) / (double)m_scanStep);
                    int len1 = len + 1;
                    double[] pomlm = new double[len1];
                    double[] pomlr = new double[len1];

                    Device.AuditMessage(AuditLevel.AuditLevelCode | AuditLevel.AuditLevelInstrument | AuditLevel.AuditLevelUserAction, 
                                        "Interpolating to NPoints=" + len1 + " from " + Spec.WavelengthMinimum + " to " + Spec.WavelengthMaximum + " at " + m_scanStep);

                    for (uint i = 0; i < m_scanCur.Count; i++)
                    {
                        // Scan wavelengths go into the spline table in hundredths, truncated, e.g.
                        // 254.37 becomes 25437. Every point gets the same weight.
                        lmbr[i] = (uint)(lambdas[i] * 100);
                        weight[i] = 0.00005;
                    }

                    // The same spline instance smooths both channels, and its tables are set again
                    // before each call, so each call starts from the same lambda and weight
                    // tables.
                    s.setLambdaLUT(lmbr);
                    s.setWeightsLUT(weight);
                    // The grid start is scaled by 10 before truncation, but the cast binds before
                    // the multiplication in the step argument. The step is therefore cut to a
                    // whole number first: a step of 2 passes 20.
                    s.cubSplineSmooth(pomm, (int)(Spec.WavelengthMinimum * 10), (int)m_scanStep * 10, len, pomlm);
                    s.setLambdaLUT(lmbr);
                    s.setWeightsLUT(weight);
                    s.cubSplineSmooth(pomr, (int)(Spec.WavelengthMinimum * 10), (int)m_scanStep * 10, len, pomlr);

                    // The raw scan is dropped once its data are copied into local arrays.
                    m_scanCur = null;

                    // Spec serves as a reusable buffer. Name, DataPoints and WavelengthMaximum are
                    // reset before each Save, reference first, then measurement. The values are
                    // halved and truncated to int.
                    Spec.Name = "baseline - r";
                    Spec.DataPoints = new int[len1];
                    Spec.WavelengthMaximum = Spec.WavelengthMinimum + len * m_scanStep;
                    for (uint i = 0; i < len1; i++)
                    {
                        Spec.DataPoints[i] = (int)(pomlr[i] / 2);
                    }
                    Spec.Save();

                    Spec.Name = "baseline - m";
                    Spec.DataPoints = new int[len1];
                    Spec.WavelengthMaximum = Spec.WavelengthMinimum + len * m_scanStep;
                    for (uint i = 0; i < len1; i++)
                    {
                        Spec.DataPoints[i] = (int)(pomlm[i] / 2);
                    }
                    Spec.Save();
                }			// baseline

                ///
                /// ============================  absorption
                ///
                else if (Spec.Name == "absorption")
                {
                    // Absorption: for each point, the absorption of the current scan minus that of
                    // the baseline scan m_scanBL at the same index, clipped, smoothed and saved
                    // under the existing name.
                    Device.AuditMessage(AuditLevel.AuditLevelCode | AuditLevel.AuditLevelInstrument | AuditLevel.AuditLevelUserAction, 
                                        "Processing absorption scan, count=" + m_scanCur.Count);

                    UnitConversion ucon = new UnitConversion();

                    // The padding happens before the size check, so an empty current scan passes
                    // only when the baseline also has exactly three points.
                    if (m_scanCur.Count == 0)
                    {
                        m_scanCur.Add(Spec.WavelengthMinimum, 1, 0, 0, 1);
                        m_scanCur.Add((Spec.WavelengthMinimum + Spec.WavelengthMaximum) / 2, 1, 0, 0, 1);
                        m_scanCur.Add(Spec.WavelengthMaximum, 1, 0, 0, 1);
                    }

					// sometimes, crosscal delets first point of the scan
					if(m_scanCur.Count != m_scanBL.Count)
						throw new Exception(Resources.ScanSize_differs);

                    // SignalFactor 1e-5 goes with the ×1e8 scaling at storage below. An absorbance
                    // of 0.123456 is stored as 12345600.
                    Spec.SignalFactor = 0.00001;
                    Spec.Unit = ucon.PhysUnitName(UnitConversion.PhysUnitEnum.PhysSignalAU);

                    double[] pomMeasm = new double[m_scanCur.Count];
					for(int i = 0; i < m_scanCur.Count; i++)
					{
                        // The flow-cell value is taken at the current scan's wavelength and used
                        // for both the sample and the baseline calculation of that index.
                        int FCDiam = FlowCell(m_scanCur.Lambda(i));
                        pomMeasm[i] = 
                            CalculateAbsorption(m_scanCur.TIntValue(i), 
                                                m_scanCur.MeasmDataSum(i), 
                                                m_scanCur.RefDataSum(i), 
                                                m_scanCur.NofSamples(i), 
                                                (int)DCMeasm, 
                                                (int)DCRef, 
                                                (int)DCSlopeMeasm, 
                                                (int)DCSlopeRef, 
                                                (int)DCCorr, 
                                                FCDiam);
                        pomMeasm[i] -= 
                            CalculateAbsorption(m_scanBL.TIntValue(i), 
                                                m_scanBL.MeasmDataSum(i), 
                                                m_scanBL.RefDataSum(i), 
                                                m_scanBL.NofSamples(i), 
                                                (int)DCMeasm, 
                                                (int)DCRef, 
                                                (int)DCSlopeMeasm, 
                                                (int)DCSlopeRef, 
                                                (int)DCCorr, 
                                                FCDiam);
                        // NaN or infinite results are set to +5, and all values are then clamped
                        // into [-5, 5], e.g. -7.2 becomes -5.
                        double minval = -5;
                        double maxval = 5;
                        if (double.IsNaN(pomMeasm[i]) || Double.IsInfinity(pomMeasm[i])) pomMeasm[i] = maxval;
                        if (pomMeasm[i] < minval) pomMeasm[i] = minval;
                        if (pomMeasm[i] > maxval) pomMeasm[i] = maxval;
                    }

					// The grid construction and spline setup match the baseline branch: the same
					// hundredths table, constant weights and rounded-up step count.
					CmHelpers.SmoothingSpline s = new CmHelpers.SmoothingSpline(m_scanCur.Count);

					double[] lambdas = new double[m_scanCur.Count];
					UInt32[] lmbr = new UInt32[m_scanCur.Count + 1];
					double[] weight = new double[m_scanCur.Count];
					m_scanCur.CopyLambdasTo(lambdas);
						
					int len          = (int)Math.Ceiling((Spec.WavelengthMaximum-Spec.WavelengthMinimum)/(double)m_scanStep);
					int len1 = len + 1;
					double[] pomlm = new double[len1];

					Device.AuditMessage(	AuditLevel.AuditLevelCode | AuditLevel.AuditLevelInstrument | AuditLevel.AuditLevelUserAction, 
						"Interpolating to NPoints=" + len1 + " from " + Spec.WavelengthMinimum + " to " + Spec.WavelengthMaximum + " at " + m_scanStep);

					for(uint i=0;i<m_scanCur.Count;i++)
					{
						lmbr[i] = (uint)(lambdas[i] * 100);
						weight[i] = 0.00005;
					}

					s.setLambdaLUT(lmbr);                     
					s.setWeightsLUT(weight);                          
					s.cubSplineSmooth(pomMeasm,(int)(Spec.WavelengthMinimum * 10),(int)m_scanStep * 10, len, pomlm);

					Spec.DataPoints = new int[len1];
					Spec.WavelengthMaximum = Spec.WavelengthMinimum + len * m_scanStep;

					for(uint i=0;i<len1;i++)                                
					{
						// Smoothed absorbance is multiplied by 1e8 and truncated; the ±5 clamp
						// keeps the raw values within about ±5e8, inside the int range.
						Spec.DataPoints[i] = (int)(pomlm[i] * 100000000);
					}

					// The raw scan is released before saving, so a failing Save still leaves
					// m_scanCur cleared.
					m_scanCur = null;

					Spec.Save();
                }			// absorption

                ///
                /// ============================  holmium
                ///
                else if (Spec.Name == "holmium")
                {

                    // Holmium: computes the percent transmission of the current scan against the
                    // baseline for each channel. It tracks a running maximum and the average of
                    // each, derives the measurement absorbance, and saves three spectra.
                    UnitConversion ucon = new UnitConversion();

                    if (m_scanCur.Count == 0)
                    {
                        m_scanCur.Add(Spec.WavelengthMinimum, 1, 0, 0, 1);
                        m_scanCur.Add((Spec.WavelengthMinimum + Spec.WavelengthMaximum) / 2, 1, 0, 0, 1);
                        m_scanCur.Add(Spec.WavelengthMaximum, 1, 0, 0, 1);
                    }

                    // sometimes, crosscal deletes the first point of the scan
                    if (m_scanCur.Count != m_scanBL.Count)
                        throw new Exception(Resources.ScanSize_differs);

                    double[] pomMeasm = new double[m_scanCur.Count];
                    double pomAvgMeasm = 0;
                    double[] pomRef = new double[m_scanCur.Count];
                    double pomAvgRef = 0;
                    double[] pomAbs = new double[m_scanCur.Count];
                    for (int i = 0; i < m_scanCur.Count; i++)
                    {
                        pomMeasm[i] =
                            CalculateTransmission(m_scanCur.TIntValue(i),
                                                  m_scanCur.MeasmDataSum(i),
                                                  m_scanCur.NofSamples(i),
                                                  m_scanBL.TIntValue(i),
                                                  m_scanBL.MeasmDataSum(i),
                                                  m_scanBL.NofSamples(i),
                                                  (int)DCMeasm,
                                                  (int)DCSlopeMeasm);
                        // The maximum property is updated only when it already holds a value and
                        // the new transmission exceeds it; a property with no value is never set
                        // here.
                        if ((pomMeasm[i] > m_prop_HolmiumOxideRatioMaximumM.Value) && (m_prop_HolmiumOxideRatioMaximumM.Value != null))
                            m_prop_HolmiumOxideRatioMaximumM.Update(pomMeasm[i]);
                        pomAvgMeasm += pomMeasm[i];

                        pomRef[i] =
                            CalculateTransmission(m_scanCur.TIntValue(i),
                                                  m_scanCur.RefDataSum(i),
                                                  m_scanCur.NofSamples(i),
                                                  m_scanBL.TIntValue(i),
                                                  m_scanBL.RefDataSum(i),
                                                  m_scanBL.NofSamples(i),
                                                  (int)DCRef,
                                                  (int)DCSlopeRef);
                        if ((pomRef[i] > m_prop_HolmiumOxideRatioMaximumR.Value) && (m_prop_HolmiumOxideRatioMaximumR.Value != null))
                            m_prop_HolmiumOxideRatioMaximumR.Update(pomRef[i]);
                        pomAvgRef += pomRef[i];

                        // Absorbance is -log10(T/100) with T in percent: T=50 gives about 0.301.
                        // T=0 gives +Infinity and a negative T gives NaN, and both become 5
                        // through the clamp.
                        pomAbs[i] = -Math.Log(pomMeasm[i] / 100, 10);
                        double minval = -5;
                        double maxval = 5;
                        if (double.IsNaN(pomAbs[i]) || Double.IsInfinity(pomAbs[i])) pomAbs[i] = maxval;
                        if (pomAbs[i] < minval) pomAbs[i] = minval;
                        if (pomAbs[i] > maxval) pomAbs[i] = maxval;
                    }

                    // Averages divide by the point count, which is at least three after the
                    // padding above.
                    m_prop_HolmiumOxideRatioAverageM.Update(pomAvgMeasm / m_scanCur.Count);
                    m_prop_HolmiumOxideRatioAverageR.Update(pomAvgRef / m_scanCur.Count);

                    // sr smooths the reference transmission; s is reused for the measurement
                    // transmission and then the absorbance, with its tables set before each call.
                    CmHelpers.SmoothingSpline s = new CmHelpers.SmoothingSpline(m_scanCur.Count);
                    CmHelpers.SmoothingSpline sr = new CmHelpers.SmoothingSpline(m_scanCur.Count);

                    double[] lambdas = new double[m_scanCur.Count];
                    UInt32[] lmbr = new UInt32[m_scanCur.Count + 1];
                    double[] weight = new double[m_scanCur.Count];
                    m_scanCur.CopyLambdasTo(lambdas);

                    int len = (int)Math.Ceiling((Spec.WavelengthMaximum - Spec.WavelengthMinimum) / (double)m_scanStep);
                    int len1 = len + 1;
                    double[] pomlm = new double[len1];
                    double[] pomlr = new double[len1];
                    double[] pomla = new double[len1];

                    for (uint i = 0; i < m_scanCur.Count; i++)
                    {
                        lmbr[i] = (uint)(lambdas[i] * 100);
                        weight[i] = 0.00005;
                    }

                    s.setLambdaLUT(lmbr);
                    s.setWeightsLUT(weight);
                    s.cubSplineSmooth(pomMeasm, (int)(Spec.WavelengthMinimum * 10), (int)m_scanStep * 10, len, pomlm);

                    sr.setLambdaLUT(lmbr);
                    sr.setWeightsLUT(weight);
                    sr.cubSplineSmooth(pomRef, (int)(Spec.WavelengthMinimum * 10), (int)m_scanStep * 10, len, pomlr);

                    s.setLambdaLUT(lmbr);
                    s.setWeightsLUT(weight);
                    s.cubSplineSmooth(pomAbs, (int)(Spec.WavelengthMinimum * 10), (int)m_scanStep * 10, len, pomla);

                    m_scanCur = null;

                    // Transmission spectra are stored ×1e5 with SignalFactor 1e-5, e.g. 98.7 %
                    // becomes 9870000. The reference is saved before the measurement.
                    Spec.SignalFactor = 0.00001;
                    Spec.Unit = "TR";
                    Spec.Name = "transmission - r";
                    Spec.DataPoints = new int[len1];
                    Spec.WavelengthMaximum = Spec.WavelengthMinimum + len * m_scanStep;
                    for (uint i = 0; i < len1; i++)
                    {
                        Spec.DataPoints[i] = (int)(pomlr[i] * 100000);
                    }
                    Spec.Save();

                    Spec.SignalFactor = 0.00001;
                    Spec.Unit = "TR";
                    Spec.Name = "transmission - m";
                    Spec.DataPoints = new int[len1];
                    Spec.WavelengthMaximum = Spec.WavelengthMinimum + len * m_scanStep;
                    for (uint i = 0; i < len1; i++)
                    {
                        Spec.DataPoints[i] = (int)(pomlm[i] * 100000);
                    }
                    Spec.Save();

                    Spec.SignalFactor = 0.00001;
                    Spec.Unit = ucon.PhysUnitName(UnitConversion.PhysUnitEnum.PhysSignalAU);
                    // The absorbance spectrum uses ×1e8 scaling, like the absorption branch, under
                    // the name "holmium - m".
                    Spec.Name = "holmium - m";
                    Spec.DataPoints = new int[len1];
                    Spec.WavelengthMaximum = Spec.WavelengthMinimum + len * m_scanStep;
                    for (uint i = 0; i < len1; i++)
                    {
                        Spec.DataPoints[i] = (int)(pomla[i] * 100000000);
                    }
                    Spec.Save();
                }			// holmium
            }
            catch (Exception ex)
            {
                // On failure the message and stack trace are audited and the raw scan is dropped.
                // Spectra already saved before the failure are kept.
                Device.AuditMessage(AuditLevel.AuditLevelError, ex.Message);
                Device.AuditMessage(AuditLevel.AuditLevelCode | AuditLevel.AuditLevelInstrument | AuditLevel.AuditLevelUserAction, ex.StackTrace);
                m_scanCur = null;
            }

            // log props
			m_prop_190_210_Measm_Max.LogValue();	m_prop_210_250_Measm_Max.LogValue();
			m_prop_250_300_Measm_Max.LogValue();	m_prop_300_600_Measm_Max.LogValue();
			m_prop_190_210_Ref_Max.LogValue();		m_prop_210_250_Ref_Max.LogValue();
			m_prop_250_300_Ref_Max.LogValue();		m_prop_300_600_Ref_Max.LogValue();
			m_prop_400_500_Measm_Max.LogValue();	m_prop_500_900_Measm_Max.LogValue();
			m_prop_400_500_Ref_Max.LogValue();		m_prop_500_900_Ref_Max.LogValue();

			// Together with the maximum-value calls just above, every band property for average
			// and then minimum is logged after each scan, whether processing succeeded or not.
			m_prop_190_210_Measm_Avg.LogValue();	m_prop_210_250_Measm_Avg.LogValue();
			m_prop_250_300_Measm_Avg.LogValue();	m_prop_300_600_Measm_Avg.LogValue();
			m_prop_190_210_Ref_Avg.LogValue();		m_prop_210_250_Ref_Avg.LogValue();
			m_prop_250_300_Ref_Avg.LogValue();		m_prop_300_600_Ref_Avg.LogValue();
			m_prop_400_500_Measm_Avg.LogValue();	m_prop_500_900_Measm_Avg.LogValue();
			m_prop_400_500_Ref_Avg.LogValue();		m_prop_500_900_Ref_Avg.LogValue();

			m_prop_190_210_Measm_Min.LogValue();	m_prop_210_250_Measm_Min.LogValue();
			m_prop_250_300_Measm_Min.LogValue();	m_prop_300_600_Measm_Min.LogValue();
			m_prop_190_210_Ref_Min.LogValue();		m_prop_210_250_Ref_Min.LogValue();
			m_prop_250_300_Ref_Min.LogValue();		m_prop_300_600_Ref_Min.LogValue();
			m_prop_400_500_Measm_Min.LogValue();	m_prop_500_900_Measm_Min.LogValue();
			m_prop_400_500_Ref_Min.LogValue();		m_prop_500_900_Ref_Min.LogValue();

            // A stored GMRM value is sent again after the scan and then cleared, so it is resent
            // only once.
            if (m_previousGMRM != null)
                TaskSend("GMRM", m_previousGMRM);

            // The scan flag is cleared before CalculateReady so that readiness is recomputed with
            // the scan finished.
            m_ScanInProgress = false;

            m_previousGMRM = null;

            CalculateReady();
        }

        #endregion scan processing

        #region command handlers

        /// <summary>
        ///  On_ADCTest 
        ///  Command handler - Perform ADC test, only, if not scanning
        /// </summary>
        /// <param name="e"></param>
        internal void On_ADCTest(CommandEventArgs e)
        {
			// The ADC test is refused while a scan is running. Otherwise the flag and readiness
			// are updated before the command is sent.
			if(ScanInProgress)
			{
				Device.AuditMessage(AuditLevel.AuditLevelUserAction, Resources.Not_while_Scan);
				return;
			}

            m_ADCTestInProgress = true;
            CalculateReady();
            TaskSend("ADCTest");
        }


        /// <summary>
        ///  On_DCE 
        ///  Command handler - sends DCE
        /// </summary>
        /// <param name="e"></param>
        private void On_DCE(CommandEventArgs e)
        {
            TaskSend("DCE");
        }


        /// <summary>
        /// Reset sends Stop and toggles ADCMode 0 then 1. It then runs GMI, FMI, FMCal, GMCal and
        /// IDet in that order, each waiting in one-second polls until its flag clears. The calling
        /// thread is blocked throughout, and there is no timeout: each wait continues while its
        /// flag stays set.
        /// </summary>
        private void On_Reset(CommandEventArgs e)
        {
            m_ResetInProgress = true;
            CalculateReady();

            TaskSend("Stop");
            TaskSend("ADCMode", 0);
            TaskSend("ADCMode", 1);

            // gmi
            m_GMIInProgress = true;
            CalculateReady();
            TaskSend("GMI");
            while (m_GMIInProgress)
                Thread.Sleep(1000);

            // fmi
            m_FMIInProgress = true;
            CalculateReady();
            TaskSend("FMI");
            while (m_FMIInProgress)
                Thread.Sleep(1000);

            // fmcal
            m_FMCalInProgress = true;
            CalculateReady();
            TaskSend("FMCal");
            while (m_FMCalInProgress)
                Thread.Sleep(1000);

            // gmcal
            m_GMCalInProgress = true;
            CalculateReady();
            TaskSend("GMCal");
            while (m_GMCalInProgress)
                Thread.Sleep(1000);

            // idet
            m_IDetInProgress = true;
            CalculateReady();
            TaskSend("IDet");
            while (m_IDetInProgress)
                Thread.Sleep(1000);

            // while resetting, device cant connect to cm....
            m_ResetInProgress = false;
            CalculateReady();
        }



        /// <summary>
        ///  On_RDSDC 
        ///  Command handler - Read signal DC value
        /// </summary>
        /// <param name="e"></param>
        internal void On_RDSDC(CommandEventArgs e)
        {
            // Stop is sent before RDSDC.
            m_RDSDCInProgress = true;
            CalculateReady();
            TaskSend("Stop");
            TaskSend("RDSDC");
        }


        /// <summary>
        ///  On_FTest 
        ///  Command handler - FTest
        /// </summary>
        /// <param name="e"></param>
        internal void On_FTest(CommandEventArgs e)
        {
            // Unlike the other handlers here, FTest sets its flag without calling CalculateReady.
            m_FTestInProgress = true;
            TaskSend("FTest", "L");
        }


        /// <summary>
        ///  On_GMChk 
        ///  Command handler - reads speed, measures EP from all cells
        /// </summary>
        /// <param name="e"></param>
        internal void On_GMChk(CommandEventArgs e)
        {
            // GMChk is sent with the argument "6".
            m_GMChkInProgress = true;
            CalculateReady();
            TaskSend("GMChk", "6");
        }


        /// <summary>
        ///  On_GMTst 
        ///  Command handler - reads GM speed, measures signal DC and EP from all cells
        /// </summary>
        /// <param name="e"></param>
        internal void On_GMTst(CommandEventArgs e)
        {
            // Result properties are zeroed, and the validation status set to null, before GMTst is
            // sent, so values from an earlier test don't remain. The first three of each 226, 227
            // and 228 group are also logged after zeroing.
            m_GMTstInProgress = true;
            CalculateReady();

			m_prop_225_1M.Update(0);m_prop_225_2M.Update(0);
			m_prop_225_3M.Update(0);m_prop_225_4M.Update(0);
			m_prop_225_5M.Update(0);
			m_prop_225_1R.Update(0);m_prop_225_2R.Update(0);
			m_prop_225_3R.Update(0);m_prop_225_4R.Update(0);
			m_prop_225_5R.Update(0);
			m_prop_226_1.Update(0);m_prop_226_1.LogValue();
			m_prop_226_2.Update(0);m_prop_226_2.LogValue();			
			m_prop_226_3.Update(0);m_prop_226_3.LogValue();
			m_prop_226_4.Update(0);
			m_prop_226_5.Update(0);
			m_prop_227_1.Update(0);m_prop_227_1.LogValue();
			m_prop_227_2.Update(0);m_prop_227_2.LogValue();			
			m_prop_227_3.Update(0);m_prop_227_3.LogValue();
			m_prop_227_4.Update(0);
			m_prop_227_5.Update(0);
			m_prop_228_1.Update(0);m_prop_228_1.LogValue();
			m_prop_228_2.Update(0);m_prop_228_2.LogValue();			
			m_prop_228_3.Update(0);m_prop_228_3.LogValue();
			m_prop_228_4.Update(0);
			m_prop_228_5.Update(0);
			m_prop_WvlValStatus.Update(null);

            TaskSend("GMTst");
        }


        /// <summary>
        ///  On_IDet 
        ///  Command handler - Intensity detector maintenance
        /// </summary>
        /// <param name="e"></param>
        private void On_IDet(CommandEventArgs e)
        {
            // Like the ADC test, IDet is refused during a scan.
            if (ScanInProgress)
            {
                Device.AuditMessage(AuditLevel.AuditLevelUserAction, Resources.Not_while_Scan);
                return;
            }

            m_IDetInProgress = true;
            CalculateReady();
            TaskSend("IDet");
        }


        /// <summary>
        /// On_240
        /// Set LkMode=<LKm1>,
        /// </summary>
        /// <param name="e"></param>
        private void On_240(SetPropertyEventArgs e)
        {
            // LkMode carries two comma-separated fields; this handler fills the first and leaves
            // the second empty, e.g. 3 sends "3,".
            TaskSend("LkMode", Int32FromIntEventArgs(e)+",");
        }


        /// <summary>
        /// On_241
        /// Set LkMode=,<LKm2>
        /// </summary>
        /// <param name="e"></param>
        private void On_241(SetPropertyEventArgs e)
        {
            // Fills only the second LkMode field, e.g. 3 sends ",3".
            TaskSend("LkMode", "," + Int32FromIntEventArgs(e));
        }


        /// <summary>
        /// On_ServiceInterval
        /// DateTime Since Last Service
        /// </summary>
        /// <param name="e"></param>
        private void On_ServiceInterval(SetPropertyEventArgs e)
        {
            // Requires the performance-limit privilege; otherwise only an error is audited. WSvc
            // has three fields, and the interval goes in the middle one, e.g. ",12,".
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
            {
                ServiceEnable();
                TaskSend("WSvc", "," + Int32FromIntEventArgs(e) + ",");
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.AuditLevelError, Properties.Resources.privilege_performance_limits);
        }


        /// <summary>
        /// On_ServiceWarningPeriod
        /// DateTime Since Last Service
        /// </summary>
        /// <param name="e"></param>
        private void On_ServiceWarningPeriod(SetPropertyEventArgs e)
        {
            // The warning period is written to the first of the three WSvc fields, e.g. "30,,".
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
            {
                ServiceEnable();
                TaskSend("WSvc", Int32FromIntEventArgs(e) + ",,");
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.AuditLevelError, Properties.Resources.privilege_performance_limits);
        }

        /// <summary>
        /// On_QualificationInterval 
        /// </summary>
        /// <param name="e"></param>
        private void On_QualificationInterval(SetPropertyEventArgs e)
        {
            // Requires the qualification privilege. WQual has five fields; the interval is the
            // third, e.g. ",,12,,".
            if (e.RunContext.UserInfo.MayChangeQualificationInterval)
            {
                ServiceEnable();
                TaskSend("WQual", ",," + Int32FromIntEventArgs(e) + ",,");
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.AuditLevelError, Properties.Resources.privilege_qualification_intervals);
        }


        /// <summary>
        /// On_QualificationWarningPeriod
        /// </summary>
        /// <param name="e"></param>
        private void On_QualificationWarningPeriod(SetPropertyEventArgs e)
        {
            // The qualification warning period goes in the second WQual field, e.g. ",30,,,".
            if (e.RunContext.UserInfo.MayChangeQualificationInterval)
            {
                ServiceEnable();
                TaskSend("WQual", "," + Int32FromIntEventArgs(e) + ",,,");
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.AuditLevelError, Properties.Resources.privilege_qualification_intervals);
        }


        /// <summary>
        /// On_QualificationGracePeriod 
        /// </summary>
        /// <param name="e"></param>
        private void On_QualificationGracePeriod(SetPropertyEventArgs e)
        {
            // The grace period goes in the first WQual field, e.g. "7,,,,".
            if (e.RunContext.UserInfo.MayChangeQualificationInterval)
            {
                ServiceEnable();
                TaskSend("WQual", Int32FromIntEventArgs(e) + ",,,,");
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.AuditLevelError, Properties.Resources.privilege_qualification_intervals);
        }


        /// <summary>
        /// On_UVLampOperationTimeWarning 
        /// </summary>
        /// <param name="e"></param>
        private void On_UVLampOperationTimeWarning(SetPropertyEventArgs e)
        {
            // WCnt takes a lamp letter and two fields. The value is multiplied by 4 and truncated,
            // e.g. 100.3 sends "U,401,", with the warning in the first field.
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
            {
                ServiceEnable();
                TaskSend("WCnt", "U," + (int)(DoubleFromDoubleEventArgs(e) * 4d) + ",");
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.AuditLevelError, Properties.Resources.privilege_performance_limits);
        }


        /// <summary>
        /// On_UVLampOperationTimeLimit 
        /// </summary>
        /// <param name="e"></param>
        private void On_UVLampOperationTimeLimit(SetPropertyEventArgs e)
        {
            // The UV lamp limit goes in the second WCnt field, e.g. 100.3 sends "U,,401".
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
            {
                ServiceEnable();
                TaskSend("WCnt", "U,," + (int)(DoubleFromDoubleEventArgs(e) * 4d));
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.AuditLevelError, Properties.Resources.privilege_performance_limits);
        }


        /// <summary>
        /// On_VISLampOperationTimeWarning 
        /// </summary>
        /// <param name="e"></param>
        private void On_VISLampOperationTimeWarning(SetPropertyEventArgs e)
        {
            // Same as the UV warning but for lamp "V", e.g. 50 sends "V,200,".
            if (e.RunContext.UserInfo.MayChangePerformanceLimit)
            {
                ServiceEnable();
                TaskSend("WCnt", "V," + (int)(DoubleFromDoubleEventArgs(e) * 4d) + ",");
                ServiceDisable();
            }
            else
                Device.AuditMessage(AuditLevel.AuditLevelError, Properties.Resources.privilege_performance_limits);
        }

        #endregion command handlers

        
    }
}
