using System;
using System.IO;
using System.Xml;
using log4net;
using log4net.Config;
using log4net.Repository;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// A log of its own, in a log4net repository configured from the given XML stream, so that its
    /// output does not mix with the application's log.
    /// </summary>
    public class LogProvider
    {
        private readonly ILog m_Log;

        public LogProvider(string name, Stream configuration)
        {
            ILoggerRepository repository;
            try
            {
                repository = LogManager.GetRepository(name);
            }
            catch (log4net.Core.LogException)
            {
                repository = LogManager.CreateRepository(name);
                var document = new XmlDocument();
                document.Load(configuration);
                XmlConfigurator.Configure(repository, document.DocumentElement);
            }
            m_Log = LogManager.GetLogger(repository.Name, name);
        }

        public void Log(string message)
        {
            m_Log.Info(message);
        }

        public void Log(Exception exception)
        {
            m_Log.Error(exception.Message, exception);
        }
    }
}
