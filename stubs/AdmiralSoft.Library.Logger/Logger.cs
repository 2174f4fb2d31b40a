/*
 * Stand-in for the AdmiralSoft.Library.Logger package, which no package registry serves. It holds
 * only the members that EdsLoggers calls and hands every message on to log4net: the logger named
 * in Create is log4net's logger of that name. log4net reads its settings from the application's
 * config file when that has a log4net section, and otherwise writes to the console.
 */
using System;
using System.IO;
using System.Xml;
using log4net;
using log4net.Config;

namespace AdmiralSoft.Library.Logger
{
    public interface ILogger
    {
        void Debug(object message);
        void Info(object message);
        void Warn(object message);
        void Warn(object message, Exception ex);
        void Warn(Exception ex);
        void Error(object message);
        void Error(object message, Exception ex);
        void Error(Exception ex);
        void Fatal(object message);
        void Fatal(object message, Exception ex);
        void Fatal(Exception ex);
    }

    public static class LoggerFactory
    {
        private static readonly object locker = new object();
        private static bool configured;

        public static ILogger Create(string name)
        {
            lock (locker)
            {
                if (!configured)
                {
                    // The file is read directly: under Mono, System.Web can take over ConfigurationManager.
                    var configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    var config = new XmlDocument();
                    if (File.Exists(configFile))
                    {
                        config.Load(configFile);
                    }
                    if (config.GetElementsByTagName("log4net").Count > 0)
                    {
                        XmlConfigurator.Configure(new FileInfo(configFile));
                    }
                    else
                    {
                        BasicConfigurator.Configure();
                    }
                    configured = true;
                }
            }
            return new Log4NetLogger(LogManager.GetLogger(name));
        }

        private class Log4NetLogger : ILogger
        {
            private readonly ILog log;

            public Log4NetLogger(ILog log)
            {
                this.log = log;
            }

            public void Debug(object message) { log.Debug(message); }
            public void Info(object message) { log.Info(message); }
            public void Warn(object message) { log.Warn(message); }
            public void Warn(object message, Exception ex) { log.Warn(message, ex); }
            public void Warn(Exception ex) { log.Warn(ex.Message, ex); }
            public void Error(object message) { log.Error(message); }
            public void Error(object message, Exception ex) { log.Error(message, ex); }
            public void Error(Exception ex) { log.Error(ex.Message, ex); }
            public void Fatal(object message) { log.Fatal(message); }
            public void Fatal(object message, Exception ex) { log.Fatal(message, ex); }
            public void Fatal(Exception ex) { log.Fatal(ex.Message, ex); }
        }
    }
}
