// log4net reads its configuration from the program's .config file.
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
