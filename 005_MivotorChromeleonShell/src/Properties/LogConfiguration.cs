// The program's log reads its configuration from the program's configuration file (App.config).
[assembly: log4net.Config.XmlConfigurator]
