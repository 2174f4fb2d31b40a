/*
 * Writes messages at debug, info, warning, error and fatal level to named loggers from
 * LoggerFactory, and the warning, error and fatal methods can also add an entry to the Windows
 * event log under the source "EDSLog". Every public method, directly or through Info, first calls
 * CreateLogger with its log name, which sets the calling thread's cached logger, then writes
 * through it. A thread that alternates names rebuilds on each switch: "A", "A", "B", "A" makes
 * three factory calls. Event log failures are caught and dropped, so they never reach the caller.
 */
using AdmiralSoft.Library.Logger;
using System;
using System.Diagnostics;
using Jalnovik.EDS.ExcelAddIn.Core.Utils;

namespace Jalnovik.EDS.ExcelAddIn.Commons
{
    /// <summary>
    /// Static facade that routes every call through one cached logger per thread, rebuilt whenever
    /// the log name that thread uses changes.
    /// </summary>
    public class EdsLoggers
    {
        /// <summary>
        /// Each thread starts with null here and keeps its own logger, so threads never share an
        /// instance through this field.
        /// </summary>
        [ThreadStatic]
        private static ILogger currentLogger;
        /// <summary>
        /// Name the current logger was built for; it is null on a new thread, so a first call with
        /// a null name creates nothing and the logger stays null.
        /// </summary>
        [ThreadStatic]
        private static string currentLogName;
        /// <summary>
        /// Shared by all threads, unlike the two fields above.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// Log name InfoDebug falls back to when its caller passes none.
        /// </summary>
        private const string DebugLogKeyName = "EdsLogger";

        /// <summary>
        /// Rebuilds only when the name differs from the thread's last one, so repeated calls with
        /// one name reuse the same logger.
        /// </summary>
        private static void CreateLogger(string logKeyName)
        {
            // Name and logger are per thread, so another thread's log name can't replace the
            // logger between this call and its use. The lock only keeps factory calls apart.
            if (currentLogName != logKeyName)
            {
                // The name is stored before the factory call, so if Create throws, later calls
                // with this name skip creation and keep whatever logger was cached before.
                currentLogName = logKeyName;
                lock (locker)
                {
                    currentLogger = LoggerFactory.Create(logKeyName);
                }
            }
        }
        /// <summary>
        /// 记录调试日志。
        /// </summary>
        /// <param name="logKeyName">日志名称</param>
        /// <param name="errorContent">错误内容</param>
        public static void Debug(string logKeyName, object errorContent)
        {
            CreateLogger(logKeyName);
            // The null check covers a thread whose first name was null, and a factory that returns
            // null.
            if (currentLogger != null)
                currentLogger.Debug(errorContent);
        }


        /// <summary>
        /// 信息
        /// </summary>
        /// <param name="logKeyName">日志名称</param>
        /// <param name="errorContent">错误内容</param>
        public static void Info(string logKeyName, object errorContent)
        {
            CreateLogger(logKeyName);
            currentLogger.Info(errorContent);
        }

        /// <summary>
        /// 以调试级别记录键和值, 未指定日志名称时使用 DebugLogKeyName。
        /// </summary>
        public static void InfoDebug(string contentKey, object contentValue, string logKeyName = null)
        {
            // A null name means DebugLogKeyName; the message is key, colon and value, so "Rows"
            // and 5 give "Rows:5", logged at debug level.
            CreateLogger(logKeyName ?? DebugLogKeyName);
            if (currentLogger != null)
                currentLogger.Debug(contentKey + ":" + contentValue);
        }

        /// <summary>
        /// 记录错误日志。
        /// </summary>
        /// <param name="logKeyName">日志名称</param>
        /// <param name="errorContent">错误内容</param>
        public static void Error(string logKeyName, object errorContent, bool writeSystemLog = false)
        {
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Error(errorContent);

            try
            {
                // errorContent.ToString() runs only when writeSystemLog is true and inside the
                // try, so a null content or a failed write is swallowed while the logger call
                // above still stands.
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", errorContent.ToString(), EventLogEntryType.Error);
            }
            catch
            { }
        }

