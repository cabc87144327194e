/*
 * Converts status strings reported by the detector into typed property values on the main driver
 * class, and passes many of them on to the matching channel, relay or input objects that `Driver`
 * exposes. Most `Parse_*` methods turn the text into a number with `ParseInt32`, scale it (×500,
 * ×10, ÷10.0 or ÷100.0) and either store it or hand it to an `Update_*` method. Each `Update_*`
 * method stores the value and then copies it to its `Driver` object when that object exists.
 * Single-character markers such as `.`, `-`, `E` or `T` stand for special states, and these are
 * checked before any numeric parsing. Parsers that change lamp, standby or calibration state end
 * by calling `CalculateReady`, so it runs after the property has been updated.
 */
using System;
using System.IO.Ports;
using System.Timers;
using Mivotor.VWD3000.Properties;
using System.Net.Sockets;
using Mivotor.Chromeleon.Symbols;

namespace Mivotor.VWD3000
{
    internal partial class VWD3000_Main
    {
         /// <summary>
         /// Only the first character is read, so an empty string throws IndexOutOfRangeException
         /// before any state changes. A first character other than 'a', 'e' or '.' throws
         /// FormatException, and then `CalculateReady` is skipped.
         /// </summary>
         internal void Parse_13(string newValue)
        {
            if (newValue[0] == 'a')
            {
                // Runs when the previous value was 0 or unset. The audit message is written only
                // if `m_auditStandby` was already true. The flag is set afterwards, so any later
                // entry into state 1 is audited once the flag has been set.
                if (m_prop_13.Value == 0 || !m_prop_13.Value.HasValue)
                {
                    if (m_auditStandby)
                    {
                        Device.AuditMessage(AuditLevel.Message, VWD3000.Properties.Resources.external_standby);
                    }
                    m_auditStandby = true;
                }
                m_prop_13.Update((int?)1);
                // Tells the driver that no more data is coming. This call runs on every 'a'
                // report, not just on the first one.
                Driver.NoMoreData();
            }
            else if (newValue[0] == 'e')
            {
                m_prop_13.Update((int?)0);
            }
            else if (newValue[0] == '.')
            {
                // Maps 0 to 3 and 1 to 2. The 0 check runs first, and 3 never equals 1, so one
                // report never chains both changes. Values of null, 2 or 3 stay as they are.
                if (m_prop_13.Value == 0)
                {
                    m_prop_13.Update((int?)3);
                }
                if (m_prop_13.Value == 1)
                {
                    m_prop_13.Update((int?)2);
                }
            }
            else
            {
                throw new FormatException();
            }
            CalculateReady();
        }

          internal void Parse_20( string newValue )
          {
              // Scales by 500, so "4" becomes 2000. Unlike `Parse_21`–`Parse_23`, this method has
              // no "-" branch.
              Update_20( ParseInt32( newValue ) * 500 );
          }
          /// <summary>
          /// Stores the integration time for channel 0 and, when that channel object exists, copies
          /// the value to it. This keeps the property and the channel in step.
          /// `Update_21`–`Update_23` follow the same pattern for channels 1–3.
          /// </summary>
          internal void Update_20( int? tInt )
          {
              m_prop_20.Update(tInt);
              if (Driver.Channel(0) != null)
              {
                  Driver.Channel(0).IntegrationTime = tInt;
              }
          }

          internal void Parse_21(string newValue)
          {
              // A "-" clears both the property and the channel's integration time by passing null.
              // It returns early so `ParseInt32` never sees "-".
              if (newValue == "-")
              {
                  Update_21(null);
                  return;
              }
              Update_21(ParseInt32(newValue) * 500);
          }
          internal void Update_21(int? tInt)
          {
              m_prop_21.Update(tInt);
              if (Driver.Channel(1) != null)
              {
                  Driver.Channel(1).IntegrationTime = tInt;
              }
          }

           internal void Parse_22(string newValue)
          {
              if (newValue == "-")
              {
                  Update_22(null);
                  return;
              }
              Update_22(ParseInt32(newValue) * 500);
          }
          internal void Update_22(int? tInt)
          {
              m_prop_22.Update(tInt);
              if (Driver.Channel(2) != null)
              {
                  Driver.Channel(2).IntegrationTime = tInt;
              }
          }

