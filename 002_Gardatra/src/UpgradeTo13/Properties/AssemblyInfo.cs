// log4net liest seine Einstellungen aus der App.config (UpgradeTo13.exe.config).
[assembly: log4net.Config.XmlConfigurator]