        /// <summary>
        /// 记录错误日志。
        /// </summary>
        /// <param name="logKeyName">日志名称</param>
        /// <param name="errorContent">错误内容</param>
        /// <param name="ex">异常</param>
        public static void Error(string logKeyName, object errorContent, Exception ex, bool writeSystemLog = false)
        {
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Error(errorContent, ex);

            // The event log entry holds only errorContent's text; the exception goes to the logger
            // alone.
            try
            {
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", errorContent.ToString(), EventLogEntryType.Error);
            }
            catch
            { }
        }

        /// <summary>
        /// 记录错误日志。
        /// </summary>
        /// <param name="logKeyName">日志名称</param>
        /// <param name="ex">异常</param>
        public static void Error(string logKeyName, Exception ex, bool writeSystemLog = false)
        {
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Error(ex);

            try
            {
                // Here the whole exception text, including its type and stack trace, is written.
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", ex.ToString(), EventLogEntryType.Error);
            }
            catch
            { }
        }

        /// <summary>
        /// 记录警告日志
        /// </summary>
        /// <param name="errorContent">错误信息。</param>
        public static void Warn(string logKeyName, object errorContent, bool writeSystemLog)
        {
            // Warn methods take writeSystemLog without a default and write Warning entries.
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Warn(errorContent);

            try
            {
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", errorContent.ToString(), EventLogEntryType.Warning);
            }
            catch
            { }
        }

        /// <summary>
        /// 记录警告日志
        /// </summary>
        /// <param name="ex">异常信息。</param>
        public static void Warn(string logKeyName, object errorContent, Exception ex, bool writeSystemLog)
        {
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Warn(errorContent, ex);

            try
            {
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", errorContent.ToString(), EventLogEntryType.Warning);
            }
            catch
            { }
        }

        /// <summary>
        /// 记录警告日志
        /// </summary>
        /// <param name="ex">异常信息。</param>
        public static void Warn(string logKeyName, Exception ex, bool writeSystemLog)
        {
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Warn(ex);

            try
            {
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", ex.ToString(), EventLogEntryType.Warning);
            }
            catch
            { }
        }



        /// <summary>
        /// 记录致命错误日志
        /// </summary>
        /// <param name="errorContent">错误信息。</param>
        public static void Fatal(string logKeyName, object errorContent, bool writeSystemLog)
        {
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Fatal(errorContent);

            try
            {
                // Fatal messages use the FailureAudit entry type, not Error.
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", errorContent.ToString(), EventLogEntryType.FailureAudit);
            }
            catch
            { }
        }

        /// <summary>
        /// 记录致命错误日志
        /// </summary>
        /// <param name="ex">异常信息。</param>
        public static void Fatal(string logKeyName, object errorContent, Exception ex, bool writeSystemLog)
        {
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Fatal(errorContent, ex);

            try
            {
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", errorContent.ToString(), EventLogEntryType.FailureAudit);
            }
            catch
            { }
        }

        /// <summary>
        /// 记录开始日志
        /// </summary>
        /// <param name="logKeyName"></param>
        /// <param name="content"></param>
        public static void Start(string logKeyName, object content)
        {
            // Goes through Info, so content "Import" logs 【Import】开始： followed by the text
            // DateTimeUtil.GetNowAsString returns.
            Info(logKeyName,"【"+content+"】开始："+ DateTimeUtil.GetNowAsString());
        }

        /// <summary>
        /// Pairs with Start, logging the same bracketed content with 完成 and the current time
        /// string.
        /// </summary>
        public static void End(string logKeyName, object content)
        {
            Info(logKeyName, "【" + content + "】完成：" + DateTimeUtil.GetNowAsString());
        }

        /// <summary>
        /// 记录致命错误日志
        /// </summary>
        /// <param name="ex">异常信息。</param>
        public static void Fatal(string logKeyName, Exception ex, bool writeSystemLog)
        {
            // Same event log handling as the other Fatal overloads, but with the exception's full
            // text.
            CreateLogger(logKeyName);
            if (currentLogger != null)
                currentLogger.Fatal(ex);

            try
            {
                if (writeSystemLog) EventLog.WriteEntry("EDSLog", ex.ToString(), EventLogEntryType.FailureAudit);
            }
            catch
            { }
        }
    }
}