          internal void Parse_23(string newValue)
          {
              if (newValue == "-")
              {
                  Update_23(null);
                  return;
              }
              Update_23(ParseInt32(newValue) * 500);
          }
          internal void Update_23(int? tInt)
          {
              m_prop_23.Update(tInt);
              if (Driver.Channel(3) != null)
              {
                  Driver.Channel(3).IntegrationTime = tInt;
              }
          }

          internal void Parse_24( string newValue )
          {
              m_prop_24.Update(ParseInt32(newValue));
          }

          internal void Parse_24A( string newValue )
          {
              m_prop_24A.Update(ParseInt32(newValue));
          }

          internal void Parse_24B( string newValue )
          {
              m_prop_24B.Update(ParseInt32(newValue));
          }

          internal void Parse_24C( string newValue )
          {
              m_prop_24C.Update(ParseInt32(newValue));
          }

          internal void Parse_24D( string newValue )
          {
              m_prop_24D.Update(ParseInt32(newValue));
          }        
          internal void Parse_25( string newValue )
          {
              // A leading 'T' is stored as the sentinel -1 in place of a number. Any other text is
              // parsed as an integer.
              if( newValue[0] == 'T' )
              {
                  m_prop_25.Update( -1 );
                  return;
              }
              m_prop_25.Update( ParseInt32( newValue ));
          }
          /// <summary>
          /// Maps the UV lamp report onto property codes: 'E' becomes -2 (ignition failed), '.'
          /// becomes -1 (igniting), and anything else is stored as the parsed number.
          /// `m_LDInProgress` is true only while the '.' state is current.
          /// </summary>
          internal void Parse_26(string newValue)
          {
              if (newValue[0] == 'E')
              {
                  m_LDInProgress = false;
                  m_prop_UVLamp.Update(-2);
                  Device.AuditMessage(AuditLevel.Error, Resources.UV_Lamp_ignition_failed);
              }
              else if (newValue[0] == '.')
              {
                  m_LDInProgress = true;
                  // The "igniting" audit is written only when the previous stored value was
                  // exactly 0. This logs the step from 0 to igniting, not repeated '.' reports
                  // while the lamp is already igniting.
                  if (m_prop_UVLamp.Value.HasValue)
                  {
                      if (m_prop_UVLamp.Value.Value == 0)
                      {
                          Device.AuditMessage(AuditLevel.Normal, Resources.UV_Lamp_igniting);
                      }
                  }
                  m_prop_UVLamp.Update(-1);
              }
              else
              {
                  m_LDInProgress = false;
                  m_prop_UVLamp.Update(ParseInt32(newValue));
                  // The stored value is read back after the update, and the "lamp on" audit is
                  // written when it equals 1.
                  if (m_prop_UVLamp.Value.HasValue)
                  {
                      if (m_prop_UVLamp.Value.Value == 1)
                      {
                          Device.AuditMessage(AuditLevel.Normal, Resources.UV_Lamp_on);
                      }
                  }
              }
              CalculateReady();
          }
          /// <summary>
          /// Works the same way as `Parse_26`, but for the VIS lamp, `m_LVInProgress` and the VIS
          /// audit messages.
          /// </summary>
          internal void Parse_27(string newValue)
          {
              if (newValue[0] == 'E')
              {
                  m_LVInProgress = false;
                  m_prop_VISLamp.Update(-2);
                  Device.AuditMessage(AuditLevel.Error, Resources.VIS_Lamp_ignition_failed);
              }
              else if (newValue[0] == '.')
              {
                  m_LVInProgress = true;
                  if (m_prop_VISLamp.Value.HasValue)
                  {
                      if (m_prop_VISLamp.Value.Value == 0)
                      {
                          Device.AuditMessage(AuditLevel.Normal, Resources.VIS_Lamp_igniting);
                      }
                  }
                  m_prop_VISLamp.Update(-1);
              }
              else
              {
                  m_LVInProgress = false;
                  m_prop_VISLamp.Update(ParseInt32(newValue));
                  if (m_prop_VISLamp.Value.HasValue)
                  {
                      if (m_prop_VISLamp.Value.Value == 1)
                      {
                          Device.AuditMessage(AuditLevel.Normal, Resources.VIS_Lamp_on);
                      }
                  }
              }
              CalculateReady();
          }

