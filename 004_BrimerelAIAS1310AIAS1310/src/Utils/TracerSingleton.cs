/*
 * Writes timestamped trace lines to one dump file beside the executing assembly, shared through a
 * lazily created single instance. CreateDumpFile opens the file, DumpWithTime appends lines, and
 * CloseDumpFile ends it; all three serialise on m_Key, so until CreateDumpFile runs, or after
 * CloseDumpFile, trace calls are silently dropped.
 */
using System;
using System.Reflection;
using System.IO;
using System.Globalization;
using System.Text;
using System.Runtime.CompilerServices;
namespace Brimerel.AIAS1310.AIAS1310.Utils
{
    internal class TracerSingleton
    {
        static private TracerSingleton s_Instance;
        private StreamWriter m_DebugFile;
        private readonly object m_Key = new object();
        private TracerSingleton()
        {
        }
        static public TracerSingleton Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new TracerSingleton();
                }
                return s_Instance;
            }
        }

        internal void CreateDumpFile()
        {
            lock (m_Key)
            {
                // An already open file is kept, so repeated calls produce only one dump file per
                // open/close cycle.
                if (m_DebugFile != null)
                {
                    return;
                }

                string strExeFilePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Milliseconds are padded with "D3", so 7 becomes "007" and names created within
                // one second still differ.
                string strFileName = "AIAS1310Driver_" + DateTime.Now.ToShortDateString() + "___" + DateTime.Now.ToLongTimeString()
                    + "_" + DateTime.Now.Millisecond.ToString("D3");

                // The short date and long time strings can contain ':', '.' and '/', which are not
                // usable in a file name, so each becomes '_'.
                strFileName = strFileName.Replace(':', '_');
                strFileName = strFileName.Replace('.', '_');
                strFileName = strFileName.Replace('/', '_');
                strFileName = strFileName + ".dmp";
                var strPath = Path.Combine(strExeFilePath, strFileName);

                   
                // Ctreate a new DMP file for each time running the AIAS1310 driver.
                FileStream dmpFile = File.Open(strPath, FileMode.Create);

                m_DebugFile = new StreamWriter(dmpFile);
                m_DebugFile.WriteLine("======================================================================");
                m_DebugFile.WriteLine("Driver created at " + DateTime.Now + " " + DateTime.Now.Millisecond.ToString("D3"));
                m_DebugFile.WriteLine("");
            }
        }

        internal void CloseDumpFile()
        {
            lock (m_Key)
            {
                if (m_DebugFile != null)
                {
                    m_DebugFile.Flush();
                    m_DebugFile.Close();
                    // Clearing the field lets a later CreateDumpFile open a fresh file and makes
                    // DumpWithTime a no-op meanwhile.
                    m_DebugFile = null;
                }
            }
        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        public void DumpWithTime(string line, params object[] args)
        {
            try
            {
                lock (m_Key)
                {
                    StringBuilder sb = new StringBuilder();
                    DateTime currentTime = DateTime.Now;
                    sb.Append(currentTime.ToString(CultureInfo.InvariantCulture));
                    sb.Append(" ");
                    // This millisecond value is not padded, so 7 is written as "7", not "007".
                    sb.Append(currentTime.Millisecond.ToString(CultureInfo.InvariantCulture));
                    sb.Append("\t");
                    // With no args the line is appended literally, so braces in it need no
                    // escaping.
                    if (args.Length > 0)
                    {
                        sb.AppendFormat(line, args);
                    }
                    else
                    {
                        sb.Append(line);
                    }

                    if (m_DebugFile != null)
                    {
                        m_DebugFile.WriteLine(sb.ToString());
                    }
                }

            }
            // Hide all possible exceptions in TryCatch block, loging shouldn't happen after dispose
            catch (Exception)
            {
            }
        }
    }

}
