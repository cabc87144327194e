/*
 * Turns text values reported by the detector into typed property updates, and turns property-set
 * requests into outgoing commands. Each Parse_ method takes one response string and decodes it
 * with the static ParseInt32, ParseInt64 or ParseTime helpers, which return null for the undefined
 * markers. It then scales the result and updates a property. Parse_227 and Parse_228 pick one of
 * five target properties from the 226 flags, and Parse_242 reacts to replacement bits. The On_
 * handlers unpack SetPropertyEventArgs through the FromEventArgs helpers, which throw on undefined
 * values, and queue commands with TaskSend.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;

using Mivotor.Chromeleon.DDK;
using Mivotor.Chromeleon.Symbols;

using Mivotor.VWD3000.Properties;

namespace Mivotor.VWD3000
{
    internal partial class VWD3000_Main
    {
        internal void Parse_227( string newValue )
        {
            // If the lamp is off ('-') don't process any request
            if( newValue == "-" )
                return;
            // Flags are tested from 226_5 down to 226_1, and only the first nonzero one receives
            // the value. If none is nonzero, the reading is dropped.
            if( m_prop_226_5.Value != 0 )
            {
                // The device reports tenths, so "1234" becomes 123.4. An undefined reading ("." or
                // "*") gives null, and null divided by 10.0 stays null.
                m_prop_227_5.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_227_5.LogValue();
            }
            else if( m_prop_226_4.Value != 0 )
            {
                m_prop_227_4.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_227_4.LogValue();
            }
            else if( m_prop_226_3.Value != 0 )
            {
                m_prop_227_3.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_227_3.LogValue();
            }
            else if( m_prop_226_2.Value != 0 )
            {
                m_prop_227_2.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_227_2.LogValue();
            }
            else if( m_prop_226_1.Value != 0 )
            {
                m_prop_227_1.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_227_1.LogValue();
            }
        }

        internal void Parse_228( string newValue )
        {
            // If the lamp is off ('-') don't process any request
            if( newValue == "-" )
                return;
            // Uses the same slot selection as Parse_227, checking 226_5 first, but writes into the
            // 228 properties.
            if( m_prop_226_5.Value != 0 )
            {
                m_prop_228_5.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_228_5.LogValue();
            }
            else if( m_prop_226_4.Value != 0 )
            {
                m_prop_228_4.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_228_4.LogValue();
            }
            else if( m_prop_226_3.Value != 0 )
            {
                m_prop_228_3.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_228_3.LogValue();
            }
            else if( m_prop_226_2.Value != 0 )
            {
                m_prop_228_2.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_228_2.LogValue();
            }
            else if( m_prop_226_1.Value != 0 )
            {
                m_prop_228_1.Update( ParseInt32( newValue ) / 10.0 );
                m_prop_228_1.LogValue();
            }
        }

        internal void Parse_230( string newValue )
        {
            // The device counts in steps of 500, so "4" becomes 2000. On_20 to On_23 divide by 500
            // when sending, which makes a set value of 1999 read back as 1500.
            m_prop_230.Update( ParseInt32( newValue ) * 500 );
        }

        internal void Parse_231( string newValue )
        {
            m_prop_231.Update( ParseInt32( newValue ) * 500 );
        }

        internal void Parse_232( string newValue )
        {
            m_prop_232.Update( ParseInt32( newValue ) * 500 );
        }

        internal void Parse_233( string newValue )
        {
            m_prop_233.Update( ParseInt32( newValue ) * 500 );
        }

        internal void Parse_234( string newValue )
        {
            // Passed through without scaling; an undefined reading updates the property with null.
            m_prop_234.Update( ParseInt32( newValue ) );
        }

        internal void Parse_235( string newValue )
        {
            m_prop_235.Update( ParseInt32( newValue ) );
        }

        internal void Parse_236( string newValue )
        {
            m_prop_236.Update( ParseInt32( newValue ) );
        }

        internal void Parse_237( string newValue )
        {
            m_prop_237.Update( ParseInt32( newValue ) );
        }

        internal void Parse_242( string newValue )
        {
            // Treated as a bit mask. Each set bit is handled on its own, so one value such as 0x0A
            // runs both the UV-lamp and the flow-cell branches.
            int? tbNewValue = ParseInt32( newValue );

            if( !tbNewValue.HasValue ) return;

            if( ( tbNewValue.Value & 0x01 ) == 0x01 )
            {
                // Each branch feeds Parse_WID and Parse_WGD a record whose fields after the
                // leading letter are all empty. It then sends WUCh 0x0, so several set bits send
                // that command several times.
                Device.AuditMessage( AuditLevel.Info, Resources.Optics_replaced );
                Parse_WID( "O,,,,," );
                Parse_WGD( "O,,,"   );
                TaskSend( "WUCh", "0x0" );
            }

            if( ( tbNewValue.Value & 0x02 ) == 0x02 )
            {
                Device.AuditMessage( AuditLevel.Info, Resources.UV_lamp_replaced );
                Parse_WID( "U,,,,,,,"     );
                Parse_WGD( "U,,,,,,,,,,"  );
                // Only the UV-lamp branch also passes "-" to Parse_117.
                Parse_117( "-" );
                TaskSend( "WUCh", "0x0" );
            }

            if( ( tbNewValue.Value & 0x04 ) == 0x04 )
            {
                Device.AuditMessage( AuditLevel.Info, Resources.VIS_lamp_replaced );
                Parse_WID( "V,,,,,,,"     );
                Parse_WGD( "V,,,,,,,,,,"  );
                TaskSend( "WUCh", "0x0" );
            }

            if( ( tbNewValue.Value & 0x08 ) == 0x08 )
            {
                Device.AuditMessage( AuditLevel.Info, Resources.Flow_cell_replaced );
                Parse_WID( "F,,,,,"     );
                // The flow-cell bit is the only one that writes two WID records, one with "F" and
                // one with "f".
                Parse_WID( "f,,,,,,,"   );
                Parse_WGD( "F,,,,,"     );
                TaskSend( "WUCh", "0x0" );
            }
        }
        internal void Parse_243( string newValue )
        {
            m_prop_UVRelIntensityWarning.Update( ParseInt32( newValue ) );
        }
        internal void Parse_244( string newValue )
        {
            m_prop_VISRelIntensityWarning.Update( ParseInt32( newValue ) );
        }
        internal void Parse_245( string newValue )
        {
            // The value is given in hours as a double: "12:30" becomes 12.5 (see ParseTime).
            m_prop_UVLampOnTime.Update( ParseTime( newValue ) );
        }
        internal void Parse_246( string newValue )
        {
            m_prop_VISLampOnTime.Update( ParseTime( newValue ) );
        }
        internal void Parse_247( string newValue )
        {
            m_prop_OpticsUVExposureTime.Update( ParseTime( newValue ) );
        }
        internal void Parse_248( string newValue )
        {
            m_prop_OpticsVISExposureTime.Update( ParseTime( newValue ) );
        }
        internal void Parse_249( string newValue )
        {
            m_prop_CellUVExposureTime.Update( ParseTime( newValue ) );
        }
        internal void Parse_250( string newValue )
        {
            m_prop_CellVISExposureTime.Update( ParseTime( newValue ) );
        }
        internal void Parse_251( string newValue )
        {
            // The count is multiplied by 100.0, so "7" becomes 700.0. Parse_252 and Parse_254
            // multiply by 1.0 only to get a double, and null stays null.
            m_prop_Optics_MSF.Update( ParseInt64( newValue ) * 100.0 );
        }
        internal void Parse_252( string newValue )
        {
            m_prop_Optics_PRF.Update( ParseInt64( newValue ) *   1.0 );
        }
        internal void Parse_253( string newValue )
        {
            m_prop_Optics_MSG.Update( ParseInt64( newValue ) * 100.0 );
        }
        internal void Parse_254( string newValue )
        {
            m_prop_Optics_PRG.Update( ParseInt64( newValue ) * 1.0 );
        }

        internal static int? ParseInt32( string newValue )
        {
            // ".", "*" and empty text mean "no value" and give null rather than an exception.
            if( string.IsNullOrEmpty(newValue) ) return null;
            if( newValue == "."                ) return null;
            if( newValue == "*"                ) return null;
            // A "0x" prefix selects hex, so "0x1A" gives 26. "0xFFFFFFFF" gives -1, because
            // HexNumber parsing fills all 32 bits. Decimal text allows only a leading sign: "-12"
            // parses, while spaces, separators or other text throw FormatException, and values out
            // of range throw OverflowException.
            if( newValue.StartsWith( "0x" )    ) return int.Parse( newValue.Remove( 0, 2 ), NumberStyles.HexNumber, CultureInfo.InvariantCulture );
            return                                  int.Parse( newValue, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// Works like ParseInt32 on 64 bits, except that "*" is not mapped to null and reaches
        /// Int64.Parse, which throws FormatException.
        /// </summary>
        internal static long? ParseInt64( string newValue )
        {
            if( string.IsNullOrEmpty(newValue) ) return null;
            if( newValue == "."                ) return null;
            if( newValue.StartsWith( "0x" )    ) return Int64.Parse( newValue.Remove( 0, 2 ), NumberStyles.HexNumber, CultureInfo.InvariantCulture );
            return                                 Int64.Parse( newValue, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// Expects "hours:minutes" and returns fractional hours: "3:45" gives 3 + 45/60 = 3.75.
        /// Text without ':' makes tokens[1] throw IndexOutOfRangeException. If either part is
        /// undefined, the sum is null.
        /// </summary>
        internal static double? ParseTime( string response )
        {
            if( string.IsNullOrEmpty( response ) ) return null;

            string[] tokens = response.Split    ( ':' );
            double?  hours  = ParseInt32( tokens[ 0 ] )   / 1.0;
            double?  minutes= ParseInt32( tokens[ 1 ] )   / 60.0;

            return hours + minutes;
        }

        /// <summary>
        /// Works like ParseTime but rounds the minute fraction down to the nearest quarter hour.
        /// </summary>
        internal static double? ParseTimeRoundDown( string response )
        {
            if( string.IsNullOrEmpty( response ) ) return null;

            string[] tokens = response.Split    ( ':' );
            double?  hours  = ParseInt32( tokens[ 0 ] )   / 1.0;
            double?  minutes= ParseInt32( tokens[ 1 ] )   / 60.0;

            // "5:50" gives 50/60 = 0.833, cut to 0.75, so the result is 5.75. "5:20" gives 0.333,
            // which becomes 0.25. A negative minute fraction matches no branch and is returned
            // unchanged.
            if( minutes >= 0.75 && minutes.HasValue ) minutes = 0.75; // 3/4
            else if( minutes >= 0.50 && minutes.HasValue ) minutes = 0.50; // 2/4
            else if( minutes >= 0.25 && minutes.HasValue ) minutes = 0.25; // 1/4
            else if( minutes >= 0.00 && minutes.HasValue ) minutes = 0.00; // 0/4

            return hours + minutes;
        }

        /// <summary>
        /// Reads the response as a day count since 1970-01-01: "0" gives "1970-01-01" and "31"
        /// gives "1970-02-01". Undefined input gives an empty string instead of null.
        /// </summary>
        internal static string ParseDate( string response )
        {
            if( string.IsNullOrEmpty( response ) ) return string.Empty;

            DateTime epoch = new DateTime( 1970, 1, 1 );
            long? days = ParseInt64( response );
            if( !days.HasValue ) return string.Empty;

            // Only get the date without the time
            return epoch.AddDays( days.Value ).ToString( "yyyy-MM-dd", CultureInfo.InvariantCulture );
        }

        /// <summary>
        /// Reads the response as seconds since 1970-01-01 and keeps only the date: "86400" gives
        /// "1970-01-02". The input must fit in Int32, so the range is bounded by ParseInt32.
        /// </summary>
        internal static string ParseTimeT( string response )
        {
            if( string.IsNullOrEmpty( response ) ) return string.Empty;

            DateTime epoch = new DateTime( 1970, 1, 1 );
            int? sec = ParseInt32( response );
            if( !sec.HasValue ) return string.Empty;

            // Only get the date without the time
            return epoch.AddSeconds( sec.Value ).ToString( "yyyy-MM-dd", CultureInfo.InvariantCulture );
        }

        internal IDDK DDK
        {
            get { return m_ddk; }
        }
        internal IDevice Device
        {
            get { return m_dev; }
        }
        internal ISpectrumWriter Spec
        {
            get { return m_spec; }
        }
        internal SpectrumScan CurrentScan
        {
            get { return m_scanCur; }
        }
        internal Driver Driver
        {
            get { return m_driver; }
        }
        internal int? DCMeasm
        {
            get { return m_prop_169.Value; }
        }
        internal int? DCRef
        {
            get { return m_prop_170.Value; }
        }
        internal int? DCSlopeMeasm
        {
            // Converts a double property to an integer in units of 1e-5, cutting off toward zero:
            // 0.000123 becomes 12. A null value stays null.
            get { return ( int? ) (m_prop_223.Value * 100000.0); }
        }
        internal int? DCSlopeRef
        {
            get { return ( int? ) (m_prop_224.Value * 100000.0); }
        }
        internal int? DCCorr
        {
            // Chooses the correction for the current lamp state. UV is checked first, so if the UV
            // lamp value is not 1, the 177 value (the same one DCCorrVIS returns) wins. If the UV
            // lamp is 1 but the VIS lamp is not, the result is the 176 value (DCCorrUV). Only when
            // both are 1 is the 218 value used.
            get { if( m_prop_UVLamp .Value != 1 )return m_prop_177.Value;
                  if( m_prop_VISLamp.Value != 1 )return m_prop_176.Value;
                  return m_prop_218.Value; }
        }
        internal int? DCCorrVIS
        {
            get { return m_prop_177.Value; }
        }
        internal int? DCCorrUV
        {
            get { return m_prop_176.Value; }
        }
        internal int? DCCorrBoth
        {
            get { return m_prop_218.Value; }
        }
        internal string DemoFileName
        {
            get { return m_prop_demoFileName.Value; }
        }
        /// <summary>
        /// Returns the flow-cell value for a wavelength. At or below 350 nm the UV value is used,
        /// and at or above 450 nm the VIS value. Between the two, the result is interpolated
        /// linearly and cut to an integer.
        /// </summary>
        internal int FlowCell( double wvlNm )
        {
            int    ?thisValue  = null;

            if( wvlNm <= 350.0 )
                thisValue = m_propFlowCellUv.Value;
            else if( wvlNm >= 450 )
                thisValue = m_propFlowCellVis.Value;
            else
                thisValue = ( int ?) ( m_propFlowCellUv.Value + ( wvlNm - 350.0) / 100.0 * (m_propFlowCellVis.Value - m_propFlowCellUv.Value) );

            return thisValue == null ? 100 : thisValue.Value;
        }

        internal double? Preflight_DCR( IRunContext rc )
        {
            // A new tracker is built for each call. The value returned is the one the tracker
            // reports for m_prop_DCR in that run context, not the property's live Value.
            PreflightTracker tracker = new PreflightTracker( rc );
            return tracker.CurrentValue( m_prop_DCR );
        }

        /// <summary>
        /// These four setters only pass the measured temperature on to their property; they have no
        /// getter.
        /// </summary>
        internal double ElectronicsTemp
        {
            set { m_prop_137.Update( value ); }
        }
        internal double OpticsTemp
        {
            set { m_prop_138.Update( value ); }
        }
        internal double LamphouseTemp
        {
            set { m_prop_139.Update( value ); }
        }
        internal double AmbientTemp
        {
            set { m_prop_142.Update( value ); }
        }

        internal int? Filter
        {
            get  { return m_prop_filter.Value; }
        }
        internal double? ResponseTimeS
        {
            get {
                // Multiplies two properties by 2.2. With a response time of 1 and a factor of 1,
                // the result is 2.2. Null in either property makes the whole result null.
                return m_prop_responseTime.Value * 2.2 * m_prop_tcFactor.Value;
                }
        }

        internal IDoubleProperty[] IirCoefficientsA
        {
            get { return m_prop_iirCoefficientsA; }
        }
        internal IDoubleProperty[] IirCoefficientsB
        {
            get { return m_prop_iirCoefficientsB; }
        }
        internal string FirmwareVersionModule
        {
            // Returns "" when the property object or its value is null. SerialNumberModule below
            // has no such guard and can return null.
            get { return m_prop_1 == null || m_prop_1.Value == null ? "" : m_prop_1.Value; }
        }
        internal string SerialNumberModule
        {
            get { return m_prop_7.Value; }
        }
        internal bool AZInProgress
        {
            // True while either of the two auto-zero flags is set.
            get { return m_AZDInProgress || m_AZTInProgress; }
        }
        internal bool ScanInProgress
        {
            get { return m_ScanInProgress; }
        }

        internal string ErrorText 
        { 
            set { m_prop_LastErrorText.Update( value ); } 
        }

        internal int ErrorCode 
        { 
            set { m_prop_LastErrorCode.Update( value ); } 
        }

        /// <summary>
        /// Callers must pass SetIntPropertyEventArgs: the as-cast yields null for any other type,
        /// and the next line would then throw NullReferenceException. An undefined value is
        /// rejected with ArgumentException, so the handlers below never send an empty value.
        /// </summary>
        private static int Int32FromIntEventArgs(SetPropertyEventArgs e)
        {
            SetIntPropertyEventArgs SetArgs = e as SetIntPropertyEventArgs;
            int? newValue = SetArgs.NewValue;
            if (!newValue.HasValue)
            {
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            }
            return SetArgs.NewValue.Value;
        }
        private static double DoubleFromDoubleEventArgs(SetPropertyEventArgs e)
        {
            SetDoublePropertyEventArgs SetArgs = e as SetDoublePropertyEventArgs;
            double? newValue = SetArgs.NewValue;
            if (!newValue.HasValue)
            {
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            }
            return SetArgs.NewValue.Value;
        }
        /// <summary>
        /// Rounds half away from zero to the given number of decimals, then scales to an integer.
        /// Example: 7.25 with 1 decimal becomes 7.3 and then 73, and -2.5 with 0 decimals becomes
        /// -3.
        /// </summary>
        private static int Int32FromDoubleEventArgs(SetPropertyEventArgs e, int decimals)
        {
            SetDoublePropertyEventArgs SetArgs = e as SetDoublePropertyEventArgs;
            double? newValue = SetArgs.NewValue;
            if (!newValue.HasValue)
            {
                throw new ArgumentException(Resources.ae_internalError_expressionHasUndefinedValue);
            }
            double value = SetArgs.NewValue.Value;
            value = Math.Round(value, decimals, MidpointRounding.AwayFromZero);
            // magnify value with given number of decimals to obtain integer:
            value *= Math.Pow(10, decimals);
            return (int)value;
        }

        private void On_11(SetPropertyEventArgs e)
        {
            TaskSend( "DB", Int32FromIntEventArgs(e) );
        }
        private void On_12(SetPropertyEventArgs e)
        {
            TaskSend( "DC", Int32FromIntEventArgs(e) );
        }
        private void On_BaselineBehavior_PreflightSetProperty(SetPropertyEventArgs args)
        {
            int behavior = Int32FromIntEventArgs(args);
            // A behavior of 0 is always accepted. Any other value needs bit 4 of the feature
            // capabilities; if the capabilities are unknown (null) or lack that bit, an error
            // audit message is written.
            if (behavior != 0)
            {
                if (m_prop_featureCapabilities.Value != null && (m_prop_featureCapabilities.Value.Value & 4) == 4)
                {
                    return;
                }
                Device.AuditMessage(AuditLevel.Error, Resources.ERR_BaselineBehavior_NotSupported);
            }
        }
        private void On_BaselineBehavior_SetProperty(SetPropertyEventArgs e)
        {
            TaskSend( "#88", Int32FromIntEventArgs(e) );
        }
        private void On_13(SetPropertyEventArgs e)
        {
            // Bit 0 clear sends "Ss e". Bit 0 set asks for "Ss a", unless an acquisition is
            // running, in which case only a warning is logged and nothing is sent.
            if ((Int32FromIntEventArgs(e) & 1) == 0)
            {
                TaskSend("Ss", "e");
            }
            if ((Int32FromIntEventArgs(e) & 1) == 1)
            {
                if (Driver.isAcqRunning())
                {
                    Device.AuditMessage(AuditLevel.Warning, Resources.nostandby);
                }
                else
                {
                    // m_auditStandby is reset only when m_prop_13 still reads 0 at the time of the
                    // request.
                    if (m_prop_13.Value == 0)
                    {
                        m_auditStandby = false;
                    }
                    TaskSend("Ss", "a");
                }
            }
        }
        private void On_20(SetPropertyEventArgs e)
        {
            // TInt carries four comma-separated fields, and each of On_20 to On_23 fills one
            // position and leaves the others empty. The value is divided by 500 with integer
            // truncation, so 2600 sends "5,,,".
            TaskSend( "TInt", Int32FromIntEventArgs(e) / 500 + ",,," );
        }
        private void On_21(SetPropertyEventArgs e)
        {
            TaskSend( "TInt", "," + ( Int32FromIntEventArgs(e) / 500 ) + ",," );
        }
        private void On_22(SetPropertyEventArgs e)
        {
            TaskSend( "TInt", ",,"+Int32FromIntEventArgs(e)/500+",");
        }
        private void On_23(SetPropertyEventArgs e)
        {
            TaskSend( "TInt", ",,,"+Int32FromIntEventArgs(e)/500 );
        }
        private void On_24(SetPropertyEventArgs e)
        {
            // On_24 and On_24A send the bare value as the first Avrg field. On_24B and On_24C
            // place it in the second or third of four fields.
            TaskSend( "Avrg", Int32FromIntEventArgs(e) );
        }
        private void On_24A(SetPropertyEventArgs e)
        {
            TaskSend( "Avrg", Int32FromIntEventArgs(e) );
        }
        private void On_24B(SetPropertyEventArgs e)
        {
            TaskSend( "Avrg", "," + Int32FromIntEventArgs(e) + ",," );
        }
        private void On_24C(SetPropertyEventArgs e)
        {
            TaskSend( "Avrg", ",," + Int32FromIntEventArgs(e) + "," );
        }
    }
}
