/*
 * Sends driver commands to the instrument framework through an InstrumentSystemClient and wraps
 * each result in a CmdResponse. The constructor creates the client and checks that the framework
 * assemblies are installed in a supported version; if not, it logs to the driver's audit trail and
 * throws. m_CommIsOk is set by a passing constructor and by a successful InitComm, cleared by
 * CloseComm, and checked first by every private ExceuteCmd overload. The public ExceuteCmd routes
 * by argument shape to the no-argument, string or bool overload. Client exceptions are logged and
 * returned as FailedErrorHandled, and XML answers are checked for being non-empty and, for some
 * commands, for having more than one node.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;

using Talrelor.ACQUITY;
using Mivotor.Chromeleon.Symbols;
using Talrelor.Acquity.Common;

namespace Talrelor.Acquity.Driver
{
    /// <summary>
    /// class that encapsulate communication with LAN framework
    /// </summary>
    public class AcquityCommLan : IAcquityComm
    {
        #region fields
        /// <summary>
        /// May be null; every use below is guarded, and without a driver InitComm writes its
        /// failure to Trace instead.
        /// </summary>
        readonly AcquityDriver m_Driver;
        /// <summary>
        /// Gate for all commands. It is set true when the constructor's framework checks pass and
        /// again after a successful Initialize, and set false by CloseComm, by an empty connect
        /// string and by the failing constructor paths.
        /// </summary>
        bool m_CommIsOk;

        //instance of framework interface (no com anymore), but due to login issue, still in initialization() method
        InstrumentSystemClient m_AcquityInstrumentSystemClient;
        #endregion

        #region CTor
        /// <summary>
        /// cTor
        /// </summary>
        public AcquityCommLan(AcquityDriver driver)
        {
            m_Driver = driver;
            m_CommIsOk = false;

            //load framework assemblies
            try
            {
                // If creating the client throws, the error is logged and the same exception is
                // rethrown, so no instance is produced.
                m_AcquityInstrumentSystemClient = new InstrumentSystemClient();
            }
            catch (Exception e)
            {
                if (driver != null)
                {
                    m_Driver.PrintToAuditTrail(AuditLevel.ErrorLevel2, "Acquity Comm log -> load of framework failed with: " + e.Message + "\n stack trace:" + e.StackTrace);
                    m_Driver.PrintToAuditTrail(AuditLevel.WarningLevel2, string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_LoadingFramework, e.Message));
                }
                m_AcquityInstrumentSystemClient = null;
                m_CommIsOk = false;
                throw;
            }//end try/catch

            //we need to check if the framework is installed
            bool isVersionSupported=false;
            bool isAssemblyOK=false;
            AssemblyHelper ah = new AssemblyHelper();               
            // Two separate out flags: a missing assembly takes precedence, because the version
            // flag is read only when the assembly flag is set.
            ah.IsFrameworkInstalledWithSupportedVersion(out isAssemblyOK, out isVersionSupported);
            if (isAssemblyOK)
            {
                if (isVersionSupported)
                {                   
                    // The comm counts as good from this point, before InitComm has been called.
                    m_CommIsOk = true;
                }
                else
                {
                    m_CommIsOk = false;
                    if (m_Driver != null)
                    {
                        m_Driver.PrintToAuditTrail(AuditLevel.WarningLevel2, Properties.Resources.ERR_UnknownFrameworkVersion);
                    }
                    // An unsupported version makes construction fail; the caller receives the
                    // resource message as a plain Exception.
                    throw new Exception(Properties.Resources.ERR_UnknownFrameworkVersion);
                }
            }
            else
            {
                //framework broken
                if (m_Driver != null)
                {
                    // The detailed text goes at error level and the localized message at warning
                    // level, the same pattern used for the other failures in this class.
                    m_Driver.PrintToAuditTrail(AuditLevel.ErrorLevel2, "Acquity Comm log -> load of framework assemblies from GAC failed ");
                    m_Driver.PrintToAuditTrail(AuditLevel.WarningLevel2, string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_MissingFramework));
                }
                m_CommIsOk = false;
                m_AcquityInstrumentSystemClient = null;
                throw new Exception(Properties.Resources.ERR_MissingFramework);
            }

        }
        #endregion

        #region methods

        /// <summary>
        /// method is used to init communication
        /// </summary>
        public void InitComm(string connectInfo)
        {
            // The client is null only after CloseComm, since the constructor throws whenever it
            // nulls the client; InitComm then returns without error and the comm stays marked bad.
            if (m_AcquityInstrumentSystemClient == null)
            {
                return;
            }
            // The flag is cleared before throwing, so later commands return Failed without
            // reaching the client.
            if (string.IsNullOrEmpty(connectInfo))
            {
                m_CommIsOk = false;
                throw new ArgumentException("connectInfo");
            }

            try
            {
                //framework v3.01 need initalization string like AMS=HostName=localhost; Broker=61616
                //the state in Acquity is lost when restart?  It seems a new state is used each time
                //if not reset.
                //when FW is launched through console, state is not reset in this case.
                if (m_Driver != null)
                {
                    m_Driver.DumpWithTime("Before calling initialize with parameter: {0}", connectInfo);
                }
                Trace.WriteLine("AcqInit: Driver creates new framework instance with init string: " + connectInfo);
                m_AcquityInstrumentSystemClient.Initialize(connectInfo);
                if (m_Driver != null)
                {
                    m_Driver.DumpWithTime("Initialize successfully called.");
                }
                //make sure queue is ready
                string s=m_AcquityInstrumentSystemClient.Configuration;
                // The flag is set only if both Initialize and the Configuration read return; if
                // either throws, control goes to the catch with the flag unchanged.
                this.m_CommIsOk = true;
            }
            catch (Exception e)
            {
                if (m_Driver != null)
                {
                    // The full message with stack trace is logged at error level and a short
                    // resource message at warning level; without a driver only Trace receives the
                    // detailed text.
                    m_Driver.PrintToAuditTrail(AuditLevel.ErrorLevel2, string.Format("Acquity Comm log -> init failed with: {0}{1}{2}", e.Message, Environment.NewLine, e.StackTrace));
                    m_Driver.PrintToAuditTrail(AuditLevel.WarningLevel2, Properties.Resources.ERR_TalrelorInitialize);
                }
                else
                {
                    Trace.WriteLine(string.Format("Acquity Comm log -> init failed with: {0}{1}{2}", e.Message, Environment.NewLine, e.StackTrace));
                }
                
                throw; //don't swallow exceptions
            }
        }

        /// <summary>
        /// method check comm state
        /// </summary>
        public bool IsCommGood()
        {
            // A failing Initialize call does not clear this flag; only the empty connect string
            // check and CloseComm do.
            return m_CommIsOk;
        }

        /// <summary>
        /// method used to close comm with the framework
        /// atention - finally the comm is never really closed until the driver goes out of scope.
        /// the LAN interface does not have any deterministic close method.
        /// just forget it.
        /// </summary>
        public void CloseComm()
        {
            // Dropping the reference is the only close available; with the flag false every
            // ExceuteCmd overload returns Failed, and InitComm returns immediately because the
            // client is null.
            m_AcquityInstrumentSystemClient = null;
            m_CommIsOk = false;
        }
        #endregion

        #region Exceute Cmd method
        /// <summary>
        /// internal method used to create the cmd to the framework
        /// but we want to display any kind of exception here, otherwise chromeleon
        /// would only get a TargetInvocationException in any case.
        /// </summary>    	
        public CmdResponse ExceuteCmd(Cmd cmd, params object[] parameters)
        {
            // Same routing as in the demo class: no arguments, a single bool, or a list of
            // strings; for example (Cmd.SwitchLamp, true) goes to the bool overload.
            if (parameters == null || parameters.Length == 0)
            {
                return ExceuteCmd(cmd);
            }
            else if (parameters.Length == 1 && parameters[0] is bool)
            {
                return ExceuteCmd(cmd, (bool)parameters[0]);
            }
            else
            {
                List<string> list = new List<string>(3);
                foreach (object o in parameters)
                {
                    if (o != null && !(o is string))
                    {
                        throw new ArgumentException("parameters must consists of string or Boolean only");
                    }
                    // The cast cannot fail, because non-null values that are not strings were
                    // rejected above; null passes through as a null string.
                    list.Add((string)o);
                }
                return ExceuteCmd(cmd, list.ToArray());
            }
        }

        /// <summary>
        /// Executes the command requiring no parameters
        /// </summary>
        private CmdResponse ExceuteCmd(Cmd cmd)
        {
            // Checked before the try, so a bad comm gives a plain Failed with no message and no
            // audit trail entry.
            if (m_CommIsOk == false)
            {
                return new CmdResponse(Result.Failed);
            }

            CmdResponse cr;
            try
            {
                String ret;
                int re_tev;
                SystemState ss;


                switch (cmd)
                {
                    case Cmd.GetErrors:
                        {
                            ret = m_AcquityInstrumentSystemClient.Errors;
                            // Errors only needs a non-empty string, while the configuration-style
                            // queries below also need more than one XML node.
                            cr = IsXmlResultValid(ret, cmd);
                            break;
                        }
                    case Cmd.GetConfiguration:
                        {
                            ret = m_AcquityInstrumentSystemClient.Configuration;
                            cr = IsXmlResultAndContentValid(ret, cmd);                            
                            break;
                        }
                    case Cmd.StatusDetail:
                        {
                            ret = m_AcquityInstrumentSystemClient.StatusDetail;
                            cr = IsXmlResultAndContentValid(ret, cmd);
                            break;
                        }
                    case Cmd.SupportedPlates:
                        {
                            ret = m_AcquityInstrumentSystemClient.SupportedPlates;
                            cr = IsXmlResultAndContentValid(ret, cmd);
                            break;
                        }
                    case Cmd.GetPlateSetup:
                        {
                            ret = m_AcquityInstrumentSystemClient.PlateSetup;
                            cr = IsXmlResultAndContentValid(ret, cmd);
                            break;
                        }
                    case Cmd.EndSampleList:
                        {
                            m_AcquityInstrumentSystemClient.EndSampleList();
                            cr = new CmdResponse(Result.Success);
                            break;
                        }
                    case Cmd.Stop:
                        {
                            m_AcquityInstrumentSystemClient.Stop();
                            cr = new CmdResponse(Result.Success);
                            break;
                        }
                    case Cmd.LaunchConsole:
                        {
                            m_AcquityInstrumentSystemClient.LaunchConsole();
                            cr = new CmdResponse(Result.Success);
                            break;
                        }
                    case Cmd.Reset:
                        {
                            m_AcquityInstrumentSystemClient.Reset();
                            cr = new CmdResponse(Result.Success);
                            break;
                        }
                    case Cmd.GetState:
                        {
                            // GetState yields the framework's SystemState and an extra integer;
                            // the state is mapped by name onto AcquitySystemState.
                            m_AcquityInstrumentSystemClient.GetState(out ss, out re_tev);
                            var astate = string.Format(CultureInfo.InvariantCulture, "{0}", ss);
                            // Formatting an enum gives its member name, or digits for an undefined
                            // value. A name that also exists in AcquitySystemState is parsed to
                            // that member; digits or an unmatched name (the check is
                            // case-sensitive) give a Success response with a null state and the
                            // integer.
                            if (Enum.IsDefined(typeof(AcquitySystemState), astate)) cr = new CmdResponse(Result.Success, (AcquitySystemState)Enum.Parse(typeof(AcquitySystemState), astate), re_tev);
                            else cr = new CmdResponse(Result.Success, null, re_tev);
                            break;
                        }
                    default:
                        {
                            // Commands without a case here, such as FullReset or SwitchMotor
                            // without a bool, fail without a message.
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
        /// Executes the command requiring some string parameters
        /// </summary>
        private CmdResponse ExceuteCmd(Cmd cmd, params string[] parameters)
        {
            if (m_CommIsOk == false)
            {
                return new CmdResponse(Result.Failed);
            }
            CmdResponse cr;
            try
            {
                switch (cmd)
                {
                    case Cmd.GetInstruments:
                        {
                            // parameters[0] is passed straight through; a missing parameter raises
                            // an index exception that HandleExp turns into FailedErrorHandled.
                            string[] list = m_AcquityInstrumentSystemClient.GetInstruments(parameters[0]);
                            cr = new CmdResponse(Result.Success, (object)list);
                            break;
                        }
                    case Cmd.GetData:
                        {
                            int samples;
                            byte[] buffer;
                            m_AcquityInstrumentSystemClient.GetData(parameters[0], out samples, out buffer);
                            //the meaning of the monitor is queried in the driver.                            
                            cr = new CmdResponse(Result.Success, samples, buffer);
                            break;
                        }
                    case Cmd.SetPlateSetup:
                        {
                            // Unlike the demo class, the new plate setup is sent to the client and
                            // not kept locally, so GetPlateSetup reads it back from the framework.
                            m_AcquityInstrumentSystemClient.PlateSetup = parameters[0];
                            cr = new CmdResponse(Result.Success);
                            break;
                        }
                    case Cmd.GetChannels:
                        {
                            string ret = m_AcquityInstrumentSystemClient.GetChannels(parameters[0]);
                            // Channels must come back as non-empty XML with more than one node.
                            cr = IsXmlResultAndContentValid(ret, cmd);
                            break;
                        }
                    case Cmd.SetupMethod:
                        {
                        	if (m_Driver != null)
                        	{
                        		m_Driver.DumpWithTime("Before calling SetupMethod");
                        	}
                            // Success is reported only if the client call returns; the two
                            // timestamped dumps bracket the call so its duration shows in the
                            // driver's log.
                            m_AcquityInstrumentSystemClient.SetupMethod(parameters[0]);
                            cr = new CmdResponse(Result.Success);
                            if (m_Driver != null)
                        	{
                        		m_Driver.DumpWithTime("After calling SetupMethod. Parameter was: {0}", parameters[0]);
                        	}
                            break;
                        }
                    case Cmd.Run:
                        {
                        	if (m_Driver != null)
                        	{
                        		m_Driver.DumpWithTime("Before calling Run. Parameters were: {0}  {1}", parameters[0], parameters[1]);
                        	}
                            // Both parameters are forwarded in order, so at least two are
                            // required.
                            m_AcquityInstrumentSystemClient.Run(parameters[0], parameters[1]);
                            cr = new CmdResponse(Result.Success);
                            if (m_Driver != null)
                        	{
                        		m_Driver.DumpWithTime("After calling Run. Parameters were: {0}  {1}", parameters[0], parameters[1]);
                        	}
                            break;
                        }
                    case Cmd.StartSampleList:
                        {
                            // Three parameters are required and passed in order.
                            m_AcquityInstrumentSystemClient.StartSampleList(parameters[0], parameters[1], parameters[2]);
                            cr = new CmdResponse(Result.Success);
                            break;
                        }
                    case Cmd.MethodDifferences:
                        {
                            string ret = m_AcquityInstrumentSystemClient.MethodDifferences(parameters[0], parameters[1]);
                            // For MethodDifferences only emptiness is checked, not the node count.
                            cr = IsXmlResultValid(ret, cmd);                            
                            break;
                        }
                    case Cmd.PrintMethod:
                        {
                            string s = m_AcquityInstrumentSystemClient.PrintMethod(parameters[0],
                                                                PrintFormat.html);
                            // A null or empty HTML result becomes Failed with the invalid return
                            // value message rather than a success with no text.
                            if (!string.IsNullOrEmpty(s))
                            {
                                cr = new CmdResponse(Result.Success, s);
                            }
                            else
                            {
                                cr = new CmdResponse(Result.Failed, 
                                    string.Format(Properties.Resources.ERR_CommandFailed, cmd, Properties.Resources.Err_InvalidReturnValue));
                            }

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
            if (m_CommIsOk == false)
            {
                return new CmdResponse(Result.Failed);
            }
            CmdResponse cr;
            try
            {
                switch (cmd)
                {
                    case Cmd.SwitchLamp:
                        {
                            m_AcquityInstrumentSystemClient.SetLamp(on);
                            cr = new CmdResponse(Result.Success);
                            break;
                        }
                    case Cmd.SwitchMotor:
                        {
                            //method call if on==false: flush flow (dead volume flush flow)
                            //method is not defined for on==true
                            m_AcquityInstrumentSystemClient.FlowRate(on);
                            // Success only means the client call returned; the meaning of on is
                            // the one stated above.
                            cr = new CmdResponse(Result.Success);
                            break;
                        }
                    default:
                        {
                            // Any command other than SwitchLamp or SwitchMotor fails here without
                            // a message.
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
        /// help method returns failed CmdResponse with error strings
        /// </summary>
        private CmdResponse HandleExp(Exception exp, Cmd cmd)
        {
            // With a driver, two entries are logged: the full exception at error level, then a
            // localized warning naming the command through the resource key "FctName_" plus the
            // command name, for example FctName_GetData.
            if (m_Driver != null)
            {
                m_Driver.PrintToAuditTrail(AuditLevel.ErrorLevel2, "Acquity Comm log -> Exception in " + cmd + ":  " + exp.Message + "\n stack trace: " + exp.StackTrace);
                // The inner try keeps a failing resource lookup or format from escaping HandleExp;
                // such a failure is logged instead.
                try
                {
                    //just display one string formated with parameters
                    m_Driver.PrintToAuditTrail(AuditLevel.WarningLevel2,
                           string.Format(CultureInfo.CurrentCulture, Properties.Resources.Err_ExecutingFrameworkCmd, 
                           Properties.Resources.ResourceManager.GetString("FctName_" + cmd)));
                }
                catch (Exception exp2)
                {
                    m_Driver.PrintToAuditTrail(AuditLevel.ErrorLevel2, "Acquity Comm log -> Exception in HandleExp:  " + exp2.Message + "\n stack trace: " + exp2.StackTrace);
                }
            }
            // The returned message carries both the exception message and the stack trace, whether
            // or not a driver is present.
            return new CmdResponse(Result.FailedErrorHandled, string.Format("Exp: {0}{1}{2}", exp.Message, Environment.NewLine, exp.StackTrace));
        }

        /// <summary>
        /// helper method check if returned response contain xml format string or null
        /// </summary>
        private CmdResponse IsXmlResultValid(string xml, Cmd cmd)
        {
            // Only null or empty text counts as invalid; the string is not parsed here.
            if (string.IsNullOrEmpty(xml))
            {
                // The failure text formats the command and the invalid return value reason into
                // ERR_CommandFailed.
                return new CmdResponse(Result.Failed, string.Format(Properties.Resources.ERR_CommandFailed, cmd, Properties.Resources.Err_InvalidReturnValue));
            }
            return new CmdResponse(Result.Success, xml);
        }

        /// <summary>
        /// helper method check if returned response contain xml format string or null or
        /// the content is not what the driver expected.
        /// </summary>
        private CmdResponse IsXmlResultAndContentValid(string xml, Cmd cmd)
        {
            CmdResponse cr = IsXmlResultValid(xml, cmd);
            if (cr.Failed)
            {
                return cr;
            }

            //a primitive method to check if the xml string returned by framework is complete.
            XmlDocument xmldoc = new XmlDocument();
            // LoadXml throws on malformed text; the exception leaves this helper and is caught in
            // the calling ExceuteCmd, which returns FailedErrorHandled.
            xmldoc.LoadXml(xml);
            // "//node()" selects every node below the document, including elements, text and
            // comments. For example, an answer that is a single empty element yields 1 node and
            // fails, while a root element with one child element yields 2 and passes.
            XmlNodeList xnl = xmldoc.SelectNodes("//node()");
            if (xnl != null && xnl.Count < 2)//in fct2.10 if empty it contains 1 node.
            {
                return new CmdResponse(Result.Failed, string.Format(Properties.Resources.ERR_CommandFailed, cmd, Properties.Resources.Err_InvalidReturnValue));
            }
            else
            {
                return cr;
            }
        }
        #endregion
    }//end of class

}//end of namespace
