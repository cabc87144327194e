/*
 * Keeps the instrument's run settings (device name, debug logging switches, log file name and size
 * limit, wait times, simulation flag) in one lazily created shared object. The first read of
 * Instance builds it through CreateInstance. CreateInstance starts from the field defaults. When
 * TriPlusII.InstEnvironment.xml exists under the startup path and is not empty, it replaces them
 * with the deserialized file content. Any exception during loading is traced and the object built
 * so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brimerel.TriPlusII.Utilities;
using System.IO;
using System.Diagnostics;

namespace Brimerel.TriPlusII.DataObjects
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot("Environment")]
    public class InstEnvironment : ValueObjectBase
    {
        public string DeviceName = "TriPlus RSH";
        /// <summary>
        /// LogDebugInfo gates writing to the log file. ShowDebugInfo makes LogUtility pop up each
        /// message in a message box. MultipleLogFiles switches to timestamped, numbered log files.
        /// </summary>
        public bool LogDebugInfo, MultipleLogFiles, ShowDebugInfo;
        public string DebugFileName = "TriPlusRSH.txt";
        /// <summary>
        /// Byte threshold that FileLog compares with the log file length before each write.
        /// </summary>
        public int DebugFileNameSize = 10240;
        public string Culture = "";
        public int WaitBeforeContinue = 1;
        public int WaitForServiceReady = 5;
        public string CDSSystemName = "Brimerel";
        public bool IsSimulationMode;
        private static InstEnvironment _instance;
        #region Constructors

        private InstEnvironment()
        {
        }

        #endregion


        #region InstEnvironment Members

        public static InstEnvironment Instance
        {
            get
            {
                // Locking on the type makes concurrent first reads build the object only once.
                lock (typeof(InstEnvironment))
                {
                    if (_instance == null)
                        _instance = InstEnvironment.CreateInstance();
                }

                return _instance; 

            }
        }

        protected static InstEnvironment CreateInstance()
        {
            InstEnvironment env = new InstEnvironment();
            string strFilePath = null;

            try
            {
                strFilePath = Path.Combine(GenericUtilities.StartupPath, "TriPlusII.InstEnvironment.xml");

                Trace.TraceInformation("TriPlus RSH InstEnvironment.xml Path: " + strFilePath);

                if (File.Exists(strFilePath))
                {
                    string text = FileUtility.ReadStringFromFile(strFilePath);

                    if (!string.IsNullOrEmpty(text))
                    {
                        env = ValueObjectBase.Deserialize(typeof(InstEnvironment), text) as InstEnvironment;
                        if (env != null)
                            env.FinalSerializer();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Trace.TraceError(ex.Message + " Stack Trace: " + ex.StackTrace);
            }
            return env;
        }


        #endregion


    }
}
