/*
 * Logging helpers built on log4net. CLogger writes INFO or ERROR lines through one static logger.
 * Logger.setup configures this assembly's repository with a single size-rolling file appender, so
 * it has to run before lines can reach the log file.
 */
using System;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace OutlookAddInApp4LegalV._1._0._0
{
    public enum ELogLevel
    {
        INFO,
        ERROR
    }

    /// <summary>
    /// Writes through log4net. Nothing here may throw: it is called from catch blocks everywhere.
    /// </summary>
    public static class CLogger
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CLogger));

        public static void WriteLog(ELogLevel level, string msg)
        {
            try
            {
                // ERROR maps to log4net Error. Every other ELogLevel value, currently just INFO,
                // is written as Info.
                if (level == ELogLevel.ERROR)
                {
                    log.Error(msg);
                }
                else
                {
                    log.Info(msg);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    public static class Logger
    {
        /// <summary>
        /// Sends every log line to ThisAddIn.pathLogFile, rolling at ThisAddIn.size (500KB when unset).
        /// Calling it again replaces the earlier appender.
        /// </summary>
        public static void setup()
        {
            try
            {
                // ResetConfiguration drops any earlier appenders and levels before the new
                // appender is attached.
                Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository(Assembly.GetExecutingAssembly());
                hierarchy.ResetConfiguration();

                PatternLayout layout = new PatternLayout();
                // Each line holds the date, the thread name in brackets, the level padded to five
                // characters, a dash and the message.
                layout.ConversionPattern = "%date [%thread] %-5level - %message%newline";
                layout.ActivateOptions();

                RollingFileAppender appender = new RollingFileAppender();
                appender.File = ThisAddIn.pathLogFile;
                appender.AppendToFile = true;
                appender.RollingStyle = RollingFileAppender.RollingMode.Size;
                appender.MaximumFileSize = string.IsNullOrEmpty(ThisAddIn.size) ? "500KB" : ThisAddIn.size;
                // Size rolling keeps at most five backups beside the current file.
                // StaticLogFileName keeps the active file under pathLogFile's exact name.
                appender.MaxSizeRollBackups = 5;
                appender.StaticLogFileName = true;
                appender.Layout = layout;
                appender.ActivateOptions();

                hierarchy.Root.AddAppender(appender);
                // Info is the lowest level let through, so both INFO and ERROR lines are written.
                hierarchy.Root.Level = Level.Info;
                hierarchy.Configured = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