          internal void Parse_38(string newValue)
          {
              // Divides by 10.0, so "2540" becomes 254.0. If `ParseInt32` yields null, lifted
              // arithmetic passes null through as well.
              Update_38(ParseInt32(newValue) / 10.0);
          }
          internal void Update_38(double? wavelength)
          {
              m_prop_38.Update(wavelength);
              if (Driver.Channel(0) != null)
              {
                  Driver.Channel(0).Wavelength = wavelength;
              }
          }

          /// <summary>
          /// Stores the enable flag, 0 or 1, for channel 0 and copies it to the channel when that
          /// channel exists. `Parse_44` is the caller that supplies these flags.
          /// </summary>
          internal void Update_38E( int  wavelengthE )
          {
              m_prop_38E.Update(wavelengthE );
              if (Driver.Channel(0) != null)
              {
                  Driver.Channel(0).WavelengthE = wavelengthE;
              }            
          }

          internal void Parse_39( string newValue )
          {
              Update_39( ParseInt32( newValue ) / 10.0 );
          }
          internal void Update_39(double? wavelength )
          {  
              m_prop_39.Update( wavelength );
              if (Driver.Channel(1) != null)
              {
                  Driver.Channel(1).Wavelength = wavelength;
              }
          }
          internal void Update_39E( int  wavelengthE )
          {           
              m_prop_39E.Update( wavelengthE );
              if (Driver.Channel(1) != null)
              {
                  Driver.Channel(1).WavelengthE = wavelengthE;
              }
          }
          
          internal void Parse_40( string newValue )
          {       
              Update_40( ParseInt32( newValue ) / 10.0 );
          }
          internal void Update_40( double? wavelength)
          {
              m_prop_40.Update( wavelength );
              if (Driver.Channel(2) != null)
              {
                  Driver.Channel(2).Wavelength = wavelength;
              }
          }
          internal void Update_40E( int  wavelengthE )
          {
              m_prop_40E.Update( wavelengthE );
              if (Driver.Channel(2) != null)
              {
                  Driver.Channel(2).WavelengthE = wavelengthE;
              }
          }
              
          internal void Parse_41( string newValue )
          {
              Update_41( ParseInt32( newValue ) / 10.0 );
          }
          internal void Update_41( double? wavelength )
          {
              m_prop_41.Update( wavelength );
              if (Driver.Channel(3) != null)
              {
                  Driver.Channel(3).Wavelength = wavelength;
              }
          }
          internal void Update_41E( int  wavelengthE )
          {  
              m_prop_41E.Update( wavelengthE );
              if (Driver.Channel(3) != null)
              {
                  Driver.Channel(3).WavelengthE = wavelengthE;
              }
          }

          internal void Parse_42( string newValue )
          {
              // Scales by 10, so "5" is stored as 50.
              m_prop_42.Update( ParseInt32( newValue ) * 10 );
          }
         
          internal void Parse_43( string newValue )
          {
              m_prop_43.Update( ParseInt32(newValue ));
          }
          
          /// <summary>
          /// Treats the value as a bit mask with one bit per channel: bit 1 is channel 0 and bit 8
          /// is channel 3. For example, 5 (binary 0101) enables channels 0 and 2 and disables
          /// channels 1 and 3. If the value is null, every lifted comparison is false, so all four
          /// channels get 0.
          /// </summary>
          internal void Parse_44( string newValue )
          {
              int? value = ParseInt32( newValue );

              Update_38E(( ( value & 1 ) == 1 ) ? 1 : 0 );             
              Update_39E(( ( value & 2 ) == 2 ) ? 1 : 0 );            
              Update_40E(( ( value & 4 ) == 4 ) ? 1 : 0 );               
              Update_41E(( ( value & 8 ) == 8 ) ? 1 : 0 );
          }

          internal void Parse_47( string newValue )
          {
              m_prop_47.Update( ParseInt32( newValue ) / 10.0 );        
          }


          /// <summary>
          /// A "." report is ignored and leaves every property unchanged.
          /// </summary>
          internal void Parse_52( string newValue )
          {
              if( newValue == "." )
              {
                  return;
              }
              m_prop_52.Update( ParseInt32( newValue ) / 10.0 );
              // The scan start wavelength is seeded only while it has no value, so a start
              // wavelength that is already set is never overwritten. It uses integer division,
              // while `m_prop_52` uses double division, so "2005" gives 200.5 for `m_prop_52` but
              // 200 for the scan start.
              if(!m_prop_ScanStartWavelength.Value.HasValue)
              {
                  m_prop_ScanStartWavelength.Update( ParseInt32( newValue ) / 10 );
              }
          }
            internal void Parse_53( string newValue )
          {
              if( newValue == "." )
              {
                  return;
              }
              m_prop_53.Update( ParseInt32( newValue ) / 10.0 );    
              // Seeds the scan end wavelength only when it is unset. Like `Parse_52`, this uses
              // integer division, so any tenths are dropped.
              if(!m_prop_ScanEndWavelength.Value.HasValue)
              {
                  m_prop_ScanEndWavelength.Update( ParseInt32( newValue ) / 10 ); 
              }   
          }

