/*
 * Answers driver commands without any instrument. A fixed set of commands gets canned responses
 * and every other command returns Failed. The constructor loads the configuration, plate setup and
 * supported-plates XML from embedded resources; SetPlateSetup later replaces the stored plate
 * setup, so GetPlateSetup returns whatever was last set. The public ExceuteCmd sorts its arguments
 * into none, a single bool, or strings, and hands off to one of three private overloads, each of
 * which turns exceptions into FailedErrorHandled through HandleExp. Status, state, data, run, stop
 * and lamp commands go to the AcquityDemoModeHelper passed in, and fail with a setup error message
 * when that helper is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Talrelor.Acquity.Driver
{
    /// <summary>
    /// class encapsulate functionality for demo mode
    /// the helper class using the ".data" file and make sure the fraction collector has the same 
    /// interfaces as others, e.g. time of injection.
    /// </summary>
    internal class AcquityCommDemo : IAcquityComm
    {
        //fields
        readonly AcquityDemoModeHelper m_DemoHelper;
        /// <summary>
        /// Configuration XML is read once in the constructor and returned unchanged for every
        /// GetConfiguration.
        /// </summary>
        readonly string m_Configuration;
        /// <summary>
        /// Not readonly because SetPlateSetup overwrites it; it starts as the embedded plate setup
        /// resource.
        /// </summary>
        string m_PlateSetup;
        /// <summary>
        /// Returned as is for SupportedPlates; nothing changes it after construction.
        /// </summary>
        readonly string m_SupportedPlates;
        readonly Common.XmlHelper m_XmlHelper;

        /// <summary>
        /// cTor, get the demo file and pass to the helper class to read results
        /// </summary>
        internal AcquityCommDemo(AcquityDemoModeHelper dhm)
        {
            // May be null; every command that needs the helper checks for it and answers Failed
            // with the setup error message instead of throwing.
            m_DemoHelper = dhm;
            m_XmlHelper = new Common.XmlHelper();

            // The resource names are fully qualified manifest names, so they must match the
            // default namespace and folder under which the XML files are embedded.
            Assembly asm = Assembly.GetExecutingAssembly();
            m_Configuration = m_XmlHelper.GetXmlDataFromResource(asm, "Talrelor.Acquity.Driver.XmlFilesForDemo.DemoAcqConfig.xml");
            m_PlateSetup = m_XmlHelper.GetXmlDataFromResource(asm, "Talrelor.Acquity.Driver.XmlFilesForDemo.DemoAcqPlateSetup.xml");
            m_SupportedPlates = m_XmlHelper.GetXmlDataFromResource(Assembly.GetExecutingAssembly(), "Talrelor.Acquity.Driver.XmlFilesForDemo.SupportedPlates.xml");
        }

        /// <summary>
        /// method is used to init communication
        /// </summary>
        public void InitComm(string connectInfo)
        {
            //nothing to do for demo mode
        }

        /// <summary>
        /// method check comm state
        /// </summary>
        public bool IsCommGood()
        {
            //always true
            return true;
        }

        /// <summary>
        /// method used to close comm with the framework
        /// </summary>
        public void CloseComm()
        {
            // Only the helper's demo stream is closed here; unlike Stop, the helper is not set
            // back to its idle state.
            if (m_DemoHelper != null)
            {
                m_DemoHelper.CloseDemoStream();
            }
        }

        /// <summary>
        /// internal method used to create the cmd to the framework
        /// inside, only a handful of commands will have mock response,
        /// others will be regarded as failed.
        /// </summary>    	
        public CmdResponse ExceuteCmd(Cmd cmd, params object[] parameters)
        {
            // No arguments go to the plain overload, a lone bool goes to the bool overload, and
            // anything else is treated as a string list; for example (Cmd.Run, "a", "b") becomes
            // string[] {"a", "b"}.
            if (parameters == null || parameters.Length == 0)
            {
                return ExceuteCmd(cmd);
            }
            // Only a single bool selects the bool overload; a bool mixed with strings falls
            // through to the loop and triggers the ArgumentException.
            if (parameters.Length == 1 && parameters[0] is bool)
            {
                return ExceuteCmd(cmd, (bool)parameters[0]);
            }
            List<string> list = new List<string>(3);
            foreach (object obj in parameters)
            {
                // Null entries are allowed and kept as null strings, so the positions of the
                // remaining parameters stay aligned.
                if (obj != null && !(obj is string))
                {
                    throw new ArgumentException("parameters must consists of string or Boolean only");
                }
                list.Add(obj as string);
            }
            // A string[] argument binds to the private params string[] overload rather than back
            // to this object[] one, because the identity conversion is the better match.
            return ExceuteCmd(cmd, list.ToArray());
        }

        /// <summary>
        /// Executes the command requiring no parameters
        /// </summary>
        private CmdResponse ExceuteCmd(Cmd cmd)
        {
            CmdResponse cr;
            try
            {
                // Most commands here need no state and return either a bare success or stored XML;
                // StatusDetail, Stop and GetState are the ones that consult the demo helper.
                switch (cmd)
                {
                    // These commands have no effect in demo mode and report success with no
                    // payload.
                    case Cmd.GetErrors:
                    case Cmd.SwitchMotor:
                    case Cmd.Reset:
                    case Cmd.FullReset:
                    case Cmd.EndSampleList:
                    {
                        cr = new CmdResponse(Result.Success);
                        break;
                    }
                    case Cmd.GetConfiguration:
                    {
                        cr = new CmdResponse(Result.Success, m_Configuration);
                        break;
                    }
                    // The detailed status is fetched from the helper on every call rather than
                    // taken from a stored string.
                    case Cmd.StatusDetail:
                    {
                        if (m_DemoHelper != null)
                        {
                            cr = new CmdResponse(Result.Success, m_DemoHelper.GetNewDetailedStatus());
                        }
                        else
                        {
                            cr = new CmdResponse(Result.Failed, Properties.Resources.Err_FailedToSetupDemoMode);
                        }
                        break;
                    }
                    case Cmd.GetPlateSetup:
                    {
                        cr = new CmdResponse(Result.Success, m_PlateSetup);
                        break;
                    }
                    case Cmd.SupportedPlates:
                    {
                        cr = new CmdResponse(Result.Success, m_SupportedPlates);
                        break;
                    }
                    case Cmd.Stop:
                    {
                        if (m_DemoHelper != null)
                        {
                            // Unlike CloseComm, Stop also returns the helper to its idle state
                            // after closing the stream.
                            m_DemoHelper.CloseDemoStream();
                            m_DemoHelper.IdleState();

                            cr = new CmdResponse(Result.Success);
                        }
                        else
                        {
                            cr = new CmdResponse(Result.Failed, Properties.Resources.Err_FailedToSetupDemoMode);
                        }
                        break;
                    }
                    case Cmd.LaunchConsole:
                    {
                        // The console cannot be launched in demo mode, so this command fails with
                        // its own message.
                        cr = new CmdResponse(Result.Failed, Properties.Resources.ERR_LaunchConsoleInDemoMode);
                        break;
                    }
                    case Cmd.GetState:
                    {
                        if (m_DemoHelper != null)
                        {
                            var state = m_DemoHelper.CurrentState;
                            // The third argument is fixed at 0; in the LAN class the same position
                            // carries the integer that the framework's GetState returns.
                            cr = new CmdResponse(Result.Success, state, 0);
                        }
                        else
                        {
                            cr = new CmdResponse(Result.Failed, Properties.Resources.Err_FailedToSetupDemoMode);
                        }
                        break;
                    }
                    default:
                    {
                        // Any command not listed, including those that normally take strings or a
                        // bool, fails here without a message.
                        cr = new CmdResponse(Result.Failed);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                cr = HandleExp(e, cmd);
            }
            return cr;
        }

        /// <summary>
        /// Executes the command requiring some string parameters
        /// </summary>
        private CmdResponse ExceuteCmd(Cmd cmd, params string[] parameters)
        {
            CmdResponse cr;
            try
            {
                switch (cmd)
                {
                    case Cmd.GetInstruments:
                    {
                        // Fixed list of instrument identifiers; the parameter that the LAN class
                        // forwards to GetInstruments is not used here.
                        string[] instrNames = new string[] {
                            "ACQ-PDA#123PDA456",
                            "ACQ-BSM#123BSM456",
                            "ACQ-QSM#123QSM456",
                            "ACQ-SM#123SM456",
                            "ACQ-FTN#123FTN456",
                            "ACQ-CM#123CM456",
                            "W2489#123W2489456",
                            "W2998#123W2998456",
                            "ACQ-TUV#123TUV456",
                            "ACQ-FLR#123FLR456"
                        };
                        // The cast passes the whole array as a single object argument.
                        cr = new CmdResponse(Result.Success, (object)instrNames);

                        break;
                    }
                    case Cmd.GetData:
                    {
                        if (m_DemoHelper != null)
                        {
                            int samples;
                            byte[] data;
                            // parameters[0] selects what to read; the helper fills the sample
                            // count and raw bytes, which are returned in the same shape as the LAN
                            // GetData response. A missing first parameter throws an index
                            // exception, which the catch turns into FailedErrorHandled.
                            m_DemoHelper.ReadData(parameters[0], out samples, out data);
                            cr = new CmdResponse(Result.Success, samples, data);
                        }
                        else
                        {
                            cr = new CmdResponse(Result.Failed, Properties.Resources.Err_FailedToSetupDemoMode);
                        }
                        break;
                    }
                    case Cmd.SetupMethod:
                    {
                        // Method setup is accepted and discarded.
                        cr = new CmdResponse(Result.Success);
                        break;
                    }
                    case Cmd.Run:
                    {
                        // Run reads parameters[1], so at least two parameters are needed; with
                        // fewer, the index exception is caught and returned as FailedErrorHandled.
                        if (m_DemoHelper != null)
                        {
                            //adding some pause when this command is called
                            System.Threading.Thread.Sleep(2000);

                            // we need to provide the sample channel and sample plate here
                            // they will be used by the DemoModeHelper to configure the chromatogram channels to be returned
                            m_DemoHelper.FromIdleToRunning(parameters[1]);
                            cr = new CmdResponse(Result.Success);
                        }
                        else
                        {
                            cr = new CmdResponse(Result.Failed, Properties.Resources.Err_FailedToSetupDemoMode);
                        }
                        break;
                    }
                    case Cmd.StartSampleList:
                    {
                        // Starting a sample list is accepted without effect, matching
                        // EndSampleList in the no-argument overload.
                        cr = new CmdResponse(Result.Success);
                        break;
                    }
                    case Cmd.MethodDifferences:
                    {
                        // Method differences and method printing are unavailable in demo mode and
                        // fail with informational messages rather than an empty Failed.
                        cr = new CmdResponse(Result.Failed, Properties.Resources.INF_MethodDifferencesNotSupportedInDemo);
                        break;
                    }
                    case Cmd.PrintMethod:
                    {
                        cr = new CmdResponse(Result.Failed, Properties.Resources.INF_PrintMethodNotSupportedInDemo);
                        break;
                    }

                    case Cmd.SetPlateSetup:
                    {
                        // The new setup replaces the stored one, so later GetPlateSetup calls
                        // return it; the text is not checked as XML, and a null parameter is
                        // stored as null.
                        cr = new CmdResponse(Result.Success);
                        m_PlateSetup = parameters[0];
                        break;
                    }
                    default:
                    {
                        cr = new CmdResponse(Result.Failed);
                        break;
                    }
                }//end switch
            }
            catch (Exception e)
            {
                cr = HandleExp(e, cmd);
            }
            return cr;
        }

        /// <summary>
        /// Executes the boolean command
        /// </summary>
        private CmdResponse ExceuteCmd(Cmd cmd, bool on)
        {
            CmdResponse result;
            try
            {
                switch (cmd)
                {
                    // Only the lamp changes the helper's state; the motor switch below reports
                    // success and does nothing.
                    case Cmd.SwitchLamp:
                    {
                        if (m_DemoHelper != null)
                        {
                            m_DemoHelper.SwitchLamp(on);
                            result = new CmdResponse(Result.Success);
                        }
                        else
                        {
                            result = new CmdResponse(Result.Failed, Properties.Resources.Err_FailedToSetupDemoMode);
                        }
                        break;
                    }
                    case Cmd.SwitchMotor:
                    {
                        result = new CmdResponse(Result.Success);
                        break;
                    }
                    default:
                    {
                        result = new CmdResponse(Result.Failed);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                result = HandleExp(e, cmd);
            }
            return result;
        }

        /// <summary>
        /// help method returns failed CmdResponse with error strings
        /// </summary>
        private CmdResponse HandleExp(Exception exp, Cmd cmd)
        {
            // Nothing is logged; the message is the command name followed by the exception
            // message, for example "GetData: " plus the text of an index exception.
            return new CmdResponse(Result.FailedErrorHandled, cmd + ": " + exp.Message);
        }


    }
}
