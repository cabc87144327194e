/*
 * Holds per-instance settings, such as registry key names, instance and view numbers and a server
 * host, and loads them from an XML file. Load reads the file as text and deserializes it through
 * the XmlSerializer cache in ValueObjectBase. It then calls the FinalSerializer hook. Any
 * exception is traced and swallowed.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Brimerel.TriPlusII.Utilities;

namespace Brimerel.TriPlusII.DataObjects
{
    [Serializable, XmlRoot("AppEnvironment"), DataContract]
    public class AppEnvironment : ValueObjectBase, ICloneable
    {
        #region Public Properties
        [DataMember]
        public int InstID;

        [DataMember]
        public string DeviceKeyName = "TriPlusRSH";

        [DataMember]
        public string SettingsKeyName = "Software\\Daltelix\\Xcalibur\\Devices\\TriPlusRSH\\Settings";
        [DataMember]
        public int InstanceID = 1;

        [DataMember]
        public int ViewID = 1;

        [DataMember]
        public string ServerHost = "";

        #endregion Public Properties

        #region ICloneable Members
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
        #endregion ICloneable Members

        public static AppEnvironment Load(string fileName)
        {
            // The default-valued object is created first, so it is what Load returns when the file
            // is empty or reading throws.
            AppEnvironment appEnvironment = new AppEnvironment();

            try
            {
                string appEnvironmentString = FileUtility.ReadStringFromFile(fileName);

                // An empty file skips deserialization and gives the defaults, e.g. InstanceID 1,
                // ViewID 1 and an empty ServerHost.
                if (!String.IsNullOrEmpty(appEnvironmentString))
                {
                    appEnvironment = Deserialize(typeof(AppEnvironment), appEnvironmentString) as AppEnvironment;

                    if (appEnvironment != null)
                    {
                        // The base FinalSerializer does nothing; a subclass override would run
                        // here after every successful load.
                        appEnvironment.FinalSerializer();
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only traced, not rethrown, so a caller cannot tell a failed load from
                // a file that held the default values.
                Trace.TraceError(e.Message + " Stack Trace: " + e.StackTrace);
            }

            return appEnvironment;
        }
    }
}