          internal void Parse_54( string newValue )
          {          
              // Divides by 10.0, so "10" becomes a step size of 1.0 and "5" becomes 0.5. Each of
              // `Parse_54` and `Parse_55` recomputes the scan speed, so it does not matter which
              // arrives first.
              m_prop_ScanStepSize.Update( ParseInt32( newValue ) / 10.0 );
              UpdateScanSpeed();
          }
          internal void Parse_55( string newValue )
          {           
              // Multiplies by 10, so "3" becomes a step duration of 30.
              m_prop_ScanStepDuration.Update( ParseInt32( newValue ) * 10 );
              UpdateScanSpeed();
          }
          /// <summary>
          /// Derives the scan speed code from the step size and step duration. It does nothing
          /// until both are known. Only four exact pairs map to a non-zero code: (1, 30) gives 33,
          /// (1, 100) gives 10, (1, 200) gives 5 and (0.5, 500) gives 1. Any other pair gives 0.
          /// For example, the raw reports "10" and "3" become 1.0 and 30, which gives 33.
          /// </summary>
          internal void UpdateScanSpeed()
          {
              if( !m_prop_ScanStepDuration.Value.HasValue ) return;
              if( !m_prop_ScanStepSize.Value.HasValue ) return;
              if( (m_prop_ScanStepSize.Value.Value == 1 && m_prop_ScanStepDuration.Value.Value == 30) )
              {
                  m_prop_ScanSpeed.Update( 33 );
              }
              else if( (m_prop_ScanStepSize.Value.Value == 1 && m_prop_ScanStepDuration.Value.Value == 100) )
              {
                  m_prop_ScanSpeed.Update( 10 );
              }
              else if( (m_prop_ScanStepSize.Value.Value == 1 && m_prop_ScanStepDuration.Value.Value == 200) )
              {
                  m_prop_ScanSpeed.Update( 5 );
              }
              else if( (m_prop_ScanStepSize.Value.Value == .5 && m_prop_ScanStepDuration.Value.Value == 500) )
              {
                  m_prop_ScanSpeed.Update( 1 );
              }
              else
              {
                  m_prop_ScanSpeed.Update( 0 );
              }
          }

          /// <summary>
          /// Bits are tested in priority order from 8 down to 1, so the highest set bit decides the
          /// status. For example, 12 has both 8 and 4 set, and it becomes 2 with an error audit. If
          /// none of the low four bits is set, the status keeps its previous value, but
          /// `CalculateReady` still runs.
          /// </summary>
          internal void Parse_56( string newValue )
          {
              int? value = ParseInt32( newValue );
              if( ( value & 8 ) == 8 )
              {
                  m_prop_WvlCalibStatus.Update( 2 );
                  Device.AuditMessage(AuditLevel.Error, Resources.Wavelength_Calibration_failed);
              }
              else if( ( value & 4 ) == 4 )
              {
                  m_prop_WvlCalibStatus.Update( 0 );
              }
              else if( ( value & 2 ) == 2 )
              {
                  m_prop_WvlCalibStatus.Update( 1 );
              }
              else if( ( value & 1 ) == 1 )
              {
                  m_prop_WvlCalibStatus.Update( -1 );
              }
              CalculateReady();        
          }
           /// <summary>
           /// Uses the same bit priority as `Parse_56`, but updates the filter calibration status
           /// and writes the filter audit message.
           /// </summary>
           internal void Parse_57( string newValue )
          {
              int? value = ParseInt32( newValue );
              if( ( value & 8 ) == 8 )
              {
                  m_prop_FilterCalibration.Update( 2 );
                  Device.AuditMessage(AuditLevel.Error, Resources.Filter_Calibration_failed);
              }
              else if( ( value & 4 ) == 4 )
              {
                  m_prop_FilterCalibration.Update( 0 );
              }
              else if( ( value & 2 ) == 2 )
              {
                  m_prop_FilterCalibration.Update( 1 );
              }
              else if( ( value & 1 ) == 1 )
              {
                  m_prop_FilterCalibration.Update( -1 );
              }
              CalculateReady();
          }

