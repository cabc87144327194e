/*
 * Builds the seven-character request strings for the device and validates and decodes its
 * seven-character replies, all beginning with "#". A normal reply echoes the command id in
 * characters 1 and 2, followed by four value characters. Command holds the state all command kinds
 * share, plus the checks for reply length, refusal and id. GetCommand, SetCommand, ActionCommand
 * and GetCommandPrePostInjectWash each build their own request and decode their own reply shape.
 * ExtractResponse methods read only what SetResponseString stored, so the reply must be set first;
 * each one runs the length, refusal and id checks in that order before parsing digits.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// Each constructor sets either the vial or the cycle count and leaves the other null. A
    /// constant argument such as 3 fits both byte and UInt16, and C# then picks the byte overload,
    /// so an argument must be cast to UInt16 to set cycles.
    /// </summary>
    public class CommandParamsPrePostWash
    {
        public CommandId m_commandId;
        public UInt16? m_cycles = null;
        public Byte? m_vials = null;

        public CommandParamsPrePostWash(CommandId commandId, byte vials)
        {
            m_vials = vials;
            m_commandId = commandId;
        }

        public CommandParamsPrePostWash(CommandId commandId, UInt16 cycles)
        {
            m_cycles = cycles;
            m_commandId = commandId;
        }
    }


    public abstract class Command
    {
        /// <summary>
        /// Request text. It is empty when GetCommand does not know the id, when a SetCommand value
        /// fails its limits, or when building threw.
        /// </summary>
        protected string m_sCommand = string.Empty;
        /// <summary>
        /// Reply text stored by SetResponseString; every check parses it by fixed positions, so it
        /// must include the leading "#".
        /// </summary>
        protected string m_sResponse = string.Empty;
        protected const byte M_NUM_CHARS_AFTER_CMDID = 4;//number of characters after hash and cmd id
        protected const byte M_NUM_CHARS_HASH_AND_CMDID = 3; //hash + cmd id = 3 characters
        protected const byte M_NUM_CHARS_CMDID = 2; //cmd id = 2 characters
        protected const byte M_NUM_CHARS_COMMAND = 7; //total length of a command (fixed)
        protected object m_customData;

        /// <summary>
        /// Starts as Undefined, and only IsMatchingResponseId changes it, to
        /// ErrorResponseIdNotMatching; the ExtractResponse methods return their status without
        /// storing it.
        /// </summary>
        protected StatusCommand m_eStatus;
        protected CommandId m_eCommandId;

        protected AIAS1310CommandCallback m_callbackFunction;

        /// <summary>
        /// Custom data is stored and returned as is; nothing in these classes reads it.
        /// </summary>
        public object GetCustomData()
        {
            return m_customData;
        }

        public void SetCustomData(object customData)
        {
            m_customData = customData;
        }

        public string GetCommandString()
        {
            return m_sCommand;
        }

        public string GetResponseString()
        {
            return m_sResponse;
        }

        public CommandId GetCommandId()
        {
            return m_eCommandId;
        }

        public void SetResponseString(string sResponse)
        {
            m_sResponse = sResponse;
        }

        /// <summary>
        /// Returns false without setting a status when the length is wrong. For command id 12 the
        /// reply "#120034" matches because characters 1 and 2 parse to 12. Non-digit characters
        /// there make ushort.Parse throw a FormatException.
        /// </summary>
        public bool IsMatchingResponseId()
        {
            if ( M_NUM_CHARS_COMMAND != m_sResponse.Length)
            {
                return false;
            }

            UInt16 responseId = ushort.Parse(m_sResponse.Substring(1, M_NUM_CHARS_CMDID));

            if ((UInt16)m_eCommandId == responseId)
            {
                return true;
            }
   
            m_eStatus = StatusCommand.ErrorResponseIdNotMatching;
            
            return false;

        }

        public bool IsResponseErrorLength()
        {
            if ( M_NUM_CHARS_COMMAND != m_sResponse.Length)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A refusal is a seven-character reply whose characters 1 to 4 are "0000" and whose last
        /// two characters are the command id, for example "#000012" for id 12. The ExtractResponse
        /// methods run this check before the id check, because such a reply has "00" where the id
        /// is expected and would otherwise be reported as a mismatched id.
        /// </summary>
        public bool IsResponseErrorRefusedCommand()
        {
            if (M_NUM_CHARS_COMMAND != m_sResponse.Length)
            {
                return false;
            }

            UInt16 commandIdRequest = UInt16.Parse(m_sResponse.Substring(M_NUM_CHARS_COMMAND-M_NUM_CHARS_CMDID, M_NUM_CHARS_CMDID));
            UInt16 commandIdResponse = UInt16.Parse(m_sResponse.Substring(1, M_NUM_CHARS_AFTER_CMDID));
    
    
            if (((UInt16)m_eCommandId == commandIdRequest) && (commandIdResponse==0000))
            {
                return true;
            }


            return false;

        }

        

        /// <summary>
        /// Gives separate cycle and vial limits for the two wash commands; any other id gets the
        /// default pair.
        /// </summary>
        public void GetLimits(CommandId eCommandId, out LimitUInt16Value outlimitsCycles, out LimitUInt16Value outlimitsVial)
        {
            switch (eCommandId)
            {
                case CommandId.PostInjectWash:
                    outlimitsCycles = new LimitUInt16Value(1, 0, 15);//register value is "=Cycles" , given value from chromeleon are starting from 0 (0..cycles => (cycles +1) times}
                    outlimitsVial = new LimitUInt16Value(1, 0, 5);//register value is "=Vials(=Pos)", given value from chromeleon are starting from 0 (0..5 => 6 positions
                    break;
                case CommandId.PreInjectWash:
                    outlimitsCycles = new LimitUInt16Value(1, 0, 15);//register value is "=Cycles" , given value from chromeleon are starting from 0 (0..cycles => (cycles +1) times}
                    outlimitsVial = new LimitUInt16Value(1, 0, 5);//register value is "=Vials(=Pos)", given value from chromeleon are starting from 0 (0..5 => 6 positions
                    break;
                default:
                    outlimitsCycles = new LimitUInt16Value(1, 0, 0);
                    outlimitsVial = new LimitUInt16Value(1, 0, 0);
                    break;
            }
        }


       

        /// <summary>
        /// Picks the limits for single-value commands by id, and GetCommand and SetCommand store
        /// the result in their constructors. Any id not listed here gets the default entry.
        /// GetCommand's UInt16 extraction skips the check for Position, so that entry is not used
        /// there.
        /// </summary>
        public void GetLimits(CommandId eCommandId, out LimitUInt16Value outlimits)
        {
            switch (eCommandId)
            {
                case CommandId.ModeDualInjectionSynchronization:
                case CommandId.SupportFakeInjection:
                    outlimits = new LimitUInt16Value(1, 0, 1);//bool value
                    return;
                case CommandId.MaxPosition:
                    outlimits = new LimitUInt16Value(1, 1, 155);
                    return;
                case CommandId.Position:
                    outlimits = new LimitUInt16Value(1, 1, 155);
                    return;
                case CommandId.AirVolume:
                    outlimits = new LimitUInt16Value(10, 0, 30);
                    return;
                case CommandId.Volume:
                    outlimits = new LimitUInt16Value(10, 0, 50);
                    return;
                case CommandId.PreInjectDelayTime:
                    outlimits = new LimitUInt16Value(10, 0, 630);
                    return;
                case CommandId.PostInjectDelayTime:
                    outlimits = new LimitUInt16Value(10, 0, 630);
                    return;
                case CommandId.WashCycles:
                    outlimits = new LimitUInt16Value(1, 0, 15);
                    return;
                case CommandId.FillStrokes:
                    outlimits = new LimitUInt16Value(1, 0, 15);
                    return;
                case CommandId.DrawSpeed:
                    outlimits = new LimitUInt16Value(1, 0, 1);
                    return;
                case CommandId.NeedleDepth:
                    outlimits = new LimitUInt16Value(1, 0, 1);
                    return;
                case CommandId.MountedSide:
                    outlimits = new LimitUInt16Value(1, 0, 1);
                    return;
                case CommandId.Status:
                    outlimits = new LimitUInt16Value(1, 0, 9);
                    return;

                default:   
                    outlimits = new LimitUInt16Value(1,0 ,0 );
                    return;

            }



        }

        public AIAS1310CommandCallback GetCallback()
        {
            return m_callbackFunction;
        }

        /// <summary>
        /// The base overloads throw NotSupportedException. Each subclass overrides only the reply
        /// shapes it decodes, so calling the double overload on an ActionCommand or a
        /// GetCommandPrePostInjectWash throws.
        /// </summary>
        public virtual StatusCommand ExtractResponse(out double outValue)
        {
            throw new NotSupportedException();
        }

        public virtual StatusCommand ExtractResponse(out UInt16 outValue)
        {
            throw new NotSupportedException();
        }

        public virtual StatusCommand ExtractResponse(out Byte byteValue, 
                                             out UInt16 ui16Value)
        {
            throw new NotSupportedException();
        }
    }




    public class GetCommand : Command
    {
        readonly LimitUInt16Value m_Limits;

        /// <summary>
        /// GetLimits reads only its id argument, so looking up the limits before m_eCommandId is
        /// set gives the same result.
        /// </summary>
        public GetCommand(CommandId eCommandId, AIAS1310CommandCallback callbackFunction)
        {
            
            GetLimits(eCommandId, out m_Limits);
            m_eCommandId = eCommandId;
            m_callbackFunction = callbackFunction;
            m_sCommand = GenerateCommandString(eCommandId);
            m_eStatus = StatusCommand.Undefined;
     
        }
        /// <summary>
        /// Both bounds are inclusive, as in the other CheckLimits methods here.
        /// </summary>
        private bool CheckLimits(UInt16 value)
        {
            if ((m_Limits.Max < value) || (m_Limits.Min > value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// IDLeft puts the id right after "#" and fills with zeros, so id 12 gives "#120000".
        /// IDRight puts the zeros first and the id last, giving "#000012". An id not listed here
        /// yields an empty string, which the constructor stores as the request.
        /// </summary>
        private string GenerateCommandString(CommandId eCommandId)
        {
            switch (eCommandId)
            {
                case CommandId.MaxPosition:
                case CommandId.FirmwareVersion:
                case CommandId.MountedSide:
                case CommandId.Status:
                    return GenerateCommandString_IDLeft(eCommandId);
                case CommandId.Position:
                case CommandId.ModeDualInjectionSynchronization:
                case CommandId.SupportFakeInjection:
                case CommandId.Volume:
                case CommandId.AirVolume:
                case CommandId.WashCycles:
                case CommandId.FillStrokes:
                case CommandId.PreInjectDelayTime:
                case CommandId.PostInjectDelayTime:
                case CommandId.DrawSpeed:
                case CommandId.NeedleDepth:
                    return GenerateCommandString_IDRight(eCommandId);
                default:
                    {
                        return string.Empty;
                    }
            }
            
        }

        private string GenerateCommandString_IDRight(CommandId eCommandId)
        {
            try
            {
                string sCommand = "";

                // Get the numeric Id
                Int32 iCommandId = Convert.ToInt32(eCommandId);

                // Convert to String
                string sCommandId = iCommandId.ToString("00");

                // Fill it up with 0000
                sCommand = sCommandId.PadLeft(M_NUM_CHARS_AFTER_CMDID+2,'0'); 

                string sCommandComplete = "#" + sCommand;

                if (M_NUM_CHARS_COMMAND != sCommandComplete.Length)
                {
                    return string.Empty;
                }

                m_sCommand = sCommandComplete;

            }
            catch (Exception)
            {
           
                m_sCommand = string.Empty;
         
            }

            return m_sCommand;
        }

        private string GenerateCommandString_IDLeft(CommandId eCommandId)
        {
            try
            {
                string sCommand = "";

                // Get the numeric Id
                Int32 iCommandId = Convert.ToInt32(eCommandId);

                // Convert to String
                string sCommandId = iCommandId.ToString("00");

                // Fill it up with 0000
                sCommand = sCommandId.PadRight(M_NUM_CHARS_AFTER_CMDID + 2, '0'); 

                string sCommandComplete = "#" + sCommand;

                if (M_NUM_CHARS_COMMAND != sCommandComplete.Length)
                {
                    return string.Empty;
                }

                m_sCommand = sCommandComplete;

            }
            catch (Exception)
            {
              
                m_sCommand = string.Empty;
                
            }

            return m_sCommand;
        }

        /// <summary>
        /// Reads characters 3 to 6 as the value, so "#120015" gives 15 for id 12. The limit check
        /// is skipped for Position only, so a reported position outside its range is still
        /// returned.
        /// </summary>
        public override StatusCommand ExtractResponse(out UInt16 outValue)
        {

            outValue = 0;

            // Check the length of response, if it has invalid length return ErrorLength
            if (IsResponseErrorLength())
            {
                return StatusCommand.ErrorLength;
            }

            if (IsResponseErrorRefusedCommand())
            {
                return StatusCommand.ErrorCommandRefused;
            }

            // Check the command id of response, if it not matched the id of request command, return error
            if (!IsMatchingResponseId())
            {
                return StatusCommand.ErrorResponseIdNotMatching;
            }

            // Check the parameter of data with the limitation of data limit string value
  
            UInt16 numValue = UInt16.Parse(m_sResponse.Substring(M_NUM_CHARS_HASH_AND_CMDID, M_NUM_CHARS_AFTER_CMDID));
            if ( (m_eCommandId != CommandId.Position) && (!CheckLimits(numValue)) )
            {
                return StatusCommand.ResponseParamOutOfBoundary;
            }

            // If everything is correct, convert the value in string to value represent in the correct value :)
            outValue = numValue;

            return StatusCommand.Success;

        }
        /// <summary>
        /// Runs the same checks as the UInt16 overload, here including Position, then divides the
        /// raw value by the limit's Factor: with Factor 10, a value part of "0025" becomes 2.5.
        /// </summary>
        public override StatusCommand ExtractResponse(out double outValue)
        {

            outValue = 0;

            // Check the length of response, if it has invalid length return ErrorLength
            if (IsResponseErrorLength())
            {
                return StatusCommand.ErrorLength;
            }

            if (IsResponseErrorRefusedCommand())
            {
                return StatusCommand.ErrorCommandRefused;
            }

            // Check the command id of response, if it not matched the id of request command, return error
            if (!IsMatchingResponseId())
            {
                return StatusCommand.ErrorResponseIdNotMatching;
            }

            // Check the parameter of data with the limitation of data limit string value
            UInt16 numValue = UInt16.Parse(m_sResponse.Substring(M_NUM_CHARS_HASH_AND_CMDID, M_NUM_CHARS_AFTER_CMDID));
            bool bLimitCheck = CheckLimits(numValue);
            if (!bLimitCheck)
            {
                return StatusCommand.ResponseParamOutOfBoundary;
            }

            // If everything is correct, convert the value in string to value represent in the correct value 
            double tmpValue = System.Convert.ToDouble(numValue) ;
            double value = tmpValue / m_Limits.Factor;

            outValue = value;

            return StatusCommand.Success;

        }
        /// <summary>
        /// Takes only the first character after the id as the status, so a reply of "#", the id and
        /// "4000" gives status 4, and only statuses 0 to 9 can be expressed. A non-digit there
        /// throws a FormatException, which this method does not catch. When a check fails, the
        /// caller sees the default SamplerStandby.
        /// </summary>
        public StatusCommand ExtractResponse(out StatusFirmware outStatus)
        {
            // Set a default value for the output parameter
            outStatus = StatusFirmware.SamplerStandby;

            // Check the length of response, if it has invalid length return ErrorLength
            if (IsResponseErrorLength())
            {
                return StatusCommand.ErrorLength;
            }

            if (IsResponseErrorRefusedCommand())
            {
                return StatusCommand.ErrorCommandRefused;
            }

            // Check the command id of response, if it not matched the id of request command, return error
            if (!IsMatchingResponseId())
            {
                return StatusCommand.ErrorResponseIdNotMatching;
            }

            UInt16 numValue = UInt16.Parse(m_sResponse.Substring(3, 1));

            outStatus = (StatusFirmware)numValue;

            return StatusCommand.Success;
        }

        /// <summary>
        /// Characters 3 and 4 are parsed as the revision and characters 5 and 6 as the version, so
        /// a value part of "0312" gives revision 3 and version 12. Any exception, such as one from
        /// a non-digit character, is reported as ErrorCommandRefused instead of being thrown.
        /// </summary>
        public StatusCommand ExtractResponseFirmware(out Byte outByteVersion, out byte outRevision)
        {
            outByteVersion = 0;
            outRevision = 0;
            try
            {
                // Check the length of response, if it has invalid length return ErrorLength
                if (IsResponseErrorLength())
                {
                    return StatusCommand.ErrorLength;
                }

                if (IsResponseErrorRefusedCommand())
                {
                    return StatusCommand.ErrorCommandRefused;
                }

                // Check the command id of response, if it not matched the id of request command, return error
                if (!IsMatchingResponseId())
                {
                    return StatusCommand.ErrorResponseIdNotMatching;
                }

                outRevision = Byte.Parse(m_sResponse.Substring(M_NUM_CHARS_HASH_AND_CMDID, 2));
                outByteVersion = Byte.Parse(m_sResponse.Substring(5, 2));

                return StatusCommand.Success;
            }
            catch (Exception)
            {
                return StatusCommand.ErrorCommandRefused;
            }
        }

    }

    public class ActionCommand : Command
    {
    

        /// <summary>
        /// An action carries no value, so the request is complete at construction, unlike in
        /// SetCommand.
        /// </summary>
        public ActionCommand(CommandId eCommandId,AIAS1310CommandCallback callbackFunction)
        {
            m_callbackFunction = callbackFunction;
            m_eStatus = StatusCommand.Undefined;
            m_eCommandId = eCommandId;
            m_sCommand = GenerateCommandStringEx();

        }
  

        /// <summary>
        /// Only the length, refusal and id checks apply; the four characters after the id are not
        /// inspected.
        /// </summary>
        public StatusCommand ExtractResponse()
        {
            // Check the length of response, if it has invalid length return ErrorLength
            if (IsResponseErrorLength())
            {
                return StatusCommand.ErrorLength;
            }

            if (IsResponseErrorRefusedCommand())
            {
                return StatusCommand.ErrorCommandRefused;
            }

            // Check the command id of response, if it not matched the id of request command, return error
            if (!IsMatchingResponseId())
            {
                return StatusCommand.ErrorResponseIdNotMatching;
            }

      
           
            return StatusCommand.Success;

        }

        /// <summary>
        /// Example: id 7 gives "#070000".
        /// </summary>
        private string GenerateCommandStringEx()
        {
            try
            {
                string sCommand = "";

                Int32 iCommandId = Convert.ToInt32(m_eCommandId);

                // The "00" padding keeps a one-digit id at two characters, so the string has 7.
                string sCommandId = iCommandId.ToString("00", CultureInfo.InvariantCulture);

                // Fill it up with 0000
                sCommand = sCommand.PadLeft(M_NUM_CHARS_AFTER_CMDID, '0');

                string sCommandComplete = "#" + sCommandId + sCommand;

                m_sCommand = sCommandComplete;

            }
            catch (Exception)
            {
              
                m_sCommand = string.Empty;
   
            }

            return m_sCommand;

        }

    }

    public class SetCommand : Command
    {
        private readonly LimitUInt16Value m_Limits;

        /// <summary>
        /// No request is built here. m_sCommand, and with it the base GetCommandString(), stays
        /// empty until a GetCommandString value overload or GenerateCommandStringEx runs.
        /// </summary>
        public SetCommand(CommandId eCommandId, AIAS1310CommandCallback callbackFunction)
        {

            m_callbackFunction = callbackFunction;
            m_eStatus = StatusCommand.Undefined;

            m_eCommandId = eCommandId;
      
            GetLimits(eCommandId, out m_Limits);
        }

        /// <summary>
        /// Scales by the limit's Factor before checking and formatting, so the limits apply to the
        /// scaled value; with Factor 1, the value 5 gives "#", the id and "0005".
        /// </summary>
        public string GetCommandString(UInt16 value)
        {
            value = Factorize(value);
            return GenerateCommandStringEx(value);
        }

        /// <summary>
        /// The value is scaled and then rounded half away from zero: with Factor 10, 0.25 becomes
        /// 2.5 and then 3, where banker's rounding would give 2. Convert.ToUInt16 throws an
        /// OverflowException for a negative result or one above 65535, and this method does not
        /// catch it.
        /// </summary>
        public string GetCommandString(double dValue)
        {
            double d = Factorize(dValue);

            // rounding
            d = Math.Round(d, 0, MidpointRounding.AwayFromZero);

            UInt16 value = System.Convert.ToUInt16(d);

            return GenerateCommandStringEx(value);
        }

        /// <summary>
        /// Reads the echoed value from characters 3 to 6 and checks it against the limits in raw
        /// units. It then divides by Factor, which undoes the scaling applied when the request was
        /// built.
        /// </summary>
        public override StatusCommand ExtractResponse(out double outValue)
        {
            outValue = 0;
            // Check the length of response, if it has invalid length return ErrorLength
            if (IsResponseErrorLength())
            {
                return StatusCommand.ErrorLength;
            }

            if (IsResponseErrorRefusedCommand())
            {
                return StatusCommand.ErrorCommandRefused;
            }

            // Check the command id of response, if it not matched the id of request command, return error
            if (!IsMatchingResponseId())
            {
                return StatusCommand.ErrorResponseIdNotMatching;
            }

            UInt16 numValue = UInt16.Parse(m_sResponse.Substring(M_NUM_CHARS_HASH_AND_CMDID, M_NUM_CHARS_AFTER_CMDID));
            bool bLimitCheck = CheckLimits(numValue);
            if (!bLimitCheck)
            {
                return StatusCommand.ResponseParamOutOfBoundary;
            }

            double tmpValue = System.Convert.ToUInt16(numValue);
            double value = tmpValue / m_Limits.Factor;

            outValue = value;

            return StatusCommand.Success;

        }



        /// <summary>
        /// Returns the raw echoed value without dividing by Factor, unlike the double overload.
        /// </summary>
        public override StatusCommand ExtractResponse(out UInt16 outValue)
        {
            outValue = 0;
            // Check the length of response, if it has invalid length return ErrorLength
            if (IsResponseErrorLength())
            {
                return StatusCommand.ErrorLength;
            }

            if (IsResponseErrorRefusedCommand())
            {
                return StatusCommand.ErrorCommandRefused;
            }

            // Check the command id of response, if it not matched the id of request command, return error
            if (!IsMatchingResponseId())
            {
                return StatusCommand.ErrorResponseIdNotMatching;
            }

            UInt16 numValue = UInt16.Parse(m_sResponse.Substring(M_NUM_CHARS_HASH_AND_CMDID, M_NUM_CHARS_AFTER_CMDID));
            bool bLimitCheck = CheckLimits(numValue);
            if (!bLimitCheck)
            {
                return StatusCommand.ResponseParamOutOfBoundary;
            }

            outValue = numValue;

            return StatusCommand.Success;
        }

        /// <summary>
        /// Builds the request with a zero value part and no limit check, so id 7 gives "#070000".
        /// </summary>
        public string GenerateCommandStringEx()
        {
            try
            {
                string sCommand = "";

                Int32 iCommandId = (Int32)m_eCommandId;

                string sCommandId = iCommandId.ToString("00", CultureInfo.InvariantCulture);

                // Fill it up with 0000
                sCommand = sCommand.PadLeft(M_NUM_CHARS_AFTER_CMDID, '0');
                // The string is already 4 zeros, so this padding step has no effect.
                sCommand = sCommand.PadLeft(M_NUM_CHARS_AFTER_CMDID, '0');

                string sCommandComplete = "#" + sCommandId + sCommand;

                m_sCommand = sCommandComplete;

            }
            catch (Exception)
            {
           
                m_sCommand = string.Empty;
           
            }

            return m_sCommand;

        }

        /// <summary>
        /// Stores and returns an empty string when the value is outside the limits. Otherwise the
        /// value is zero-padded to four digits after the id, so 25 for id 7 gives "#070025".
        /// </summary>
        public string GenerateCommandStringEx(UInt16 value)
        {
            try
            {
                if (CheckLimits(value))
                {
                    string sCommand = "";

                    // An empty format string formats like "G", giving plain digits with no
                    // separators.
                    string sValue = value.ToString("");

                    Int32 iCommandId = (Int32)m_eCommandId;

                    string sCommandId = iCommandId.ToString("00", CultureInfo.InvariantCulture);

                    // Fill it up with 0000
                    sCommand = sValue.PadLeft(M_NUM_CHARS_AFTER_CMDID, '0');

                    string sCommandComplete = "#" + sCommandId + sCommand;

                    m_sCommand = sCommandComplete;
                }
                else
                {
                    m_sCommand = string.Empty;
                }

            }
            catch (Exception)
            {
           
                m_sCommand = string.Empty;
            
            }

            return m_sCommand;

        }

        private double Factorize(double value)
        {
            value = value * m_Limits.Factor;
            return value;

        }



        /// <summary>
        /// The product is computed as int and cast back to UInt16, so 3 with Factor 10 gives 30.
        /// </summary>
        private UInt16 Factorize(UInt16 inValue)
        {
            UInt16 outValue = (UInt16)(inValue * m_Limits.Factor);
            return outValue;

        }


        private bool CheckLimits(UInt16 value)
        {
            if ((m_Limits.Max < value) || (m_Limits.Min > value))
            {
                return false;
            }

            return true;

        }



    }


    public class GetCommandPrePostInjectWash : Command
    {

        private readonly LimitUInt16Value m_LimitCycles;
        private readonly LimitUInt16Value m_LimitVial;

        /// <summary>
        /// The request is built before the cycle and vial limits are looked up; the reply carries
        /// both values at once.
        /// </summary>
        public GetCommandPrePostInjectWash(CommandId eCommandId, AIAS1310CommandCallback callbackFunction)
        {

            m_eCommandId = eCommandId;
            m_callbackFunction = callbackFunction;
            m_sCommand = GenerateCommandString(eCommandId);
            m_eStatus = StatusCommand.Undefined;
            GetLimits(eCommandId, out m_LimitCycles, out m_LimitVial);
        }

        /// <summary>
        /// Character 3 is not read. Character 4 is the vial and characters 5 and 6 are the cycle
        /// count, so a value part of "0312" gives vial 3 and 12 cycles. Both values must lie within
        /// their limits, or the outputs stay 0.
        /// </summary>
        public override StatusCommand ExtractResponse(out Byte outSolventVials, out UInt16 outCycles)
        {
            outSolventVials = 0;
            outCycles = 0;
            // Check the length of response, if it has invalid length return ErrorLength
            if (IsResponseErrorLength())
            {
                return StatusCommand.ErrorLength;
            }

            if (IsResponseErrorRefusedCommand())
            {
                return StatusCommand.ErrorCommandRefused;
            }

            // Check the command id of response, if it not matched the id of request command, return error
            if (!IsMatchingResponseId())
            {
                return StatusCommand.ErrorResponseIdNotMatching;
            }

            // Check the parameter of data with the limitation of data limit string value
            string sSolvent = m_sResponse.Substring(M_NUM_CHARS_HASH_AND_CMDID + 1, 1);
            string sCycles = m_sResponse.Substring(M_NUM_CHARS_HASH_AND_CMDID + 2, 2);

            Byte bSolventVials = Byte.Parse(sSolvent);

            UInt16 ibycles = UInt16.Parse(sCycles);
            bool bLimitCheck = CheckLimits(ibycles, bSolventVials);
            if (!bLimitCheck)
            {
                return StatusCommand.ResponseParamOutOfBoundary;
            }
            outSolventVials = bSolventVials; ;
            outCycles = ibycles;
       
            return StatusCommand.Success;

        }

        private bool CheckLimits(UInt16 valueCycles, UInt16 valueSolventVial)
        {
            if ((m_LimitCycles.Max < valueCycles) || (m_LimitCycles.Min > valueCycles) || (m_LimitVial.Max < valueSolventVial) || (m_LimitVial.Min > valueSolventVial))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The id is not formatted with "00" here, but padding to six characters gives the same
        /// result as GetCommand's IDRight: id 12 gives "#000012".
        /// </summary>
        private string GenerateCommandString(CommandId eCommandId)
        {
            try
            {
                // Get the numeric Id
                Int32 iCommandId = Convert.ToInt32(eCommandId);

                // Convert to String
                string sCommandId = iCommandId.ToString(CultureInfo.InvariantCulture);

                // Fill it up with 0000
                sCommandId = sCommandId.PadLeft(6, '0');

                string sCommandComplete = "#" + sCommandId;

                if (M_NUM_CHARS_COMMAND != sCommandComplete.Length)
                {
                    return string.Empty;
                }

                m_sCommand = sCommandComplete;

            }
            catch (Exception)
            {
     
                m_sCommand = string.Empty;
    
            }

            return m_sCommand;
        }
    }

}