          internal void Parse_59( string newValue )
          {
              m_prop_59.Update( ParseInt32( newValue ) / 10.0 );        
          }

          internal void Parse_61( string newValue )
          {
              // "." is ignored, "-" clears the value to null, and anything else is divided by
              // 10.0.
              if( newValue == "." )
              {
                  return;
              }
              if( newValue == "-" )
              {
                  m_prop_61.Update( null );
                  return;
              }
              m_prop_61.Update( ParseInt32( newValue ) / 10.0 );
          }

          internal void Parse_65( string newValue )
          {
              // The raw text is saved before the switch runs, so an unknown value is still kept in
              // `m_GMRM` when FormatException is thrown.
              m_GMRM = newValue;
              switch( newValue )
              {
                  case "0":
                      m_prop_65.Update(0);
                      m_pendingGMRM = null;
                      break;

                  case "M":
                      m_prop_65.Update(1);
                      m_pendingGMRM = null;
                      break;
                  // Unlike "0" and "M", the "S" case does not clear `m_pendingGMRM`, so any
                  // pending value survives this report.
                  case "S":
                      m_prop_65.Update(2);
                      break;
                  default:
                      throw new FormatException();
              }
          }

          internal void Parse_66( string newValue )
          {
              m_prop_66.Update( ParseInt32( newValue ) );
              // Derives `DCR` as 1000 divided by the reported value, so "20" gives 50.0. Because
              // the division is done in double arithmetic, a value of 0 gives infinity rather than
              // an exception.
              m_prop_DCR.Update( 1000.0 / ParseInt32( newValue ));
          }
          
          internal void Parse_TIntSingle( string newValue )
          {
              // Uses the same ×500 scaling as the per-channel integration times, so "2" becomes
              // 1000.
              m_prop_TIntSingle.Update( ParseInt32( newValue ) * 500 );
          }

          internal void Parse_68( string newValue )
          {
              m_prop_UVRelIntensityLimit.Update( ParseInt32( newValue ));
          }
            internal void Parse_69( string newValue )
          {
              m_prop_VISRelIntensityLimit.Update( ParseInt32( newValue ));
          }

            internal void Parse_90( string newValue )
          {
              int? state = ParseInt32( newValue );
              Update_90( state );
          }
          /// <summary>
          /// Stores relay 0's state and copies it to the driver's relay object when that object
          /// exists. `Update_91`–`Update_93` do the same for relays 1–3.
          /// </summary>
          internal void Update_90( int? state )
          {
              m_prop_90.Update( state );
              if (Driver.Relay(0) != null)
              {
                  Driver.Relay(0).State = state;
              }
          }

          internal void Parse_91( string newValue )
          {
              int? state = ParseInt32( newValue );
              Update_91( state );
          }
          internal void Update_91( int? state )
          {
              m_prop_91.Update( state );
              if (Driver.Relay(1) != null)
              {
                  Driver.Relay(1).State = state;
              }
          }

          internal void Parse_92( string newValue )
          {
              int? state = ParseInt32( newValue );
              Update_92( state );
          }
          internal void Update_92( int? state )
          {
              m_prop_92.Update( state );
              if (Driver.Relay(2) != null)
              {
                  Driver.Relay(2).State = state;
              }
          }

          internal void Parse_93( string newValue )
          {
              int? state = ParseInt32( newValue );
              Update_93( state );
          }
          internal void Update_93( int? state )
          {
              m_prop_93.Update( state );
              if (Driver.Relay(3) != null)
              {
                  Driver.Relay(3).State = state;
              }
          }

          internal void Parse_106( string newValue )
          {
              int? state = ParseInt32( newValue );
              Update_106( state );
          }
          /// <summary>
          /// Stores input 0's state and copies it to the driver's input object when that object
          /// exists.
          /// </summary>
          internal void Update_106( int? state )
          {
              m_prop_106.Update( state );
              if (Driver.Input(0) != null)
              {
                  Driver.Input(0).State = state;
              }
              // Updates the input port only when the state has a value, so null leaves the port
              // unchanged. Any positive state counts as active, and 0 or a negative state counts
              // as inactive. `Update_107`–`Update_109` follow this pattern for inputs 1–3.
              if( state.HasValue )
              {
                  Driver.InputPort(0).Update( state.Value > 0);
              }
          }

          internal void Parse_107( string newValue )
          {
              int? state = ParseInt32( newValue );
              Update_107(state);
          }
          internal void Update_107( int? state )
          {
              m_prop_107.Update( state );
              if (Driver.Input(1) != null)
              {
                  Driver.Input(1).State = state;
              }
              if( state.HasValue )
              {
                  Driver.InputPort(1).Update( state.Value > 0);
              }
          }

          internal void Parse_108( string newValue )
          {
              int? state = ParseInt32( newValue );
              Update_108( state );
          }
          internal void Update_108( int? state )
          {
              m_prop_108.Update( state );
              if (Driver.Input(2) != null)
              {
                  Driver.Input(2).State = state;
              }
              if( state.HasValue )
              {
                  Driver.InputPort(2).Update( state.Value > 0);
              }
          }

          internal void Parse_109( string newValue )
          {
              int? state = ParseInt32( newValue );
              Update_109( state );
          }
          internal void Update_109( int? state )
          {
              m_prop_109.Update( state );
              if (Driver.Input(3) != null)
              {
                  Driver.Input(3).State = state;
              }
              if( state.HasValue )
              {
                  Driver.InputPort(3).Update( state.Value > 0);
              }
          }

          internal void Parse_111( string newValue )
          {
              // Divides by 100.0, so "150" becomes a response time of 1.5.
              m_prop_responseTime.Update( ParseInt32( newValue ) / 100.0 );
          }
          internal void Parse_112( string newValue )
          {
              // Uses the same ÷100.0 scaling as the response time, so "75" becomes 0.75.
              m_prop_tcFactor.Update( ParseInt32( newValue )/100.0);
          }


          internal void Parse_115( string newValue)
          {
              m_prop_UVLampIgnitions.Update( ParseInt32( newValue ) );
          }
          internal void Parse_116( string newValue )
          {
              m_prop_UVLampIgnitionFailures.Update( ParseInt32( newValue ) );
          }
          internal void Parse_117( string newValue )
          {
              // "-" clears the current trial count to null instead of being parsed.
              if( newValue == "-" )
              {
                  m_prop_UVLampIgnitionCurrentTrials.Update( null );
                  return;
              }
              m_prop_UVLampIgnitionCurrentTrials.Update( ParseInt32( newValue ) );
          }

          internal void Parse_118( string newValue)
          {
              m_prop_VISLampIgnitions.Update( ParseInt32( newValue ) );
          }
          internal void Parse_119( string newValue)
          {
              m_prop_VISLampIgnitionFailures.Update( ParseInt32( newValue ) );
          }

          
          /// <summary>
          /// Matching is exact and case-sensitive. The codes fall into groups of four: "r" codes
          /// map to 0–3, "m" codes to 4–7 and "A" codes to 8–11, where the second letter A–D gives
          /// the position in the group. For example, "mC" becomes 6. "D" becomes 12, "-" clears the
          /// value, and any other string throws FormatException.
          /// </summary>
          internal void Parse_123( string newValue )
          {
              switch( newValue )
              {
                  case "-":
                      m_prop_123.Update( null );
                      break;
                  case "rA":
                      m_prop_123.Update( 0 );
                      break;
                  case "rB":
                      m_prop_123.Update( 1 );
                      break;
                  case "rC":
                      m_prop_123.Update( 2 );
                      break;
                  case "rD":
                      m_prop_123.Update( 3 );
                      break;
                  case "mA":
                      m_prop_123.Update( 4 );
                      break;
                  case "mB":
                      m_prop_123.Update( 5 );
                      break;
                  case "mC":
                      m_prop_123.Update( 6 );
                      break;
                  case "mD":
                      m_prop_123.Update( 7 );
                      break;
                  case "AA":
                      m_prop_123.Update( 8);
                      break;
                  case "AB":
                      m_prop_123.Update( 9);
                      break;
                  case "AC":
                      m_prop_123.Update( 10);
                      break;
                  case "AD":
                      m_prop_123.Update( 11);
                      break;
                  case "D":
                      m_prop_123.Update( 12 );
                      break;
                  default:throw new FormatException();                 
              }              
          }
        
    }
}
